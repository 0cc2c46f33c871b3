// Stand-in for Unity 4's physics: Collider kinds, Rigidbody, Bounds, Ray, RaycastHit, LayerMask and Physics.
// Colliders are boxes in world space (their world bounds); Engine.Frame calls Physics.Step after Update, which
// sends OnTriggerEnter/OnTriggerExit(Collider) between overlapping colliders of which at least one is a trigger.
// Physics.RaycastAll tests rays against the same boxes. Nothing falls or bounces: Rigidbody holds no state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 m_center, m_extents;
        public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }
        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
        public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
        public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }
        public void SetMinMax(Vector3 mn, Vector3 mx) { m_extents = (mx - mn) * 0.5f; m_center = mn + m_extents; }
        public bool Intersects(Bounds o)
        {
            Vector3 a = min, b = max, c = o.min, d = o.max;
            return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
        }
        /// <summary>Slab test; distance is 0 when the ray starts inside.</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, mn = min, mx = max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < mn[i] || o[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            distance = Math.Max(tmin, 0f);
            return true;
        }
        /// <summary>The world box around a local box placed by a transform (all eight corners transformed).</summary>
        public static Bounds Transformed(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            if (t == null) return new Bounds(localCenter, localSize);
            Vector3 e = localSize * 0.5f;
            Vector3 mn = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), mx = -mn;
            for (int i = 0; i < 8; i++)
            {
                Vector3 c = localCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                Vector3 w = t.TransformPoint(c);
                mn = Vector3.Min(mn, w); mx = Vector3.Max(mx, w);
            }
            Bounds b = new Bounds();
            b.SetMinMax(mn, mx);
            return b;
        }
        public override string ToString() { return "Center: " + m_center + ", Extents: " + m_extents; }
    }

    public struct Ray
    {
        Vector3 m_origin, m_direction;
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
        public override string ToString() { return "Origin: " + m_origin + ", Dir: " + m_direction; }
    }

    public struct RaycastHit
    {
        internal Collider m_collider;
        public Collider collider { get { return m_collider; } }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public struct LayerMask
    {
        int m_mask;
        public int value { get { return m_mask; } set { m_mask = value; } }
        public static implicit operator int(LayerMask m) { return m.m_mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_mask = i }; }
    }

    /// <summary>A collider is the box of its world bounds. Its fields can be set from the Resources index.</summary>
    public class Collider : Component
    {
        internal bool m_enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.FindOwn<Rigidbody>(); if (r != null) return r; }
                return null;
            }
        }
        /// <summary>The collider's box in its own space (a unit cube for a plain Collider).</summary>
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }
        public Bounds bounds { get { Vector3 c, s; LocalBox(out c, out s); return Bounds.Transformed(transform, c, s); } }
        internal bool Live { get { return m_enabled && !m_destroyed && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        /// <summary>
        /// The sphere is treated as the cube around it (edge twice the radius), so hits and
        /// overlaps near its corners are reported where Unity's round sphere would miss.
        /// </summary>
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;
        /// <summary>
        /// The capsule is likewise a box: its length along the chosen axis is the height (never
        /// less than the diameter), and its other sides equal the diameter.
        /// </summary>
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = radius * 2f, h = Mathf.Max(height, d);
            s = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
        }
    }

    /// <summary>No state: a body's colliders also send their trigger messages to its object.</summary>
    public sealed class Rigidbody : Component { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        static long Key(Object a, Object b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); if (x > y) { int t = x; x = y; y = t; } return ((long)x << 32) | (uint)y; }

        /// <summary>Forgets trigger contacts (Engine.Reset).</summary>
        internal static void ResetState() { s_touching.Clear(); }

        internal static List<Collider> LiveColliders()
        {
            List<Collider> l = new List<Collider>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                {
                    Collider col = c as Collider;
                    if (col != null && col.m_enabled && !col.m_destroyed) l.Add(col);
                }
            }
            return l;
        }

        /// <summary>One physics step: finds overlapping pairs with a trigger side, sends OnTriggerEnter to both sides of a
        /// new pair and OnTriggerExit when a pair stops overlapping (a pair whose collider went away ends silently).</summary>
        public static void Step()
        {
            List<Collider> cols = LiveColliders();
            int n = cols.Count;
            Bounds[] b = new Bounds[n];
            int[] order = new int[n];
            for (int i = 0; i < n; i++) { b[i] = cols[i].bounds; order[i] = i; }
            Array.Sort(order, (x, y) => { int c = b[x].min.z.CompareTo(b[y].min.z); return c != 0 ? c : cols[x].GetInstanceID().CompareTo(cols[y].GetInstanceID()); });
            Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            List<long> entered = new List<long>();
            for (int ii = 0; ii < n; ii++)
            {
                int i = order[ii];
                float maxZ = b[i].max.z;
                for (int jj = ii + 1; jj < n; jj++)
                {
                    int j = order[jj];
                    if (b[j].min.z > maxZ) break;
                    Collider a = cols[i], c = cols[j];
                    // No Rigidbody is needed for a trigger pair here, unlike Unity, which sends
                    // trigger messages only when at least one of the two colliders has a
                    // Rigidbody.
                    if (!a.isTrigger && !c.isTrigger) continue;
                    if (a.gameObject == c.gameObject) continue;
                    Rigidbody ra = a.attachedRigidbody, rc = c.attachedRigidbody;
                    if (ra != null && ra == rc) continue;
                    if (!b[i].Intersects(b[j])) continue;
                    long k = Key(a, c);
                    if (a.GetInstanceID() > c.GetInstanceID()) { Collider t = a; a = c; c = t; }
                    now[k] = new KeyValuePair<Collider, Collider>(a, c);
                    if (!s_touching.ContainsKey(k)) entered.Add(k);
                }
            }
            List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> kv in s_touching)
                if (!now.ContainsKey(kv.Key) && kv.Value.Key.Live && kv.Value.Value.Live) exited.Add(kv.Value);
            s_touching.Clear();
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> kv in now) s_touching[kv.Key] = kv.Value;
            entered.Sort();
            foreach (long k in entered)
            {
                KeyValuePair<Collider, Collider> p = now[k];
                Send(p.Key, "OnTriggerEnter", p.Value);
                Send(p.Value, "OnTriggerEnter", p.Key);
            }
            foreach (KeyValuePair<Collider, Collider> p in exited)
            {
                Send(p.Key, "OnTriggerExit", p.Value);
                Send(p.Value, "OnTriggerExit", p.Key);
            }
        }

        /// <summary>A trigger message goes to the collider's object and to its rigidbody's object when that is another one.</summary>
        static void Send(Collider to, string message, Collider other)
        {
            if (!to.Live || other.m_destroyed) return;
            GameObject go = to.gameObject;
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = to.attachedRigidbody;
            if (r != null && r.gameObject != go && !r.m_destroyed) r.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        internal static RaycastHit MakeHit(Collider c, Ray ray, float d)
        {
            Vector3 p = ray.GetPoint(d);
            Bounds b = c.bounds;
            Vector3 rel = p - b.center, e = b.extents, nrm = Vector3.up;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float dist = Math.Abs(Math.Abs(rel[i]) - e[i]);
                if (dist < best) { best = dist; nrm = Vector3.zero; nrm[i] = rel[i] >= 0 ? 1 : -1; }
            }
            return new RaycastHit { m_collider = c, point = p, distance = d, normal = nrm };
        }

        /// <summary>All hits along the ray within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Results are sorted nearest first here, unlike Unity, whose RaycastAll returns its
            // hits in no set order.
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                // A collider the ray starts inside is reported at distance 0 here, unlike Unity,
                // whose raycasts do not detect colliders that contain the ray's origin.
                if (c.bounds.IntersectRay(ray, out d) && d <= maxDistance) hits.Add(MakeHit(c, ray, d));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }
    }
}
