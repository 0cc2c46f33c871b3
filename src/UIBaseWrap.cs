/*
 * Exposes UIBase to Lua scripts through LuaInterface: Register maps Lua names to static callbacks
 * and a Data field accessor pair, then registers them under the Lua name "UIBase" with ObjectBase
 * as the base type. Each callback checks the argument count, reads arguments from the Lua stack,
 * calls the matching UIBase member, pushes any result, and returns how many values it pushed.
 * Instance methods take self at stack index 1, so Lua calls them with colon syntax. getTableviews
 * and getScrollviews are static and take their transform at index 1. Creating a UIBase from Lua
 * raises an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;

public class UIBaseWrap
{
	public UIBaseWrap()
	{
	}

	/// <summary>
	/// Cached once and pushed by GetClassType on each call.
	/// </summary>
	private static Type classType = typeof(UIBase);

	public static void Register(IntPtr L)
	{
		// Each entry pairs the name Lua sees with its handler; "New" maps to a handler that only
		// raises an error, and "__eq" installs the equality metamethod used by Lua's == on these
		// objects.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("registerTouchHandler", registerTouchHandler),
			new LuaMethod("unregisterTouchHandler", unregisterTouchHandler),
			new LuaMethod("registerDragHanler", registerDragHanler),
			new LuaMethod("unregisterDragHanler", unregisterDragHanler),
			new LuaMethod("AddMaskLayer", AddMaskLayer),
			new LuaMethod("RemoveMaskLayer", RemoveMaskLayer),
			new LuaMethod("getTableviews", getTableviews),
			new LuaMethod("getScrollviews", getScrollviews),
			new LuaMethod("getButtons", getButtons),
			new LuaMethod("getButtonsFromTableView", getButtonsFromTableView),
			new LuaMethod("onButtonClick", onButtonClick),
			new LuaMethod("onButtonDragStart", onButtonDragStart),
			new LuaMethod("onButtonDrag", onButtonDrag),
			new LuaMethod("onButtonDragEnd", onButtonDragEnd),
			new LuaMethod("setButtonTouchEnable", setButtonTouchEnable),
			new LuaMethod("New", _CreateUIBase),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Data is the only field exposed, readable and writable through the getter and setter
		// below.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("Data", get_Data, set_Data),
		};

		LuaScriptMgr.RegisterLib(L, "UIBase", typeof(UIBase), regs, fields, typeof(ObjectBase));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateUIBase(IntPtr L)
	{
		// Raises a Lua error for any attempt to construct a UIBase from script.
		LuaDLL.luaL_error(L, "UIBase class does not have a constructor function");
		// Present to satisfy the LuaCSFunction return type; zero means no values pushed.
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Data(IntPtr L)
	{
		// Self is read with GetLuaObject here rather than GetUnityObjectSelf as in the methods
		// below, so a null result is checked by hand.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIBase obj = (UIBase)o;

		if (obj == null)
		{
			// The Lua type at index 1 picks the message: a table there means a Lua table lacking
			// this member, and anything else is reported as indexing nil.
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name Data");
			else
				LuaDLL.luaL_error(L, "attempt to index Data on a nil value");
		}

		// Pushes the ArrayList as an object; one return value.
		LuaScriptMgr.PushObject(L, obj.Data);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Data(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		UIBase obj = (UIBase)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name Data");
			else
				LuaDLL.luaL_error(L, "attempt to index Data on a nil value");
		}

		// A Lua property assignment arrives as (object, key, value), so the new value sits at
		// index 3 and index 2 holds the name "Data".
		obj.Data = (System.Collections.ArrayList)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Collections.ArrayList));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int registerTouchHandler(IntPtr L)
	{
		// One argument means only self, for example ui:registerTouchHandler().
		LuaScriptMgr.CheckArgsCount(L, 1);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		obj.registerTouchHandler();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int unregisterTouchHandler(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		obj.unregisterTouchHandler();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int registerDragHanler(IntPtr L)
	{
		// Two arguments: self, then the UIButton at index 2.
		LuaScriptMgr.CheckArgsCount(L, 2);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UIButton arg0 = (UIButton)LuaScriptMgr.GetUnityObject(L, 2, typeof(UIButton));
		obj.registerDragHanler(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int unregisterDragHanler(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UIButton arg0 = (UIButton)LuaScriptMgr.GetUnityObject(L, 2, typeof(UIButton));
		obj.unregisterDragHanler(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddMaskLayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Same self lookup as the other instance methods; only the called UIBase method differs.
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		obj.AddMaskLayer();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RemoveMaskLayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		obj.RemoveMaskLayer();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getTableviews(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// No self here: the transform is the first argument, so Lua calls this as
		// UIBase.getTableviews(t).
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
		List<TableView> o = UIBase.getTableviews(arg0);
		// The list is pushed as a single object, so the function returns 1.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getScrollviews(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Static like getTableviews; the transform is read from index 1.
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Transform));
		List<UIScrollView> o = UIBase.getScrollviews(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getButtons(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Unlike getTableviews, this is an instance method, so the transform moves to index 2
		// behind self.
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		List<UIButton> o = obj.getButtons(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getButtonsFromTableView(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		List<UIButton> o = obj.getButtonsFromTableView(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonClick(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		// The clicked GameObject is read at index 2 and handed to UIBase.onButtonClick unchanged.
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		obj.onButtonClick(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonDragStart(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		obj.onButtonDragStart(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonDrag(IntPtr L)
	{
		// Three arguments: self, the dragged GameObject, and the drag vector at index 3.
		LuaScriptMgr.CheckArgsCount(L, 3);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		UnityEngine.Vector2 arg1 = LuaScriptMgr.GetVector2(L, 3);
		obj.onButtonDrag(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonDragEnd(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		// Same shape as onButtonDragStart; only the called UIBase method differs.
		obj.onButtonDragEnd(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setButtonTouchEnable(IntPtr L)
	{
		// Five arguments: self, the button, then three booleans read from indices 3, 4 and 5 and
		// passed in that order.
		LuaScriptMgr.CheckArgsCount(L, 5);
		UIBase obj = (UIBase)LuaScriptMgr.GetUnityObjectSelf(L, 1, "UIBase");
		UIButton arg0 = (UIButton)LuaScriptMgr.GetUnityObject(L, 2, typeof(UIButton));
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		bool arg3 = LuaScriptMgr.GetBoolean(L, 5);
		obj.setButtonTouchEnable(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The as cast yields null for any value that is not a UnityEngine.Object, so two such
		// values both become null and compare equal.
		UnityEngine.Object arg0 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object arg1 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// Uses UnityEngine.Object's overloaded ==, not reference equality from object.
		bool o = arg0 == arg1;
		// Pushes the boolean as the single result of Lua's ==.
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
