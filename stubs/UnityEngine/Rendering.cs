// Stand-in for Unity 4's rendering side: Renderer kinds, Material/Shader/Texture/Font/Mesh, ParticleSystem, Light and
// Camera. Nothing is drawn: they hold state; Renderer.bounds and Camera's point conversions are computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> s_globals = new Dictionary<string, float>();
        Shader() { }
        /// <summary>Every shader name exists (placeholder art); the same name gives the same object.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
            return s;
        }
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
        public static void SetGlobalFloat(string name, float value) { s_globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public bool isSupported { get { return true; } }
        public int maximumLOD { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue; mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, object> kv in source.m_props) m_props[kv.Key] = kv.Value;
        }
        public Material(string contents) { shader = Shader.Find("Diffuse"); }
        internal Material() : this(Shader.Find("Diffuse")) { name = "Default-Material"; }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get { return (Vector3)GetVec("_MainTex_ST_offset"); } set { m_props["_MainTex_ST_offset"] = (Vector4)(Vector3)value; } }
        public Vector2 mainTextureScale { get { object v; return m_props.TryGetValue("_MainTex_ST_scale", out v) ? (Vector2)(Vector3)(Vector4)v : Vector2.one; } set { m_props["_MainTex_ST_scale"] = (Vector4)(Vector3)value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        Vector4 GetVec(string n) { object v; return m_props.TryGetValue(n, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
        public bool HasProperty(string name) { return true; }
        public void SetColor(string name, Color c) { m_props[name] = c; }
        public Color GetColor(string name) { object v; return m_props.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
        public void SetVector(string name, Vector4 v) { m_props[name] = v; }
        public Vector4 GetVector(string name) { return GetVec(name); }
        public void SetFloat(string name, float f) { m_props[name] = f; }
        public float GetFloat(string name) { object v; return m_props.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetInt(string name, int i) { m_props[name] = (float)i; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture t) { m_props[name] = t; if (name == "_MainTex") mainTexture = t; }
        public Texture GetTexture(string name) { object v; return m_props.TryGetValue(name, out v) ? v as Texture : null; }
        public void SetTextureOffset(string name, Vector2 o) { m_props[name + "_ST_offset"] = (Vector4)(Vector3)o; }
        public Vector2 GetTextureOffset(string name) { return (Vector3)GetVec(name + "_ST_offset"); }
        public void CopyPropertiesFromMaterial(Material m) { foreach (KeyValuePair<string, object> kv in m.m_props) m_props[kv.Key] = kv.Value; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, ETC_RGB4 = 34 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = Math.Max(width, 1); this.height = Math.Max(height, 1); this.format = format;
            m_pixels = new Color[this.width * this.height];
        }
        internal Texture2D() : this(1, 1) { }
        public TextureFormat format { get; private set; }
        public int mipmapCount { get { return 1; } }
        public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors) { if (colors != null && colors.Length == m_pixels.Length) m_pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = Math.Max(w, 1); height = Math.Max(h, 1); m_pixels = new Color[width * height]; return true; }
        /// <summary>Keeps the bytes; reads the size from a PNG header when there is one.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            encoded = data;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
            return true;
        }
        byte[] encoded;
        public byte[] EncodeToPNG() { return encoded ?? new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public sealed class Font : Object
    {
        public Font() { material = new Material(Shader.Find("GUI/Text Shader")); }
        public Font(string name) : this() { this.name = name; }
        public Material material { get; set; }
        public bool dynamic { get; set; } = true;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        /// <summary>Placeholder art: a unit cube unless set.</summary>
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public int vertexCount { get { return vertices.Length; } }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 mn = vertices[0], mx = vertices[0];
            foreach (Vector3 v in vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
        }
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;
        public Mesh mesh { get { if (m_mesh == null) m_mesh = new Mesh { name = name }; return m_mesh; } set { m_mesh = value; } }
        public Mesh sharedMesh { get { return mesh; } set { m_mesh = value; } }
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
        public bool isVisible { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;

        Material[] Shared { get { if (m_materials == null) m_materials = new[] { new Material() }; return m_materials; } }
        public Material sharedMaterial { get { return Shared.Length > 0 ? Shared[0] : null; } set { m_materials = new[] { value }; m_instanced = false; } }
        public Material[] sharedMaterials { get { return (Material[])Shared.Clone(); } set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; } }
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
            set { sharedMaterials = value; m_instanced = true; }
        }
        public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set { materials = new[] { value }; } }

        public Bounds bounds
        {
            get
            {
                MeshFilter mf = gameObject == null ? null : gameObject.FindOwn<MeshFilter>();
                Bounds local = mf != null && mf.sharedMesh != null && mf.sharedMesh.vertexCount > 0 ? mf.sharedMesh.bounds : new Bounds(meshCenter, meshSize);
                return Bounds.Transformed(transform, local.center, local.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
        public void Clear() { }
    }
    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> m_points = new List<Vector3>();
        public bool useWorldSpace { get; set; } = true;
        public void SetVertexCount(int count) { while (m_points.Count < count) m_points.Add(Vector3.zero); if (m_points.Count > count) m_points.RemoveRange(count, m_points.Count - count); }
        public void SetPosition(int index, Vector3 p) { if (index >= 0 && index < m_points.Count) m_points[index] = p; }
        public Vector3 GetPosition(int index) { return m_points[index]; }
        public int positionCount { get { return m_points.Count; } set { SetVertexCount(value); } }
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }
    public sealed class ParticleSystemRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer { public Color color { get; set; } = Color.white; }

    /// <summary>State only: playing from Play until its duration has passed (for ever when looping).</summary>
    public sealed class ParticleSystem : Component
    {
        float m_startTime = -1f, m_pausedAt = -1f;
        int m_emitted;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public float time { get { return m_startTime < 0 ? 0f : (m_pausedAt >= 0 ? m_pausedAt : Time.time) - m_startTime; } set { m_startTime = Time.time - value; } }
        public bool isPlaying { get { return m_startTime >= 0 && m_pausedAt < 0 && (loop || Time.time - m_startTime < duration + startDelay + startLifetime); } }
        public bool isPaused { get { return m_pausedAt >= 0; } }
        public bool isStopped { get { return !isPlaying && !isPaused; } }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        public int particleCount { get { return isPlaying ? Math.Min(maxParticles, m_emitted + (int)(emissionRate * Mathf.Min(time, startLifetime))) : 0; } }

        IEnumerable<ParticleSystem> With(bool children)
        {
            if (!children) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in With(withChildren)) { if (p.m_pausedAt >= 0) { p.m_startTime += Time.time - p.m_pausedAt; p.m_pausedAt = -1f; } else if (!p.isPlaying) p.m_startTime = Time.time; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in With(withChildren)) { p.m_startTime = -1f; p.m_pausedAt = -1f; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in With(withChildren)) if (p.isPlaying) p.m_pausedAt = Time.time; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in With(withChildren)) p.m_emitted = 0; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { foreach (ParticleSystem p in With(withChildren)) { p.m_startTime = Time.time - t; p.m_pausedAt = Time.time; } }
        public void Emit(int count) { m_emitted += count; if (m_startTime < 0) m_startTime = Time.time; }
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A camera that projects points (perspective or orthographic) onto Screen.width x Screen.height.</summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }
        public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera; null when there is none.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Enabled())
                {
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Enabled().ToArray(); } }
        public static int allCamerasCount { get { return Enabled().Count; } }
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
        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
        public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3(p.width > 0 ? (s.x - p.x) / p.width : 0, p.height > 0 ? (s.y - p.y) / p.height : 0, s.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 screen) { return ViewportPointToRay(ScreenToViewportPoint(screen)); }
        public void Render() { }
    }
}
