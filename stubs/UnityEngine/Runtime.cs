// Stand-in for Unity's player loop and runtime services: frames with a fixed time step (1/60 s),
// coroutines, Time, Application, Screen, Input (fed by the host), Debug, PlayerPrefs (a file under
// persistentDataPath) and scenes. Settings are environment variables (see README.md):
// UNITY_PERSISTENT_DATA_PATH, UNITY_RESOURCES, UNITY_STREAMING_ASSETS, UNITY_PLATFORM (Editor|Android),
// UNITY_SYSTEM_LANGUAGE, UNITY_SCREEN (720x1280), UNITY_SCENE (Main).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>The player loop the host drives: one Frame() call is one frame.</summary>
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        private static readonly List<Action> _pending = new List<Action>();
        internal static readonly List<Action> EndOfFrame = new List<Action>();

        /// <summary>Runs every frame after the Update calls (tweens, list views, plug-ins).</summary>
        internal static event Action Updated;

        /// <summary>Set by Application.Quit; the host stops its loop when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        public static int FrameCount { get; private set; }

        /// <summary>Root objects of the scene, in creation order.</summary>
        public static IReadOnlyList<GameObject> RootObjects { get { return Roots.ToArray(); } }

        /// <summary>Runs an action at the start of the next frame (plug-in callbacks, device replies).</summary>
        public static void Post(Action action) { lock (_pending) _pending.Add(action); }

        /// <summary>
        /// A frame here runs only posted actions, Start, Update, yield coroutines, LateUpdate,
        /// end-of-frame coroutines and destruction. Unlike Unity there is no FixedUpdate or OnGUI
        /// call and nothing is rendered.
        /// </summary>
        public static void Frame()
        {
            Action[] pending;
            lock (_pending) { pending = _pending.ToArray(); _pending.Clear(); }
            foreach (Action a in pending) Guard(a);

            MonoBehaviour[] all = _behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.IsAlive && !mb._started && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in all)
                if (mb.IsAlive && mb._started && mb.isActiveAndEnabled) Call(mb, "Update");
            Updated?.Invoke();
            foreach (MonoBehaviour mb in all)
                if (mb.IsAlive && mb._started) StepCoroutines(mb, c => c.WaitsForUpdate);
            foreach (MonoBehaviour mb in all)
                if (mb.IsAlive && mb._started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (mb.IsAlive) StepCoroutines(mb, c => c.WaitsForEndOfFrame);
            Action[] end = EndOfFrame.ToArray();
            EndOfFrame.Clear();
            foreach (Action a in end) Guard(a);
            ProcessDestroyQueue();

            Input.EndFrame();
            FrameCount++;
            Time.Advance(FrameTime);
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameTime)); }

        /// <summary>Sends a message (OnApplicationPause, OnApplicationQuit...) to every live behaviour.</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (mb.IsAlive && mb.gameObject.activeInHierarchy) Call(mb, message, arg);
        }

        private static void StepCoroutines(MonoBehaviour mb, Func<Coroutine, bool> ready)
        {
            if (!mb.gameObject.activeInHierarchy) return;
            foreach (Coroutine c in mb._coroutines.ToArray())
                if (!c.Done && ready(c)) c.Step();
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Call(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) Awaken(mb);
        }

        private static void Awaken(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                _behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.IsAlive && mb.enabled && !mb._enabledCalled && mb.gameObject.activeInHierarchy)
            {
                mb._enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
            {
                if (!t.gameObject._activeSelf && t.gameObject != go) continue;
                if (active && !t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                    if (active) Awaken(mb);
                    else if (mb._enabledCalled)
                    {
                        mb._enabledCalled = false;
                        mb.StopAllCoroutines();
                        Call(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float time) { _destroyQueue.Add((obj, time)); }

        private static void ProcessDestroyQueue()
        {
            float now = Time.time + 1e-4f;
            foreach (var item in _destroyQueue.ToArray())
            {
                if (item.time > now) continue;
                _destroyQueue.Remove(item);
                DestroyNow(item.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                Transform[] all = go.transform.SelfAndDescendants().ToArray();
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject._components.ToArray()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
                Roots.Remove(go);
                foreach (Transform t in all) t.gameObject._destroyed = true;
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform is silently ignored here. Unity refuses it too but logs
                // an error saying that destroying the transform component is not allowed.
                if (comp is Transform) return;
                DestroyComponent(comp);
                comp.gameObject._components.Remove(comp);
            }
            else obj._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb._enabledCalled) { mb._enabledCalled = false; Call(mb, "OnDisable"); }
                mb.StopAllCoroutines();
                if (mb._awoken) Call(mb, "OnDestroy");
                _behaviours.Remove(mb);
            }
            c._destroyed = true;
        }

        /// <summary>Application.Quit: OnApplicationQuit to every behaviour, then the host ends.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Broadcast("OnApplicationQuit", null);
        }

        /// <summary>Destroys every object not kept with DontDestroyOnLoad (a scene change).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject root in Roots.ToArray())
                if (!root._dontDestroy) DestroyNow(root);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _done;
        public virtual bool isDone { get { return _done; } }
        /// <summary>
        /// Progress jumps from 0 to 1 in this stub. Unity reports intermediate values while a load
        /// runs.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Nothing here reads this flag, so a scene load finishes even when it is false. Unity
        /// holds such a load at 0.9 progress until the flag is set.
        /// </summary>
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            _done = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingOn;
        private float _resumeAt;
        internal readonly IEnumerator Routine;
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            Routine = routine;
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame { get { return _waitingOn is WaitForEndOfFrame; } }

        internal bool WaitsForUpdate
        {
            get
            {
                if (_waitingOn is WaitForEndOfFrame) return false;
                if (_waitingOn is WaitForSeconds) return Time.time + 1e-4f >= _resumeAt;
                if (_waitingOn is Coroutine co) return co.Done;
                if (_waitingOn is AsyncOperation op) return op.isDone;
                if (_waitingOn is CustomYieldInstruction cy) return !cy.keepWaiting;
                return true;
            }
        }

        internal void Stop()
        {
            Done = true;
            _owner._coroutines.Remove(this);
        }

        internal void Step()
        {
            _waitingOn = null;
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    _stack.Push(nested);
                    continue;
                }
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                if (y is AsyncOperation op && op.isDone) continue;
                if (y is Coroutine co && co.Done) continue;
                if (y is WaitForSeconds ws) _resumeAt = Time.time + ws.seconds;
                _waitingOn = y;
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        /// <summary>
        /// Both deltas are always one fixed step of 1/60 s. timeScale below is stored but never
        /// applied here, whereas Unity's deltaTime is the real frame duration scaled by timeScale.
        /// </summary>
        public static float deltaTime { get { return EngineLoop.FrameTime; } }
        public static float unscaledDeltaTime { get { return EngineLoop.FrameTime; } }
        public static float unscaledTime { get { return time; } }
        /// <summary>
        /// Real time is game time in this stub, so it advances only when Frame runs.
        /// WaitForSecondsRealtime therefore counts frames, unlike Unity's wall-clock value.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        /// <summary>
        /// This is never reset on a scene load here. Unity restarts it from zero when a level
        /// loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get { return EngineLoop.FrameCount; } }
        public static float timeScale = 1f;
        internal static void Advance(float dt) { time += dt; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string msg, string stack, LogType type) { logMessageReceived?.Invoke(msg, stack, type); }

        private static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static bool isEditor { get { return platform == RuntimePlatform.LinuxEditor; } }

        public static RuntimePlatform platform
        {
            get { return Setting("UNITY_PLATFORM", "Editor") == "Android" ? RuntimePlatform.Android : RuntimePlatform.LinuxEditor; }
        }

        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android; } }

        public static string persistentDataPath
        {
            get
            {
                string p = Setting("UNITY_PERSISTENT_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "persistent"));
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Setting("UNITY_STREAMING_ASSETS", Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); } }
        internal static string resourcesPath { get { return Setting("UNITY_RESOURCES", Path.Combine(AppContext.BaseDirectory, "Resources")); } }

        public static SystemLanguage systemLanguage
        {
            get { return Enum.TryParse(Setting("UNITY_SYSTEM_LANGUAGE", "English"), out SystemLanguage l) ? l : SystemLanguage.English; }
        }

        /// <summary>
        /// Identifier, version, engine version and product name are fixed strings in this stub.
        /// Unity reads them from the build's player settings.
        /// </summary>
        public static string identifier { get { return "com.pixel.colorbynumber"; } }
        public static string version { get { return "1.0.0"; } }
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static string productName { get { return "Pixel Color"; } }
        /// <summary>
        /// Always reports a local network here. Unity reports the device's actual connection,
        /// including NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }

        /// <summary>URLs the game asked to open, newest last (no browser here).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit() { EngineLoop.Quit(); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private static int Dim(int i)
        {
            string[] wh = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? "720x1280").Split('x');
            return int.Parse(wh[i]);
        }

        public static int width { get { return Dim(0); } }
        public static int height { get { return Dim(1); } }
        /// <summary>
        /// A fixed density of 320 in this stub. Unity reports the device's own value, or 0 when
        /// unknown.
        /// </summary>
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>Unity's Input; the host feeds it keys, touches and the mouse for the coming frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static Touch[] _touches = new Touch[0];
        private static readonly bool[] _button = new bool[3], _buttonDown = new bool[3], _buttonUp = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
        public static Touch[] touches { get { return _touches; } }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        /// <summary>
        /// Here GetKey is the same as GetKeyDown, true only in the frame the key was fed. Unity's
        /// GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return _keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return _button[button]; }
        public static bool GetMouseButtonDown(int button) { return _buttonDown[button]; }
        public static bool GetMouseButtonUp(int button) { return _buttonUp[button]; }
        /// <summary>
        /// Every axis reads 0 in this stub. Unity returns values from the input manager's axes.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>Host: a key pressed in the coming frame.</summary>
        public static void FeedKeyDown(KeyCode key) { _keysDown.Add(key); }

        /// <summary>Host: the touches of the coming frame.</summary>
        public static void FeedTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }

        /// <summary>Host: the mouse of the coming frame.</summary>
        public static void FeedMouse(Vector2 position, bool held, bool down, bool up)
        {
            mousePosition = position;
            _button[0] = held;
            _buttonDown[0] = down;
            _buttonUp[0] = up;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _buttonDown[0] = _buttonUp[0] = false;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        /// <summary>Every line logged, for the host and tests.</summary>
        public static event Action<LogType, string> Logged;

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.Out.WriteLine(prefix + text);
            Console.Out.Flush();
            Logged?.Invoke(type, text);
            Application.RaiseLog(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.ToString()); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
    }

    /// <summary>Unity's PlayerPrefs, kept as JSON in playerprefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(_loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Each set writes the whole file at once here. Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
        public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() { return name != null; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        private static string _active = Environment.GetEnvironmentVariable("UNITY_SCENE") ?? "Main";

        /// <summary>The host's part: builds a scene's objects by name.</summary>
        public static Action<string> SceneBuilder;

        public static Scene GetActiveScene() { return new Scene { name = _active }; }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

        public static void LoadScene(string name, LoadSceneMode mode)
        {
            // This stub unloads and builds the scene at once, inside the call. Unity's LoadScene
            // completes in the next frame.
            if (mode == LoadSceneMode.Single) EngineLoop.UnloadScene();
            _active = name;
            SceneBuilder?.Invoke(name);
        }

        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.Post(() => { LoadScene(name, mode); op.Finish(); });
            return op;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>One persistent listener set in a prefab: a method called on a component.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;

        internal void Invoke(object[] dynamicArgs)
        {
            if (target == null) return;
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(mi => mi.Name == methodName && mi.GetParameters().Length == (argument != null ? 1 : dynamicArgs.Length));
            if (m == null)
            {
                Debug.LogError("Persistent call " + target.GetType().Name + "." + methodName + " not found");
                return;
            }
            object[] args = argument != null ? new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType) } : dynamicArgs;
            try { m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(args);
        }

        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return persistentCalls[index].methodName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in _listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg0);
        }
    }
}
