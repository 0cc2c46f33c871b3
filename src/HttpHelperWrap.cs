/*
 * Exposes HttpHelper to Lua as a library named HttpHelper whose base type is ObjectBase. Register
 * builds a table of Lua names to static callbacks plus one Instance property, then passes both to
 * LuaScriptMgr.RegisterLib. Each callback reads its arguments from the Lua stack and returns how
 * many results it pushed.
 */
using System;
using LuaInterface;

public class HttpHelperWrap
{
	public HttpHelperWrap()
	{

	}


	/// <summary>
	/// Pushed by GetClassType so Lua can get the CLR Type itself.
	/// </summary>
	static Type classType = typeof (HttpHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs =
		{
			new LuaMethod("Request", Request),
			new LuaMethod("New", _CreateHttpHelper),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields =
		{	
			new LuaField("Instance", get_Instance, set_Instance),
		};

		LuaScriptMgr.RegisterLib(L, "HttpHelper", typeof (HttpHelper), regs, fields, typeof (ObjectBase));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateHttpHelper(IntPtr L)
	{
		// Lua cannot build an HttpHelper; calling New raises a Lua error instead.
		LuaDLL.luaL_error(L, "HttpHelper class does not have a constructor function");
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
		LuaScriptMgr.Push(L, HttpHelper.Instance);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Instance(IntPtr L)
	{
		// The assigned value is read from stack slot 3 and cast to HttpHelper after
		// GetUnityObject.
		HttpHelper.Instance = (HttpHelper)LuaScriptMgr.GetUnityObject(L, 3, typeof(HttpHelper));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Request(IntPtr L)
	{
		// Needs exactly three stack values: the HttpHelper as self at slot 1, a string at 2 and a
		// Lua function at 3. Nothing is pushed back.
		LuaScriptMgr.CheckArgsCount(L, 3);
		HttpHelper obj = (HttpHelper)LuaScriptMgr.GetUnityObjectSelf(L, 1, "HttpHelper");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);
		obj.Request(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Any value that is not a UnityEngine.Object turns into null through as, and the two sides
		// are compared with Unity's == operator.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
