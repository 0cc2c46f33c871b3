/*
 * Exposes the static methods of PluginUmeng to Lua as a library table named "PluginUmeng",
 * registered with MonoBehaviour as its base type. Register must run on a Lua state before any
 * script can call these entries. Each entry is a native callback that reads its arguments from the
 * Lua stack and forwards them to PluginUmeng. Where PluginUmeng has several overloads, the
 * callback picks one by argument count. Each callback returns how many values it pushed back to
 * Lua, and unsupported argument counts raise a Lua error instead of being forwarded.
 */
using System;
using LuaInterface;
using UnityEngine;

public class PluginUmengWrap
{
	public PluginUmengWrap()
	{
	}

	/// <summary>
	/// Cached Type object that GetClassType hands back to Lua.
	/// </summary>
	private static Type classType = typeof(PluginUmeng);

	public static void Register(IntPtr L)
	{
		// Maps each Lua-visible name to its callback; "New" points at a callback that only raises
		// an error, and "__eq" supplies the equality handler.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("getDeviceIdentifier", new LuaCSFunction(PluginUmengWrap.getDeviceIdentifier)),
			new LuaMethod("StartAnalytics", new LuaCSFunction(PluginUmengWrap.StartAnalytics)),
			new LuaMethod("Event", new LuaCSFunction(PluginUmengWrap.Event)),
			new LuaMethod("EventWithAttributes", new LuaCSFunction(PluginUmengWrap.EventWithAttributes)),
			new LuaMethod("EventBegin", new LuaCSFunction(PluginUmengWrap.EventBegin)),
			new LuaMethod("EventEnd", new LuaCSFunction(PluginUmengWrap.EventEnd)),
			new LuaMethod("EventDuration", new LuaCSFunction(PluginUmengWrap.EventDuration)),
			new LuaMethod("PageBegin", new LuaCSFunction(PluginUmengWrap.PageBegin)),
			new LuaMethod("PageEnd", new LuaCSFunction(PluginUmengWrap.PageEnd)),
			new LuaMethod("Pay", new LuaCSFunction(PluginUmengWrap.Pay)),
			new LuaMethod("Buy", new LuaCSFunction(PluginUmengWrap.Buy)),
			new LuaMethod("Use", new LuaCSFunction(PluginUmengWrap.Use)),
			new LuaMethod("StartLevel", new LuaCSFunction(PluginUmengWrap.StartLevel)),
			new LuaMethod("FinishLevel", new LuaCSFunction(PluginUmengWrap.FinishLevel)),
			new LuaMethod("FailLevel", new LuaCSFunction(PluginUmengWrap.FailLevel)),
			new LuaMethod("Quit", new LuaCSFunction(PluginUmengWrap.Quit)),
			new LuaMethod("New", new LuaCSFunction(PluginUmengWrap._CreatePluginUmeng)),
			new LuaMethod("GetClassType", new LuaCSFunction(PluginUmengWrap.GetClassType)),
			new LuaMethod("__eq", new LuaCSFunction(PluginUmengWrap.Lua_Eq))
		};

		// No fields or properties are exposed, so an empty array is passed.
		LuaField[] fields = new LuaField[0];

		// Builds the "PluginUmeng" table in this Lua state from the methods and fields above, with
		// MonoBehaviour passed as the base type.
		LuaScriptMgr.RegisterLib(L, "PluginUmeng", typeof(PluginUmeng), regs, fields, typeof(MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreatePluginUmeng(IntPtr L)
	{
		// In standard Lua, luaL_error raises the error and does not return, so the following
		// return exists only to satisfy the C# signature.
		LuaDLL.luaL_error(L, "PluginUmeng class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, PluginUmengWrap.classType);
		// Returning 1 tells Lua that one result, the pushed Type, is on the stack.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int getDeviceIdentifier(IntPtr L)
	{
		// CheckArgsCount rejects the call if any arguments are passed.
		LuaScriptMgr.CheckArgsCount(L, 0);
		string deviceIdentifier = PluginUmeng.getDeviceIdentifier();
		LuaScriptMgr.Push(L, deviceIdentifier);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StartAnalytics(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		PluginUmeng.StartAnalytics();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Event(IntPtr L)
	{
		// The stack top is the argument count and selects the overload: Event("a") calls the
		// one-string form, and Event("a", "b") calls the two-string form.
		int count = LuaDLL.lua_gettop(L);
		if (count == 1)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			PluginUmeng.Event(arg0);
			return 0;
		}
		if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			PluginUmeng.Event(arg0, arg1);
			return 0;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: PluginUmeng.Event");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EventWithAttributes(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		// Index 1 is the event name, and every argument after it goes into the string array.
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		// The array is read from index 2 with count - 1 entries, so a call with ("e", "k", "v")
		// has count 3 and yields two strings. There is no count check, so a name alone gives an
		// empty array.
		string[] paramsString = LuaScriptMgr.GetParamsString(L, 2, count - 1);
		PluginUmeng.EventWithAttributes(luaString, paramsString);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EventBegin(IntPtr L)
	{
		// Same dispatch as Event: one string or two strings.
		int count = LuaDLL.lua_gettop(L);
		if (count == 1)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			PluginUmeng.EventBegin(arg0);
			return 0;
		}
		if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			PluginUmeng.EventBegin(arg0, arg1);
			return 0;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: PluginUmeng.EventBegin");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EventEnd(IntPtr L)
	{
		// Same dispatch as Event: one string or two strings.
		int count = LuaDLL.lua_gettop(L);
		if (count == 1)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			PluginUmeng.EventEnd(arg0);
			return 0;
		}
		if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			PluginUmeng.EventEnd(arg0, arg1);
			return 0;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: PluginUmeng.EventEnd");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EventDuration(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		// Two arguments mean a name and a duration. Three arguments mean a name, a second string
		// and a duration.
		if (count == 2)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			// Lua numbers arrive as double, and the cast drops the fractional part, so 2.9 becomes
			// 2.
			int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
			PluginUmeng.EventDuration(arg0, arg1);
			return 0;
		}
		if (count == 3)
		{
			string arg0 = LuaScriptMgr.GetLuaString(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			int arg2 = (int)LuaScriptMgr.GetNumber(L, 3);
			PluginUmeng.EventDuration(arg0, arg1, arg2);
			return 0;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: PluginUmeng.EventDuration");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PageBegin(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		PluginUmeng.PageBegin(luaString);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PageEnd(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		PluginUmeng.PageEnd(luaString);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Pay(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		// Two arguments are read as two numbers. Three are read as a number, a string and an
		// integer. The count alone decides which overload receives the values.
		if (count == 2)
		{
			double arg0 = LuaScriptMgr.GetNumber(L, 1);
			double arg1 = LuaScriptMgr.GetNumber(L, 2);
			PluginUmeng.Pay(arg0, arg1);
			return 0;
		}
		if (count == 3)
		{
			double arg0 = LuaScriptMgr.GetNumber(L, 1);
			string arg1 = LuaScriptMgr.GetLuaString(L, 2);
			// The third value is truncated to int, as in EventDuration.
			int arg2 = (int)LuaScriptMgr.GetNumber(L, 3);
			PluginUmeng.Pay(arg0, arg1, arg2);
			return 0;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: PluginUmeng.Pay");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Buy(IntPtr L)
	{
		// Exactly two arguments are required: a string, then a number truncated to int.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		int num = (int)LuaScriptMgr.GetNumber(L, 2);
		PluginUmeng.Buy(luaString, num);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Use(IntPtr L)
	{
		// Same shape as Buy: a string, then a number truncated to int.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		int num = (int)LuaScriptMgr.GetNumber(L, 2);
		PluginUmeng.Use(luaString, num);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StartLevel(IntPtr L)
	{
		// StartLevel, FinishLevel and FailLevel each take exactly one string.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		PluginUmeng.StartLevel(luaString);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FinishLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		PluginUmeng.FinishLevel(luaString);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FailLevel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string luaString = LuaScriptMgr.GetLuaString(L, 1);
		PluginUmeng.FailLevel(luaString);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Quit(IntPtr L)
	{
		// No arguments are accepted.
		LuaScriptMgr.CheckArgsCount(L, 0);
		PluginUmeng.Quit();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The `as` cast yields null for any value that is not a UnityEngine.Object.
		UnityEngine.Object object1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object object2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// This uses UnityEngine.Object's equality operator, so two non-Unity values both become
		// null and compare equal. A destroyed object also compares equal to null.
		bool b = object1 == object2;
		LuaScriptMgr.Push(L, b);
		// One boolean result is returned to Lua.
		return 1;
	}
}
