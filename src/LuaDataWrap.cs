/*
 * Binds the LuaData class to Lua under the name LuaData, so scripts can create instances and
 * store, fetch or call Lua functions and tables held on them. Register lists the instance methods
 * and a read-only Name field. New needs exactly one string, which it passes to the LuaData
 * constructor. The instance callbacks take the object from stack slot 1 through GetNetObjectSelf
 * and read their own arguments from slot 2 onward.
 */
using System;
using LuaInterface;

public class LuaDataWrap
{
	public LuaDataWrap()
    {
    }	
    private static Type classType = typeof(LuaData);
    public static void Register(IntPtr L)
    {
		LuaMethod[] regs = new LuaMethod[]
		{			
			new LuaMethod("setFunction", setFunction),			
			new LuaMethod("getFunction", getFunction),			
			new LuaMethod("callFunction", callFunction),			
			new LuaMethod("setTable", setTable),			
			new LuaMethod("getTable", getTable),			
			new LuaMethod("New", _CreateLuaData),			
			new LuaMethod("GetClassType", GetClassType),
		};
		
		LuaField[] fields = new LuaField[]
		{			
			new LuaField("Name", get_Name, null),
		};

        LuaScriptMgr.RegisterLib(L, "LuaData", typeof(LuaData), regs, fields, typeof(object));
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateLuaData(IntPtr L)
    {
        int count = LuaDLL.lua_gettop(L);

        if (count == 1)
        {
            string arg0 = LuaScriptMgr.GetLuaString(L, 1);
            LuaData obj = new LuaData(arg0);
            LuaScriptMgr.PushObject(L, obj);
            return 1;            
        }
        
        
		LuaDLL.luaL_error(L, "invalid arguments to method: LuaData.New");
		return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, classType);
        return 1;
    }
	
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Name(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		LuaData v = (LuaData)o;
		
		// A null object gets a different error message depending on whether slot 1 holds a plain
		// Lua table or some other value.
		if (v == null)
		{			
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name Name");
			else
				LuaDLL.luaL_error(L, "attempt to index Name on a nil value");
		}

		LuaScriptMgr.Push(L, v.Name);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setFunction(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		LuaData obj = (LuaData)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaData");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.setFunction(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getFunction(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaData obj = (LuaData)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaData");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction o = obj.getFunction(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int callFunction(IntPtr L)
	{
		// No fixed argument count is checked here, since any number of extra values may follow the
		// function name.
		int count = LuaDLL.lua_gettop(L);
		LuaData obj = (LuaData)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaData");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// Everything after the object and the name is collected. For obj:callFunction("f", 1, 2)
		// the stack holds four values, so count is 4 and two values are read starting at slot 3.
		object[] arg1 = LuaScriptMgr.GetParamsObject(L, 3, count - 2);
		object[] o = obj.callFunction(arg0,arg1);
		// The results go back to Lua as one pushed array rather than as separate values, which is
		// why the callback reports a single result.
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setTable(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		LuaData obj = (LuaData)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaData");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaTable arg1 = LuaScriptMgr.GetLuaTable(L, 3);
		obj.setTable(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getTable(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		LuaData obj = (LuaData)LuaScriptMgr.GetNetObjectSelf(L, 1, "LuaData");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaTable o = obj.getTable(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
