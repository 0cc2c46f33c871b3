// Stand-in for Unity 4's AudioSource/AudioClip/AudioListener: state only, nothing is heard.
// A clip "plays" for its length (1 s unless set); PlayClipAtPoint makes a "One shot audio" object destroyed after it.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { length = 1f; }
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_startTime = -1f;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get; set; } = 1f;

        float ClipLength { get { return clip == null ? 0f : (clip.length > 0 ? clip.length : 1f) / Mathf.Max(Mathf.Abs(pitch), 0.01f); } }

        /// <summary>True from Play until the clip's length has passed (for ever when looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (m_startTime < 0 || clip == null) return false;
                return loop || Time.time - m_startTime < ClipLength;
            }
        }

        public void Play() { if (clip == null) return; m_startTime = Time.time; }
        public void Stop() { m_startTime = -1f; }
        public void PlayOneShot(AudioClip c, float volumeScale) { }

        void Start() { if (playOnAwake && clip != null && m_startTime < 0) Play(); }

        /// <summary>Makes a "One shot audio" object at the point that plays the clip and is destroyed after its length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip;
            s.playOnAwake = false;
            s.Play();
            Object.Destroy(go, clip.length > 0 ? clip.length : 1f);
        }
    }

    public sealed class AudioListener : Behaviour { }
}
