// Stand-in for Unity 4's device queries and asset bundles: SystemInfo (answered from this machine), Handheld,
// Gyroscope, AssetBundle (a bundle whose Load falls back to the Resources index) and EventSystems.EventSystem.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>A stable id for this machine: a hash of its name and user, as hex.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (SHA1 sha = SHA1.Create())
                {
                    byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
                }
            }
        }
        public static string deviceModel { get { return "Stand-in " + Environment.OSVersion.Platform; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int graphicsMemorySize { get { return 256; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsVibration { get { return true; } }
    }

    public static class Handheld
    {
        /// <summary>How many times Vibrate was called (not a Unity member).</summary>
        public static int VibrateCount { get; private set; }
        public static void Vibrate() { VibrateCount++; }
        public static bool PlayFullScreenMovie(string path) { return true; }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static bool use32BitDisplayBuffer { get; set; } = true;
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0, -1, 0); } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public float updateInterval { get; set; } = 0.0167f;
    }

    /// <summary>No bundles are built here: a bundle's Load gives the Resources entry of the same path.</summary>
    public sealed class AssetBundle : Object
    {
        public Object mainAsset { get { return null; } }
        public static AssetBundle CreateFromFile(string path) { return new AssetBundle { name = path }; }
        public static AssetBundle CreateFromMemoryImmediate(byte[] data) { return new AssetBundle(); }
        public Object Load(string name) { return Resources.Load(name); }
        public Object Load(string name, Type type) { return Resources.Load(name, type); }
        public T LoadAsset<T>(string name) where T : Object { return Resources.Load<T>(name); }
        public bool Contains(string name) { return Engine.HasResource(name); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class TextAsset : Object
    {
        public TextAsset() { text = ""; }
        public string text { get; set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text ?? ""); } }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>uGUI's event system: the game never drives uGUI, so nothing is ever selected.</summary>
    public class EventSystem : UnityEngine.MonoBehaviour
    {
        static EventSystem s_current;
        public static EventSystem current
        {
            get { if (s_current == null) s_current = new EventSystem(); return s_current; }
            set { s_current = value; }
        }
        public UnityEngine.GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(UnityEngine.GameObject go) { currentSelectedGameObject = go; }
    }
}
