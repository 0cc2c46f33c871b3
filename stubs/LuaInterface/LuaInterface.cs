// Stand-in for uLua's LuaInterface (the Lua 5.1 bridge Unity games of that era shipped), written from
// this project's callers and run on KeraLua (real Lua 5.4). The types the *Wrap.cs files and the game
// name: LuaTypes, LuaCSFunction, MonoPInvokeCallbackAttribute, LuaDLL (the few C calls the wraps use),
// LuaTable, LuaFunction, LuaStringBuffer; and, in the global namespace as in uLua, NoToLuaAttribute,
// LuaMethod and LuaField. LuaScriptMgr (global) is in LuaScriptMgr.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using KeraLua;

/// <summary>Marks members the wrap generator skipped. Global, as the game uses it without `using LuaInterface`.</summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
public sealed class NoToLuaAttribute : Attribute
{
    public NoToLuaAttribute() { }
}

/// <summary>One function of a wrapped class: a static or instance method ("__eq" and other "__" names go to the metatable).</summary>
public struct LuaMethod
{
    public string name;
    public LuaInterface.LuaCSFunction func;

    public LuaMethod(string str, LuaInterface.LuaCSFunction f)
    {
        name = str;
        func = f;
    }
}

/// <summary>One field of a wrapped class: the getter sees (obj, key), the setter (obj, key, value).</summary>
public struct LuaField
{
    public string name;
    public LuaInterface.LuaCSFunction getter;
    public LuaInterface.LuaCSFunction setter;

    public LuaField(string str, LuaInterface.LuaCSFunction g, LuaInterface.LuaCSFunction s)
    {
        name = str;
        getter = g;
        setter = s;
    }
}

namespace LuaInterface
{
    /// <summary>Lua's value types, numbered as in lua.h.</summary>
    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    /// <summary>A C# function Lua can call: reads its arguments from the stack of L, pushes its results, returns their count.</summary>
    public delegate int LuaCSFunction(IntPtr L);

    /// <summary>AOT marker uLua put on the wraps' functions; nothing to do here.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    /// <summary>
    /// Raised by luaL_error inside a C# function called from Lua. The bridge catches it where the call
    /// entered C# and turns it into a Lua error there (Lua's own longjmp never crosses C# frames).
    /// </summary>
    public class LuaScriptException : Exception
    {
        public LuaScriptException(string message) : base(message) { }
    }

    /// <summary>The Lua C calls the wraps make.</summary>
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) { return LuaScriptMgr.GetLua(L).GetTop(); }
        public static LuaTypes lua_type(IntPtr L, int index) { return (LuaTypes)(int)LuaScriptMgr.GetLua(L).Type(index); }
        public static double lua_tonumber(IntPtr L, int index) { return LuaScriptMgr.GetLua(L).ToNumber(index); }
        public static void lua_pushnil(IntPtr L) { LuaScriptMgr.GetLua(L).PushNil(); }

        /// <summary>Raises a Lua error with the message; does not return.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            throw new LuaScriptException(message);
        }
    }

    /// <summary>A binary Lua string going to Lua (protobuf bytes and the like): pushed as is, not as text.</summary>
    public class LuaStringBuffer
    {
        public byte[] buffer;

        public LuaStringBuffer(byte[] buf)
        {
            buffer = buf;
        }
    }

    /// <summary>A Lua value C# holds: a reference in the registry of the state it came from.</summary>
    public abstract class LuaBase : IDisposable
    {
        internal LuaScriptMgr m_mgr;
        internal int m_ref;
        internal IntPtr m_ptr;          // lua_topointer: the same Lua object gives the same pointer

        internal LuaBase(LuaScriptMgr mgr, int reference, IntPtr ptr)
        {
            m_mgr = mgr;
            m_ref = reference;
            m_ptr = ptr;
        }

        ~LuaBase()
        {
            // Lua is single-threaded: the state drops the reference on its own thread, at its next use.
            if (m_ref != 0 && m_mgr != null) m_mgr.QueueUnref(m_ref);
        }

        public void Dispose()
        {
            if (m_ref != 0 && m_mgr != null && m_mgr.IsAlive) m_mgr.Unref(m_ref);
            m_ref = 0;
            GC.SuppressFinalize(this);
        }

        internal bool Valid { get { return m_ref != 0 && m_mgr != null && m_mgr.IsAlive; } }

        /// <summary>Pushes the referenced value on the state's main stack (nil if disposed).</summary>
        internal void PushSelf(Lua lua)
        {
            if (!Valid) { lua.PushNil(); return; }
            lua.RawGetInteger(LuaRegistry.Index, m_ref);
        }

        public override bool Equals(object o)
        {
            LuaBase other = o as LuaBase;
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.GetType() == GetType() && other.m_mgr == m_mgr && other.m_ptr == m_ptr;
        }

        public override int GetHashCode()
        {
            return m_ptr.GetHashCode();
        }

        public static bool operator ==(LuaBase a, LuaBase b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(LuaBase a, LuaBase b) { return !(a == b); }
    }

    /// <summary>A Lua function. Call returns all its results (null when it raised an error, which is logged).</summary>
    public class LuaFunction : LuaBase
    {
        internal LuaFunction(LuaScriptMgr mgr, int reference, IntPtr ptr) : base(mgr, reference, ptr) { }

        public object[] Call(params object[] args)
        {
            if (!Valid)
            {
                UnityEngine.Debug.LogError("LuaFunction.Call: the function was disposed or its Lua state destroyed");
                return null;
            }
            return m_mgr.CallRef(this, args);
        }

        public object[] Call() { return Call(new object[0]); }

        public override string ToString() { return "function"; }
    }

    /// <summary>
    /// A Lua table. Keys come back as String or Double (Boolean/other values as they are), values as
    /// String, Double, Boolean, LuaTable, LuaFunction or the C# object of a userdata; Count is the
    /// array length (#t).
    /// </summary>
    public class LuaTable : LuaBase, IEnumerable
    {
        internal LuaTable(LuaScriptMgr mgr, int reference, IntPtr ptr) : base(mgr, reference, ptr) { }

        public object this[string key]
        {
            get { return m_mgr == null ? null : m_mgr.TableGet(this, key); }
            set { if (m_mgr != null) m_mgr.TableSet(this, key, value); }
        }

        public object this[int key]
        {
            get { return m_mgr == null ? null : m_mgr.TableGet(this, key); }
            set { if (m_mgr != null) m_mgr.TableSet(this, key, value); }
        }

        public object this[object key]
        {
            get { return m_mgr == null ? null : m_mgr.TableGet(this, key); }
            set { if (m_mgr != null) m_mgr.TableSet(this, key, value); }
        }

        /// <summary>The array length (raw #t).</summary>
        public int Count
        {
            get { return m_mgr == null ? 0 : m_mgr.TableLength(this); }
        }

        public ICollection Keys
        {
            get { return m_mgr == null ? new ArrayList() : m_mgr.TableKeys(this); }
        }

        public IEnumerator GetEnumerator()
        {
            return (m_mgr == null ? new List<DictionaryEntry>() : m_mgr.TableEntries(this)).GetEnumerator();
        }

        public override string ToString() { return "table"; }
    }
}
