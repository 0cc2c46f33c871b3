// Stand-in for the Unity 4 Input (set by the host each frame: keys, one mouse/finger) and WWW (HTTP GET over HttpClient;
// a setting maps a host named in the code to this machine).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, Menu = 319, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static bool s_mouseDown, s_mouseHeld, s_mouseUp;
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        /// <summary>
        /// Always 0 in this stub, and touches and acceleration stay empty or zero, unlike Unity,
        /// which reports the device's current touches and accelerometer.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int i) { return new Touch(); }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool anyKeyDown { get { return s_down.Count > 0 || s_mouseDown; } }

        // host side
        public static void PressKey(KeyCode k) { s_down.Add(k); s_held.Add(k); }
        public static void ReleaseKey(KeyCode k) { s_held.Remove(k); s_up.Add(k); }
        public static void MouseDown(Vector3 p) { mousePosition = p; s_mouseDown = true; s_mouseHeld = true; }
        public static void MouseMove(Vector3 p) { mousePosition = p; }
        public static void MouseUp(Vector3 p) { mousePosition = p; s_mouseHeld = false; s_mouseUp = true; }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); s_mouseDown = s_mouseUp = false; }
        internal static void Reset() { EndFrame(); s_held.Clear(); s_mouseHeld = false; mousePosition = Vector3.zero; }

        public static bool GetKeyDown(KeyCode k) { return s_down.Contains(k); }
        public static bool GetKey(KeyCode k) { return s_held.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return s_up.Contains(k); }
        /// <summary>
        /// This overload, GetAxis and GetButtonDown always give false or 0 here, unlike Unity,
        /// which reads the named key, axis or virtual button.
        /// </summary>
        public static bool GetKeyDown(string k) { return false; }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false here; Unity reports them
        /// as well.
        /// </summary>
        public static bool GetMouseButtonDown(int b) { return b == 0 && s_mouseDown; }
        public static bool GetMouseButton(int b) { return b == 0 && s_mouseHeld; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && s_mouseUp; }
        public static float GetAxis(string axis) { return 0f; }
        public static bool GetButtonDown(string b) { return false; }
    }

    /// <summary>HTTP GET run in the background; a coroutine yields it until isDone.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        /// <summary>Host names the code uses, mapped to an address on this machine (e.g. "apistore.baidu.com" to "127.0.0.1:17891").</summary>
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();
        readonly Task m_task;
        public string url { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public bool isDone { get { return m_task.IsCompleted; } }
        /// <summary>
        /// Jumps straight from 0 to 1 when the task completes, unlike Unity, which reports
        /// fractional download progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        public WWW(string url)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            m_task = Fetch(Map(url));
        }

        static string Map(string url)
        {
            Uri u;
            string to;
            if (Uri.TryCreate(url, UriKind.Absolute, out u) && HostMap.TryGetValue(u.Host, out to))
                return u.Scheme + "://" + to + u.PathAndQuery;
            return url;
        }

        async Task Fetch(string u)
        {
            try
            {
                using (HttpResponseMessage r = await s_client.GetAsync(u).ConfigureAwait(false))
                {
                    foreach (KeyValuePair<string, IEnumerable<string>> h in r.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in r.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    text = System.Text.Encoding.UTF8.GetString(bytes);
                    if (!r.IsSuccessStatusCode) error = ((int)r.StatusCode) + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                text = "";
            }
        }

        /// <summary>
        /// Does nothing here, so the request runs on in the background; Unity's Dispose aborts a
        /// download in progress.
        /// </summary>
        public void Dispose() { }
    }
}
