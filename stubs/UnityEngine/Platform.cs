// Stand-in for Unity's platform services: Input, Screen, Application, Time, Camera, Debug, PlayerPrefs, Resources, Social and the Android bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>The host sets the pointer and presses keys (PlayerLoop.PressKey); a key is down for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get { return "com.example.blockpuzzle"; } }

        /// <summary>A Data folder next to the build; it is created when first asked for.</summary>
        public static string dataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Data")).FullName; }
        }

        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            PlayerLoop.quitRequested = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get { return PlayerLoop.FixedStep; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>An orthographic camera; screen (0,0) is the bottom left of the 1080x1920 screen.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                c.y + (position.y / Screen.height * 2f - 1f) * halfHeight, c.z + position.z);
        }
    }

    /// <summary>
    /// Kept in a JSON file named by the PLAYERPREFS_FILE environment variable (PlayerPrefs.json next to the build
    /// when it is unset). The file is read at start and written on Save. As in Unity, a call from a thread other than
    /// the player loop's throws.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json") : path;
            }
        }

        internal static void Reload()
        {
            lock (gate)
            {
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    foreach (JsonProperty p in doc.RootElement.GetProperty("int").EnumerateObject()) values[p.Name] = p.Value.GetInt32();
                    foreach (JsonProperty p in doc.RootElement.GetProperty("string").EnumerateObject()) values[p.Name] = p.Value.GetString();
                }
            }
        }

        static void MainThreadOnly(string method)
        {
            if (PlayerLoop.mainThread != null && PlayerLoop.mainThread != System.Threading.Thread.CurrentThread)
                throw new UnityException(method + " can only be called from the main thread.");
        }

        static T Get<T>(string key, T defaultValue)
        {
            MainThreadOnly("Get" + typeof(T).Name);
            lock (gate)
            {
                if (values == null) Reload();
                object v;
                return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }

        static void Set(string key, object value)
        {
            MainThreadOnly("Set" + value.GetType().Name);
            lock (gate)
            {
                if (values == null) Reload();
                values[key] = value;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            lock (gate) values = new Dictionary<string, object>();
        }

        public static void Save()
        {
            MainThreadOnly("Save");
            lock (gate)
            {
                if (values == null) Reload();
                var doc = new
                {
                    @int = values.Where(p => p.Value is int).ToDictionary(p => p.Key, p => (int)p.Value),
                    @string = values.Where(p => p.Value is string).ToDictionary(p => p.Key, p => (string)p.Value)
                };
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(dir);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }

    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    /// <summary>Reads the game's resource files, copied next to the build into Resources/ from Assets/Resources/.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Load<TextAsset>(path); }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }

    /// <summary>Without an active platform (GooglePlayGames' Activate sets one), sign-in and score posts fail.</summary>
    public static class Social
    {
        internal static ISocialPlatform Active;

        class NoUser : ILocalUser
        {
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("[Social] sign-in asked with no platform active: failed");
                callback(false);
            }
        }

        public static ILocalUser localUser { get { return Active == null ? new NoUser() : Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Active != null)
            {
                Active.ReportScore(score, board, callback);
                return;
            }
            Debug.Log("[Social] score " + score + " for " + board + " not posted: no platform active");
            callback(false);
        }
    }

    /// <summary>
    /// The Android bridge: records what the game asks of Java objects and logs it. An intent keeps its action, type
    /// and extras and is logged when an activity starts it; other calls are logged as they are made.
    /// </summary>
    public class AndroidJavaObject
    {
        static readonly Dictionary<string, string> Constants = new Dictionary<string, string>
        {
            { "android.content.Intent.ACTION_SEND", "android.intent.action.SEND" },
            { "android.content.Intent.EXTRA_SUBJECT", "android.intent.extra.SUBJECT" },
            { "android.content.Intent.EXTRA_TEXT", "android.intent.extra.TEXT" }
        };

        protected readonly string className;
        string action, type;
        readonly List<string> extras = new List<string>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            string value;
            return (T)(object)(Constants.TryGetValue(className + "." + fieldName, out value) ? value : className + "." + fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "setAction": action = (string)args[0]; return (T)(object)this;
                case "setType": type = (string)args[0]; return (T)(object)this;
                case "putExtra": extras.Add(args[0] + "=\"" + args[1] + "\""); return (T)(object)this;
                case "getSystemService": return (T)(object)new AndroidJavaObject("service:" + args[0]);
            }
            Call(methodName, args);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidJavaObject intent = args.Length > 0 ? args[0] as AndroidJavaObject : null;
            if (methodName == "startActivity" && intent != null)
            {
                Debug.Log("[Android] startActivity: action " + intent.action + ", type " + intent.type + ", extras " + string.Join(", ", intent.extras));
                return;
            }
            Debug.Log("[Android] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
