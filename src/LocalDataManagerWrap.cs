/*
 * Exposes LocalDataManager to Lua as a library named LocalDataManager. Register builds the method
 * table and hands it to LuaScriptMgr.RegisterLib. Each callback reads its arguments from the Lua
 * stack, calls the matching static member and pushes any result, and the int it returns is how
 * many values it left on the stack for Lua.
 */
using System;
using LuaInterface;

public class LocalDataManagerWrap
{
	public LocalDataManagerWrap()
    {
    }	
    private static Type classType = typeof(LocalDataManager);
    public static void Register(IntPtr L)
    {
		LuaMethod[] regs = new LuaMethod[]
		{			
			new LuaMethod("haveKey", haveKey),			
			new LuaMethod("saveData", saveData),			
			new LuaMethod("readData", readData),			
			new LuaMethod("New", _CreateLocalDataManager),			
			new LuaMethod("GetClassType", GetClassType),
		};
		
		LuaField[] fields = new LuaField[]
		{
		};

        LuaScriptMgr.RegisterLib(L, "LocalDataManager", typeof(LocalDataManager), regs, fields, typeof(object));
    }

    /// <summary>
    /// Only a call with no arguments builds an instance; any other argument count falls through to
    /// the error.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateLocalDataManager(IntPtr L)
    {
        int count = LuaDLL.lua_gettop(L);

        if (count == 0)
        {
            LocalDataManager obj = new LocalDataManager();
            LuaScriptMgr.PushObject(L, obj);
            return 1;            
        }
        
        
		LuaDLL.luaL_error(L, "invalid arguments to method: LocalDataManager.New");
		return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, classType);
        return 1;
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int haveKey(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		bool o = LocalDataManager.haveKey(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int saveData(IntPtr L)
	{
		// The target is static, so no object occupies slot 1 and the arguments are read by
		// position from slot 1: the table first, then the string.
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		LocalDataManager.saveData(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int readData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaTable arg0 = LuaScriptMgr.GetLuaTable(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// The boolean from readData is pushed back, so the Lua caller receives exactly one result.
		bool o = LocalDataManager.readData(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
