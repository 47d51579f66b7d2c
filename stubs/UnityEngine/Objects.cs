// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour). Written from what the game calls; lifecycle as Unity runs it:
// Awake when a component is added to an active object (or when its object first becomes active),
// OnEnable/OnDisable, Start before the first Update, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal bool IsAlive { get { return !_destroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a._destroyed;
            bool bn = ReferenceEquals(b, null) || b._destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && _destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public int GetInstanceID() { return GetHashCode(); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            EngineLoop.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity only honours DontDestroyOnLoad on a root GameObject or a component on one, and
            // warns otherwise. This stub instead marks the root of whatever hierarchy the target
            // sits in.
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored in this stub. Unity gives the clone that rotation
            // as well as the position.
            return (T)Cloner.Instantiate(original, null, true, position);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position);
        }
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject root in EngineLoop.Roots.ToArray())
            {
                foreach (Transform t in root.transform.SelfAndDescendants())
                {
                    if (!t.gameObject.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(t.gameObject)) return t.gameObject;
                    foreach (Component c in t.gameObject._components)
                        if (type.IsInstanceOfType(c) && c.IsAlive) return c;
                }
            }
            return null;
        }
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _isAsset;
        [NonSerialized] internal bool _dontDestroy;
        [NonSerialized] private RectTransform _transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            // Every GameObject here gets a RectTransform. Unity gives a plain Transform unless the
            // object is a UI element.
            _transform = new RectTransform();
            _transform.Attach(this);
            _components.Add(_transform);
            if (!asset) EngineLoop.Roots.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_isAsset || _destroyed) return false;
                for (Transform t = _transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// This stub only compares strings. Unity logs an error when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) EngineLoop.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            _components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !typeof(Transform).IsAssignableFrom(rt)) AddComponent(rt);
            if (activeInHierarchy) EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && c.IsAlive) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
                if (c.GetType().Name == type && c.IsAlive) return c;
            return null;
        }

        public T[] GetComponents<T>() { return _components.Where(c => c is T && c.IsAlive).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Transform t in _transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Transform t in _transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        /// <summary>
        /// This stub also returns components on inactive parents. Unity's GetComponentInParent
        /// returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in _components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !c.IsAlive) continue;
                MethodInfo m = Messages.Find(c.GetType(), methodName);
                if (m == null) continue;
                found = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// This stub matches the plain object name only. Unity's Find also accepts a
        /// slash-separated path such as a parent name followed by a child name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in EngineLoop.Roots.ToArray())
                foreach (Transform t in root.transform.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy && t.name == name) return t.gameObject;
            return null;
        }
    }

    public partial class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        internal virtual void Attach(GameObject go) { _gameObject = go; }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour mb && mb._awoken)
                {
                    if (value) EngineLoop.Call(mb, "OnEnable");
                    else EngineLoop.Call(mb, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _enabledCalled;
        [NonSerialized] internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            _coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.ToArray()) if (c.Routine == routine) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time));
        }

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Messages.Find(GetType(), methodName)?.Invoke(this, null);
        }

        /// <summary>
        /// Here every coroutine of the behaviour stops, not only those started by Invoke. Unity's
        /// CancelInvoke leaves coroutines running and StopAllCoroutines leaves Invoke calls
        /// pending.
        /// </summary>
        public void CancelInvoke() { StopAllCoroutines(); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Finds Unity's message methods (Awake, Update, OnApplicationPause...) by name.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue((type, name), out MethodInfo found)) return found;
                MethodInfo m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
                    }
                }
                _cache[(type, name)] = m;
                return m;
            }
        }
    }
}
