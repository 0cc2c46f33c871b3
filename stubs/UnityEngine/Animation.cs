// Stand-in for Unity 4's legacy Animation/AnimationState/AnimationClip and Mecanim Animator: state only, no bones move.
// A clip "plays" for its length (1 s unless its AnimationClip says otherwise), scaled by the state's speed.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip of placeholder art: a name and a length (default 1 s).</summary>
    public class AnimationClip : Object
    {
        public AnimationClip() { length = 1f; }
        public float length { get; set; }
    }

    public sealed class AnimationState
    {
        internal bool m_playing;
        float m_time;
        public AnimationState() { speed = 1f; }
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; }
        public float length { get { return clip != null && clip.length > 0 ? clip.length : 1f; } }
        public float time { get { return m_time; } set { m_time = value; } }
        public float normalizedTime { get { return m_time / length; } set { m_time = value * length; } }

        /// <summary>Advances a playing state; it stops at its clip's end and holds normalizedTime 1.</summary>
        internal void Advance(float dt)
        {
            if (!m_playing) return;
            m_time += dt * speed;
            if (speed >= 0 && m_time >= length) { m_time = length; m_playing = false; }
            else if (speed < 0 && m_time <= 0) { m_time = 0; m_playing = false; }
        }
    }

    /// <summary>Legacy animation component: its states play for their clip length, one at a time.</summary>
    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();

        /// <summary>Placeholder art carries every clip its callers name, so an unknown name gets a state of 1 s.</summary>
        public AnimationState this[string name] { get { return GetState(name, true); } }

        AnimationState GetState(string name, bool make)
        {
            if (name == null) return null;
            foreach (AnimationState s in m_states) if (s.name == name) return s;
            if (!make) return null;
            AnimationState st = new AnimationState { name = name, clip = new AnimationClip { name = name } };
            m_states.Add(st);
            return st;
        }

        public bool isPlaying { get { foreach (AnimationState s in m_states) if (s.m_playing) return true; return false; } }

        /// <summary>Starts the named state from its beginning unless it is already playing; the others stop.</summary>
        public bool Play(string name)
        {
            AnimationState st = GetState(name, true);
            if (st == null) return false;
            foreach (AnimationState s in m_states)
                if (s != st) s.m_playing = false;
            if (!st.m_playing) { st.time = st.speed < 0 ? st.length : 0f; st.m_playing = true; }
            return true;
        }
        public void CrossFade(string name) { Play(name); }
        public void Stop() { foreach (AnimationState s in m_states) { s.m_playing = false; s.time = 0; } }
        public void Stop(string name) { AnimationState s = GetState(name, false); if (s != null) { s.m_playing = false; s.time = 0; } }

        void Update() { foreach (AnimationState s in m_states.ToArray()) s.Advance(Time.deltaTime); }
    }

    /// <summary>Mecanim animator as a state holder: parameters by name, the current state and its time.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = "";
        float m_stateTime;
        public float speed { get; set; } = 1f;

        public void Play(string state)
        {
            m_state = state ?? "";
            m_stateTime = 0;
        }

        T Get<T>(string name) { object v; return m_params.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
        public void SetInteger(string name, int value) { m_params[name] = value; }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        /// <summary>Animation events of placeholder art, "state@seconds=method(arg)": sent (SendMessage) once when
        /// the state being played reaches that time, e.g. "role_flyin@1=personFly(1)".</summary>
        public List<string> events = new List<string>();
        void Update()
        {
            float before = m_stateTime;
            m_stateTime += Time.deltaTime * speed;
            foreach (string e in events.ToArray())
            {
                int at = e.IndexOf('@'), eq = e.IndexOf('='), open = e.IndexOf('(');
                if (at < 0 || eq < at || e.Substring(0, at).Trim() != m_state) continue;
                float t = float.Parse(e.Substring(at + 1, eq - at - 1), System.Globalization.CultureInfo.InvariantCulture);
                if (before >= t || m_stateTime < t) continue;
                string method = (open < 0 ? e.Substring(eq + 1) : e.Substring(eq + 1, open - eq - 1)).Trim();
                string arg = open < 0 ? null : e.Substring(open + 1).TrimEnd(')', ' ');
                int n;
                object value = arg == null || arg.Length == 0 ? null : int.TryParse(arg, out n) ? (object)n : arg;
                gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
