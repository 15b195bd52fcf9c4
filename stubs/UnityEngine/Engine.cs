// Stand-in for Unity's player loop (UnityEngine): the frame loop, script messages, coroutines, Time, Screen, Camera, Application, Debug, Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame is exactly this much game time times timeScale, where Unity's deltaTime
        /// follows the real length of each frame; Run(1) at timeScale 1 is therefore 30 Steps.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Dictionary<string, Action> Scenes { get; } = new Dictionary<string, Action>();
        public static bool QuitRequested { get; private set; }
        public static bool LogToConsole { get; set; } = true;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double due)> _destroyQueue = new List<(Object, double)>();
        private static readonly List<Action> _startOfFrame = new List<Action>();
        private static readonly List<AsyncOperation> _finishing = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static IReadOnlyList<GameObject> RootObjects =>
            _objects.Where(g => !g._destroyed && g._inScene && g._transform._parent == null).ToList();

        // Destroys every object now (no messages) and starts again at time 0; the scene table is kept.
        public static void Reset()
        {
            foreach (GameObject go in _objects) MarkDestroyed(go);
            _objects.Clear();
            _behaviours.Clear();
            _pendingStart.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _startOfFrame.Clear();
            _finishing.Clear();
            Resources.ClearCache();
            SceneManagement.SceneManager.ResetScenes();
            Time.Reset();
            Input.Reset();
            QuitRequested = false;
            Camera._main = null;
            _ = Camera.main;
        }

        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            Action[] jobs = _startOfFrame.ToArray();
            _startOfFrame.Clear();
            foreach (Action job in jobs) Guard(job);

            // No FixedUpdate runs in this frame, unlike Unity's player loop, which calls it on
            // physics steps before Update.
            RunStarts();
            ForEachLive(b => b._update);
            RunCoroutines(false);
            ForEachLive(b => b._lateUpdate);
            RunCoroutines(true);
            ProcessDestroyQueue();

            foreach (AsyncOperation op in _finishing) op._isDone = true;
            _finishing.Clear();
            _objects.RemoveAll(g => g._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            _coroutines.RemoveAll(c => c._done);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            if (Time.timeScale <= 0f)
            {
                for (int i = (int)Math.Ceiling(seconds / FrameTime - 1e-4); i > 0; i--) Step();
                return;
            }
            double end = Time._time + seconds - 1e-6;
            while (Time._time < end && Time.timeScale > 0f) Step();
        }

        public static void PressKey(KeyCode key) => Input._pending.Add(key);

        public static void SendMessageLater(string gameObjectName, string method, string message)
        {
            _startOfFrame.Add(() =>
            {
                GameObject go = GameObject.Find(gameObjectName);
                if (go == null) Debug.LogWarning($"SendMessage: no GameObject named '{gameObjectName}' for {method}");
                else go.SendMessage(method, message);
            });
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b._destroyed) Call(b, "OnApplicationQuit");
            QuitRequested = true;
        }

        // ---- internal: registry -------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            go._inScene = true;
            _objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < _objects.Count; i++)
                if (!_objects[i]._destroyed && _objects[i]._inScene) yield return _objects[i];
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in SceneObjects().ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void AtStartOfNextFrame(Action job) => _startOfFrame.Add(job);
        internal static void FinishAtEndOfFrame(AsyncOperation op) => _finishing.Add(op);

        // ---- internal: activation and messages ----------------------------------------------------

        internal static void WakeUp(MonoBehaviour b)
        {
            if (b._destroyed) return;
            if (!b._awoken)
            {
                b._awoken = true;
                _behaviours.Add(b);
                Call(b, "Awake");
            }
            if (b._enabled && !b._live && !b._destroyed && b._gameObject.activeInHierarchy)
            {
                b._live = true;
                Call(b, "OnEnable");
                if (!b._started && !_pendingStart.Contains(b)) _pendingStart.Add(b);
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b._live) return;
            b._live = false;
            Call(b, "OnDisable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go, true);
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour b && go.activeInHierarchy) WakeUp(b);
            foreach (Transform child in go._transform._children.ToArray()) Activate(child._gameObject);
        }

        private static void Deactivate(GameObject go, bool root)
        {
            if (!root && !go._activeSelf) return;
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour b) { Disable(b); StopCoroutine(b, null, null); }
            foreach (Transform child in go._transform._children.ToArray()) Deactivate(child._gameObject, false);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b._gameObject == null || !b._gameObject.activeInHierarchy) return;
            if (b._enabled) WakeUp(b);
            else Disable(b);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (_methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            // the most derived declaration with that many parameters, else one with at most one parameter
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var candidates = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                candidates.AddRange(t.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
            found = candidates.FirstOrDefault(m => m.GetParameters().Length == argCount)
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length <= 1);
            return _methods[(type, name, argCount)] = found;
        }

        // Calls a script message (Awake, Start, OnDestroy, ...) if the behaviour has it; a failing script is logged.
        internal static object Call(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            object result = Invoke(b, m, args);
            if (message == "Start" && result is IEnumerator routine && !b._destroyed && b._gameObject.activeInHierarchy)
                StartCoroutine(b, routine);
            return result;
        }

        private static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogError($"{m.DeclaringType?.Name}.{m.Name}: {e.Message}"); }
            return null;
        }

        internal static bool DeliverMessage(GameObject go, string method, object value)
        {
            bool any = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed || c is not MonoBehaviour b) continue;
                MethodInfo m = FindMethod(b.GetType(), method, value == null ? 0 : 1);
                if (m == null) continue;
                any = true;
                Invoke(b, m, m.GetParameters().Length == 0 ? Array.Empty<object>() : new[] { value });
            }
            return any;
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- internal: the frame ------------------------------------------------------------------

        private static void RunStarts()
        {
            while (_pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = _pendingStart.ToArray();
                _pendingStart.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (b._destroyed || b._started || !b._live) continue;
                    b._started = true;
                    Call(b, "Start");
                }
            }
        }

        private static void ForEachLive(Func<MonoBehaviour, Action> message)
        {
            int count = _behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = _behaviours[i];
                if (b._destroyed || !b._started || !b._live) continue;
                if (!b._delegatesMade)
                {
                    b._delegatesMade = true;
                    b._update = MakeDelegate(b, "Update");
                    b._lateUpdate = MakeDelegate(b, "LateUpdate");
                }
                Action a = message(b);
                if (a != null) Guard(a);
            }
        }

        private static Action MakeDelegate(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null || m.GetParameters().Length != 0) return null;
            if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), b);
            return () => m.Invoke(b, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _owner = owner, _root = routine };
            c._stack.Push(routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines)
                if (c._owner == (object)owner && (coroutine == null && routine == null || c == coroutine || c._root == routine))
                    c._done = true;
        }

        private static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c._done = true; return; }
                if (c._done) return;
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) c._done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c._stack.Push(nested); continue; }
                c._wait = y;
                c._waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c._resumeAt = Time._time + w._seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c._wait;
            if (endOfFrame) return w is WaitForEndOfFrame;
            if (w is WaitForEndOfFrame || Time.frameCount <= c._waitFrame) return false;
            switch (w)
            {
                case WaitForSeconds: return Time._time >= c._resumeAt - 1e-6;
                case Coroutine other: return other._done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            int count = _coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = _coroutines[i];
                if (c._done) continue;
                if (c._owner._destroyed || c._owner._gameObject == null || !c._owner._gameObject.activeInHierarchy) { c._done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }

        // ---- internal: destruction ----------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add((obj, Time._time + Math.Max(0f, delay)));
        }

        private static void ProcessDestroyQueue()
        {
            var later = new List<(Object, double)>();
            for (int i = 0; i < _destroyQueue.Count; i++)
            {
                (Object obj, double due) = _destroyQueue[i];
                if (due > Time._time + 1e-6) later.Add((obj, due));
                else if (!obj._destroyed) Guard(() => DestroyNow(obj));
            }
            _destroyQueue.Clear();
            _destroyQueue.AddRange(later);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> all = go._transform.Subtree().ToList();
                    foreach (GameObject g in all)
                        foreach (Component c in g._components.ToArray())
                            if (c is MonoBehaviour b) Disable(b);
                    foreach (GameObject g in all)
                        foreach (Component c in g._components.ToArray())
                            if (c is MonoBehaviour b && b._awoken && !b._destroyed) Call(b, "OnDestroy");
                    foreach (GameObject g in all) MarkDestroyed(g);
                    go._transform._parent?._children.Remove(go._transform);
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour mb)
                    {
                        Disable(mb);
                        if (mb._awoken) Call(mb, "OnDestroy");
                        StopCoroutine(mb, null, null);
                    }
                    comp._destroyed = true;
                    comp._gameObject?._components.Remove(comp);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components)
            {
                c._destroyed = true;
                if (c is MonoBehaviour b) b._live = false;   // its coroutines end with it (RunCoroutines)
            }
        }
    }

    public static class Time
    {
        internal static double _time, _unscaledTime;
        internal static int _frameCount;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => Engine.FrameTime * timeScale;
        public static float time => (float)_time;
        /// <summary>
        /// Advances by FrameTime on each Step, whatever the timeScale, and not by the wall clock as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static int frameCount => _frameCount;

        internal static void Reset() { _time = _unscaledTime = 0; _frameCount = 0; timeScale = 1f; }

        internal static void Advance()
        {
            _frameCount++;
            _time += (double)Engine.FrameTime * timeScale;
            _unscaledTime += Engine.FrameTime;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1280 by 720 here; Unity reports the real window or device size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    // An orthographic camera where one world unit is one screen pixel.
    public sealed class Camera : Behaviour
    {
        internal static Camera _main;

        public static Camera main
        {
            get
            {
                // Unity's Camera.main gives null when no enabled camera is tagged MainCamera; this
                // stub creates one instead and keeps it across scene loads.
                if (_main == null)
                {
                    var go = new GameObject("Main Camera");
                    go._dontDestroyOnLoad = true;
                    go.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f); // the scene's camera looks at the screen's middle, as the modal camera does
                    _main = go.AddComponent<Camera>();
                }
                return _main;
            }
        }

        [SerializeField] private int _cullingMask = -1;
        public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Rotation, orthographic size and field of view are ignored, though Unity's result
            // depends on them: screen (0, 0, 10) with the camera at (640, 360, -10) gives world
            // (0, 0, 0).
            Vector3 c = transform.position;
            return new Vector3(p.x - Screen.width / 2f + c.x, p.y - Screen.height / 2f + c.y, c.z + p.z);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unity uses a fixed folder for each platform; here the PERSISTENT_DATA_PATH
                // environment variable wins, else a folder under the user's home, and the folder
                // is created on every read.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "CaptainRevolution");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;
        /// <summary>
        /// Always English, whatever the machine's setting, unlike Unity, which reports the device
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string unityVersion => "5.3.5f1";

        public static void Quit() => Engine.Quit();
        /// <summary>
        /// Only prints the address to the console, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        private static void Write(string prefix, object message)
        {
            // With LogToConsole off, every log line is dropped; Unity always writes to its log.
            if (Engine.LogToConsole) Console.WriteLine(prefix + (message ?? "Null"));
        }

        public static void Log(object message) => Write("[Log] ", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogFormat(string format, params object[] args) => Write("[Log] ", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("[Error] ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("[Error] ", exception);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    // No keyboard, mouse or touches here: only keys the player presses through Engine.PressKey.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> _pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        internal static void Reset() { _pending.Clear(); _down.Clear(); }

        internal static void BeginFrame()
        {
            _down.UnionWith(_pending);
            _pending.Clear();
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }
    }

    public struct LayerMask
    {
        private static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>
        /// Only Unity's built-in layer names are known here, so a layer the project defines gives
        /// -1, where Unity returns its index.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(_builtIn, layerName);
    }
}
