// Stand-in for Unity 4's legacy Animation/AnimationState/AnimationClip and Mecanim Animator: state only, no bones move.
// A clip "plays" for its length (1 s unless its AnimationClip says otherwise), scaled by the state's speed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class Motion : Object { }

    /// <summary>A clip of placeholder art: a name and a length (default 1 s).</summary>
    public class AnimationClip : Motion
    {
        public AnimationClip() { length = 1f; frameRate = 30f; }
        public float length { get; set; }
        public float frameRate { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference r) { return !ReferenceEquals(r, null); }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_owner;
        internal bool m_playing;
        float m_time;
        public AnimationState() { speed = 1f; weight = 1f; }
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get { return m_playing; } set { m_playing = value; } }
        public float weight { get; set; }
        public float speed { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip != null && clip.length > 0 ? clip.length : 1f; } }
        public float time { get { return m_time; } set { m_time = value; } }
        public float normalizedTime { get { return m_time / length; } set { m_time = value * length; } }
        public float normalizedSpeed { get { return speed / length; } set { speed = value * length; } }

        WrapMode EffectiveWrap
        {
            get
            {
                WrapMode w = wrapMode;
                if (w == WrapMode.Default && m_owner != null) w = m_owner.wrapMode;
                if (w == WrapMode.Default && clip != null) w = clip.wrapMode;
                return w;
            }
        }

        /// <summary>Advances a playing state; a Once/Clamp clip stops at its end and holds normalizedTime 1.</summary>
        internal void Advance(float dt)
        {
            if (!m_playing) return;
            m_time += dt * speed;
            WrapMode w = EffectiveWrap;
            if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return;
            if (speed >= 0 && m_time >= length) { m_time = length; m_playing = false; }
            else if (speed < 0 && m_time <= 0) { m_time = 0; m_playing = false; }
        }
    }

    /// <summary>Legacy animation component: its states play for their clip length, one per layer.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }

        /// <summary>Placeholder art carries every clip its callers name, so an unknown name gets a state of 1 s.</summary>
        public AnimationState this[string name] { get { return GetState(name, true); } }

        AnimationState GetState(string name, bool make)
        {
            if (name == null) return null;
            foreach (AnimationState s in m_states) if (s.name == name) return s;
            if (!make) return null;
            AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
            AnimationState st = new AnimationState { name = name, clip = c, m_owner = this };
            m_states.Add(st);
            return st;
        }

        public bool isPlaying { get { foreach (AnimationState s in m_states) if (s.m_playing) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = GetState(name, false); return s != null && s.m_playing; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        /// <summary>Starts the named state from its beginning unless it is already playing; others on its layer stop.</summary>
        public bool Play(string name, PlayMode mode)
        {
            AnimationState st = GetState(name, true);
            if (st == null) return false;
            foreach (AnimationState s in m_states)
                if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) s.m_playing = false;
            if (!st.m_playing) { st.time = st.speed < 0 ? st.length : 0f; st.m_playing = true; }
            return true;
        }
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }
        public void Blend(string name) { AnimationState s = GetState(name, true); if (!s.m_playing) { s.time = 0; s.m_playing = true; } }
        public void Blend(string name, float targetWeight) { Blend(name); }
        public void Blend(string name, float targetWeight, float fadeLength) { Blend(name); }
        public AnimationState PlayQueued(string name) { Play(name); return GetState(name, true); }
        public AnimationState PlayQueued(string name, QueueMode q) { Play(name); return GetState(name, true); }
        public AnimationState CrossFadeQueued(string name) { return PlayQueued(name); }
        public void Stop() { foreach (AnimationState s in m_states) { s.m_playing = false; s.time = 0; } }
        public void Stop(string name) { AnimationState s = GetState(name, false); if (s != null) { s.m_playing = false; s.time = 0; } }
        public void Rewind() { foreach (AnimationState s in m_states) s.time = 0; }
        public void Rewind(string name) { AnimationState s = GetState(name, false); if (s != null) s.time = 0; }
        public void Sample() { }
        public void AddClip(AnimationClip c, string newName)
        {
            AnimationState s = GetState(newName, false);
            if (s == null) m_states.Add(new AnimationState { name = newName, clip = c, m_owner = this });
            else s.clip = c;
        }
        public void RemoveClip(string name) { m_states.RemoveAll(s => s.name == name); }
        public void RemoveClip(AnimationClip c) { m_states.RemoveAll(s => s.clip == c); }
        public int GetClipCount() { return m_states.Count; }
        public AnimationClip GetClip(string name) { AnimationState s = GetState(name, false); return s == null ? null : s.clip; }
        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

        void Start() { if (playAutomatically && clip != null && !isPlaying) Play(clip.name); }
        void Update() { foreach (AnimationState s in m_states.ToArray()) s.Advance(Time.deltaTime); }
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime, m_length;
        public bool IsName(string name) { return m_name == name || (m_name != null && m_name.EndsWith("." + name)); }
        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return m_length; } }
        public bool loop { get { return false; } }
        public int nameHash { get { return Animator.StringToHash(m_name ?? ""); } }
        public int shortNameHash { get { return nameHash; } }
        public int fullPathHash { get { return nameHash; } }
    }

    /// <summary>Mecanim animator as a state holder: parameters by name, the current state (1 s per state) and its time.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = "";
        float m_stateTime;
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public int layerCount { get { return 1; } }
        /// <summary>Seconds one state lasts (placeholder art), for GetCurrentAnimatorStateInfo.</summary>
        public float stateLength = 1f;
        /// <summary>The state most recently asked for by Play/CrossFade (a test can read it).</summary>
        public string currentState { get { return m_state; } }

        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

        public void Play(string state) { Play(state, -1, 0f); }
        public void Play(string state, int layer) { Play(state, layer, 0f); }
        public void Play(string state, int layer, float normalizedTime)
        {
            m_state = state ?? "";
            m_stateTime = float.IsInfinity(normalizedTime) || normalizedTime < 0 ? 0 : normalizedTime * stateLength;
        }
        public void CrossFade(string state, float transition) { Play(state); }
        public void CrossFade(string state, float transition, int layer) { Play(state, layer); }
        public void CrossFade(string state, float transition, int layer, float normalizedTime) { Play(state, layer, normalizedTime); }

        T Get<T>(string name) { object v; return m_params.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
        public void SetInteger(string name, int value) { m_params[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { m_params[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetTrigger(string name) { m_params[name] = true; }
        public void ResetTrigger(string name) { m_params.Remove(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { m_name = m_state, m_length = stateLength, m_normalizedTime = stateLength > 0 ? m_stateTime / stateLength : 0 };
        }
        public bool IsInTransition(int layer) { return false; }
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
