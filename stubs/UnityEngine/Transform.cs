// Stand-in for the Unity 4 Transform: a hierarchy with local position/rotation/scale and world values computed from it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 pos = position; Quaternion rot = rotation;
            bool was = m_gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            // Only position and rotation are restored; Unity also adjusts localScale so that the
            // world scale stays the same.
            if (worldPositionStays) { position = pos; rotation = rot; }
            bool now = m_gameObject.activeInHierarchy;
            if (was != now && !m_gameObject.m_isAsset) Engine.ActiveChanged(m_gameObject, now);
        }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int i) { return m_children[i]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
        /// <summary>
        /// A root gives 0 here; Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
        public void SetAsFirstSibling() { if (m_parent != null) { m_parent.m_children.Remove(this); m_parent.m_children.Insert(0, this); } }
        public void SetAsLastSibling() { if (m_parent != null) { m_parent.m_children.Remove(this); m_parent.m_children.Add(this); } }
        public void DetachChildren() { foreach (Transform c in m_children.ToArray()) c.parent = null; }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        /// <summary>Finds a child by name or by a "a/b/c" path. A placeholder prefab makes a blank child on first lookup.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (Transform c in t.m_children) if (!c.m_destroyed && c.name == part) { found = c; break; }
                // Unity's Find gives null when no child matches; here MakeBlankChild is asked
                // first, and null comes only when it makes no child.
                if (found == null) found = Engine.MakeBlankChild(t, part);
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { Vector3 w = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition; return m_parent == null ? w : m_parent.TransformPoint(w); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            Vector3 l = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(l.x, m_localScale.x), Div(l.y, m_localScale.y), Div(l.z, m_localScale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 s = lossyScale; Quaternion ri = Quaternion.Inverse(rotation);
                Vector3 inv = new Vector3(Div(1, s.x), Div(1, s.y), Div(1, s.z));
                Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, inv);
                Matrix4x4 r = Matrix4x4.TRS(Vector3.zero, ri, Vector3.one);
                Matrix4x4 o = new Matrix4x4();
                o.m00 = m.m00 * r.m00; o.m01 = m.m00 * r.m01; o.m02 = m.m00 * r.m02;
                o.m10 = m.m11 * r.m10; o.m11 = m.m11 * r.m11; o.m12 = m.m11 * r.m12;
                o.m20 = m.m22 * r.m20; o.m21 = m.m22 * r.m21; o.m22 = m.m22 * r.m22;
                Vector3 t = -o.MultiplyVector(position);
                o.m03 = t.x; o.m13 = t.y; o.m23 = t.z; o.m33 = 1;
                return o;
            }
        }

        public void Translate(Vector3 d) { Translate(d, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space s) { Translate(new Vector3(x, y, z), s); }
        public void Translate(Vector3 d, Space s) { position += s == Space.World ? d : TransformDirection(d); }
        public void Translate(Vector3 d, Transform relativeTo) { position += relativeTo == null ? d : relativeTo.TransformDirection(d); }
        public void Rotate(Vector3 e) { Rotate(e, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space s) { Rotate(new Vector3(x, y, z), s); }
        public void Rotate(Vector3 e, Space s)
        {
            Quaternion q = Quaternion.Euler(e);
            if (s == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space s)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (s == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
        public void LookAt(Vector3 target, Vector3 up) { if (target != position) rotation = Quaternion.LookRotation(target - position, up); }
    }
}
