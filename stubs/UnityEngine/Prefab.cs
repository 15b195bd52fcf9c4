// Stand-in for Unity's prefab serializer and Object.Instantiate (UnityEngine): builds prefabs from JSON and clones object trees.
//
// A prefab is <Resources>/<path>.prefab, a JSON object tree:
//   { "name": "Map", "active": true, "layer": 0,
//     "position": [x, y, z], "rotation": [x, y, z] (euler degrees), "scale": [x, y, z],   (all local; all optional)
//     "components": [ { "type": "MapController",          (simple or full type name, from any loaded assembly)
//                       "enabled": true,                  (optional, behaviours)
//                       "fields": {
//                          "speed": 1.5, "title": "x", "visible": true,
//                          "offset": [1, 2], "tint": [1, 0, 0, 1],        (Vector2/3/4, Quaternion, Color, Color32; Rect [x,y,w,h])
//                          "kind": "EnumMemberName",                      (or its number)
//                          "region": { "ref": "Regions/Region01", "component": "MapRegion" },   (path from the prefab root)
//                          "root": { "ref": "" },                         ("" = the root itself)
//                          "material": { "asset": "Materials/Sea" },      (Resources.Load of that path and the field's type)
//                          "regions": [ { "ref": "Regions/Region01" }, ... ],                   (arrays and List<T>)
//                          "settings": { "count": 2 }                     (a nested [Serializable] class: its fields)
//                       } } ],
//     "children": [ { ...the same... } ] }
// A reference gives the GameObject, the Transform, or the component of the field's type (or the named "component") there.
// Fields are set by name: public ones and [SerializeField] private ones, declared anywhere in the class hierarchy.
// Resources.Load gives a dormant template (not in the scene: no Awake, no Update, not found by Find);
// Instantiate clones it (or any live object) into the scene, then Awake/OnEnable run on the active objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Builds a prefab JSON tree into a dormant GameObject hierarchy, and sets component fields
    /// only once the whole tree exists, so a reference can point at any node in it. Instantiate
    /// copies a live object or template in two passes: the hierarchy and components first,
    /// collecting a source-to-clone map, then the serialized fields. Through that map, references
    /// inside the copied tree point to their clones and references outside it stay shared. Assets
    /// that are not GameObjects or components are cloned through CloneAsset instead.
    /// </summary>
    internal static class Prefab
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        // ---- building a template from JSON --------------------------------------------------------

        internal static GameObject Load(string file, string name)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var pending = new List<(Component, JsonElement)>();
            GameObject root = Build(doc.RootElement, null, pending, name);
            foreach ((Component c, JsonElement fields) in pending)
                foreach (JsonProperty p in fields.EnumerateObject())
                {
                    FieldInfo f = FindField(c.GetType(), p.Name);
                    if (f == null) { Debug.LogWarning($"Prefab {name}: {c.GetType().Name} has no field '{p.Name}'"); continue; }
                    try { f.SetValue(c, Convert(p.Value, f.FieldType, root)); }
                    catch (Exception e) { Debug.LogWarning($"Prefab {name}: {c.GetType().Name}.{p.Name}: {e.Message}"); }
                }
            return root;
        }

        private static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> pending, string defaultName)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName, false);
            if (parent != null) { go._transform._parent = parent; parent._children.Add(go._transform); }
            if (e.TryGetProperty("active", out JsonElement a)) go._activeSelf = a.GetBoolean();
            if (e.TryGetProperty("layer", out JsonElement l)) go.layer = l.GetInt32();
            Transform tr = go._transform;
            if (e.TryGetProperty("position", out JsonElement p)) tr.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out JsonElement r)) tr.localRotation = Quaternion.Euler((Vector3)Convert(r, typeof(Vector3), null));
            if (e.TryGetProperty("scale", out JsonElement s)) tr.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement ce in comps.EnumerateArray())
                {
                    string typeName = ce.GetProperty("type").GetString();
                    Type type = ResolveType(typeName) ?? throw new InvalidOperationException($"Prefab {defaultName}: no component type '{typeName}'");
                    Component c = go.AddComponent(type);
                    if (ce.TryGetProperty("enabled", out JsonElement en) && c is Behaviour b) b._enabled = en.GetBoolean();
                    if (ce.TryGetProperty("fields", out JsonElement fields)) pending.Add((c, fields));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement ch in children.EnumerateArray()) Build(ch, tr, pending, "GameObject");
            return go;
        }

        internal static Type ResolveType(string name)
        {
            if (_types.TryGetValue(name, out Type found) && found != null) return found;
            for (int attempt = 0; attempt < 2 && found == null; attempt++)
            {
                if (attempt == 1) try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { break; }
                // the game's own assembly first, then the stand-ins and the rest
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(x => x.GetName().Name == "Assembly-CSharp" ? 0 : 1))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                    found = types.FirstOrDefault(x => x.FullName == name && typeof(Object).IsAssignableFrom(x))
                            ?? types.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                    if (found != null) break;
                }
            }
            return _types[name] = found;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, FieldFlags);
                if (f != null && !f.IsStatic) return f;
            }
            return null;
        }

        private static object Convert(JsonElement e, Type type, GameObject root)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(e.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color)
                || type == typeof(Color32) || type == typeof(Rect) || type == typeof(Quaternion))
            {
                float[] v = e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                float At(int i, float d) => i < v.Length ? v[i] : d;
                if (type == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (type == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (type == typeof(Vector4)) return new Vector4(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                if (type == typeof(Quaternion)) return v.Length == 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
                if (type == typeof(Rect)) return new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                if (type == typeof(Color32)) return new Color32((byte)At(0, 0), (byte)At(1, 0), (byte)At(2, 0), (byte)At(3, 255));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                JsonElement[] items = e.EnumerateArray().ToArray();
                Array arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], et, root), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, et, root));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (e.TryGetProperty("asset", out JsonElement asset)) return Resources.Load(asset.GetString(), type);
                string path = e.GetProperty("ref").GetString();
                Transform t = path == "" ? root._transform : root._transform.Find(path)
                    ?? throw new InvalidOperationException($"no object at '{path}'");
                if (type == typeof(GameObject)) return t._gameObject;
                if (e.TryGetProperty("component", out JsonElement cn))
                {
                    Type ct = ResolveType(cn.GetString()) ?? throw new InvalidOperationException($"no component type '{cn.GetString()}'");
                    return t._gameObject.GetComponent(ct) ?? throw new InvalidOperationException($"no {ct.Name} at '{path}'");
                }
                if (type == typeof(Object)) return t._gameObject;
                return t._gameObject.GetComponent(type) ?? throw new InvalidOperationException($"no {type.Name} at '{path}'");
            }
            // a nested [Serializable] class or struct
            object obj = NewInstance(type);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = FindField(type, p.Name) ?? throw new InvalidOperationException($"{type.Name} has no field '{p.Name}'");
                f.SetValue(obj, Convert(p.Value, f.FieldType, root));
            }
            return obj;
        }

        private static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- Instantiate --------------------------------------------------------------------------

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if (source == null) { Object copy = original.CloneAsset(); copy.name = original.name + "(Clone)"; return copy; }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, null, map, pairs);
            Transform st = source._transform;
            clone._transform.localPosition = st.position;
            clone._transform.localRotation = st.rotation;
            foreach ((Component from, Component to) in pairs) CopySerialized(from, to, map);
            foreach (Transform t in clone._transform.Subtree().Select(g => g._transform)) Engine.Register(t._gameObject);
            Engine.HierarchyActiveChanged(clone, false);
            return original is Component c ? (Object)map[c] : clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // Unity names an instantiated root "<name>(Clone)"; in this stub a cloned GameObject
            // keeps the source's name, and only assets that are not GameObjects get the suffix.
            var go = new GameObject(source.name, false) { layer = source.layer };
            go._activeSelf = source._activeSelf;
            Transform st = source._transform, t = go._transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            map[source] = go;
            map[st] = t;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st._children)
                if (!child._destroyed) CloneTree(child._gameObject, t, map, pairs);
            return go;
        }

        private static void CopySerialized(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                    if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && IsSerializableType(f.FieldType, 0);

        private static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 3) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        private static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string: return v;
                case Array arr:
                {
                    Type et = type.GetElementType() ?? arr.GetType().GetElementType();
                    Array copy = Array.CreateInstance(et, arr.Length);
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
                    return copy;
                }
                case IList list when type.IsGenericType:
                {
                    Type et = type.GetGenericArguments()[0];
                    var copy = (IList)Activator.CreateInstance(type);
                    foreach (object item in list) copy.Add(CopyValue(item, et, map, depth + 1));
                    return copy;
                }
            }
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || (vt.IsValueType && vt.Namespace == "UnityEngine") || depth > 8) return v;
            object obj = NewInstance(vt);
            for (Type t = vt; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                    if (IsSerialized(f)) f.SetValue(obj, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return obj;
        }
    }
}
