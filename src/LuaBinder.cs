using System;
using System.Collections.Generic;
using System.Reflection;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Binds the game's C# classes into a new Lua state: LuaScriptMgr's constructor calls Bind(L). The
/// base types the wraps name (System.Object, UnityEngine.Object, Component, Behaviour, MonoBehaviour)
/// come first, then every *Wrap of the game. Members no wrap lists are reached through LuaScriptMgr's
/// reflection.
/// </summary>
public static class LuaBinder
{
	public static void Bind(IntPtr L)
	{
		System_ObjectWrap.Register(L);
		UnityEngine_ObjectWrap.Register(L);
		ComponentWrap.Register(L);
		BehaviourWrap.Register(L);
		MonoBehaviourWrap.Register(L);

		HashSet<Type> done = new HashSet<Type>
		{
			typeof(System_ObjectWrap), typeof(UnityEngine_ObjectWrap), typeof(ComponentWrap),
			typeof(BehaviourWrap), typeof(MonoBehaviourWrap),
		};

		LuaHelperWrap.Register(L);
		LuaDataWrap.Register(L);
		LuaManagerWrap.Register(L);
		UNotificationCenterWrap.Register(L);
		done.Add(typeof(LuaHelperWrap));
		done.Add(typeof(LuaDataWrap));
		done.Add(typeof(LuaManagerWrap));
		done.Add(typeof(UNotificationCenterWrap));

		// The other wraps of the game (ObjectBase, LocalDataManager, HttpHelper, IAPPayment, IAPUserLogin,
		// PluginUmeng, SystemManager, UIBase, UIController, TableView, TableViewCell): every class named
		// *Wrap in this assembly with a static Register(IntPtr). Base classes may come after their
		// subclasses: lookups resolve the base chain when they run.
		foreach (Type t in typeof(LuaBinder).Assembly.GetTypes())
		{
			if (done.Contains(t) || !t.Name.EndsWith("Wrap", StringComparison.Ordinal)) continue;
			MethodInfo register = t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(IntPtr) }, null);
			if (register == null) continue;
			try
			{
				register.Invoke(null, new object[] { L });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
		}
	}
}

/// <summary>System.Object as "object": the base of every class that names no other.</summary>
public class System_ObjectWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("__tostring", Lua_ToString),
		};

		LuaScriptMgr.RegisterLib(L, "object", typeof(object), regs, new LuaField[0], null);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_ToString(IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		LuaScriptMgr.Push(L, obj == null ? "null" : obj.ToString());
		return 1;
	}
}

/// <summary>UnityEngine.Object as "Object": name, and == for two objects.</summary>
public class UnityEngine_ObjectWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("name", get_name, set_name),
		};

		LuaScriptMgr.RegisterLib(L, "Object", typeof(UnityEngine.Object), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_name(IntPtr L)
	{
		UnityEngine.Object obj = (UnityEngine.Object)LuaScriptMgr.GetUnityObjectSelf(L, 1, "name");
		LuaScriptMgr.Push(L, obj.name);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_name(IntPtr L)
	{
		UnityEngine.Object obj = (UnityEngine.Object)LuaScriptMgr.GetUnityObjectSelf(L, 1, "name");
		obj.name = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_Eq(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		LuaScriptMgr.Push(L, obj1 == obj2);
		return 1;
	}
}

/// <summary>UnityEngine.Component: gameObject and transform.</summary>
public class ComponentWrap
{
	public static void Register(IntPtr L)
	{
		LuaField[] fields = new LuaField[]
		{
			new LuaField("gameObject", get_gameObject, null),
			new LuaField("transform", get_transform, null),
		};

		LuaScriptMgr.RegisterLib(L, "Component", typeof(Component), new LuaMethod[0], fields, typeof(UnityEngine.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_gameObject(IntPtr L)
	{
		Component obj = (Component)LuaScriptMgr.GetUnityObjectSelf(L, 1, "gameObject");
		LuaScriptMgr.Push(L, obj.gameObject);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_transform(IntPtr L)
	{
		Component obj = (Component)LuaScriptMgr.GetUnityObjectSelf(L, 1, "transform");
		LuaScriptMgr.Push(L, obj.transform);
		return 1;
	}
}

/// <summary>UnityEngine.Behaviour: enabled.</summary>
public class BehaviourWrap
{
	public static void Register(IntPtr L)
	{
		LuaField[] fields = new LuaField[]
		{
			new LuaField("enabled", get_enabled, set_enabled),
		};

		LuaScriptMgr.RegisterLib(L, "Behaviour", typeof(Behaviour), new LuaMethod[0], fields, typeof(Component));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_enabled(IntPtr L)
	{
		Behaviour obj = (Behaviour)LuaScriptMgr.GetUnityObjectSelf(L, 1, "enabled");
		LuaScriptMgr.Push(L, obj.enabled);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_enabled(IntPtr L)
	{
		Behaviour obj = (Behaviour)LuaScriptMgr.GetUnityObjectSelf(L, 1, "enabled");
		obj.enabled = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}
}

/// <summary>UnityEngine.MonoBehaviour: the base the game's script wraps name.</summary>
public class MonoBehaviourWrap
{
	public static void Register(IntPtr L)
	{
		LuaScriptMgr.RegisterLib(L, "MonoBehaviour", typeof(MonoBehaviour), new LuaMethod[0], new LuaField[0], typeof(Behaviour));
	}
}
