/*
 * Exposes IAPPayment, a MonoBehaviour subclass, to Lua as the IAPPayment library with no fields.
 * Register pairs each Lua name with a static callback. getInstance and InitPayment call static
 * members and take no arguments, while the other calls expect the IAPPayment object as self at
 * stack slot 1. Purchase chooses between two overloads by the type found at slot 2. Each callback
 * returns the number of values it pushed for Lua.
 */
using System;
using LuaInterface;

public class IAPPaymentWrap
{
	public IAPPaymentWrap()
	{

	}


	static Type classType = typeof (IAPPayment);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs =
		{
			new LuaMethod("getInstance", getInstance),
			new LuaMethod("InitPayment", InitPayment),
			new LuaMethod("Purchase", Purchase),
			new LuaMethod("MoreGame", MoreGame),
			new LuaMethod("ExitGame", ExitGame),
			new LuaMethod("getSoundState", getSoundState),
			new LuaMethod("ShareScreen", ShareScreen),
			new LuaMethod("New", _CreateIAPPayment),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields =
		{
		};

		LuaScriptMgr.RegisterLib(L, "IAPPayment", typeof (IAPPayment), regs, fields, typeof (UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateIAPPayment(IntPtr L)
	{
		// New raises a Lua error rather than building an object.
		LuaDLL.luaL_error(L, "IAPPayment class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getInstance(IntPtr L)
	{
		// Static call with no arguments allowed; the object it returns is pushed as the single
		// result.
		LuaScriptMgr.CheckArgsCount(L, 0);
		IAPPayment o = IAPPayment.getInstance();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InitPayment(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		IAPPayment.InitPayment();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Purchase(IntPtr L)
	{
		// Dispatch uses the argument count and the argument types. Both overloads need four stack
		// values: self, a key, an int and a Lua function. The overload with a string at slot 2 is
		// tried before the one with an int.
		int count = LuaDLL.lua_gettop(L);

		if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(IAPPayment), typeof(string), typeof(int), typeof(LuaFunction)))
		{
			IAPPayment obj = (IAPPayment)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPPayment");
			string arg0 = LuaScriptMgr.GetString(L, 2);
			// lua_tonumber yields a double, and the cast truncates it, so 3.7 becomes 3.
			int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
			LuaFunction arg2 = LuaScriptMgr.ToLuaFunction(L, 4);
			obj.Purchase(arg0,arg1,arg2);
			return 0;
		}
		else if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(IAPPayment), typeof(int), typeof(int), typeof(LuaFunction)))
		{
			IAPPayment obj = (IAPPayment)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPPayment");
			int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
			int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
			LuaFunction arg2 = LuaScriptMgr.ToLuaFunction(L, 4);
			obj.Purchase(arg0,arg1,arg2);
			return 0;
		}
		
		// Reached for any other count or type mix, for example three arguments or a table at slot
		// 2.
		LuaDLL.luaL_error(L, "invalid arguments to method: IAPPayment.Purchase");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int MoreGame(IntPtr L)
	{
		// The count of 1 is only the self object; MoreGame takes no Lua arguments.
		LuaScriptMgr.CheckArgsCount(L, 1);
		IAPPayment obj = (IAPPayment)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPPayment");
		obj.MoreGame();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ExitGame(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		IAPPayment obj = (IAPPayment)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPPayment");
		obj.ExitGame();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getSoundState(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		IAPPayment obj = (IAPPayment)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPPayment");
		// The bool is pushed as the single result.
		bool o = obj.getSoundState();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShareScreen(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		IAPPayment obj = (IAPPayment)LuaScriptMgr.GetUnityObjectSelf(L, 1, "IAPPayment");
		obj.ShareScreen();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Any value that is not a UnityEngine.Object becomes null through as before the comparison
		// with Unity's == operator.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
