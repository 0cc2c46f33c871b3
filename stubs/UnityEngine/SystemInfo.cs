// Stand-in for Unity 4's device queries and asset bundles: SystemInfo (answered from this machine), AssetBundle
// (a bundle whose Load falls back to the Resources index) and EventSystems.EventSystem.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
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
    }

    /// <summary>No bundles are built here: a bundle's Load gives the Resources entry of the same path.</summary>
    public sealed class AssetBundle : Object
    {
        public Object Load(string name) { return Resources.Load(name); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>uGUI's event system: only holds the selected object, which the NGUI stand-in sets on a click.</summary>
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
