/*
 * Stand-in for the Unity engine (host program, not rebuilt): plain objects that hold the state the
 * project's code sets, with only the members it calls. Nothing is rendered or played.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public HideFlags hideFlags;
        /// <summary>
        /// Destroy acts at once and only removes a GameObject from All, whereas Unity waits to the
        /// end of the frame and also tears down the object's components.
        /// </summary>
        public static void Destroy(Object obj) { (obj as GameObject)?.Destroyed(); }
        public static void Destroy(Object obj, float t) => Destroy(obj);
        public static void DestroyImmediate(Object obj) => Destroy(obj);
        public static void DontDestroyOnLoad(Object obj) { }
        public static T FindObjectOfType<T>() where T : Object => GameObject.All.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        /// <summary>
        /// This is only a null test, whereas in Unity a destroyed object also tests false.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => this.gameObject?.transform;
        public T GetComponent<T>() where T : Component => this.gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent;
        /// <summary>
        /// Rotation and parents are left out: the matrix is this transform's own scale and
        /// position, whereas Unity's composes the whole hierarchy.
        /// </summary>
        public Matrix4x4 localToWorldMatrix => new Matrix4x4 { m00 = localScale.x, m11 = localScale.y, m22 = localScale.z, m03 = position.x, m13 = position.y, m23 = position.z, m33 = 1 };
        public Vector3 TransformPoint(float x, float y, float z) => new Vector3(position.x + x * localScale.x, position.y + y * localScale.y, position.z + z * localScale.z);
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Finds a descendant by a slash-separated path of names, as the scene hierarchy holds them.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>Life-cycle messages (Awake, Start, Update, ...) are sent by the host through SendMessage, as Unity does.</summary>
    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            // The routine runs to its end before StartCoroutine returns, each yield passing at
            // once, whereas Unity spreads it over frames.
            while (routine.MoveNext()) { }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            this.transform = new Transform { gameObject = this };
            All.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this, name = this.name };
            this.components.Add(c);
            this.SendTo(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component => this.components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only the flag changes here; no OnEnable or OnDisable is sent, as Unity would send them.
        /// </summary>
        public void SetActive(bool value) => this.activeSelf = value;

        public static GameObject Find(string name) => All.FirstOrDefault(g => g.name == name);

        internal void Destroyed() => All.Remove(this);

        /// <summary>Calls a message method (public or private) on every component that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in this.components.ToArray())
            {
                // A component lacking the method is skipped, whereas Unity by default logs that
                // the message has no receiver; here an argument that is neither a bool nor a
                // string throws.
                this.SendTo(c, methodName, value);
            }
        }

        private void SendTo(Component c, string methodName, object value = null)
        {
            var m = c.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m == null) return;
            // A message is called through a typed delegate, so no reflection frame (which may
            // have no declaring type) lies between the host and the component.
            if (m.GetParameters().Length == 0) ((Action)m.CreateDelegate(typeof(Action), c))();
            else if (value is bool b) ((Action<bool>)m.CreateDelegate(typeof(Action<bool>), c))(b);
            else ((Action<string>)m.CreateDelegate(typeof(Action<string>), c))((string)value);
        }
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxPlayer, Android, IPhonePlayer }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum StackTraceLogType { None, ScriptOnly, Full }

    public static class Application
    {
        /// <summary>The folder the host runs from; StreamingAssets and Resources lie in its Assets folder.</summary>
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "etmodel-persistent");
        public static string version = "1.0.0";
        public static string absoluteURL = "";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static int targetFrameRate;
        public static bool isQuit;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) => OpenedUrls.Add(url);
        public static void Quit() => isQuit = true;
        public static StackTraceLogType GetStackTraceLogType(LogType type) => StackTraceLogType.ScriptOnly;
        public static event Action<string, string, LogType> logMessageReceived;
        internal static void Report(string msg, LogType type) => logMessageReceived?.Invoke(msg, "", type);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogAssertion(object message, Object context) => Write(LogType.Assert, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e);

        private static void Write(LogType type, object message)
        {
            Console.WriteLine($"[{type}] {message}");
            Application.Report(message?.ToString(), type);
        }
    }

    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time => (float)Clock.Elapsed.TotalSeconds;
        /// <summary>
        /// Both read one wall-clock stopwatch, so time moves within a frame, whereas Unity's time
        /// is fixed for each frame.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static float deltaTime = 1f / 60;
        public static int frameCount;
    }

    public static class QualitySettings { public static int vSyncCount; }
    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width = 750;
        public static int height = 1334;
        public static int sleepTimeout;
    }

    public static class Input
    {
        public static bool multiTouchEnabled;
        public static LocationService location = new LocationService();
    }

    public class LocationService
    {
        public bool isEnabledByUser;
    }

    public static class SystemInfo
    {
        public static float batteryLevel = 1f;
        public static string deviceUniqueIdentifier = Environment.MachineName;
        public static string deviceModel = "host";
        public static string operatingSystem = Environment.OSVersion.ToString();
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    /// <summary>Key/value settings kept in memory for the process, as the player keeps them between runs.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        /// <summary>
        /// A key stored with another setter throws on the cast here, whereas Unity returns the
        /// default.
        /// </summary>
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out object v) ? (int)v : def;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static float GetFloat(string key, float def = 0) => Values.TryGetValue(key, out object v) ? (float)v : def;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out object v) ? (string)v : def;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() { }
    }

    /// <summary>Public fields to JSON and back, as Unity's serializer does.</summary>
    public static class JsonUtility
    {
        private static readonly System.Text.Json.JsonSerializerOptions Options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also writes public properties and skips private fields marked
        /// SerializeField, whereas Unity's serializer writes serialized fields only.
        /// </summary>
        public static string ToJson(object obj) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, Options);
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(this.bytes);
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    /// <summary>Resources.Load reads files below Assets/Resources by name without extension.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Any T but TextAsset yields null, since every file found is read as a TextAsset.
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) } as T;
        }

        public static void UnloadAsset(Object asset) { }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => this.listeners.Add(call);
        public void RemoveAllListeners() => this.listeners.Clear();
        public void Invoke() { foreach (Action a in this.listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }
}
