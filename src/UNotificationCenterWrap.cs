/*
 * Exposes UNotificationCenter to Lua scripts as a library table named "UNotificationCenter", whose
 * functions are native callbacks. Register must run against a Lua state before scripts can call
 * any of them. Each callback reads its arguments from the Lua stack, forwards them to the static
 * accessor or to the instance at stack index 1, and returns how many values it pushed. Scripts get
 * the instance from sharedNotificationCenter and then pass it as self to the other calls.
 */
using System;




using LuaInterface;



public class UNotificationCenterWrap
{
	/// <summary>
	/// Cached once and pushed back to Lua by GetClassType.
	/// </summary>
	static Type classType = typeof(UNotificationCenter);



	public static void Register(IntPtr L)
	{
		// Each entry binds a Lua-visible name to a callback; "New" binds to a callback that only
		// raises an error, so scripts cannot construct instances.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("sharedNotificationCenter", sharedNotificationCenter),
			new LuaMethod("purgeNotificationCenter", purgeNotificationCenter),
			new LuaMethod("addObserver", addObserver),
			new LuaMethod("removeObserver", removeObserver),
			new LuaMethod("postNotification", postNotification),
			new LuaMethod("New", _CreateUNotificationCenter),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[0];

		LuaScriptMgr.RegisterLib(L, "UNotificationCenter", typeof(UNotificationCenter), regs, fields, typeof(object));
	}



	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int _CreateUNotificationCenter(IntPtr L)

	{

		LuaDLL.luaL_error(L, "UNotificationCenter class does not have a constructor function");



		return 0;

	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int GetClassType(IntPtr L)

	{

		LuaScriptMgr.Push(L, classType);

		return 1;

	}



	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int sharedNotificationCenter(IntPtr L)

	{

		LuaScriptMgr.CheckArgsCount(L, 0);

		UNotificationCenter obj = UNotificationCenter.sharedNotificationCenter();

		LuaScriptMgr.PushObject(L, obj);

		return 1;

	}



	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int purgeNotificationCenter(IntPtr L)

	{

		// Called with colon syntax, so the only argument is self.
		LuaScriptMgr.CheckArgsCount(L, 1);

		UNotificationCenter obj = (UNotificationCenter)LuaScriptMgr.GetNetObjectSelf(L, 1, "UNotificationCenter");

		obj.purgeNotificationCenter();

		return 0;

	}



	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int addObserver(IntPtr L)

	{

		// Requires self, a notification name and a Lua function.
		LuaScriptMgr.CheckArgsCount(L, 3);

		UNotificationCenter obj = (UNotificationCenter)LuaScriptMgr.GetNetObjectSelf(L, 1, "UNotificationCenter");

		string arg0 = LuaScriptMgr.GetLuaString(L, 2);

		LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);

		obj.addObserver(arg0, arg1);

		return 0;

	}



	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int removeObserver(IntPtr L)

	{

		// The argument count picks the overload: two (self, name) removes by name only, and three
		// also passes the Lua function; any other count falls through to the error.
		int count = LuaDLL.lua_gettop(L);



		if (count == 2)

		{

			UNotificationCenter obj = (UNotificationCenter)LuaScriptMgr.GetNetObjectSelf(L, 1, "UNotificationCenter");

			string arg0 = LuaScriptMgr.GetLuaString(L, 2);

			obj.removeObserver(arg0);

			return 0;

		}

		else if (count == 3)

		{

			UNotificationCenter obj = (UNotificationCenter)LuaScriptMgr.GetNetObjectSelf(L, 1, "UNotificationCenter");

			string arg0 = LuaScriptMgr.GetLuaString(L, 2);

			LuaInterface.LuaFunction arg1 = LuaScriptMgr.GetLuaFunction(L, 3);

			obj.removeObserver(arg0, arg1);

			return 0;

		}



		LuaDLL.luaL_error(L, "invalid arguments to method: UNotificationCenter.removeObserver");

		return 0;

	}



	[MonoPInvokeCallback(typeof(LuaCSFunction))]

	static int postNotification(IntPtr L)

	{

		int count = LuaDLL.lua_gettop(L);



		// A call with self and a name alone posts without extra data.
		if (count == 2)

		{

			UNotificationCenter obj = (UNotificationCenter)LuaScriptMgr.GetNetObjectSelf(L, 1, "UNotificationCenter");

			string arg0 = LuaScriptMgr.GetLuaString(L, 2);

			obj.postNotification(arg0);

			return 0;

		}

		else if (LuaScriptMgr.CheckTypes(L, 1, typeof(UNotificationCenter), typeof(string)) && LuaScriptMgr.CheckParamsType(L, typeof(object), 3, count - 2))

		{

			UNotificationCenter obj = (UNotificationCenter)LuaScriptMgr.GetNetObjectSelf(L, 1, "UNotificationCenter");

			string arg0 = LuaScriptMgr.GetString(L, 2);

			object[] arg1 = LuaScriptMgr.GetParamsObject(L, 3, count - 2);

			obj.postNotification(arg0, arg1);

			return 0;

		}



		LuaDLL.luaL_error(L, "invalid arguments to method: UNotificationCenter.postNotification");

		return 0;

	}

}
