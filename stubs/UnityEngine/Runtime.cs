// Stand-in for the Unity 4 engine's runtime services: Time, Application, Debug, Input, Screen, PlayerPrefs,
// Resources and the yield instructions. The host (example/ or a test) drives them through Engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Never reset on level load here, unlike Unity, where it counts from the last level load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// No smoothing here: this is the raw deltaTime, where Unity averages over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Advances by the host's dt, not by wall-clock time as in Unity.
            realtimeSinceStartup += dt;
            // Not capped by maximumDeltaTime, which Unity applies to deltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { deltaTime = time = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static string s_persistentDataPath = ".", s_dataPath = ".";
        static LogCallback s_logCallback;
        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string dataPath { get { return s_dataPath; } }
        public static string temporaryCachePath { get { return s_persistentDataPath + "/cache"; } }
        public static string streamingAssetsPath { get { return s_dataPath + "/StreamingAssets"; } }
        /// <summary>
        /// These are fixed values whatever machine runs the host; Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static int loadedLevel { get; internal set; }
        /// <summary>
        /// Unity gives the scene's own name; here the name is built from the level index.
        /// </summary>
        public static string loadedLevelName { get { return "scene" + loadedLevel; } }
        public static string unityVersion { get { return "4.6.0f3"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        /// <summary>Set when the game asked to quit; the host stops then.</summary>
        public static bool QuitRequested { get; private set; }
        public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void LoadLevel(int level) { Engine.RequestLevel(level); }
        public static AsyncOperation LoadLevelAsync(int level) { Engine.RequestLevel(level); return new AsyncOperation(); }
        public static void RegisterLogCallback(LogCallback cb) { s_logCallback = cb; }
        public static void RegisterLogCallbackThreaded(LogCallback cb) { s_logCallback = cb; }
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        internal static void ResetState() { s_logCallback = null; QuitRequested = false; targetFrameRate = 0; loadedLevel = 0; }
        internal static void Log(string text, string stack, LogType type) { LogCallback cb = s_logCallback; if (cb != null) cb(text, stack, type); }
    }

    public static class Debug
    {
        /// <summary>Where the game's log goes (stdout by default; a test may collect it).</summary>
        public static Action<string> Output = Console.WriteLine;
        public static bool isDebugBuild { get { return true; } }
        static void Write(object message, LogType type, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            Output((type == LogType.Log ? "" : type + ": ") + text);
            Application.Log(text, stack ?? "", type);
        }
        public static void Log(object message) { Write(message, LogType.Log, null); }
        public static void Log(object message, Object context) { Write(message, LogType.Log, null); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning, null); }
        public static void LogError(object message) { Write(message, LogType.Error, null); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error, null); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception, e.StackTrace); }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void Break() { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// Fixed here; Unity reports the display's real density.
        /// </summary>
        public static float dpi { get { return 160f; } }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    /// <summary>Keys kept in a file under persistentDataPath, as the device keeps them between starts.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values = new Dictionary<string, string>();
        internal static bool s_loaded;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_loaded) return s_values;
                s_loaded = true;
                s_values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string l in File.ReadAllLines(FilePath)) { int i = l.IndexOf('='); if (i > 0) s_values[Uri.UnescapeDataString(l.Substring(0, i))] = Uri.UnescapeDataString(l.Substring(i + 1)); }
                return s_values;
            }
        }
        public static bool HasKey(string k) { return Values.ContainsKey(k); }
        public static string GetString(string k, string d = "") { string v; return Values.TryGetValue(k, out v) ? v : d; }
        public static int GetInt(string k, int d = 0) { string v; int r; return Values.TryGetValue(k, out v) && int.TryParse(v, out r) ? r : d; }
        public static float GetFloat(string k, float d = 0) { string v; float r; return Values.TryGetValue(k, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : d; }
        /// <summary>
        /// Each change is written to disk at once; Unity writes on Save or on quit.
        /// </summary>
        public static void SetString(string k, string v) { Values[k] = v; Save(); }
        public static void SetInt(string k, int v) { Values[k] = v.ToString(); Save(); }
        public static void SetFloat(string k, float v) { Values[k] = v.ToString(System.Globalization.CultureInfo.InvariantCulture); Save(); }
        public static void DeleteKey(string k) { Values.Remove(k); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            GameObject go = Engine.LoadPrefab(path);
            if (go == null) { Debug.LogWarning("Resources.Load: no " + path + " in the Resources index"); return null; }
            if (type == typeof(Object) || type == typeof(GameObject)) return go;
            if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            // textures, clips, atlases...: blank placeholders named after the path
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            return o;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object o) { }
    }

    public class YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always reports done at full progress; Unity reports real progress until the operation
        /// ends.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public bool allowSceneActivation { get; set; } = true;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
