// Stand-in for Unity 4's rendering side: Renderer kinds, Material/Shader/Texture/Font, ParticleSystem, Light and
// Camera. Nothing is drawn: they hold state; Renderer.bounds and Camera's point conversions are computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        Shader() { }
        /// <summary>Every shader name exists (placeholder art); the same name gives the same object.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Unity's Shader.Find gives null for a name it has no shader for; this stub makes and
            // caches a shader for any non-null name.
            if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, object> kv in source.m_props) m_props[kv.Key] = kv.Value;
        }
        internal Material() : this(Shader.Find("Diffuse")) { name = "Default-Material"; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color c) { m_props[name] = c; }
        public Color GetColor(string name) { object v; return m_props.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
        public void SetVector(string name, Vector4 v) { m_props[name] = v; }
        public void SetFloat(string name, float f) { m_props[name] = f; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public sealed class Font : Object
    {
        public Font() { material = new Material(Shader.Find("GUI/Text Shader")); }
        public Font(string name) : this() { this.name = name; }
        public Material material { get; set; }
    }

    /// <summary>A renderer of placeholder art: one default material; its bounds are its mesh box (a unit cube unless
    /// meshCenter/meshSize are set, e.g. from the Resources index) placed by the transform.</summary>
    public class Renderer : Component
    {
        internal bool m_enabled = true;
        Material[] m_materials;
        bool m_instanced;
        /// <summary>Local box of the drawn mesh (not a Unity field: the placeholder art's size).</summary>
        public Vector3 meshCenter = Vector3.zero;
        public Vector3 meshSize = Vector3.one;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        Material[] Shared { get { if (m_materials == null) m_materials = new[] { new Material() }; return m_materials; } }
        /// <summary>Reading materials gives this renderer its own copies, as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    Material[] own = new Material[Shared.Length];
                    for (int i = 0; i < own.Length; i++) own[i] = Shared[i] == null ? null : new Material(Shared[i]) { name = Shared[i].name + " (Instance)" };
                    m_materials = own;
                    m_instanced = true;
                }
                return (Material[])m_materials.Clone();
            }
        }
        public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } }

        public Bounds bounds { get { return Bounds.Transformed(transform, meshCenter, meshSize); } }
    }

    public class MeshRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer { }

    /// <summary>State only: playing from Play until Stop (placeholder effects loop).</summary>
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        IEnumerable<ParticleSystem> With(bool children)
        {
            if (!children) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in With(withChildren)) p.isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in With(withChildren)) p.isPlaying = false; }
        /// <summary>No particles are counted, so there is nothing to clear.</summary>
        public void Clear(bool withChildren) { }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A camera that projects points (perspective or orthographic) onto Screen.width x Screen.height.</summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Here aspect is always derived from pixelRect; Unity also lets aspect be set.
        /// </summary>
        public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }
        public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera; null when there is none.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Enabled())
                {
                    if (c.CompareTag("MainCamera")) return c;
                    // A camera with another tag is kept as a fallback; Unity instead gives null
                    // when no enabled camera is tagged MainCamera.
                    if (first == null) first = c;
                }
                return first;
            }
        }
        static List<Camera> Enabled()
        {
            List<Camera> l = new List<Camera>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                Camera c = go.FindOwn<Camera>();
                if (c != null && c.enabled) l.Add(c);
            }
            l.Sort((a, b) => a.depth.CompareTo(b.depth));
            return l;
        }

        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
        float HalfHeightAt(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 l = ToLocal(world);
            float hh = HalfHeightAt(orthographic ? 1f : Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z);
            float hw = hh * aspect;
            return new Vector3(0.5f + 0.5f * l.x / hw, 0.5f + 0.5f * l.y / hh, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeightAt(orthographic ? 1f : v.z), hw = hh * aspect;
            return ToWorld(new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z));
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3(p.width > 0 ? (s.x - p.x) / p.width : 0, p.height > 0 ? (s.y - p.y) / p.height : 0, s.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            // The ray starts at the camera's position; Unity starts a perspective ray on the near
            // clip plane.
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 screen) { return ViewportPointToRay(ScreenToViewportPoint(screen)); }
    }
}
