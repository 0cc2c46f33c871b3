/*
 * Exposes TableView to Lua scripts through LuaInterface. Register builds one table of method
 * bindings and one of field getter/setter pairs, then passes both to LuaScriptMgr.RegisterLib
 * under the Lua name "TableView", with UIBase as the base type. Each binding is a static callback
 * that reads its arguments from the Lua stack, calls the matching TableView member, pushes any
 * result, and returns the number of values pushed. For instance members, stack slot 1 holds the
 * view itself. The field accessors all follow one pattern: resolve the object in slot 1, raise a
 * Lua error naming the member if that fails, then read or write a Lua function stored on the view.
 */
using System;
using LuaInterface;

public class TableViewWrap
{
	public TableViewWrap()
	{
	}

	/// <summary>
	/// Computed once and handed back by GetClassType, so Lua code can obtain the System.Type
	/// without a lookup on each call.
	/// </summary>
	static Type classType = typeof(TableView);

	public static void Register(IntPtr L)
	{
		// Each left-hand string is the name Lua code calls. "New" is routed to a callback that
		// only raises an error, so create is the way to get a view from Lua. "__eq" is the Lua
		// equality metamethod, which is used when two wrapped objects are compared with ==.
		LuaMethod[] regs = new LuaMethod []
		{
					new LuaMethod("create", create),
					new LuaMethod("registerTouchHandler", registerTouchHandler),
					new LuaMethod("unregisterTouchHandler", unregisterTouchHandler),
					new LuaMethod("setCellNumber", setCellNumber),
					new LuaMethod("getCellNumber", getCellNumber),
					new LuaMethod("ScrollAtIndex", ScrollAtIndex),
					new LuaMethod("Reload", Reload),
					new LuaMethod("UpdateCellAtIndex", UpdateCellAtIndex),
					new LuaMethod("getCellAtIndex", getCellAtIndex),
					new LuaMethod("OnCellTouch", OnCellTouch),
					new LuaMethod("OnCellDragStart", OnCellDragStart),
					new LuaMethod("OnCellDragMove", OnCellDragMove),
					new LuaMethod("OnCellDragEnd", OnCellDragEnd),
					new LuaMethod("registerButtonDrag", registerButtonDrag),
					new LuaMethod("New", _CreateTableView),
					new LuaMethod("GetClassType", GetClassType),
					new LuaMethod("__eq", Lua_Eq),
		};

		// Each entry pairs a getter with a setter for one property that holds a Lua function on
		// the view. The get_ and set_ callbacks below are the only code here that touches these
		// properties.
		LuaField[] fields = new LuaField[]
		{
					new LuaField("UpdateCellLua", get_UpdateCellLua, set_UpdateCellLua),
					new LuaField("OnTouchLua", get_OnTouchLua, set_OnTouchLua),
					new LuaField("OnDragStartLua", get_OnDragStartLua, set_OnDragStartLua),
					new LuaField("OnDragMoveLua", get_OnDragMoveLua, set_OnDragMoveLua),
					new LuaField("OnDragEndLua", get_OnDragEndLua, set_OnDragEndLua),
		};

		// Passing typeof(UIBase) as the last argument registers it as the base type, alongside the
		// TableView-specific methods and fields above.
		LuaScriptMgr.RegisterLib(L, "TableView", typeof(TableView), regs, fields, typeof(UIBase));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateTableView(IntPtr L)
	{
		// Raises a Lua error, so TableView.New(...) in a script fails instead of building a view.
		LuaDLL.luaL_error(L, "TableView class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// The single pushed value is the Type object, which matches the returned count of 1.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_UpdateCellLua(IntPtr L)
	{
		// For a field read, slot 1 is the indexed value. GetLuaObject gives null when that value
		// does not map to a live C# object.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		// The two messages separate a Lua table that lacks this member from a nil or other value
		// being indexed. This lets a script author tell a wrong name from a missing object.
		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name UpdateCellLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index UpdateCellLua on a nil value");
			}
		}

		// Pushes whatever function reference the view currently holds, as one return value.
		LuaScriptMgr.Push(L, obj.UpdateCellLua);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_OnTouchLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnTouchLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnTouchLua on a nil value");
			}
		}

		// Same lookup-and-error pattern as get_UpdateCellLua, applied to the touch callback.
		LuaScriptMgr.Push(L, obj.OnTouchLua);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_OnDragStartLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnDragStartLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnDragStartLua on a nil value");
			}
		}

		// Same pattern, for the drag-start callback.
		LuaScriptMgr.Push(L, obj.OnDragStartLua);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_OnDragMoveLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnDragMoveLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnDragMoveLua on a nil value");
			}
		}

		// Same pattern, for the drag-move callback.
		LuaScriptMgr.Push(L, obj.OnDragMoveLua);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_OnDragEndLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnDragEndLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnDragEndLua on a nil value");
			}
		}

		// Same pattern, for the drag-end callback.
		LuaScriptMgr.Push(L, obj.OnDragEndLua);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_UpdateCellLua(IntPtr L)
	{
		// A field assignment arrives as (object, key, value) on the stack, so the object is in
		// slot 1 and the new value is in slot 3.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name UpdateCellLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index UpdateCellLua on a nil value");
			}
		}

		// Slot 3 holds the assigned value; slot 2 is the key name and is not read. Nothing is
		// pushed, so the callback returns 0.
		obj.UpdateCellLua = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_OnTouchLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnTouchLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnTouchLua on a nil value");
			}
		}

		// Stores the Lua function from slot 3 as the touch callback, using the same three-slot
		// layout.
		obj.OnTouchLua = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_OnDragStartLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnDragStartLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnDragStartLua on a nil value");
			}
		}

		// Stores slot 3 as the drag-start callback.
		obj.OnDragStartLua = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_OnDragMoveLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnDragMoveLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnDragMoveLua on a nil value");
			}
		}

		// Stores slot 3 as the drag-move callback.
		obj.OnDragMoveLua = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_OnDragEndLua(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		TableView obj = (TableView)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name OnDragEndLua");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index OnDragEndLua on a nil value");
			}
		}

		// Stores slot 3 as the drag-end callback.
		obj.OnDragEndLua = LuaScriptMgr.GetLuaFunction(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int create(IntPtr L)
	{
		// A static factory with no self argument: exactly a string and a Transform. Any other
		// count is rejected before either is read.
		LuaScriptMgr.CheckArgsCount(L, 2);

		System.String arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Slot 2 is fetched as a Unity object of type Transform, then cast for TableView.create.
		UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		var o = TableView.create(arg0, arg1);
		// The new view is pushed back as the single return value.
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int registerTouchHandler(IntPtr L)
	{
		// The count of 1 is the view alone. Calls are expected in colon form,
		// view:registerTouchHandler(), which puts the view in slot 1.
		LuaScriptMgr.CheckArgsCount(L, 1);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		self.registerTouchHandler();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int unregisterTouchHandler(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);

		// Mirrors registerTouchHandler: only the view is on the stack, and nothing is returned.
		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		self.unregisterTouchHandler();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setCellNumber(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		// Lua numbers arrive as doubles. The cast to Int32 truncates toward zero, so 4.9 becomes
		// 4.
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		self.setCellNumber(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getCellNumber(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		// The cell count is pushed back as one Lua number.
		var obj = self.getCellNumber();
		LuaScriptMgr.Push(L, obj);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ScrollAtIndex(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		// Same double-to-Int32 truncation as setCellNumber, so ScrollAtIndex(3.5) scrolls with
		// index 3.
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		self.ScrollAtIndex(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Reload(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		// Takes no arguments besides the view and returns nothing to Lua.
		self.Reload();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UpdateCellAtIndex(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		// The index goes through the same truncating cast before the view is asked to update that
		// cell.
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		self.UpdateCellAtIndex(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getCellAtIndex(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		// The cell found at the truncated index is pushed as one return value.
		var obj = self.getCellAtIndex(arg0);
		LuaScriptMgr.Push(L, obj);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCellTouch(IntPtr L)
	{
		// Three slots: the view, an integer index and a string, in that order.
		LuaScriptMgr.CheckArgsCount(L, 3);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
		self.OnCellTouch(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCellDragStart(IntPtr L)
	{
		// Same layout as OnCellTouch: view, index, string.
		LuaScriptMgr.CheckArgsCount(L, 3);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
		self.OnCellDragStart(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCellDragMove(IntPtr L)
	{
		// Four slots: the drag-move handler also takes a Vector2 from slot 4 after the index and
		// the string.
		LuaScriptMgr.CheckArgsCount(L, 4);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
		UnityEngine.Vector2 arg2 = LuaScriptMgr.GetVector2(L, 4);
		self.OnCellDragMove(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCellDragEnd(IntPtr L)
	{
		// Same three-slot layout as OnCellDragStart.
		LuaScriptMgr.CheckArgsCount(L, 3);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		System.Int32 arg0 = (System.Int32)LuaScriptMgr.GetNumber(L, 2);
		System.String arg1 = LuaScriptMgr.GetLuaString(L, 3);
		self.OnCellDragEnd(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int registerButtonDrag(IntPtr L)
	{
		// Only the view is on the stack, and nothing is pushed back.
		LuaScriptMgr.CheckArgsCount(L, 1);

		TableView self = (TableView)LuaScriptMgr.GetUnityObjectSelf(L, 1, "TableView");
		self.registerButtonDrag();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The as casts yield null for anything that is not a UnityEngine.Object. Two such
		// non-Unity values therefore compare equal.
		UnityEngine.Object arg0 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object arg1 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This uses UnityEngine.Object's overloaded ==, so a destroyed view compares equal to nil
		// rather than only to itself.
		bool o = arg0 == arg1;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
