/*
 * Exposes the static members of SystemManager to Lua scripts through LuaInterface. Register builds
 * a table of method bindings and a table of field bindings, then hands both to
 * LuaScriptMgr.RegisterLib under the Lua name "SystemManager". Each method binding checks the Lua
 * argument count, reads string arguments from stack slots starting at 1, calls the static member,
 * pushes any result, and returns how many values it pushed. Field getters and setters skip the
 * count check and work directly on the Lua stack. Register must run on a Lua state before scripts
 * can use these names.
 */
using System;
using LuaInterface;
using UnityEngine;

public class SystemManagerWrap
{
    public SystemManagerWrap() 
    {
    }
	/// <summary>
	/// Cached once and pushed back to Lua by GetClassType.
	/// </summary>
	private static Type classType = typeof(SystemManager);

	public static void Register(IntPtr L)
    {        
		// The left-hand strings are the names Lua scripts call. "New" is bound to a function that
		// only raises an error, and "__eq" defines how the == operator behaves on these objects.
		LuaMethod[] _Funcs ={
			new LuaMethod("getAssetsByteData",getAssetsByteData),
			new LuaMethod("getAppVersion",getAppVersion),
			new LuaMethod("getAPKSignature",getAPKSignature),
			new LuaMethod("isNetworkAvailable",isNetworkAvailable),
			new LuaMethod("openWebpage",openWebpage),
			new LuaMethod("getExternDataPath",getExternDataPath),
			new LuaMethod("getSimOperatorName",getSimOperatorName),
			new LuaMethod("getMobileMark",getMobileMark),
			new LuaMethod("getSimState",getSimState),
			new LuaMethod("Quit",Quit),
			new LuaMethod("getFileByteData",getFileByteData),
			new LuaMethod("New",_CreateSystemManager),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

        // Each entry pairs a getter, which pushes the current static value, with a setter, which
        // overwrites it.
        LuaField[] _Fields = 
		{
			new LuaField("Instance",get_Instance,set_Instance),
			new LuaField("DeviceIdentifier",get_DeviceIdentifier,set_DeviceIdentifier),
		};
        LuaScriptMgr.RegisterLib(L, "SystemManager", typeof(SystemManager), _Funcs, _Fields, typeof(ObjectBase));
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    private static int _CreateSystemManager(IntPtr L)
    {
        // luaL_error raises a Lua error, so scripts cannot construct a SystemManager through New.
        LuaDLL.luaL_error(L, "SystemManager class does not have a constructor function");
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
	    LuaScriptMgr.Push(L, classType);
	    return 1;
    }

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		LuaScriptMgr.Push(L, SystemManager.Instance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_DeviceIdentifier(IntPtr L)
	{
		LuaScriptMgr.Push(L, SystemManager.DeviceIdentifier);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Instance(IntPtr L)
	{
		// During a field assignment the new value follows the object and the field name on the
		// stack, which is why it is read from slot 3.
		SystemManager.Instance = (SystemManager)LuaScriptMgr.GetUnityObject(L, 3, typeof(SystemManager));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_DeviceIdentifier(IntPtr L)
	{
		SystemManager.DeviceIdentifier = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getAssetsByteData(IntPtr L)
	{
		// Calls with any argument count other than one are rejected before the path is read.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string p1 = LuaScriptMgr.GetLuaString(L, 1);
		Byte[] o = SystemManager.getAssetsByteData(p1);
		// The byte array is pushed as a single value, which matches the returned count of 1.
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getAppVersion(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		string o = SystemManager.getAppVersion();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getAPKSignature(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string p1 = LuaScriptMgr.GetLuaString(L, 1);
		string o = SystemManager.getAPKSignature(p1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int isNetworkAvailable(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		bool o = SystemManager.isNetworkAvailable();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int openWebpage(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string p1 = LuaScriptMgr.GetLuaString(L, 1);
		SystemManager.openWebpage(p1);
		// Returns 0 because nothing is pushed back to Lua.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getExternDataPath(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		string o = SystemManager.getExternDataPath();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getSimOperatorName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		string o = SystemManager.getSimOperatorName();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getMobileMark(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		string o = SystemManager.getMobileMark();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getSimState(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		int o = SystemManager.getSimState();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Quit(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		SystemManager.Quit();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getFileByteData(IntPtr L)
	{
		// Both strings are required and are passed to getFileByteData in the same order they
		// appear in the call.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string p1 = LuaScriptMgr.GetLuaString(L, 1);
		string p2 = LuaScriptMgr.GetLuaString(L, 2);
		Byte[] o = SystemManager.getFileByteData(p1, p2);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The "as" cast turns any non-Unity operand into null. For example, comparing two plain
		// Lua tables gives null == null, which evaluates to true.
		UnityEngine.Object lhs = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object rhs = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// UnityEngine.Object's == operator also treats a destroyed object as equal to null.
		bool o = lhs == rhs;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
