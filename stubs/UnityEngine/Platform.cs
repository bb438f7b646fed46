// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// The platform: Application, Time, Input (what the host holds), Screen, SystemInfo, Debug, PlayerPrefs,
// Resources, TextAsset, AssetBundle, and the Android, social and web types the code names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// The running program: a Linux player, not the editor, that fails the purchase check.
    /// </summary>
    public static class Application
    {
        private static string s_dataDir;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string unityVersion
        {
            get { return "5.6.0f3"; }
        }

        /// <summary>The stand-in passes no purchase check: the check is available and fails.</summary>
        public static bool genuineCheckAvailable
        {
            get { return true; }
        }

        public static bool genuine
        {
            get { return false; }
        }

        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static event LogCallback logMessageReceived;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        /// <summary>The folder named by GAME_DATA_DIR (default: a folder under the system temp
        /// folder), read when first needed and again after EngineLoop.Reset.</summary>
        internal static string DataDir
        {
            get
            {
                if (s_dataDir == null)
                {
                    string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    s_dataDir = string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "game-data") : dir;
                    Directory.CreateDirectory(s_dataDir);
                }
                return s_dataDir;
            }
        }

        internal static void ClearData()
        {
            s_dataDir = null;
            logMessageReceived = null;
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(DataDir, "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName
        {
            get { return EngineLoop.s_loadedLevelName; }
        }

        public static bool isLoadingLevel
        {
            get { return EngineLoop.IsLoading; }
        }

        /// <summary>Loads the scene at the end of the frame, through the builder the host registered.</summary>
        public static void LoadLevel(string name)
        {
            EngineLoop.RequestLoad(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            EngineLoop.RequestLoad(name, true);
        }

        /// <summary>Sets EngineLoop.QuitRequested; the program does not exit.</summary>
        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    /// <summary>
    /// Game time: each EngineLoop frame lasts a fixed 1/30 s, scaled by timeScale.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float deltaTime
        {
            get { return EngineLoop.FrameTime * EngineLoop.s_timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineLoop.FrameTime; }
        }

        public static float time
        {
            get { return EngineLoop.s_time; }
        }

        public static int frameCount
        {
            get { return EngineLoop.s_frameCount; }
        }

        public static float timeScale
        {
            get { return EngineLoop.s_timeScale; }
            set { EngineLoop.s_timeScale = Math.Max(0f, value); }
        }

        /// <summary>Real wall time since the program started.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_clock.Elapsed.TotalSeconds; }
        }
    }

    /// <summary>
    /// The input the host holds through EngineLoop: keys (a pad's buttons are keys from
    /// JoystickButton0 on), mouse buttons and axes for a frame, and the connected joysticks'
    /// names. No touches.
    /// </summary>
    public static class Input
    {
        internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_keysBefore = new HashSet<KeyCode>();
        internal static HashSet<int> s_buttons = new HashSet<int>();
        internal static HashSet<int> s_buttonsBefore = new HashSet<int>();
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static string[] s_joystickNames = new string[0];

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static bool touchSupported
        {
            get { return false; }
        }

        public static Touch GetTouch(int index)
        {
            throw new UnityException("Index out of bounds.");
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        /// <summary>True in the first frame the key is held.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.Contains(key) && !s_keysBefore.Contains(key);
        }

        /// <summary>True in the first frame after the key was let go.</summary>
        public static bool GetKeyUp(KeyCode key)
        {
            return !s_keys.Contains(key) && s_keysBefore.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_buttons.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_buttons.Contains(button) && !s_buttonsBefore.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !s_buttons.Contains(button) && s_buttonsBefore.Contains(button);
        }

        /// <summary>The named axis (-1 to 1); 0 when the host holds it nowhere.</summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static string[] GetJoystickNames()
        {
            return (string[])s_joystickNames.Clone();
        }

        /// <summary>At the end of a frame: what was held becomes what was held before, and the
        /// host holds nothing until it says so again.</summary>
        internal static void EndFrame()
        {
            HashSet<KeyCode> keys = s_keysBefore;
            s_keysBefore = s_keys;
            s_keys = keys;
            s_keys.Clear();
            HashSet<int> buttons = s_buttonsBefore;
            s_buttonsBefore = s_buttons;
            s_buttons = buttons;
            s_buttons.Clear();
            s_axes.Clear();
        }

        internal static void Clear()
        {
            s_keys.Clear();
            s_keysBefore.Clear();
            s_buttons.Clear();
            s_buttonsBefore.Clear();
            s_axes.Clear();
            s_joystickNames = new string[0];
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330
    }

    /// <summary>
    /// A fixed 1280x720 screen.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return "headless-" + Environment.MachineName; }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }

        public static bool supportsRenderTextures
        {
            get { return true; }
        }

        public static bool supportsShadows
        {
            get { return true; }
        }
    }

    public static class TouchScreenKeyboard
    {
        public static bool visible
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The log: writes to the console and raises Application.logMessageReceived.
    /// </summary>
    public static class Debug
    {
        private static readonly object s_lock = new object();

        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Write(message, LogType.Log, "");
        }

        public static void Log(object message, Object context)
        {
            Write(message, LogType.Log, "");
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning, "");
        }

        public static void LogWarning(object message, Object context)
        {
            Write(message, LogType.Warning, "");
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error, "");
        }

        public static void LogError(object message, Object context)
        {
            Write(message, LogType.Error, "");
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        private static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_lock)
            {
                Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Saved preferences, kept in the file PlayerPrefs.txt in the data folder (GAME_DATA_DIR).
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.DataDir, "PlayerPrefs.txt"); }
        }

        /// <summary>The values, read from the file when first needed. One line per key:
        /// type letter, key and value, separated by tabs and escaped.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Uri.UnescapeDataString(parts[1]), value = Uri.UnescapeDataString(parts[2]);
                            if (parts[0] == "i")
                            {
                                s_values[key] = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                s_values[key] = value;
                            }
                        }
                    }
                }
                return s_values;
            }
        }

        internal static void Clear()
        {
            s_values = null;
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : "s";
                string value = Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    /// <summary>
    /// Text or bytes loaded from Resources or a bundle.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }
    }

    /// <summary>
    /// Assets under the Resources folder beside the program. Text files (.xml, .txt, .json,
    /// .bytes) load as TextAssets; art that is not there (prefabs, textures, materials, sounds)
    /// loads as a blank placeholder. A prefab is an asset: it gets no messages until
    /// Instantiate copies it into the scene.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] s_textExtensions = { ".xml", ".txt", ".json", ".bytes" };
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static void Clear()
        {
            s_cache.Clear();
        }

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object found;
            if (s_cache.TryGetValue(key, out found) && found != null)
            {
                return found;
            }
            found = LoadText(path);
            if (found == null || !systemTypeInstance.IsInstanceOfType(found))
            {
                found = systemTypeInstance == typeof(TextAsset) ? null : Placeholder(Path.GetFileName(path), systemTypeInstance);
            }
            if (found != null)
            {
                s_cache[key] = found;
            }
            return found;
        }

        private static TextAsset LoadText(string path)
        {
            foreach (string extension in s_textExtensions)
            {
                string file = Path.Combine(Root, path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                }
            }
            return null;
        }

        /// <summary>A blank asset of the type: a prefab (an empty object not in the scene, with
        /// the component if one was asked for), or an empty texture, material, sound...</summary>
        internal static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = new GameObject(name, false);
                if (type == typeof(Object) || type == typeof(GameObject))
                {
                    return prefab;
                }
                return type == typeof(Transform) ? prefab.transform : Serialization.AddComponent(prefab, type, 0);
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_cache))
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    s_cache.Remove(pair.Key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_isDone = true };
        }

        /// <summary>Every object of the type: loaded assets, and scene objects active or not.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Object asset in s_cache.Values)
            {
                if (type.IsInstanceOfType(asset) && !found.Contains(asset))
                {
                    found.Add(asset);
                }
            }
            foreach (GameObject go in EngineLoop.s_objects)
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// A downloaded bundle. The stand-in opens any bytes as an empty bundle: an asset loaded
    /// from it is a blank placeholder (a manifest an empty text).
    /// </summary>
    public class AssetBundle : Object
    {
        public bool isStreamedSceneAssetBundle
        {
            get { return false; }
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return binary == null ? null : new AssetBundle();
        }

        public Object LoadAsset(string name)
        {
            if (name.StartsWith("Manifest-"))
            {
                return new TextAsset(name, new byte[0]);
            }
            return Resources.Placeholder(name, typeof(GameObject));
        }

        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    /// <summary>
    /// Form fields for a web request. The game adds none, so a form post sends an empty body.
    /// </summary>
    public class WWWForm
    {
        public byte[] data
        {
            get { return new byte[0]; }
        }
    }

    /// <summary>
    /// A Java object on Android. There is no Java here: calls do nothing and return defaults, and
    /// a Java object asked for is another such blank object.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Blank<T>();
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return Blank<T>();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Blank<T>();
        }

        private static T Blank<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>
    /// The platform's social service: no user is signed in and no report succeeds.
    /// </summary>
    public static class Social
    {
        private static readonly LocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }
}
