// Stand-in for uLua's LuaScriptMgr (global namespace, as in uLua): one Lua state (KeraLua, real Lua 5.4)
// with the standard libraries, the game's wraps bound by its LuaBinder.Bind(L), and the static
// push/get/check helpers the *Wrap.cs files call with the raw state pointer L.
//
// How the bridge works:
// - C# objects reach Lua as full userdata holding a handle id (the object lives in a handle table here).
//   The same object always gives the same userdata while Lua holds it (a weak id->userdata table).
//   Its metatable is the one RegisterLib made for its type or nearest registered base type; __index
//   looks in the class table (methods), then the field getters, then the RegisterLib base chain, then,
//   for members no wrap lists (engine and NGUI types), public properties/fields/methods by reflection.
//   C# arrays and lists index 0-based (arr[0], arr.Length / #arr), as LuaInterface did.
// - Static members live in the global table named by RegisterLib; its metatable serves static field
//   getters/setters (LuaManager.Instance) and the base class's statics.
// - Values to C#: number -> Double, string -> String, boolean -> Boolean, table -> LuaTable,
//   function -> LuaFunction, userdata -> the object, nil -> null. C# numbers go to Lua as integers
//   when integral (so "id" .. 3 gives "id3" as under Lua 5.1), otherwise as floats.
// - Errors: every C# function is entered through one native trampoline that catches all exceptions
//   (luaL_error throws one) and returns (false, message); a small Lua closure around it then calls
//   error(). So Lua's longjmp never crosses a C# frame. Calls from C# into Lua are protected calls
//   with a traceback; a Lua error there is logged with Debug.LogError and the call returns null.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using LuaInterface;
using LuaCSFunction = LuaInterface.LuaCSFunction;
using LuaFunction = LuaInterface.LuaFunction;
using LuaTable = LuaInterface.LuaTable;

public class LuaScriptMgr
{
    // ------------------------------------------------------------------ state registry

    static readonly Dictionary<IntPtr, LuaScriptMgr> s_states = new Dictionary<IntPtr, LuaScriptMgr>();
    // The one native entry for every C# function; static so the delegate is never collected.
    static readonly KeraLua.LuaFunction s_trampoline = Trampoline;
    const int UserdataMagic = 0x554C5541;   // "ULUA": marks the userdata this bridge made
    const int MultRet = -1;

    internal Lua lua;
    IntPtr m_L;
    bool m_alive;
    readonly List<LuaCSFunction> m_functions = new List<LuaCSFunction>();   // id = index + 1
    readonly Dictionary<int, object> m_objects = new Dictionary<int, object>();
    readonly Dictionary<object, int> m_ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
    int m_nextId = 1;
    readonly Dictionary<Type, ClassInfo> m_classes = new Dictionary<Type, ClassInfo>();
    readonly Dictionary<Type, ClassInfo> m_classCache = new Dictionary<Type, ClassInfo>();
    readonly HashSet<string> m_loaded = new HashSet<string>();
    readonly ConcurrentQueue<int> m_pendingUnrefs = new ConcurrentQueue<int>();
    int m_helpersRef, m_wrapRef, m_tracebackRef, m_uboxRef, m_getRef, m_setRef, m_findRef, m_rcacheRef;

    sealed class ClassInfo
    {
        public Type type;
        public string name;
        public Type baseType;
        public int libRef;     // the global class table (0: none)
        public int metaRef;    // the instances' metatable
        public readonly Dictionary<string, LuaField> fields = new Dictionary<string, LuaField>();
    }

    public LuaScriptMgr()
    {
        lua = new Lua(true);
        lua.Encoding = Encoding.UTF8;
        m_L = lua.Handle;
        m_alive = true;
        s_states[m_L] = this;
        InitHelpers();
        ClassInfo objectClass = new ClassInfo { type = typeof(object), name = "object" };
        objectClass.metaRef = CreateMeta(objectClass);
        m_classes[typeof(object)] = objectClass;
        AddPackagePath(LuaPath());
        Bind();
    }

    internal bool IsAlive { get { return m_alive; } }

    internal static Lua GetLua(IntPtr L)
    {
        LuaScriptMgr m;
        if (s_states.TryGetValue(L, out m)) return m.lua;
        return Lua.FromIntPtr(L);
    }

    internal static LuaScriptMgr GetMgr(IntPtr L)
    {
        LuaScriptMgr m;
        if (s_states.TryGetValue(L, out m)) return m;
        Lua l = Lua.FromIntPtr(L);
        if (l != null && l.MainThread != null && s_states.TryGetValue(l.MainThread.Handle, out m)) return m;
        throw new InvalidOperationException("no LuaScriptMgr owns this Lua state");
    }

    // ------------------------------------------------------------------ reflection into the game (stubs can't reference src)

    static MethodInfo s_luaPath, s_bind;

    static MethodInfo FindStatic(string typeName, string method, Type[] args)
    {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type t = a.GetType(typeName, false);
            if (t == null) continue;
            MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, args, null);
            if (m != null) return m;
        }
        return null;
    }

    /// <summary>SimpleFramework.Util.LuaPath() of the game (ends in "/").</summary>
    static string LuaPath()
    {
        if (s_luaPath == null) s_luaPath = FindStatic("SimpleFramework.Util", "LuaPath", Type.EmptyTypes);
        if (s_luaPath != null) return (string)s_luaPath.Invoke(null, null);
        return UnityEngine.Application.persistentDataPath + "/lua/";
    }

    void Bind()
    {
        if (s_bind == null) s_bind = FindStatic("LuaBinder", "Bind", new Type[] { typeof(IntPtr) });
        // When no LuaBinder.Bind(IntPtr) is found in any loaded assembly, this stub returns
        // without binding anything, so Lua sees only the standard libraries, print and unpack;
        // uLua calls LuaBinder.Bind directly.
        if (s_bind == null) return;
        try { s_bind.Invoke(null, new object[] { m_L }); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
    }

    // ------------------------------------------------------------------ Lua-side helpers

    const string HelperChunk = @"
local H = {}
local error, select, type, tostring = error, select, type, tostring
local function pass(ok, ...)
  if ok then return ... end
  error((...), 2)
end
function H.wrap(cfn) return function(...) return pass(cfn(...)) end end
function H.traceback(e)
  if type(e) ~= 'string' then e = tostring(e) end
  return debug.traceback(e, 2)
end
function H.get(t, k) return t[k] end
function H.set(t, k, v) t[k] = v end
function H.find(name)
  local v = _G
  for part in string.gmatch(name, '[^%.]+') do
    local tv = type(v)
    if tv ~= 'table' and tv ~= 'userdata' then return nil end
    v = v[part]
    if v == nil then return nil end
  end
  return v
end
function H.makeprint(log)
  return function(...)
    local n = select('#', ...)
    local s = {}
    for i = 1, n do s[i] = tostring((select(i, ...))) end
    log(table.concat(s, '\t'))
  end
end
function H.addpath(p) package.path = p .. '?.lua;' .. package.path end
function H.isloaded(name)
  return package.loaded[name] ~= nil or package.loaded[(name:gsub('/', '.'))] ~= nil
end
function H.markloaded(name, v)
  if v == nil then v = true end
  local dotted = (name:gsub('/', '.'))
  if package.loaded[name] == nil then package.loaded[name] = v end
  if package.loaded[dotted] == nil then package.loaded[dotted] = v end
end
H.ubox = setmetatable({}, { __mode = 'v' })
H.rcache = {}
unpack = unpack or table.unpack
return H
";

    void InitHelpers()
    {
        if (lua.LoadString(HelperChunk, "=ulua") != LuaStatus.OK || lua.PCall(0, 1, 0) != LuaStatus.OK)
            throw new InvalidOperationException("LuaScriptMgr: helper chunk failed: " + ToStr(lua, -1));
        int h = lua.GetTop();
        m_wrapRef = FieldRef(h, "wrap");
        m_tracebackRef = FieldRef(h, "traceback");
        m_getRef = FieldRef(h, "get");
        m_setRef = FieldRef(h, "set");
        m_findRef = FieldRef(h, "find");
        m_uboxRef = FieldRef(h, "ubox");
        m_rcacheRef = FieldRef(h, "rcache");
        // print goes to the engine's log, as uLua's does.
        lua.GetField(h, "makeprint");
        PushCSFunction(lua, L => { UnityEngine.Debug.Log("LUA: " + GetLuaString(L, 1)); return 0; });
        lua.PCall(1, 1, 0);
        lua.SetGlobal("print");
        m_helpersRef = lua.Ref(LuaRegistry.Index);
    }

    int FieldRef(int tableIndex, string name)
    {
        lua.GetField(tableIndex, name);
        return lua.Ref(LuaRegistry.Index);
    }

    void AddPackagePath(string path)
    {
        lua.RawGetInteger(LuaRegistry.Index, m_helpersRef);
        lua.GetField(-1, "addpath");
        lua.PushString(path.Replace('\\', '/'));
        if (lua.PCall(1, 0, 0) != LuaStatus.OK) lua.Pop(1);
        lua.Pop(1);
    }

    /// <summary>Adds Util.LuaPath() + relativePath + "/?.lua" to the search path of every live state.</summary>
    public static void addSearchPath(string relativePath)
    {
        string rel = (relativePath ?? "").Replace('\\', '/').Trim('/');
        string path = LuaPath() + (rel.Length > 0 ? rel + "/" : "");
        foreach (LuaScriptMgr m in s_states.Values.ToArray()) m.AddPackagePath(path);
    }

    // ------------------------------------------------------------------ C# functions into Lua

    int RegisterFunction(LuaCSFunction f)
    {
        m_functions.Add(f);
        return m_functions.Count;
    }

    /// <summary>Pushes f as a Lua function (the error-raising Lua closure around the native trampoline).</summary>
    internal void PushCSFunction(Lua l, LuaCSFunction f)
    {
        int id = RegisterFunction(f);
        l.CheckStack(4);
        l.RawGetInteger(LuaRegistry.Index, m_wrapRef);
        l.PushInteger(id);
        l.PushCClosure(s_trampoline, 1);
        if (l.PCall(1, 1, 0) != LuaStatus.OK) { l.Pop(1); l.PushNil(); }
    }

    static int Trampoline(IntPtr L)
    {
        LuaScriptMgr mgr;
        Lua l;
        try
        {
            mgr = GetMgr(L);
            l = L == mgr.m_L ? mgr.lua : Lua.FromIntPtr(L);
        }
        catch (Exception)
        {
            return 0;
        }
        int id = (int)l.ToInteger(Lua.UpValueIndex(1));
        int n;
        try
        {
            LuaCSFunction f = mgr.m_functions[id - 1];
            n = f(L);
            if (n < 0) n = 0;
        }
        catch (Exception e)
        {
            string msg = ErrorText(e);
            l.SetTop(0);
            l.CheckStack(2);
            l.PushBoolean(false);
            l.PushString(msg);
            return 2;
        }
        int top = l.GetTop();
        if (n > top) n = top;
        l.CheckStack(1);
        l.PushBoolean(true);
        l.Insert(-(n + 1));
        return n + 1;
    }

    static string ErrorText(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        if (e is LuaScriptException) return e.Message;
        return e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
    }

    // ------------------------------------------------------------------ values: C# -> Lua

    static bool IsNumber(object o)
    {
        return o is double || o is float || o is int || o is long || o is short || o is byte || o is sbyte
            || o is uint || o is ulong || o is ushort || o is decimal || o is char;
    }

    internal static void PushNumber(Lua l, double d)
    {
        if (d == Math.Floor(d) && d >= -9.2e18 && d <= 9.2e18 && !(d == 0 && double.IsNegative(d)))
            l.PushInteger((long)d);
        else
            l.PushNumber(d);
    }

    static void PushStr(Lua l, string s)
    {
        if (s == null) l.PushNil();
        else l.PushBuffer(Encoding.UTF8.GetBytes(s));
    }

    /// <summary>uLua's PushVarObject: a value by its runtime type.</summary>
    internal void PushAny(Lua l, object o)
    {
        l.CheckStack(3);
        if (o == null) { l.PushNil(); return; }
        if (o is string) { PushStr(l, (string)o); return; }
        if (o is bool) { l.PushBoolean((bool)o); return; }
        if (o is char) { PushNumber(l, (char)o); return; }
        if (IsNumber(o)) { PushNumber(l, Convert.ToDouble(o, CultureInfo.InvariantCulture)); return; }
        if (o is Enum) { PushNumber(l, Convert.ToInt64(o, CultureInfo.InvariantCulture)); return; }
        LuaBase lb = o as LuaBase;
        if (!ReferenceEquals(lb, null))
        {
            if (lb.m_mgr == this) lb.PushSelf(l); else l.PushNil();
            return;
        }
        if (o is LuaStringBuffer) { l.PushBuffer(((LuaStringBuffer)o).buffer ?? new byte[0]); return; }
        if (o is LuaCSFunction) { PushCSFunction(l, (LuaCSFunction)o); return; }
        if (o is IntPtr) { l.PushLightUserData((IntPtr)o); return; }
        UnityEngine.Object uo = o as UnityEngine.Object;
        if (!ReferenceEquals(uo, null) && uo == null) { l.PushNil(); return; }   // destroyed
        PushUserdata(l, o);
    }

    internal void PushUserdata(Lua l, object o)
    {
        l.CheckStack(4);
        int id;
        if (m_ids.TryGetValue(o, out id))
        {
            l.RawGetInteger(LuaRegistry.Index, m_uboxRef);
            if (l.RawGetInteger(-1, id) == LuaType.UserData) { l.Remove(-2); return; }
            l.Pop(2);
        }
        id = m_nextId++;
        m_objects[id] = o;
        m_ids[o] = id;
        IntPtr p = l.NewUserData(8);
        Marshal.WriteInt32(p, UserdataMagic);
        Marshal.WriteInt32(p, 4, id);
        ClassInfo ci = ClassFor(o.GetType());
        l.RawGetInteger(LuaRegistry.Index, ci.metaRef);
        l.SetMetaTable(-2);
        l.RawGetInteger(LuaRegistry.Index, m_uboxRef);
        l.PushCopy(-2);
        l.RawSetInteger(-2, id);
        l.Pop(1);
    }

    // ------------------------------------------------------------------ values: Lua -> C#

    static string ToStr(Lua l, int index)
    {
        LuaType t = l.Type(index);
        if (t == LuaType.String)
        {
            byte[] b = l.ToBuffer(index, false);
            return b == null ? null : Encoding.UTF8.GetString(b);
        }
        if (t == LuaType.Number) return NumberText(l, index);
        if (t == LuaType.Boolean) return l.ToBoolean(index) ? "true" : "false";
        if (t == LuaType.Nil || t == LuaType.None) return null;
        return l.TypeName(t) + ": 0x" + l.ToPointer(index).ToString("x");
    }

    static string NumberText(Lua l, int index)
    {
        if (l.IsInteger(index)) return l.ToInteger(index).ToString(CultureInfo.InvariantCulture);
        double d = l.ToNumber(index);
        if (d == Math.Floor(d) && Math.Abs(d) < 1e15) return ((long)d).ToString(CultureInfo.InvariantCulture);
        return d.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>The handle id in a userdata this bridge made; 0 (no object's id) for any other value.</summary>
    static int UserdataId(Lua l, int index)
    {
        if (l.Type(index) != LuaType.UserData || l.RawLen(index) < 8) return 0;
        IntPtr p = l.ToUserData(index);
        if (p == IntPtr.Zero || Marshal.ReadInt32(p) != UserdataMagic) return 0;
        return Marshal.ReadInt32(p, 4);
    }

    object GetUserdataObject(Lua l, int index)
    {
        object o;
        return m_objects.TryGetValue(UserdataId(l, index), out o) ? o : null;
    }

    /// <summary>uLua's GetVarObject: the C# value of the Lua value at index.</summary>
    internal object ToObject(Lua l, int index)
    {
        switch (l.Type(index))
        {
            case LuaType.Boolean: return l.ToBoolean(index);
            case LuaType.Number: return l.ToNumber(index);
            case LuaType.String: return ToStr(l, index);
            case LuaType.Table:
            {
                l.PushCopy(index);
                IntPtr p = l.ToPointer(-1);
                return new LuaTable(this, l.Ref(LuaRegistry.Index), p);
            }
            case LuaType.Function:
            {
                l.PushCopy(index);
                IntPtr p = l.ToPointer(-1);
                return new LuaFunction(this, l.Ref(LuaRegistry.Index), p);
            }
            case LuaType.UserData: return GetUserdataObject(l, index);
            case LuaType.LightUserData: return l.ToUserData(index);
            default: return null;
        }
    }

    // ------------------------------------------------------------------ classes (RegisterLib)

    ClassInfo ClassFor(Type t)
    {
        ClassInfo ci;
        if (m_classCache.TryGetValue(t, out ci)) return ci;
        for (Type x = t; x != null; x = x.BaseType)
            if (m_classes.TryGetValue(x, out ci)) break;
        if (ci == null) ci = m_classes[typeof(object)];
        m_classCache[t] = ci;
        return ci;
    }

    /// <summary>The class whose members ci's lookups fall back to: RegisterLib's baseType, or the nearest registered ancestor.</summary>
    ClassInfo BaseOf(ClassInfo ci)
    {
        if (ci.type == typeof(object)) return null;
        Type start = ci.baseType ?? ci.type.BaseType;
        for (Type x = start; x != null; x = x.BaseType)
        {
            ClassInfo b;
            if (x != ci.type && m_classes.TryGetValue(x, out b)) return b;
        }
        return null;
    }

    int CreateMeta(ClassInfo ci)
    {
        lua.NewTable();
        int mt = lua.GetTop();
        SetFn(mt, "__index", L => InstanceIndex(L, ci));
        SetFn(mt, "__newindex", L => InstanceNewIndex(L, ci));
        SetFn(mt, "__gc", GcUserdata);
        SetFn(mt, "__eq", DefaultEq);
        SetFn(mt, "__tostring", L => { object o = GetMgr(L).GetUserdataObject(GetLua(L), 1); Push(L, o == null ? "null" : o.ToString()); return 1; });
        SetFn(mt, "__len", LenUserdata);
        lua.PushString(ci.type.FullName);
        lua.SetField(mt, "__name");
        return lua.Ref(LuaRegistry.Index);
    }

    void SetFn(int tableIndex, string name, LuaCSFunction f)
    {
        PushCSFunction(lua, f);
        lua.SetField(tableIndex, name);
    }

    /// <summary>
    /// Registers a wrapped class: the global table `lib` with its methods, the instances' metatable,
    /// and the fields. Lookups fall back to baseType's class.
    /// </summary>
    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        LuaScriptMgr m = GetMgr(L);
        m.RegisterLib(libName, t, regs, fields, baseType);
    }

    void RegisterLib(string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        Lua l = lua;
        int top = l.GetTop();
        ClassInfo ci = null;
        if (t != null && !m_classes.TryGetValue(t, out ci))
        {
            ci = new ClassInfo { type = t, name = libName, baseType = baseType };
            ci.metaRef = CreateMeta(ci);
            m_classes[t] = ci;
        }
        if (ci != null)
        {
            ci.name = libName;
            if (baseType != null) ci.baseType = baseType;
        }
        m_classCache.Clear();

        // the global class table (reused if it exists)
        if (l.GetGlobal(libName) != LuaType.Table)
        {
            l.Pop(1);
            l.NewTable();
            l.PushCopy(-1);
            l.SetGlobal(libName);
        }
        int lib = l.GetTop();
        if (ci != null && ci.libRef == 0)
        {
            l.PushCopy(lib);
            ci.libRef = l.Ref(LuaRegistry.Index);
            l.NewTable();
            int libMeta = l.GetTop();
            ClassInfo c = ci;
            SetFn(libMeta, "__index", L => StaticIndex(L, c));
            SetFn(libMeta, "__newindex", L => StaticNewIndex(L, c));
            l.SetMetaTable(lib);
        }
        if (regs != null)
        {
            foreach (LuaMethod r in regs)
            {
                if (r.func == null || string.IsNullOrEmpty(r.name)) continue;
                if (r.name.StartsWith("__", StringComparison.Ordinal) && ci != null)
                {
                    l.RawGetInteger(LuaRegistry.Index, ci.metaRef);
                    PushCSFunction(l, r.func);
                    l.SetField(-2, r.name);
                    l.Pop(1);
                }
                else
                {
                    l.PushString(r.name);
                    PushCSFunction(l, r.func);
                    l.RawSet(lib);
                }
            }
        }
        if (fields != null && ci != null)
            foreach (LuaField f in fields)
                if (!string.IsNullOrEmpty(f.name)) ci.fields[f.name] = f;
        l.SetTop(top);
    }

    // ------------------------------------------------------------------ metamethods

    int InstanceIndex(IntPtr L, ClassInfo ci)
    {
        Lua l = GetLua(L);
        object obj = GetUserdataObject(l, 1);
        LuaType kt = l.Type(2);
        if (kt == LuaType.Number)
        {
            IList list = obj as IList;
            if (list != null)
            {
                int i = (int)l.ToNumber(2);
                if (i >= 0 && i < list.Count) PushAny(l, list[i]); else l.PushNil();
                return 1;
            }
            l.PushNil();
            return 1;
        }
        if (kt != LuaType.String) { l.PushNil(); return 1; }
        string key = ToStr(l, 2);
        int n;
        if (IndexChain(L, l, ci, key, null, out n)) return n;
        if (obj != null && ReflectGet(l, obj, key)) return 1;
        l.PushNil();
        return 1;
    }

    int InstanceNewIndex(IntPtr L, ClassInfo ci)
    {
        Lua l = GetLua(L);
        object obj = GetUserdataObject(l, 1);
        LuaType kt = l.Type(2);
        if (kt == LuaType.Number && obj is IList)
        {
            IList list = (IList)obj;
            Type et = obj.GetType().IsArray ? obj.GetType().GetElementType() : ListElementType(obj.GetType());
            object v;
            if (!ConvertTo(ToObject(l, 3), et, out v)) throw new LuaScriptException("cannot store a " + l.TypeName(l.Type(3)) + " in a list of " + et.Name);
            list[(int)l.ToNumber(2)] = v;
            return 0;
        }
        string key = ToStr(l, 2);
        int n;
        if (NewIndexChain(L, l, ci, key, out n)) return n;
        if (obj != null && ReflectSet(l, obj, key, 3)) return 0;
        throw new LuaScriptException(string.Format("field or property '{0}' does not exist on {1}", key, obj == null ? ci.name : obj.GetType().Name));
    }

    int StaticIndex(IntPtr L, ClassInfo ci)
    {
        Lua l = GetLua(L);
        if (l.Type(2) != LuaType.String) { l.PushNil(); return 1; }
        string key = ToStr(l, 2);
        int n;
        if (IndexChain(L, l, ci, key, ci, out n)) return n;
        l.PushNil();
        return 1;
    }

    int StaticNewIndex(IntPtr L, ClassInfo ci)
    {
        Lua l = GetLua(L);
        int n;
        if (l.Type(2) == LuaType.String && NewIndexChain(L, l, ci, ToStr(l, 2), out n)) return n;
        l.SetTop(3);
        l.RawSet(1);
        return 0;
    }

    /// <summary>
    /// Looks key (stack slot 2) up from ci along its base chain: each class table (but skipLib's), then
    /// the field getter. True when found: its value pushed, results the count to return.
    /// </summary>
    bool IndexChain(IntPtr L, Lua l, ClassInfo ci, string key, ClassInfo skipLib, out int results)
    {
        results = 0;
        for (ClassInfo c = ci; c != null; c = BaseOf(c))
        {
            if (c != skipLib && c.libRef != 0)
            {
                l.RawGetInteger(LuaRegistry.Index, c.libRef);
                l.PushCopy(2);
                if (l.RawGet(-2) != LuaType.Nil) { l.Remove(-2); results = 1; return true; }
                l.Pop(2);
            }
            LuaField f;
            if (c.fields.TryGetValue(key, out f) && f.getter != null)
            {
                l.SetTop(2);
                results = f.getter(L);
                return true;
            }
        }
        return false;
    }

    /// <summary>Runs key's field setter (value at stack slot 3) from ci along its base chain; false when no class has the field.</summary>
    bool NewIndexChain(IntPtr L, Lua l, ClassInfo ci, string key, out int results)
    {
        results = 0;
        for (ClassInfo c = ci; c != null; c = BaseOf(c))
        {
            LuaField f;
            if (c.fields.TryGetValue(key, out f))
            {
                if (f.setter == null) throw new LuaScriptException("field " + key + " of " + c.name + " is read-only");
                l.SetTop(3);
                results = f.setter(L);
                return true;
            }
        }
        return false;
    }

    static int GcUserdata(IntPtr L)
    {
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        int id = UserdataId(l, 1);
        object o;
        if (m.m_objects.TryGetValue(id, out o))
        {
            m.m_objects.Remove(id);
            int cur;
            if (m.m_ids.TryGetValue(o, out cur) && cur == id) m.m_ids.Remove(o);
        }
        return 0;
    }

    static int DefaultEq(IntPtr L)
    {
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        object a = m.GetUserdataObject(l, 1), b = m.GetUserdataObject(l, 2);
        l.PushBoolean(ReferenceEquals(a, b) || (a != null && a.Equals(b)));
        return 1;
    }

    static int LenUserdata(IntPtr L)
    {
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        ICollection c = m.GetUserdataObject(l, 1) as ICollection;
        if (c == null) throw new LuaScriptException("attempt to get length of a C# object that is not a collection");
        l.PushInteger(c.Count);
        return 1;
    }

    // ------------------------------------------------------------------ reflection fallback (members no wrap lists)

    static readonly Dictionary<string, MemberInfo[]> s_members = new Dictionary<string, MemberInfo[]>();

    static MemberInfo[] MembersOf(Type t, string name)
    {
        string k = t.AssemblyQualifiedName + ":" + name;
        MemberInfo[] ms;
        if (s_members.TryGetValue(k, out ms)) return ms;
        ms = t.GetMember(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
            .Where(x => !x.IsDefined(typeof(NoToLuaAttribute), true))
            .ToArray();
        s_members[k] = ms;
        return ms;
    }

    bool ReflectGet(Lua l, object obj, string key)
    {
        Type t = obj.GetType();
        MemberInfo[] ms = MembersOf(t, key);
        if (ms.Length == 0) return false;
        PropertyInfo p = ms.OfType<PropertyInfo>().FirstOrDefault(x => x.CanRead && x.GetIndexParameters().Length == 0);
        if (p != null) { PushAny(l, Unwrap(() => p.GetValue(p.GetMethod.IsStatic ? null : obj))); return true; }
        FieldInfo f = ms.OfType<FieldInfo>().FirstOrDefault();
        if (f != null) { PushAny(l, f.GetValue(f.IsStatic ? null : obj)); return true; }
        MethodInfo[] methods = ms.OfType<MethodInfo>().Where(m => !m.IsGenericMethodDefinition).ToArray();
        if (methods.Length == 0) return false;
        // one Lua function per (type, name), kept in the registry
        string ck = t.AssemblyQualifiedName + ":" + key;
        l.RawGetInteger(LuaRegistry.Index, m_rcacheRef);
        if (l.GetField(-1, ck) == LuaType.Function) { l.Remove(-2); return true; }
        l.Pop(1);
        PushCSFunction(l, L => ReflectCall(L, t, methods));
        l.PushCopy(-1);
        l.SetField(-3, ck);
        l.Remove(-2);
        return true;
    }

    static object Unwrap(Func<object> f)
    {
        try { return f(); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); return null; }
    }

    bool ReflectSet(Lua l, object obj, string key, int valueIndex)
    {
        MemberInfo[] ms = MembersOf(obj.GetType(), key);
        object v = ToObject(l, valueIndex);
        PropertyInfo p = ms.OfType<PropertyInfo>().FirstOrDefault(x => x.CanWrite && x.GetIndexParameters().Length == 0);
        if (p != null)
        {
            object cv;
            if (!ConvertTo(v, p.PropertyType, out cv)) throw new LuaScriptException("cannot set " + key + " (" + p.PropertyType.Name + ") from a " + l.TypeName(l.Type(valueIndex)));
            Unwrap(() => { p.SetValue(p.SetMethod.IsStatic ? null : obj, cv); return null; });
            return true;
        }
        FieldInfo f = ms.OfType<FieldInfo>().FirstOrDefault(x => !x.IsInitOnly && !x.IsLiteral);
        if (f != null)
        {
            object cv;
            if (!ConvertTo(v, f.FieldType, out cv)) throw new LuaScriptException("cannot set " + key + " (" + f.FieldType.Name + ") from a " + l.TypeName(l.Type(valueIndex)));
            f.SetValue(f.IsStatic ? null : obj, cv);
            return true;
        }
        return false;
    }

    int ReflectCall(IntPtr L, Type t, MethodInfo[] methods)
    {
        Lua l = GetLua(L);
        int n = l.GetTop();
        object self = n >= 1 ? GetUserdataObject(l, 1) : null;
        bool hasSelf = self != null && t.IsInstanceOfType(self);
        object[] luaArgs = new object[n];
        for (int i = 0; i < n; i++) luaArgs[i] = ToObject(l, i + 1);
        foreach (MethodInfo m in methods.OrderBy(x => x.GetParameters().Length))
        {
            if (!m.IsStatic && !hasSelf) continue;
            int first = hasSelf ? 1 : 0;
            ParameterInfo[] ps = m.GetParameters();
            int argc = n - first;
            if (argc > ps.Length) continue;
            if (argc < ps.Length && !ps.Skip(argc).All(p => p.IsOptional)) continue;
            object[] args = new object[ps.Length];
            bool ok = true;
            for (int i = 0; i < ps.Length && ok; i++)
            {
                if (i >= argc) { args[i] = ps[i].DefaultValue; continue; }
                ok = ConvertTo(luaArgs[first + i], ps[i].ParameterType, out args[i]);
            }
            if (!ok) continue;
            object r = Unwrap(() => m.Invoke(m.IsStatic ? null : self, args));
            l.SetTop(0);
            if (m.ReturnType == typeof(void)) return 0;
            PushAny(l, r);
            return 1;
        }
        throw new LuaScriptException(string.Format("no overload of {0}.{1} takes these {2} arguments", t.Name, methods[0].Name, hasSelf ? n - 1 : n));
    }

    static Type ListElementType(Type t)
    {
        foreach (Type i in t.GetInterfaces())
            if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)) return i.GetGenericArguments()[0];
        return typeof(object);
    }

    static bool IsIntegral(Type u)
    {
        return u == typeof(int) || u == typeof(long) || u == typeof(short) || u == typeof(byte) || u == typeof(sbyte)
            || u == typeof(uint) || u == typeof(ulong) || u == typeof(ushort) || u == typeof(char);
    }

    /// <summary>A Lua-side value (as ToObject gives it) as a value of type t.</summary>
    internal bool ConvertTo(object v, Type t, out object r)
    {
        r = v;
        if (t == typeof(object)) return true;
        if (t.IsByRef) t = t.GetElementType();
        if (v == null) return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
        Type u = Nullable.GetUnderlyingType(t) ?? t;
        if (u.IsInstanceOfType(v)) return true;
        if (v is double)
        {
            double d = (double)v;
            if (u.IsEnum) { r = Enum.ToObject(u, (long)d); return true; }
            if (IsIntegral(u)) { r = Convert.ChangeType(Math.Truncate(d), u, CultureInfo.InvariantCulture); return true; }
            if (u == typeof(float) || u == typeof(double) || u == typeof(decimal)) { r = Convert.ChangeType(d, u, CultureInfo.InvariantCulture); return true; }
            return false;
        }
        if (v is string && u == typeof(byte[])) { r = Encoding.UTF8.GetBytes((string)v); return true; }
        if (v is LuaFunction && typeof(Delegate).IsAssignableFrom(u)) { r = MakeDelegate(u, (LuaFunction)v); return true; }
        if (v is LuaTable && (u == typeof(UnityEngine.Vector2) || u == typeof(UnityEngine.Vector3)))
        {
            LuaTable tb = (LuaTable)v;
            float x = ToFloat(tb["x"] ?? tb[1]), y = ToFloat(tb["y"] ?? tb[2]), z = ToFloat(tb["z"] ?? tb[3]);
            if (u == typeof(UnityEngine.Vector2)) r = new UnityEngine.Vector2(x, y); else r = new UnityEngine.Vector3(x, y, z);
            return true;
        }
        return false;
    }

    static float ToFloat(object o) { return o is double ? (float)(double)o : 0f; }

    sealed class DelegateTarget
    {
        readonly LuaFunction m_fn;
        readonly Type m_ret;
        public DelegateTarget(LuaFunction fn, Type ret) { m_fn = fn; m_ret = ret; }
        public object Invoke(object[] args)
        {
            object[] r = m_fn.Call(args);
            if (m_ret == typeof(void)) return null;
            object v = r != null && r.Length > 0 ? r[0] : null;
            object cv;
            if (m_fn.m_mgr != null && m_fn.m_mgr.ConvertTo(v, m_ret, out cv)) return cv;
            return m_ret.IsValueType ? Activator.CreateInstance(m_ret) : null;
        }
    }

    static Delegate MakeDelegate(Type delegateType, LuaFunction fn)
    {
        MethodInfo invoke = delegateType.GetMethod("Invoke");
        ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        Expression args = Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object))));
        DelegateTarget target = new DelegateTarget(fn, invoke.ReturnType);
        Expression call = Expression.Call(Expression.Constant(target), typeof(DelegateTarget).GetMethod("Invoke"), args);
        Expression body = invoke.ReturnType == typeof(void) ? (Expression)Expression.Block(typeof(void), call) : Expression.Convert(call, invoke.ReturnType);
        return Expression.Lambda(delegateType, body, ps).Compile();
    }

    // ------------------------------------------------------------------ instance API (as the game calls it)

    void ProcessPending()
    {
        int r;
        while (m_pendingUnrefs.TryDequeue(out r)) if (m_alive) lua.Unref(LuaRegistry.Index, r);
    }

    internal void QueueUnref(int reference) { if (m_alive) m_pendingUnrefs.Enqueue(reference); }

    internal void Unref(int reference) { if (m_alive) lua.Unref(LuaRegistry.Index, reference); }

    /// <summary>
    /// Runs Util.LuaPath() + name + ".lua" (name without ".lua"), once per name, as uLua does; its
    /// results, or null. A file Lua already require'd is not run again, and a file run here counts as
    /// loaded for require (package.loaded).
    /// </summary>
    public object[] DoFile(string fileName)
    {
        if (!m_alive || fileName == null) return null;
        string name = fileName.Replace('\\', '/');
        if (name.EndsWith(".lua", StringComparison.Ordinal)) name = name.Substring(0, name.Length - 4);
        if (m_loaded.Contains(name) || CallHelper("isloaded", name, null)) return null;
        string path = LuaPath() + name + ".lua";
        if (!File.Exists(path))
        {
            UnityEngine.Debug.LogError("LuaScriptMgr.DoFile: no such file " + path);
            return null;
        }
        m_loaded.Add(name);
        object[] r = RunChunk(File.ReadAllBytes(path), "@" + name + ".lua", "LuaScriptMgr.DoFile " + name);
        if (r == null) m_loaded.Remove(name);
        else CallHelper("markloaded", name, r.Length > 0 ? r[0] : null);
        return r;
    }

    /// <summary>Calls a helper of the helper chunk with (name, value); whether its first result is true.</summary>
    bool CallHelper(string helper, string name, object value)
    {
        Lua l = lua;
        int oldTop = l.GetTop();
        l.RawGetInteger(LuaRegistry.Index, m_helpersRef);
        l.GetField(-1, helper);
        PushStr(l, name);
        PushAny(l, value);
        bool r = l.PCall(2, 1, 0) == LuaStatus.OK && l.ToBoolean(-1);
        l.SetTop(oldTop);
        return r;
    }

    /// <summary>Runs a chunk of Lua source; its results, or null after logging an error.</summary>
    public object[] DoString(string chunk)
    {
        if (!m_alive || chunk == null) return null;
        return RunChunk(Encoding.UTF8.GetBytes(chunk), "=chunk", "LuaScriptMgr.DoString");
    }

    object[] RunChunk(byte[] code, string chunkName, string what)
    {
        ProcessPending();
        if (code.Length >= 3 && code[0] == 0xEF && code[1] == 0xBB && code[2] == 0xBF) code = code.Skip(3).ToArray();
        Lua l = lua;
        int oldTop = l.GetTop();
        l.RawGetInteger(LuaRegistry.Index, m_tracebackRef);
        if (l.LoadBuffer(code, chunkName) != LuaStatus.OK)
        {
            string err = ToStr(l, -1);
            l.SetTop(oldTop);
            UnityEngine.Debug.LogError(what + ": " + err);
            return null;
        }
        return PCallCollect(l, oldTop, 0, what);
    }

    /// <summary>Stack: oldTop, traceback, function, nargs args. Calls, collects all results, restores the stack.</summary>
    object[] PCallCollect(Lua l, int oldTop, int nargs, string what)
    {
        int errIdx = oldTop + 1;
        if (l.PCall(nargs, MultRet, errIdx) != LuaStatus.OK)
        {
            string err = ToStr(l, -1);
            l.SetTop(oldTop);
            UnityEngine.Debug.LogError(what + ": " + err);
            return null;
        }
        int n = l.GetTop() - errIdx;
        object[] r = new object[n];
        for (int i = 0; i < n; i++) r[i] = ToObject(l, errIdx + 1 + i);
        l.SetTop(oldTop);
        return r;
    }

    internal object[] CallRef(LuaBase fn, object[] args)
    {
        ProcessPending();
        if (args == null) args = new object[0];
        Lua l = lua;
        int oldTop = l.GetTop();
        l.CheckStack(args.Length + 6);
        l.RawGetInteger(LuaRegistry.Index, m_tracebackRef);
        fn.PushSelf(l);
        foreach (object a in args) PushAny(l, a);
        return PCallCollect(l, oldTop, args.Length, "LuaFunction.Call");
    }

    /// <summary>The value at a dotted global path ("Tbl.fn"), pushed; false (nothing pushed) if absent.</summary>
    bool PushPath(string name)
    {
        if (!m_alive || string.IsNullOrEmpty(name)) return false;
        Lua l = lua;
        l.RawGetInteger(LuaRegistry.Index, m_findRef);
        PushStr(l, name);
        if (l.PCall(1, 1, 0) != LuaStatus.OK || l.Type(-1) == LuaType.Nil) { l.Pop(1); return false; }
        return true;
    }

    public bool IsFuncExists(string name)
    {
        if (!PushPath(name)) return false;
        bool r = lua.Type(-1) == LuaType.Function;
        lua.Pop(1);
        return r;
    }

    public LuaFunction GetLuaFunction(string name)
    {
        if (!PushPath(name)) return null;
        object r = lua.Type(-1) == LuaType.Function ? ToObject(lua, -1) : null;
        lua.Pop(1);
        return (LuaFunction)r;
    }

    /// <summary>A full garbage collection.</summary>
    public void LuaGC(params string[] param)
    {
        if (!m_alive) return;
        ProcessPending();
        lua.GarbageCollector(KeraLua.LuaGC.Collect, 0);
    }

    public void Destroy()
    {
        if (!m_alive) return;
        m_alive = false;
        try { lua.Close(); } catch (Exception) { }
        s_states.Remove(m_L);
        m_objects.Clear();
        m_ids.Clear();
        m_classes.Clear();
        m_classCache.Clear();
        m_loaded.Clear();
    }

    // ------------------------------------------------------------------ tables (LuaTable)

    internal object TableGet(LuaTable t, object key)
    {
        if (!t.Valid || key == null) return null;
        ProcessPending();
        Lua l = lua;
        int oldTop = l.GetTop();
        l.CheckStack(4);
        l.RawGetInteger(LuaRegistry.Index, m_getRef);
        t.PushSelf(l);
        PushAny(l, key);
        if (l.PCall(2, 1, 0) != LuaStatus.OK)
        {
            UnityEngine.Debug.LogError("LuaTable[" + key + "]: " + ToStr(l, -1));
            l.SetTop(oldTop);
            return null;
        }
        object r = ToObject(l, -1);
        l.SetTop(oldTop);
        return r;
    }

    internal void TableSet(LuaTable t, object key, object value)
    {
        if (!t.Valid || key == null) return;
        Lua l = lua;
        int oldTop = l.GetTop();
        l.CheckStack(5);
        l.RawGetInteger(LuaRegistry.Index, m_setRef);
        t.PushSelf(l);
        PushAny(l, key);
        PushAny(l, value);
        if (l.PCall(3, 0, 0) != LuaStatus.OK) UnityEngine.Debug.LogError("LuaTable[" + key + "] = ...: " + ToStr(l, -1));
        l.SetTop(oldTop);
    }

    internal int TableLength(LuaTable t)
    {
        if (!t.Valid) return 0;
        t.PushSelf(lua);
        int n = (int)lua.RawLen(-1);
        lua.Pop(1);
        return n;
    }

    internal List<DictionaryEntry> TableEntries(LuaTable t)
    {
        List<DictionaryEntry> r = new List<DictionaryEntry>();
        if (!t.Valid) return r;
        Lua l = lua;
        int oldTop = l.GetTop();
        l.CheckStack(4);
        t.PushSelf(l);
        int ti = l.GetTop();
        l.PushNil();
        while (l.Next(ti))
        {
            r.Add(new DictionaryEntry(ToObject(l, -2), ToObject(l, -1)));
            l.Pop(1);
        }
        l.SetTop(oldTop);
        return r;
    }

    internal ICollection TableKeys(LuaTable t)
    {
        ArrayList keys = new ArrayList();
        foreach (DictionaryEntry e in TableEntries(t)) keys.Add(e.Key);
        return keys;
    }

    // ------------------------------------------------------------------ static push API (the wraps)

    public static void Push(IntPtr L, string s) { PushStr(GetLua(L), s); }
    public static void Push(IntPtr L, bool b) { GetLua(L).PushBoolean(b); }
    public static void Push(IntPtr L, int n) { GetLua(L).PushInteger(n); }
    public static void Push(IntPtr L, Type t) { PushVarObject(L, t); }
    public static void Push(IntPtr L, UnityEngine.Object o) { PushVarObject(L, o); }
    public static void Push(IntPtr L, LuaFunction f) { PushVarObject(L, f); }
    public static void Push(IntPtr L, LuaTable t) { PushVarObject(L, t); }
    public static void Push(IntPtr L, LuaStringBuffer sb) { PushVarObject(L, sb); }

    /// <summary>A C# object as userdata (strings, numbers and Lua values go as themselves; null as nil).</summary>
    public static void PushObject(IntPtr L, object o)
    {
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        if (o == null || o is string || o is bool || IsNumber(o) || o is LuaBase || o is LuaStringBuffer) { m.PushAny(l, o); return; }
        UnityEngine.Object uo = o as UnityEngine.Object;
        if (!ReferenceEquals(uo, null) && uo == null) { l.PushNil(); return; }
        m.PushUserdata(l, o);
    }

    /// <summary>A C# array as userdata (0-based indexing, Length, #), null as nil.</summary>
    public static void PushArray(IntPtr L, Array a)
    {
        if (a == null) { GetLua(L).PushNil(); return; }
        GetMgr(L).PushUserdata(GetLua(L), a);
    }

    public static void PushVarObject(IntPtr L, object o)
    {
        GetMgr(L).PushAny(GetLua(L), o);
    }

    // ------------------------------------------------------------------ static check API

    public static void CheckArgsCount(IntPtr L, int count)
    {
        int c = GetLua(L).GetTop();
        if (c != count)
            throw new LuaScriptException(string.Format("no overload for method takes '{0}' arguments (expected {1})", c, count));
    }

    static bool CheckType(LuaScriptMgr m, Lua l, Type t, int pos)
    {
        if (t == typeof(object)) return true;
        LuaType lt = l.Type(pos);
        Type u = Nullable.GetUnderlyingType(t) ?? t;
        switch (lt)
        {
            case LuaType.None:
            case LuaType.Nil:
                return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
            case LuaType.Number:
                return (u.IsPrimitive && u != typeof(bool) && u != typeof(IntPtr)) || u.IsEnum || u == typeof(decimal);
            case LuaType.String:
                return u == typeof(string) || u == typeof(LuaStringBuffer) || u == typeof(byte[]);
            case LuaType.Boolean:
                return u == typeof(bool);
            case LuaType.Function:
                return u == typeof(LuaFunction) || typeof(Delegate).IsAssignableFrom(u);
            case LuaType.Table:
                return u == typeof(LuaTable) || u == typeof(UnityEngine.Vector2) || u == typeof(UnityEngine.Vector3) || u.IsArray;
            case LuaType.UserData:
            {
                object o = m.GetUserdataObject(l, pos);
                return o == null || u.IsInstanceOfType(o);
            }
            case LuaType.LightUserData:
                return u == typeof(IntPtr);
            default:
                return false;
        }
    }

    public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
    {
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        for (int i = 0; i < types.Length; i++)
            if (types[i] != null && !CheckType(m, l, types[i], begin + i)) return false;
        return true;
    }

    public static bool CheckParamsType(IntPtr L, Type t, int begin, int count)
    {
        if (t == typeof(object)) return true;
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        for (int i = 0; i < count; i++)
            if (!CheckType(m, l, t, begin + i)) return false;
        return true;
    }

    // ------------------------------------------------------------------ static get API

    static string TypeNameAt(Lua l, int index) { return l.TypeName(l.Type(index)); }

    public static object GetLuaObject(IntPtr L, int index) { return GetMgr(L).ToObject(GetLua(L), index); }

    public static object GetNetObjectSelf(IntPtr L, int index, string typeName)
    {
        object o = GetMgr(L).GetUserdataObject(GetLua(L), index);
        if (o == null) throw new LuaScriptException(string.Format("attempt to index {0} on a nil value", typeName));
        return o;
    }

    public static object GetUnityObjectSelf(IntPtr L, int index, string typeName)
    {
        object o = GetMgr(L).GetUserdataObject(GetLua(L), index);
        UnityEngine.Object uo = o as UnityEngine.Object;
        if (o == null || (!ReferenceEquals(uo, null) && uo == null))
            throw new LuaScriptException(string.Format("attempt to index {0} on a nil value", typeName));
        return o;
    }

    public static object GetNetObject(IntPtr L, int index, Type t)
    {
        Lua l = GetLua(L);
        LuaType lt = l.Type(index);
        if (lt == LuaType.Nil || lt == LuaType.None) return null;
        object o = GetMgr(L).ToObject(l, index);
        object r = o;
        if (o != null && t != null && !GetMgr(L).ConvertTo(o, t, out r))
            throw new LuaScriptException(string.Format("bad argument #{0} ({1} expected, got {2})", index, t.Name, TypeNameAt(l, index)));
        return r;
    }

    public static UnityEngine.Object GetUnityObject(IntPtr L, int index, Type t)
    {
        Lua l = GetLua(L);
        LuaType lt = l.Type(index);
        if (lt == LuaType.Nil || lt == LuaType.None) return null;
        object o = GetMgr(L).GetUserdataObject(l, index);
        UnityEngine.Object uo = o as UnityEngine.Object;
        if (uo == null && !ReferenceEquals(uo, null)) return uo;     // destroyed: as Unity gives it
        if (uo == null || (t != null && !t.IsInstanceOfType(uo)))
            throw new LuaScriptException(string.Format("bad argument #{0} ({1} expected, got {2})", index, t == null ? "Object" : t.Name, o == null ? TypeNameAt(l, index) : o.GetType().Name));
        return uo;
    }

    /// <summary>Strings as they are, numbers as text ("3", "0.5"), nil as null, other values by ToString.</summary>
    public static string GetLuaString(IntPtr L, int index)
    {
        Lua l = GetLua(L);
        switch (l.Type(index))
        {
            case LuaType.None:
            case LuaType.Nil: return null;
            case LuaType.String:
            case LuaType.Number: return ToStr(l, index);
            case LuaType.Boolean: return l.ToBoolean(index).ToString();
            case LuaType.UserData:
            {
                object o = GetMgr(L).GetUserdataObject(l, index);
                return o == null ? null : o.ToString();
            }
            default: return ToStr(l, index);
        }
    }

    public static string GetString(IntPtr L, int index) { return GetLuaString(L, index); }

    public static double GetNumber(IntPtr L, int index)
    {
        Lua l = GetLua(L);
        double? d = l.Type(index) == LuaType.Number || l.Type(index) == LuaType.String ? l.ToNumberX(index) : null;
        if (d == null) throw new LuaScriptException(string.Format("bad argument #{0} (number expected, got {1})", index, TypeNameAt(l, index)));
        return d.Value;
    }

    public static bool GetBoolean(IntPtr L, int index)
    {
        Lua l = GetLua(L);
        LuaType t = l.Type(index);
        if (t == LuaType.Boolean) return l.ToBoolean(index);
        if (t == LuaType.Nil || t == LuaType.None) return false;
        throw new LuaScriptException(string.Format("bad argument #{0} (boolean expected, got {1})", index, TypeNameAt(l, index)));
    }

    public static LuaFunction GetLuaFunction(IntPtr L, int index)
    {
        Lua l = GetLua(L);
        LuaType t = l.Type(index);
        if (t == LuaType.Nil || t == LuaType.None) return null;
        if (t != LuaType.Function) throw new LuaScriptException(string.Format("bad argument #{0} (function expected, got {1})", index, TypeNameAt(l, index)));
        return (LuaFunction)GetMgr(L).ToObject(l, index);
    }

    public static LuaFunction ToLuaFunction(IntPtr L, int index) { return GetLuaFunction(L, index); }

    public static LuaTable GetLuaTable(IntPtr L, int index)
    {
        Lua l = GetLua(L);
        LuaType t = l.Type(index);
        if (t == LuaType.Nil || t == LuaType.None) return null;
        if (t != LuaType.Table) throw new LuaScriptException(string.Format("bad argument #{0} (table expected, got {1})", index, TypeNameAt(l, index)));
        return (LuaTable)GetMgr(L).ToObject(l, index);
    }

    public static UnityEngine.Vector2 GetVector2(IntPtr L, int index)
    {
        object o = GetLuaObject(L, index);
        object r;
        if (o is UnityEngine.Vector2) return (UnityEngine.Vector2)o;
        if (o is UnityEngine.Vector3) { UnityEngine.Vector3 v = (UnityEngine.Vector3)o; return new UnityEngine.Vector2(v.x, v.y); }
        if (o != null && GetMgr(L).ConvertTo(o, typeof(UnityEngine.Vector2), out r)) return (UnityEngine.Vector2)r;
        throw new LuaScriptException(string.Format("bad argument #{0} (Vector2 expected, got {1})", index, TypeNameAt(GetLua(L), index)));
    }

    /// <summary>count values from index start (none when count &lt;= 0).</summary>
    public static object[] GetParamsObject(IntPtr L, int start, int count)
    {
        if (count <= 0) return new object[0];
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        object[] r = new object[count];
        for (int i = 0; i < count; i++) r[i] = m.ToObject(l, start + i);
        return r;
    }

    public static string[] GetParamsString(IntPtr L, int start, int count)
    {
        if (count <= 0) return new string[0];
        string[] r = new string[count];
        for (int i = 0; i < count; i++) r[i] = GetLuaString(L, start + i);
        return r;
    }

    /// <summary>
    /// A number array from a Lua table (1..#t), a Lua string (its bytes, for byte arrays), or a C#
    /// array/list userdata; nil gives null.
    /// </summary>
    public static T[] GetArrayNumber<T>(IntPtr L, int index)
    {
        LuaScriptMgr m = GetMgr(L);
        Lua l = GetLua(L);
        LuaType lt = l.Type(index);
        if (lt == LuaType.Nil || lt == LuaType.None) return null;
        if (lt == LuaType.String && typeof(T) == typeof(byte)) return (T[])(object)l.ToBuffer(index, false);
        if (lt == LuaType.Table)
        {
            int n = (int)l.RawLen(index);
            T[] r = new T[n];
            for (int i = 0; i < n; i++)
            {
                l.RawGetInteger(index, i + 1);
                object v;
                m.ConvertTo(l.Type(-1) == LuaType.Number ? (object)l.ToNumber(-1) : null, typeof(T), out v);
                r[i] = v is T ? (T)v : default(T);
                l.Pop(1);
            }
            return r;
        }
        if (lt == LuaType.UserData)
        {
            object o = m.GetUserdataObject(l, index);
            if (o is T[]) return (T[])o;
            IList list = o as IList;
            if (list != null)
            {
                T[] r = new T[list.Count];
                for (int i = 0; i < r.Length; i++) r[i] = (T)Convert.ChangeType(list[i], typeof(T), CultureInfo.InvariantCulture);
                return r;
            }
        }
        throw new LuaScriptException(string.Format("bad argument #{0} (array of {1} expected, got {2})", index, typeof(T).Name, TypeNameAt(l, index)));
    }
}
