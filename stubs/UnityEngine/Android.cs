// Stand-in for Unity 4's Android bridge (AndroidJavaClass/AndroidJavaObject and UnityPlayer.UnitySendMessage).
// Calls are dispatched by Java class name to handlers that the device stand-in registers with
// AndroidJavaClass.Register; a class nobody registered throws, as on a desktop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum JavaCallKind { CallStatic, GetStatic, Call, Get }

    /// <summary>One call into "Java": what a registered handler receives.</summary>
    public sealed class JavaCall
    {
        public JavaCallKind Kind { get; internal set; }
        /// <summary>The Java class name, e.g. "platform.system.manager.SystemManager".</summary>
        public string ClassName { get; internal set; }
        /// <summary>Method or field name.</summary>
        public string Member { get; internal set; }
        public object[] Args { get; internal set; }
        /// <summary>The C# type the caller wants back (typeof(void) for a void call).</summary>
        public Type ReturnType { get; internal set; }
        /// <summary>The object for Call/Get (null for the static kinds).</summary>
        public AndroidJavaObject Instance { get; internal set; }
        public override string ToString() { return Kind + " " + ClassName + "." + Member + "(" + string.Join(", ", Array.ConvertAll(Args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")"; }
    }

    /// <summary>Answers the calls for one Java class; returns the result (null for void calls or Set).</summary>
    public delegate object JavaClassHandler(JavaCall call);

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_class;
        internal AndroidJavaObject(string className, bool construct)
        {
            m_class = className;
            AndroidJavaClass.Handler(className);
        }
        /// <summary>Makes a Java object of a registered class (handlers use it for results).</summary>
        public static AndroidJavaObject Wrap(string className, object tag)
        {
            AndroidJavaObject o = new AndroidJavaObject(className, false);
            o.Tag = tag;
            return o;
        }

        /// <summary>Host-side state a handler keeps with the object (not a Unity member).</summary>
        public object Tag { get; set; }

        public void Call(string method, params object[] args) { AndroidJavaClass.Dispatch(JavaCallKind.Call, m_class, method, args, typeof(void), this); }
        public T Call<T>(string method, params object[] args) { return AndroidJavaClass.Convert<T>(AndroidJavaClass.Dispatch(JavaCallKind.Call, m_class, method, args, typeof(T), this)); }
        public T Get<T>(string field) { return AndroidJavaClass.Convert<T>(AndroidJavaClass.Dispatch(JavaCallKind.Get, m_class, field, new object[0], typeof(T), this)); }
        public void CallStatic(string method, params object[] args) { AndroidJavaClass.Dispatch(JavaCallKind.CallStatic, m_class, method, args, typeof(void), null); }
        public T CallStatic<T>(string method, params object[] args) { return AndroidJavaClass.Convert<T>(AndroidJavaClass.Dispatch(JavaCallKind.CallStatic, m_class, method, args, typeof(T), null)); }
        public T GetStatic<T>(string field) { return AndroidJavaClass.Convert<T>(AndroidJavaClass.Dispatch(JavaCallKind.GetStatic, m_class, field, new object[0], typeof(T), null)); }
        public void Dispose() { }
        public override string ToString() { return m_class + (Tag == null ? "" : " " + Tag); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly Dictionary<string, JavaClassHandler> s_handlers = new Dictionary<string, JavaClassHandler>();
        static readonly object s_lock = new object();
        static readonly Queue<string[]> s_messages = new Queue<string[]>();
        static bool s_hooked;

        /// <summary>Throws for a class that no stand-in registered, as a desktop player does.</summary>
        public AndroidJavaClass(string className) : base(className, false) { }

        /// <summary>Registers (or replaces) the handler that answers for a Java class (device stand-in side).</summary>
        public static void Register(string javaClass, JavaClassHandler handler)
        {
            lock (s_lock) s_handlers[javaClass] = handler;
        }

        internal static JavaClassHandler Handler(string className)
        {
            JavaClassHandler h;
            lock (s_lock) s_handlers.TryGetValue(className ?? "", out h);
            if (h == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className + " (AndroidJavaClass is only available on Android; no device stand-in registered this class)");
            return h;
        }

        internal static object Dispatch(JavaCallKind kind, string cls, string member, object[] args, Type ret, AndroidJavaObject inst)
        {
            JavaClassHandler h = Handler(cls);
            return h(new JavaCall { Kind = kind, ClassName = cls, Member = member, Args = args ?? new object[0], ReturnType = ret, Instance = inst });
        }

        internal static T Convert<T>(object v)
        {
            if (v == null) return default(T);
            if (v is T) return (T)v;
            Type t = typeof(T);
            if (t == typeof(string)) return (T)(object)v.ToString();
            if (t.IsPrimitive && v is IConvertible) return (T)System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray && v is Array)
            {
                Array src = (Array)v;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(src.GetValue(i), i);
                return (T)(object)dst;
            }
            throw new AndroidJavaException("cannot convert " + v.GetType().Name + " to " + t.Name);
        }

        /// <summary>UnityPlayer.UnitySendMessage: delivered on the main thread at the start of the next frame, as on
        /// Android (the object is found by name; a missing object or method is only logged). Safe from any thread.</summary>
        public static void UnitySendMessage(string objectName, string method, string message)
        {
            lock (s_lock)
            {
                s_messages.Enqueue(new[] { objectName, method, message ?? "" });
                if (!s_hooked) { s_hooked = true; Engine.BeforeFrame += DeliverMessages; Engine.Resetting += ClearMessages; }
            }
        }
        static void ClearMessages() { lock (s_lock) s_messages.Clear(); }

        static void DeliverMessages()
        {
            while (true)
            {
                string[] m;
                lock (s_lock) { if (s_messages.Count == 0) return; m = s_messages.Dequeue(); }
                GameObject go = GameObject.Find(m[0]);
                if (go == null) { Debug.LogWarning("UnitySendMessage: object " + m[0] + " not found"); continue; }
                go.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
