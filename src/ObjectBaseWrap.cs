/*
 * Exposes ObjectBase to Lua scripts. Register builds a table of static callbacks and passes it to
 * LuaScriptMgr.RegisterLib under the name ObjectBase, with MonoBehaviour as the base type. Each
 * callback checks its argument count, reads the ObjectBase receiver from stack slot 1 and the
 * other arguments from later slots, and calls the matching instance method. It then returns how
 * many values it pushed.
 */
using System;

public class ObjectBaseWrap
{
	public ObjectBaseWrap()
    {
    }

    private static System.Type classType = typeof(ObjectBase);

	public static void Register(System.IntPtr L)
	{
		// Lua-side names are on the left; "New" goes to the constructor guard and "__eq" to the
		// equality metamethod.
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("InvokeLua", InvokeLua),
			new LuaMethod("InvokeRepeatingLua", InvokeRepeatingLua),
			new LuaMethod("CancelInvokeLua", CancelInvokeLua),
			new LuaMethod("New", _CreateObjectBase),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "ObjectBase", typeof(ObjectBase), methods, fields, typeof(UnityEngine.MonoBehaviour));
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateObjectBase(System.IntPtr L)
	{
		// ObjectBase cannot be created from Lua, so calling New raises a Lua error instead of
		// returning an instance.
		LuaInterface.LuaDLL.luaL_error(L, "ObjectBase class does not have a constructor function");
		return 0;
	}
        
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int InvokeLua(IntPtr L)
	{
		// Four slots: the receiver, a Lua function, a string and a delay number.
		LuaScriptMgr.CheckArgsCount(L, 4);
		ObjectBase obj = (ObjectBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ObjectBase");
		LuaInterface.LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		// Lua numbers arrive as double and are narrowed to float here.
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 4);
		obj.InvokeLua(arg0, arg1, arg2);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int InvokeRepeatingLua(IntPtr L)
	{
		// Same layout as InvokeLua, plus a fifth number that is passed as the last argument.
		LuaScriptMgr.CheckArgsCount(L, 5);
		ObjectBase obj = (ObjectBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ObjectBase");
		LuaInterface.LuaFunction arg0 = LuaScriptMgr.GetLuaFunction(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 4);
		float arg3 = (float)LuaScriptMgr.GetNumber(L, 5);
		obj.InvokeRepeatingLua(arg0, arg1, arg2, arg3);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int CancelInvokeLua(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectBase obj = (ObjectBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "ObjectBase");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		obj.CancelInvokeLua(arg0);
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The as cast gives null for a value that is not a UnityEngine.Object, so the comparison
		// is then against null using Unity's overloaded == operator.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
