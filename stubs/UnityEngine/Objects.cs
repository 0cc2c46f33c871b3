// Stand-in for the Unity 4 engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Messages (Awake, OnEnable, Start, Update, ...) are found by name, private ones too, and run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        internal int m_id = s_nextId++;
        internal static int NewId() { return s_nextId++; }
        internal object CloneRaw() { return MemberwiseClone(); }
        internal bool m_destroyed;
        string m_name = "";
        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }
        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.m_destroyed, bn = ReferenceEquals(b, null) || b.m_destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_destroyed); }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        /// <summary>
        /// The allowAssets argument is ignored here, unlike Unity, which refuses to destroy an
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowAssets) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj) { GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null); if (go != null) go.transform.root.gameObject.m_keep = true; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type t) { Object[] all = FindObjectsOfType(t); return all.Length > 0 ? all[0] : null; }
        public static Object[] FindObjectsOfType(Type t)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (t.IsAssignableFrom(typeof(GameObject))) list.Add(go);
                foreach (Component c in go.m_components) if (t.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_keep;
        internal bool m_isAsset;
        internal bool m_placeholder;
        /// <summary>Index keyword "sealed": a lookup of an unlisted child finds nothing (no blank child is made).</summary>
        internal bool m_sealed;
        internal string m_assetPath;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.CreatingAsset) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_isAsset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!asset) Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string can be set as the tag in this stub, unlike Unity, which throws when the tag
        /// is not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
                return !m_destroyed;
            }
        }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (m_isAsset) return;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActiveChanged(this, now);
        }
        public void SetActiveRecursively(bool value) { SetActive(value); foreach (Transform c in m_transform) c.gameObject.SetActiveRecursively(value); }
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            AttachComponent(c);
            return c;
        }
        /// <summary>Unity 4: adds a script component by its class name.</summary>
        public Component AddComponent(string className)
        {
            Type t = Engine.FindType(className);
            if (t == null) { Debug.LogError("AddComponent: no script class named " + className); return null; }
            return AddComponent(t);
        }
        internal void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (!m_isAsset && activeInHierarchy) Engine.Awaken(c);
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) return c;
            // Where Unity returns null when no component of the type is found, this stub hands the
            // lookup to Engine.MakeBlankComponent and returns whatever that gives.
            return Engine.MakeBlankComponent(this, t);
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in m_components) if (!c.m_destroyed && c is T) l.Add((T)(object)c); return l.ToArray(); }
        public Component[] GetComponents(Type t) { List<Component> l = new List<Component>(); foreach (Component c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }
        public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(false); return all.Length > 0 ? all[0] : default(T); }
        public Component GetComponentInChildren(Type t) { foreach (Component c in GetComponentsInChildren(t, false)) return c; return null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) l.Add((T)(object)c);
            return l.ToArray();
        }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            Collect(this, t, includeInactive, l);
            return l.ToArray();
        }
        static void Collect(GameObject go, Type t, bool inactive, List<Component> l)
        {
            if (!inactive && !go.m_activeSelf) return;
            foreach (Component c in go.m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) l.Add(c);
            foreach (Transform ch in go.transform.m_children.ToArray()) Collect(ch.m_gameObject, t, inactive, l);
        }
        public T GetComponentInParent<T>() { for (Transform t = m_transform; t != null; t = t.m_parent) { T c = t.m_gameObject.FindOwn<T>(); if (c != null) return c; } return default(T); }
        internal Component FindOwnExact(Type t) { foreach (Component c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) return c; return null; }
        internal T FindOwn<T>() { foreach (Component c in m_components) if (!c.m_destroyed && c is T) return (T)(object)c; return default(T); }

        public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) found |= Engine.CallMessage(c, method, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
        {
            // The options argument never causes an error here: every object is sent
            // DontRequireReceiver, so a broadcast with RequireReceiver and no receiver logs
            // nothing, unlike Unity.
            SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform c in m_transform.m_children.ToArray()) c.m_gameObject.BroadcastMessage(method, value, options);
        }
        public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
        {
            // As in BroadcastMessage, options is ignored, and no error is logged when nothing on
            // the path to the root receives the message, even with RequireReceiver.
            for (Transform t = m_transform; t != null; t = t.m_parent) t.m_gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name) { return Engine.Find(name); }
        /// <summary>
        /// A tag that is not defined just finds nothing in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) { foreach (GameObject go in Engine.AllObjects()) if (go.activeInHierarchy && go.tag == tag) return go; return null; }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { List<GameObject> l = new List<GameObject>(); foreach (GameObject go in Engine.AllObjects()) if (go.activeInHierarchy && go.tag == tag) l.Add(go); return l.ToArray(); }
        /// <summary>
        /// This makes only an empty GameObject named after the primitive kind, unlike Unity, which
        /// also adds a mesh, a renderer and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        // Unity 4 shortcut properties (GetComponent of each kind).
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
        public override string name { get { return m_gameObject == null ? "" : m_gameObject.name; } set { if (m_gameObject != null) m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string t) { return m_gameObject.tag == t; }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return m_gameObject.GetComponent(t); }
        public Component GetComponent(string t) { return m_gameObject.GetComponent(t); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t) { return m_gameObject.GetComponentsInChildren(t, false); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string method) { m_gameObject.SendMessage(method); }
        public void SendMessage(string method, object value) { m_gameObject.SendMessage(method, value); }
        public void SendMessage(string method, object value, SendMessageOptions o) { m_gameObject.SendMessage(method, value, o); }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.DontRequireReceiver) { m_gameObject.BroadcastMessage(method, value, o); }
        public void SendMessageUpwards(string method, object value = null, SendMessageOptions o = SendMessageOptions.DontRequireReceiver) { m_gameObject.SendMessageUpwards(method, value, o); }

        // Unity 4 shortcut properties (GetComponent of each kind).
        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Animation animation { get { return m_gameObject.animation; } }
        public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken, m_started, m_onEnabled;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject != null && !m_gameObject.m_isAsset && m_gameObject.activeInHierarchy && m_awoken)
                    Engine.SetEnabledState(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator m_routine;
        internal MonoBehaviour m_owner;
        internal string m_method;
        internal bool m_done;
        internal object m_wait;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }
        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string method, float time) { Engine.AddInvoke(this, method, time, -1f); }
        public void InvokeRepeating(string method, float time, float repeatRate) { Engine.AddInvoke(this, method, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string method) { Engine.CancelInvoke(this, method); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string method) { return Engine.IsInvoking(this, method); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
        public Coroutine StartCoroutine(string method, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), method);
            if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), method);
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public void StopCoroutine(string method) { Engine.StopCoroutines(this, method, null); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, null, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_done = true; }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type a, Type b) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string t) { } }
}
