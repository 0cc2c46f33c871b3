/*
 * Exposes the static UIController API to Lua as the "UIController" library. Register builds a
 * table of callbacks and passes it to LuaScriptMgr.RegisterLib, with ObjectBase as the base type.
 * Each callback reads its arguments from the Lua stack, calls the matching static UIController
 * method, pushes any result and returns how many values it pushed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;

public class UIControllerWrap
{
	public UIControllerWrap(){}
	
	/// <summary>
	/// Cached once and pushed by GetClassType on every call.
	/// </summary>
	private static Type classType = typeof(UIController);
	
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
				new LuaMethod("pushUI", pushUI),
		new LuaMethod("popUI", popUI),
		new LuaMethod("runUI", runUI),
		new LuaMethod("clear", clear),
		new LuaMethod("getUIPath", getUIPath),
		new LuaMethod("getUIName", getUIName),
		new LuaMethod("New", _CreateUIController),
		new LuaMethod("GetClassType", GetClassType),
		new LuaMethod("__eq", Lua_Eq),
		};
		
		LuaField[] fields = new LuaField[]
		{
		};

		// The field table is empty, so the library adds only the methods listed above.
		LuaScriptMgr.RegisterLib(L, "UIController", typeof(UIController), regs, fields, typeof(ObjectBase));       
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateUIController(IntPtr L)
	{
		// Lua code cannot build a UIController: "New" raises a Lua error instead of returning an
		// instance.
		LuaDLL.luaL_error(L, "UIController class does not have a constructor function");
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}
	
	   [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int pushUI(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Stack slot 1 holds the UI name and the rest become the parameter array. For example,
		// pushUI("a", x, y) gives a top of 3, so 2 values are read from slot 2; with only a name,
		// the count is 0.
		object[] arg1 = LuaScriptMgr.GetParamsObject(L, 2, count - 1);
		UIBase o = UIController.pushUI(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
	   [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int popUI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		UIController.popUI();
		return 0;
	}
	   [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int runUI(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		object[] arg1 = LuaScriptMgr.GetParamsObject(L, 2, count - 1);
		UIController.runUI(arg0,arg1);
		return 0;
	}
	   [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int clear(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		UIController.clear();
		return 0;
	}
	   [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getUIPath(IntPtr L)
	{
		// Exactly one argument, the name string, is accepted.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = UIController.getUIPath(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
	   [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getUIName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = UIController.getUIName(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Values that are not UnityEngine.Object become null through the as cast, and the
		// comparison uses Unity's == operator.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
