// Stand-in for the Umeng Unity analytics SDK (Umeng.Analytics, Umeng.GA): every call is recorded and printed with
// Debug.Log; nothing is sent. GetDeviceInfo answers from this machine (its network card's MAC, or one made from its name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        static readonly List<string> s_calls = new List<string>();
        static readonly object s_lock = new object();

        /// <summary>Every call made so far, as "Name(arg, arg)" (not an SDK member: lets a test read them).</summary>
        public static IList<string> Calls { get { lock (s_lock) return s_calls.ToArray(); } }
        public static void ClearCalls() { lock (s_lock) s_calls.Clear(); }

        protected static void Record(string name, params object[] args)
        {
            string[] parts = new string[args.Length];
            for (int i = 0; i < args.Length; i++) parts[i] = Show(args[i]);
            string line = name + "(" + string.Join(", ", parts) + ")";
            lock (s_lock) s_calls.Add(line);
            Debug.Log("Umeng: " + line);
        }

        static string Show(object o)
        {
            if (o == null) return "null";
            if (o is string) return "\"" + o + "\"";
            if (o is IFormattable) return ((IFormattable)o).ToString(null, CultureInfo.InvariantCulture);
            Dictionary<string, string> d = o as Dictionary<string, string>;
            if (d != null)
            {
                List<string> kv = new List<string>();
                foreach (KeyValuePair<string, string> p in d) kv.Add(p.Key + "=" + p.Value);
                return "{" + string.Join(", ", kv) + "}";
            }
            return o.ToString();
        }

        /// <summary>JSON with this machine's "device_id" and "mac", as the SDK reports them.</summary>
        public static string GetDeviceInfo()
        {
            string mac = MacAddress();
            string json = "{\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\",\"mac\":\"" + mac + "\"}";
            Record("GetDeviceInfo");
            return json;
        }

        /// <summary>The first non-loopback network card's address as aa:bb:cc:dd:ee:ff; without one, six bytes of a hash
        /// of the machine name (a locally administered address).</summary>
        static string MacAddress()
        {
            byte[] b = null;
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    byte[] a = ni.GetPhysicalAddress().GetAddressBytes();
                    if (a.Length == 6 && Array.Exists(a, x => x != 0)) { b = a; break; }
                }
            }
            catch (Exception) { }
            if (b == null)
            {
                using (SHA1 sha = SHA1.Create())
                {
                    byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                    b = new byte[6];
                    Array.Copy(h, b, 6);
                    b[0] = (byte)((b[0] & 0xFE) | 0x02);
                }
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < b.Length; i++) { if (i > 0) sb.Append(':'); sb.Append(b[i].ToString("x2")); }
            return sb.ToString();
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Record("StartWithAppKeyAndChannelId", appKey, channelId); }
        public static void Event(string eventId) { Record("Event", eventId); }
        public static void Event(string eventId, string label) { Record("Event", eventId, label); }
        public static void Event(string eventId, Dictionary<string, string> attributes) { Record("Event", eventId, attributes); }
        public static void EventBegin(string eventId) { Record("EventBegin", eventId); }
        public static void EventBegin(string eventId, string label) { Record("EventBegin", eventId, label); }
        public static void EventEnd(string eventId) { Record("EventEnd", eventId); }
        public static void EventEnd(string eventId, string label) { Record("EventEnd", eventId, label); }
        public static void EventDuration(string eventId, int milliseconds) { Record("EventDuration", eventId, milliseconds); }
        public static void EventDuration(string eventId, string label, int milliseconds) { Record("EventDuration", eventId, label, milliseconds); }
        public static void PageBegin(string pageName) { Record("PageBegin", pageName); }
        public static void PageEnd(string pageName) { Record("PageEnd", pageName); }
        public static void onKillProcess() { Record("onKillProcess"); }
    }

    /// <summary>Game analytics: payments, virtual purchases and levels.</summary>
    public class GA : Analytics
    {
        public enum PaySource
        {
            AppStore = 1, Alipay = 2, NetBank = 3, Tenpay = 4, ChinaMobile = 5, ChinaUnicom = 6, ChinaTelecom = 7, Paypal = 8,
            Source9, Source10, Source11, Source12, Source13, Source14, Source15, Source16, Source17, Source18, Source19, Source20
        }

        public static void Pay(double cash, int source, double coin) { Record("Pay", cash, source, coin); }
        public static void Pay(double cash, PaySource source, string item, int amount, double price) { Record("Pay", cash, (int)source, item, amount, price); }
        public static void Buy(string item, int amount, double price) { Record("Buy", item, amount, price); }
        public static void Use(string item, int amount, double price) { Record("Use", item, amount, price); }
        public static void StartLevel(string level) { Record("StartLevel", level); }
        public static void FinishLevel(string level) { Record("FinishLevel", level); }
        public static void FailLevel(string level) { Record("FailLevel", level); }
    }
}
