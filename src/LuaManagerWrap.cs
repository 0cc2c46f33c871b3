/*
 * Registers LuaManager with Lua under the name LuaManager, exposing its static helpers, its string
 * indexer and a read-only Instance field. Scripts cannot construct it, so they reach the object
 * through Instance and use get_Item and set_Item on it to read or store LuaData values by key. The
 * static callbacks read their arguments from slot 1, while the indexer callbacks expect the
 * LuaManager object in slot 1 and the key in slot 2.
 */
using System;
using LuaInterface;

public class LuaManagerWrap
{
	public LuaManagerWrap()
    {
    }	
    private static Type classType = typeof(LuaManager);
    public static void Register(IntPtr L)
    {
		LuaMethod[] regs = new LuaMethod[]
		{			
			new LuaMethod("addSearchPath", addSearchPath),			
			new LuaMethod("getProtoId", getProtoId),			
			new LuaMethod("getTableArrayCount", getTableArrayCount),			
			new LuaMethod("getProtoName", getProtoName),			
			new LuaMethod("getConfigData", getConfigData),			
			new LuaMethod("ConfigHaveKey", ConfigHaveKey),			
			new LuaMethod("get_Item", get_Item),
			new LuaMethod("set_Item", set_Item),
			new LuaMethod("callFunction", callFunction),			
			new LuaMethod("callFunctionWithOneParam", callFunctionWithOneParam),			
			new LuaMethod("New", _CreateLuaManager),			
			new LuaMethod("GetClassType", GetClassType),
		};
		
		LuaField[] fields = new LuaField[]
		{			
			new LuaField("Instance", get_Instance, null),
		};

        LuaScriptMgr.RegisterLib(L, "LuaManager", typeof(LuaManager), regs, fields, typeof(object));
    }

    /// <summary>
    /// New is registered but always raises an error, which leaves Instance as the route to an
    /// object.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateLuaManager(IntPtr L)
    {
		LuaDLL.luaL_error(L, "LuaManager class does not have a constructor function");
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
		// The value is read from LuaManager.Instance on every access rather than cached in this
		// wrapper.
		LuaScriptMgr.PushObject(L, LuaManager.Instance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int addSearchPath(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		LuaManager.addSearchPath(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getProtoId(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		int o = LuaManager.getProtoId(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getTableArrayCount(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		int o = LuaManager.getTableArrayCount(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getProtoName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is cast to int, which drops any fraction toward zero, so 3.7 becomes 3
		// and -2.5 becomes -2.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		string o = LuaManager.getProtoName(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getConfigData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = LuaManager.getConfigData(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ConfigHaveKey(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		bool o = LuaManager.ConfigHaveKey(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Item(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaManager obj = (LuaManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaData o = obj[arg0];
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Item(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		LuaManager obj = (LuaManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaManager");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// The value in slot 3 is requested as a LuaData object and cast before the indexer stores
		// it under the key from slot 2.
		LuaData arg1 = (LuaData)LuaScriptMgr.GetNetObject(L, 3, typeof(LuaData));
		obj[arg0] = arg1;
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int callFunction(IntPtr L)
	{
		// Both names come from slots 1 and 2, and all remaining values are passed on. With five
		// values on the stack, count is 5, so three arguments are read starting at slot 3.
		int count = LuaDLL.lua_gettop(L);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		object[] arg2 = LuaScriptMgr.GetParamsObject(L, 3, count - 2);
		// The returned array is pushed as a single Lua value.
		object[] o = LuaManager.callFunction(arg0,arg1,arg2);
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int callFunctionWithOneParam(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		object[] arg2 = LuaScriptMgr.GetParamsObject(L, 3, count - 2);
		// Unlike callFunction, only one object comes back, and it is pushed with PushVarObject as
		// the single result.
		object o = LuaManager.callFunctionWithOneParam(arg0,arg1,arg2);
		LuaScriptMgr.PushVarObject(L, o);
		return 1;
	}
}
