using System;
using System.Collections.Generic;
using System.Reflection;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Binds the game's C# classes into a new Lua state: LuaScriptMgr's constructor calls Bind(L). The
/// base types the wraps name (System.Object, UnityEngine.Object, Component, Behaviour, MonoBehaviour)
/// and GameObject come first, then every *Wrap of the game.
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
		GameObjectWrap.Register(L);

		HashSet<Type> done = new HashSet<Type>
		{
			typeof(System_ObjectWrap), typeof(UnityEngine_ObjectWrap), typeof(ComponentWrap),
			typeof(BehaviourWrap), typeof(MonoBehaviourWrap), typeof(GameObjectWrap),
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
			new LuaMethod("Equals", Equals),
			new LuaMethod("GetHashCode", GetHashCode),
			new LuaMethod("GetType", GetType),
			new LuaMethod("ToString", ToString),
			new LuaMethod("ReferenceEquals", ReferenceEquals),
			new LuaMethod("__tostring", Lua_ToString),
		};

		LuaScriptMgr.RegisterLib(L, "object", typeof(object), regs, new LuaField[0], null);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Equals(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		object obj = LuaScriptMgr.GetNetObjectSelf(L, 1, "object");
		object arg0 = LuaScriptMgr.GetVarObject(L, 2);
		LuaScriptMgr.Push(L, obj.Equals(arg0));
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetHashCode(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		object obj = LuaScriptMgr.GetNetObjectSelf(L, 1, "object");
		LuaScriptMgr.Push(L, obj.GetHashCode());
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetType(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		object obj = LuaScriptMgr.GetNetObjectSelf(L, 1, "object");
		LuaScriptMgr.Push(L, obj.GetType());
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ToString(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		object obj = LuaScriptMgr.GetNetObjectSelf(L, 1, "object");
		LuaScriptMgr.Push(L, obj.ToString());
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReferenceEquals(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		object arg0 = LuaScriptMgr.GetVarObject(L, 1);
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		LuaScriptMgr.Push(L, object.ReferenceEquals(arg0, arg1));
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_ToString(IntPtr L)
	{
		object obj = LuaScriptMgr.GetLuaObject(L, 1);
		LuaScriptMgr.Push(L, obj == null ? "null" : obj.ToString());
		return 1;
	}
}

/// <summary>UnityEngine.Object as "Object": name, and the static Destroy/Instantiate/DontDestroyOnLoad.</summary>
public class UnityEngine_ObjectWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Destroy", Destroy),
			new LuaMethod("DestroyImmediate", DestroyImmediate),
			new LuaMethod("Instantiate", Instantiate),
			new LuaMethod("DontDestroyOnLoad", DontDestroyOnLoad),
			new LuaMethod("GetInstanceID", GetInstanceID),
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
	static int Destroy(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Object));
		if (count == 1)
		{
			UnityEngine.Object.Destroy(arg0);
			return 0;
		}
		else if (count == 2)
		{
			float arg1 = (float)LuaScriptMgr.GetNumber(L, 2);
			UnityEngine.Object.Destroy(arg0, arg1);
			return 0;
		}

		LuaDLL.luaL_error(L, "invalid arguments to method: Object.Destroy");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DestroyImmediate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Object));
		UnityEngine.Object.DestroyImmediate(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Instantiate(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Object));
		UnityEngine.Object o = UnityEngine.Object.Instantiate(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DontDestroyOnLoad(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Object));
		UnityEngine.Object.DontDestroyOnLoad(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetInstanceID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Object obj = (UnityEngine.Object)LuaScriptMgr.GetUnityObjectSelf(L, 1, "Object");
		LuaScriptMgr.Push(L, obj.GetInstanceID());
		return 1;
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

/// <summary>UnityEngine.MonoBehaviour: Invoke, InvokeRepeating, CancelInvoke, IsInvoking, print.</summary>
public class MonoBehaviourWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Invoke", Invoke),
			new LuaMethod("InvokeRepeating", InvokeRepeating),
			new LuaMethod("CancelInvoke", CancelInvoke),
			new LuaMethod("IsInvoking", IsInvoking),
			new LuaMethod("print", print),
		};

		LuaScriptMgr.RegisterLib(L, "MonoBehaviour", typeof(MonoBehaviour), regs, new LuaField[0], typeof(Behaviour));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Invoke(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		MonoBehaviour obj = (MonoBehaviour)LuaScriptMgr.GetUnityObjectSelf(L, 1, "MonoBehaviour");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
		obj.Invoke(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InvokeRepeating(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		MonoBehaviour obj = (MonoBehaviour)LuaScriptMgr.GetUnityObjectSelf(L, 1, "MonoBehaviour");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 4);
		obj.InvokeRepeating(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CancelInvoke(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		MonoBehaviour obj = (MonoBehaviour)LuaScriptMgr.GetUnityObjectSelf(L, 1, "MonoBehaviour");
		if (count == 1)
		{
			obj.CancelInvoke();
			return 0;
		}
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		obj.CancelInvoke(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsInvoking(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		MonoBehaviour obj = (MonoBehaviour)LuaScriptMgr.GetUnityObjectSelf(L, 1, "MonoBehaviour");
		bool o = count == 1 ? obj.IsInvoking() : obj.IsInvoking(LuaScriptMgr.GetLuaString(L, 2));
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int print(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		object arg0 = LuaScriptMgr.GetVarObject(L, 1);
		MonoBehaviour.print(arg0);
		return 0;
	}
}

/// <summary>UnityEngine.GameObject: New(name), Find, SetActive, activeSelf, transform.</summary>
public class GameObjectWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("New", _CreateGameObject),
			new LuaMethod("Find", Find),
			new LuaMethod("SetActive", SetActive),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("transform", get_transform, null),
			new LuaField("activeSelf", get_activeSelf, null),
			new LuaField("gameObject", get_gameObject, null),
		};

		LuaScriptMgr.RegisterLib(L, "GameObject", typeof(GameObject), regs, fields, typeof(UnityEngine.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGameObject(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		GameObject obj = count == 0 ? new GameObject() : new GameObject(LuaScriptMgr.GetLuaString(L, 1));
		LuaScriptMgr.Push(L, obj);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Find(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		GameObject o = GameObject.Find(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetActive(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject obj = (GameObject)LuaScriptMgr.GetUnityObjectSelf(L, 1, "GameObject");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.SetActive(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_transform(IntPtr L)
	{
		GameObject obj = (GameObject)LuaScriptMgr.GetUnityObjectSelf(L, 1, "transform");
		LuaScriptMgr.Push(L, obj.transform);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_activeSelf(IntPtr L)
	{
		GameObject obj = (GameObject)LuaScriptMgr.GetUnityObjectSelf(L, 1, "activeSelf");
		LuaScriptMgr.Push(L, obj.activeSelf);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_gameObject(IntPtr L)
	{
		GameObject obj = (GameObject)LuaScriptMgr.GetUnityObjectSelf(L, 1, "gameObject");
		LuaScriptMgr.Push(L, obj);
		return 1;
	}
}
