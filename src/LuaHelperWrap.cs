using System;
using LuaInterface;

/// <summary>
/// Binds LuaHelper for Lua: the static field StringBuffer, which Lua sets to a (binary) Lua string or
/// an array of byte values, and reads back as a binary Lua string.
/// </summary>
public class LuaHelperWrap
{
	private static Type classType = typeof(LuaHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("New", _CreateLuaHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("StringBuffer", get_StringBuffer, set_StringBuffer),
		};

		LuaScriptMgr.RegisterLib(L, "LuaHelper", typeof(LuaHelper), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateLuaHelper(IntPtr L)
	{
		LuaDLL.luaL_error(L, "LuaHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_StringBuffer(IntPtr L)
	{
		byte[] buffer = LuaHelper.StringBuffer;
		if (buffer == null)
			LuaDLL.lua_pushnil(L);
		else
			LuaScriptMgr.Push(L, new LuaStringBuffer(buffer));
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_StringBuffer(IntPtr L)
	{
		// A field setter receives the table, the key and then the value.
		LuaHelper.StringBuffer = LuaScriptMgr.GetArrayNumber<byte>(L, 3);
		return 0;
	}
}
