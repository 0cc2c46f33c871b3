// Stand-in for Unity 4's AudioSource/AudioClip/AudioListener: state only, nothing is heard.
// A clip "plays" for its length (1 s unless set); PlayClipAtPoint makes a "One shot audio" object destroyed after it.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public AudioClip() { length = 1f; frequency = 44100; channels = 2; }
        public float length { get; set; }
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get; set; }
        public int channels { get; set; }
        public bool isReadyToPlay { get { return true; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, frequency = frequency, channels = channels, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_startTime = -1f, m_pausedAt = -1f;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float pan { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        /// <summary>The clip last played with PlayOneShot (a test can read it).</summary>
        public AudioClip lastOneShot { get; private set; }

        float ClipLength { get { return clip == null ? 0f : (clip.length > 0 ? clip.length : 1f) / Mathf.Max(Mathf.Abs(pitch), 0.01f); } }

        /// <summary>True from Play until the clip's length has passed (for ever when looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (m_startTime < 0 || m_pausedAt >= 0 || clip == null) return false;
                return loop || Time.time - m_startTime < ClipLength;
            }
        }
        public float time
        {
            get { if (m_startTime < 0) return 0f; float t = (m_pausedAt >= 0 ? m_pausedAt : Time.time) - m_startTime; return loop && ClipLength > 0 ? t % ClipLength : Mathf.Min(t, ClipLength); }
            set { if (m_startTime >= 0) m_startTime = Time.time - value; }
        }

        public void Play() { if (clip == null) return; m_startTime = Time.time; m_pausedAt = -1f; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { if (clip == null) return; m_startTime = Time.time + delay; m_pausedAt = -1f; }
        public void Stop() { m_startTime = -1f; m_pausedAt = -1f; }
        public void Pause() { if (m_startTime >= 0 && m_pausedAt < 0) m_pausedAt = Time.time; }
        public void UnPause() { if (m_pausedAt >= 0) { m_startTime += Time.time - m_pausedAt; m_pausedAt = -1f; } }
        public void PlayOneShot(AudioClip c) { lastOneShot = c; }
        public void PlayOneShot(AudioClip c, float volumeScale) { lastOneShot = c; }

        void Start() { if (playOnAwake && clip != null && m_startTime < 0) Play(); }

        /// <summary>Makes a "One shot audio" object at the point that plays the clip and is destroyed after its length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip;
            s.volume = volume;
            s.playOnAwake = false;
            s.Play();
            Object.Destroy(go, clip.length > 0 ? clip.length : 1f);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
