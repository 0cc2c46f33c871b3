/*
 * Exposes TableViewCell to Lua scripts. Register passes a list of named callbacks and one
 * CellIndex field accessor to LuaScriptMgr.RegisterLib, with UIBase as the parent type. Each
 * callback reads its arguments from Lua stack slots, with slot 1 holding the cell itself, then
 * calls the matching instance method. Its return value is the number of results it pushed back to
 * Lua. Register must run on a state before scripts can use these names.
 */
using System;
using LuaInterface;

public class TableViewCellWrap
{
	public TableViewCellWrap () {}
	/// <summary>
	/// Cached once and handed back by GetClassType.
	/// </summary>
	private static Type classType = typeof(TableViewCell);

	public static void Register(System.IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("registerTouchHandler", registerTouchHandler),
			new LuaMethod("unregisterTouchHandler", unregisterTouchHandler),
			new LuaMethod("registerButtonDrag", registerButtonDrag),
			new LuaMethod("onButtonClick", onButtonClick),
			new LuaMethod("onButtonDragStart", onButtonDragStart),
			new LuaMethod("onButtonDrag", onButtonDrag),
			new LuaMethod("onButtonDragEnd", onButtonDragEnd),
			new LuaMethod("New", _CreateTableViewCell),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("CellIndex", get_CellIndex, set_CellIndex),
		};

		// The library is registered under the global name "TableViewCell", and scripts reach every
		// entry above through it.
		LuaScriptMgr.RegisterLib(L, "TableViewCell", typeof(TableViewCell), regs, fields, typeof(UIBase));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateTableViewCell(IntPtr L)
	{
		// Creating a cell from Lua is refused with a Lua error, so Lua code can only work with
		// cells that already exist on the C# side.
		LuaDLL.luaL_error(L, "TableViewCell class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		// One result is reported because exactly one value, the type, was pushed.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_CellIndex(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		// A non-null object of another type makes this cast throw InvalidCastException before the
		// null check runs.
		TableViewCell obj = (TableViewCell)o;

		// A null cell gets one of two error messages. A plain Lua table in slot 1 means the member
		// is unknown, and any other value is treated as indexing nil.
		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name CellIndex");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index CellIndex on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.CellIndex);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_CellIndex(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableViewCell obj = (TableViewCell)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name CellIndex");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index CellIndex on a nil value");
			}
		}

		// The new value comes from slot 3, and slot 2 is not read. The int cast truncates toward
		// zero, so 2.7 becomes 2 and -2.7 becomes -2.
		obj.CellIndex = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int registerTouchHandler(IntPtr L)
	{
		// The count includes the cell in slot 1, so a value of 1 means the method takes no further
		// arguments.
		LuaScriptMgr.CheckArgsCount(L, 1);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		obj.registerTouchHandler();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int unregisterTouchHandler(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		obj.unregisterTouchHandler();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int registerButtonDrag(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		obj.registerButtonDrag();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonClick(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		obj.onButtonClick(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonDragStart(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		obj.onButtonDragStart(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonDrag(IntPtr L)
	{
		// The three slots are the cell, the GameObject in slot 2 and the Vector2 drag value in
		// slot 3.
		LuaScriptMgr.CheckArgsCount(L, 3);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		UnityEngine.Vector2 arg1 = LuaScriptMgr.GetVector2(L, 3);
		obj.onButtonDrag(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int onButtonDragEnd(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		TableViewCell obj = (TableViewCell)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableViewCell");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		obj.onButtonDragEnd(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// A value that is not a UnityEngine.Object becomes null through as, so two such values
		// compare equal.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This uses UnityEngine.Object's == operator, not a plain reference check.
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
