// Stand-in for Unity's asset side: Resources.Load from the Resources folder (setting UNITY_RESOURCES),
// TextAsset, Canvas, the prefab files of shared/DESIGN.md (JSON: name, components with their
// fields, rect, children) and Instantiate's deep copy that remaps references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public byte[] bytes { get { return _bytes; } }
        public string text
        {
            get
            {
                string s = System.Text.Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>A root Canvas stands for the screen (see RectTransform).</summary>
    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public bool overrideSorting;
        public float scaleFactor = 1f;
        public Camera worldCamera;
        /// <summary>
        /// ForceUpdateCanvases does nothing in this stub, whereas Unity runs pending layout and
        /// canvas rebuilds at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) c = t.GetComponent<Canvas>();
                return c;
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, while Unity's CreateInstance also calls Awake and
        /// OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return Activator.CreateInstance<T>(); }
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Both LoadAsset overloads return null in this stub whatever the name, while Unity returns
        /// the named asset from the bundle and gives null only when it is absent.
        /// </summary>
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (_cache.TryGetValue(key, out Object cached)) return cached;
            Object asset = LoadUncached(path, type);
            if (asset != null) _cache[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Application.resourcesPath, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Load<T>(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)))
                .Where(a => a != null).Distinct().ToArray();
        }

        /// <summary>
        /// No asset is unloaded here, and the Load cache keeps every asset it has loaded; the
        /// returned operation is already finished, whereas Unity frees unreferenced assets over the
        /// following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        private static string Find(string path, params string[] extensions)
        {
            foreach (string ext in extensions)
            {
                string f = Path.Combine(Application.resourcesPath, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string file;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                file = Find(path, ".json", ".txt", ".bytes");
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                file = Find(path, ".prefab");
                if (file != null) return PrefabLoader.Load(file);
            }
            if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Object))
            {
                file = Find(path, ".png", ".jpg");
                if (file != null)
                {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = Path.GetFileNameWithoutExtension(file);
                    if (type != typeof(Sprite)) return tex;
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    sprite.name = tex.name;
                    return sprite;
                }
            }
            if (type != typeof(Object) && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                // Fonts, audio clips and the like: a file of that name is the asset.
                string dir = Path.GetDirectoryName(Path.Combine(Application.resourcesPath, path));
                string stem = Path.GetFileName(path);
                if (Directory.Exists(dir) && Directory.GetFiles(dir, stem + ".*").Length > 0)
                {
                    // The asset is a blank instance of the requested type that carries only the
                    // file's name, and none of the file's contents are read, unlike Unity, which
                    // imports the clip or font data.
                    Object o = (Object)Activator.CreateInstance(type, true);
                    o.name = stem;
                    return o;
                }
            }
            return null;
        }
    }

    /// <summary>Reads the prefab files of shared/DESIGN.md into an asset hierarchy (never started).</summary>
    internal static class PrefabLoader
    {
        private static Dictionary<string, Type> _types;

        internal static Type FindType(string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                if (_types == null || pass == 1)
                {
                    _types = new Dictionary<string, Type>();
                    HashSet<string> clashes = new HashSet<string>();
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        foreach (Type t in types)
                        {
                            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                            _types[t.FullName] = t;
                            if (_types.ContainsKey(t.Name) && _types[t.Name] != t) clashes.Add(t.Name);
                            else _types[t.Name] = t;
                        }
                    }
                    foreach (string c in clashes) _types.Remove(c);
                }
                if (_types.TryGetValue(name, out Type found)) return found;
            }
            throw new Exception("Prefab component type not found (or ambiguous): " + name);
        }

        internal static GameObject Load(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            List<(Component comp, JsonElement fields)> pending = new List<(Component, JsonElement)>();
            GameObject root = Build(doc.RootElement, null, pending);
            foreach (var (comp, fields) in pending)
                foreach (JsonProperty p in fields.EnumerateObject())
                    SetMember(comp, p.Name, p.Value, root);
            return root;
        }

        private static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> pending)
        {
            string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
            GameObject go = new GameObject(name, true);
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out JsonElement act)) go._activeSelf = act.GetBoolean();
            if (e.TryGetProperty("rect", out JsonElement rect))
                foreach (JsonProperty p in rect.EnumerateObject()) SetMember(go.transform, p.Name, p.Value, go);
            if (e.TryGetProperty("components", out JsonElement comps))
            {
                foreach (JsonProperty p in comps.EnumerateObject())
                {
                    Type t = FindType(p.Name);
                    Component c = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
                    pending.Add((c, p.Value));
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go.transform, pending);
            return go;
        }

        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void SetMember(object target, string member, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, All | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(target) is UnityEventBase existing)
                        AddCalls(existing, value, target as Component, root);
                    else f.SetValue(target, Convert(f.FieldType, value, target as Component, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(member, All | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(p.PropertyType)) AddCalls((UnityEventBase)p.GetValue(target), value, target as Component, root);
                    else p.SetValue(target, Convert(p.PropertyType, value, target as Component, root));
                    return;
                }
            }
            throw new Exception("Prefab " + root.name + ": " + target.GetType().Name + " has no member " + member);
        }

        private static void AddCalls(UnityEventBase evt, JsonElement value, Component owner, GameObject root)
        {
            foreach (JsonElement call in value.EnumerateArray())
            {
                string s = call.GetString();
                int dot = s.IndexOf('.');
                string typeName = s.Substring(0, dot), method = s.Substring(dot + 1);
                object arg = null;
                int open = method.IndexOf('(');
                if (open >= 0)
                {
                    arg = method.Substring(open + 1, method.Length - open - 2);
                    method = method.Substring(0, open);
                }
                Type t = FindType(typeName);
                Component target = null;
                for (Transform tr = owner != null ? owner.transform : root.transform; tr != null && target == null; tr = tr.parent)
                    target = tr.gameObject.GetComponent(t);
                if (target == null) target = root.GetComponentsInChildren<Component>(true).FirstOrDefault(c => t.IsInstanceOfType(c));
                if (target == null) throw new Exception("Prefab " + root.name + ": no " + typeName + " for " + s);
                // An object argument (a GameObject or component) is a path in the prefab, as Unity keeps a reference.
                Type argType = t.GetMethods(All).FirstOrDefault(mi => mi.Name == method && mi.GetParameters().Length == 1)?.GetParameters()[0].ParameterType;
                if (arg != null && argType != null && typeof(Object).IsAssignableFrom(argType))
                    arg = Convert(argType, JsonDocument.Parse(JsonSerializer.Serialize(arg)).RootElement, owner, root);
                evt.persistentCalls.Add(new PersistentCall { target = target, methodName = method, argument = arg });
            }
        }

        private static Transform FindPath(GameObject root, string path)
        {
            return path == "" ? root.transform : root.transform.Find(path);
        }

        internal static object Convert(Type type, JsonElement v, Component owner, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v.ValueKind == JsonValueKind.String)
                {
                    string s = v.GetString();
                    if (s.StartsWith("@")) return Resources.Load(s.Substring(1), type == typeof(Object) ? typeof(GameObject) : type);
                    Transform t = FindPath(root, s);
                    if (t == null) throw new Exception("Prefab " + root.name + ": no object at path '" + s + "'");
                    if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
                    Component c = t.gameObject.GetComponent(type);
                    if (c == null) throw new Exception("Prefab " + root.name + ": '" + s + "' has no " + type.Name);
                    return c;
                }
                if (v.ValueKind == JsonValueKind.Object)
                {
                    Object o = (Object)Activator.CreateInstance(type, true);
                    foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root);
                    return o;
                }
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Convert(et, items[i], owner, root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(et, item, owner, root));
                return list;
            }
            if (type == typeof(Vector2)) { float[] f = Floats(v); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { float[] f = Floats(v); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
            if (type == typeof(Vector4)) { float[] f = Floats(v); return new Vector4(f[0], f[1], f[2], f[3]); }
            if (type == typeof(Rect)) { float[] f = Floats(v); return new Rect(f[0], f[1], f[2], f[3]); }
            if (type == typeof(Color)) { float[] f = Floats(v); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
            if (type == typeof(Color32)) { float[] f = Floats(v); return new Color32((byte)f[0], (byte)f[1], (byte)f[2], (byte)(f.Length > 3 ? f[3] : 255)); }
            if (type == typeof(Quaternion)) { float[] f = Floats(v); return Quaternion.Euler(f[0], f[1], f[2]); }
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(object)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (v.ValueKind == JsonValueKind.Object && type.IsClass && !type.IsAbstract)
            {
                object o = Activator.CreateInstance(type, true);
                foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root);
                return o;
            }
            return JsonSerializer.Deserialize(v.GetRawText(), type, new JsonSerializerOptions { IncludeFields = true });
        }

        private static float[] Floats(JsonElement v) { return v.EnumerateArray().Select(x => x.GetSingle()).ToArray(); }
    }

    /// <summary>Instantiate: a deep copy of a hierarchy whose references inside it point into the copy.</summary>
    internal static class Cloner
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Assets that are not GameObjects are copied with MemberwiseClone, so reference
                // fields such as arrays and lists stay shared with the original, while Unity's
                // Instantiate makes a serialized copy with arrays and lists of its own.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
            root._isAsset = false;
            foreach (Transform t in root.transform.SelfAndDescendants()) t.gameObject._isAsset = false;
            EngineLoop.Roots.Add(root);
            bool activeBefore = false;
            root._activeSelf = false;
            if (parent != null) root.transform.SetParent(parent, worldSpace);
            if (position.HasValue) root.transform.position = position.Value;
            root._activeSelf = srcGo._activeSelf;
            if (root.activeInHierarchy != activeBefore) EngineLoop.ActivationChanged(root, true);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, true);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src._components)
            {
                if (c._destroyed) continue;
                if (c is Transform) { map[c] = go.transform; continue; }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform._children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform._parent = go.transform;
                go.transform._children.Add(cc.transform);
            }
            return go;
        }

        private static bool IsStub(Type t) { return t.Assembly == StubAssembly; }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (!ShouldCopy(f)) continue;
                    if (f.IsInitOnly && !IsStub(t)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map, 0));
                }
            }
        }

        private static bool ShouldCopy(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (IsStub(f.DeclaringType)) return true;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return Serializable(f.FieldType);
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return IsStub(t) || t.IsSerializable;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsSerializable && !t.IsAbstract && !typeof(IDictionary).IsAssignableFrom(t);
        }

        private static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) copy.Add(Remap(item, map, depth));
                return copy;
            }
            if (v is UnityEventBase evt)
            {
                UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (PersistentCall c in evt.persistentCalls)
                    copy.persistentCalls.Add(new PersistentCall { target = (Object)Remap(c.target, map, depth), methodName = c.methodName, argument = Remap(c.argument, map, depth) });
                return copy;
            }
            if (depth < 7 && t.IsSerializable && !(v is IDictionary) && !(v is Delegate))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
