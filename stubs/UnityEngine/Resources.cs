// Stand-in for Unity's Resources, TextAsset, AsyncOperation, WWW and SceneManager (UnityEngine, UnityEngine.SceneManagement): assets from Engine.ResourcesPath, scenes from Engine.Scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Reads assets from files under Engine.ResourcesPath and caches each one found by path and
    /// type. A TextAsset comes from a text file and a GameObject from a .prefab, and a component
    /// comes from that prefab. Unity answers null for an asset that is not there, but here most
    /// other concrete asset types get a blank placeholder instead.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public byte[] bytes => _bytes;
        public string text => Encoding.UTF8.GetString(_bytes);
        public override string ToString() => text;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;
        public bool isDone => _isDone;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset => _asset;
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".bytes", ".txt", ".json", ".xml", ".csv" };
        private static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (_cache.TryGetValue((path, systemTypeInstance), out Object cached) && cached != null) return cached;
            Object asset = LoadUncached(path, systemTypeInstance);
            if (asset != null) _cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { _asset = Load(path, type) };
            Engine.AtStartOfNextFrame(() => Engine.FinishAtEndOfFrame(request));
            return request;
        }

        internal static void ClearCache() => _cache.Clear();

        private static Object LoadUncached(string path, Type type)
        {
            // Unity's untyped Load returns an asset of any type at the path, while this stub looks
            // only for a text file and then a prefab.
            if (type == typeof(Object)) return Load(path, typeof(TextAsset)) ?? Load(path, typeof(GameObject));
            string file = Path.Combine(Engine.ResourcesPath, path);
            string name = Path.GetFileName(path);

            if (type == typeof(TextAsset))
            {
                foreach (string ext in TextExtensions)
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = name };
                return null;
            }
            bool isComponent = typeof(Component).IsAssignableFrom(type);
            if (type == typeof(GameObject) || isComponent)
            {
                if (File.Exists(file + ".prefab"))
                {
                    if (type == typeof(GameObject)) return Prefab.Load(file + ".prefab", name);
                    Component c = Load<GameObject>(path).GetComponent(type);
                    if (c == null) Debug.LogWarning($"Resources.Load: prefab '{path}' has no {type.Name}");
                    return c;
                }
                if (type == typeof(GameObject)) return null;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // No sound ships with the game: a clip is not there, and Unity answers null for an asset that is not there.
            if (type == typeof(AudioClip)) return null;

            // Blank placeholder assets (art, sound, fonts, sprite collections): a component of an outside library
            // gets a dormant object of its own; the game's own components need their prefab.
            if (isComponent)
            {
                if (type.Assembly.GetName().Name == "Assembly-CSharp") return null;
                var holder = new GameObject(name, false);
                return holder.AddComponent(type);
            }
            var placeholder = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(null)
                                       ?? RuntimeHelpers.GetUninitializedObject(type));
            placeholder.name = name;
            return placeholder;
        }
    }

    // A web request cannot be made here: it is over at once, with the error "offline".
    public class WWW : IDisposable
    {
        public WWW(string url) { }
        public WWW(string url, WWWForm form) : this(url) { }

        public string error => "offline";
        public string text => "";
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public Texture2D texture => new Texture2D(1, 1);
        public void Dispose() { }
    }

    public class WWWForm
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => _fields[fieldName] = value;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string _name;
        public string name => _name;
        public override string ToString() => _name;
    }

    public static class SceneManager
    {
        private static readonly List<string> _loaded = new List<string>();

        public static Scene GetSceneAt(int index) => new Scene { _name = _loaded[index] };

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        // The scene is built at the start of the next frame and the operation is done after that frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Unity logs an error and returns null for a scene it can't load, while this stub
            // throws.
            if (sceneName == null || !Engine.Scenes.TryGetValue(sceneName, out Action builder))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it is not in the scene table (Engine.Scenes)");
            var op = new AsyncOperation();
            Engine.AtStartOfNextFrame(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (GameObject root in Engine.RootObjects)
                        if (!root._dontDestroyOnLoad) Engine.DestroyNow(root);
                    _loaded.Clear();
                }
                _loaded.Add(sceneName);
                Engine.FinishAtEndOfFrame(op);
                builder();
            });
            return op;
        }

        // Moves the objects of the source scene into the destination scene: here all objects share one registry.
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            int i = _loaded.IndexOf(sourceScene.name);
            if (i >= 0 && sourceScene.name != destinationScene.name) _loaded.RemoveAt(i);
            else if (i >= 0 && _loaded.Count > 1) _loaded.RemoveAt(_loaded.LastIndexOf(sourceScene.name));
        }

        internal static void ResetScenes() => _loaded.Clear();
    }
}
