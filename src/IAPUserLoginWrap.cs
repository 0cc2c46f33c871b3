/*
 * Exposes IAPUserLogin, a MonoBehaviour subclass, to Lua as the IAPUserLogin library. InitLogin
 * and getLoginInfo call static members. NetworkCallback needs the object as self at slot 1. Each
 * callback checks the argument count, converts stack values to CLR types and returns how many
 * results it pushed.
 */
using System;
using LuaInterface;

public class IAPUserLoginWrap
{
	public IAPUserLoginWrap()
	{

	}


	static Type classType = typeof (IAPUserLogin);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs =
		{
			new LuaMethod("InitLogin", InitLogin),
			new LuaMethod("NetworkCallback", NetworkCallback),
			new LuaMethod("getLoginInfo", getLoginInfo),
			new LuaMethod("New", _CreateIAPUserLogin),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields =
		{
		};

		LuaScriptMgr.RegisterLib(L, "IAPUserLogin", typeof (IAPUserLogin), regs, fields, typeof (UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateIAPUserLogin(IntPtr L)
	{
		// New raises a Lua error rather than creating an object.
		LuaDLL.luaL_error(L, "IAPUserLogin class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitLogin(IntPtr L)
	{
		// Static and takes no arguments, so the stack must be empty.
		LuaScriptMgr.CheckArgsCount(L, 0);
		IAPUserLogin.InitLogin();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NetworkCallback(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		IAPUserLogin obj = (IAPUserLogin)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPUserLogin");
		// The number is truncated to int, so 200.9 becomes 200. Slot 3 is read as a byte array
		// through GetArrayNumber<byte>.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		byte[] arg1 = LuaScriptMgr.GetArrayNumber<byte>(L, 3);
		obj.NetworkCallback(arg0,arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getLoginInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Static call: its only argument is the string at slot 1, and the string result is pushed
		// back.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = IAPUserLogin.getLoginInfo(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Non-UnityEngine.Object values become null through as and are then compared with Unity's
		// == operator.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
