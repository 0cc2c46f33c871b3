using System;
using System.Reflection;
using LuaInterface;

/// <summary>
/// Binds the game's C# classes into a new Lua state: LuaScriptMgr's constructor calls Bind(L).
/// System.Object comes first, then every *Wrap of the game. Members no wrap lists (the engine's
/// classes too) are reached through LuaScriptMgr's reflection.
/// </summary>
public static class LuaBinder
{
	public static void Bind(IntPtr L)
	{
		System_ObjectWrap.Register(L);

		// The game's wraps: every other class named *Wrap in this assembly with a static Register(IntPtr).
		// Base classes may come after their subclasses: lookups resolve the base chain when they run.
		foreach (Type t in typeof(LuaBinder).Assembly.GetTypes())
		{
			if (t == typeof(System_ObjectWrap) || !t.Name.EndsWith("Wrap", StringComparison.Ordinal)) continue;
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
		LuaScriptMgr.RegisterLib(L, "object", typeof(object), new LuaMethod[0], new LuaField[0], null);
	}
}
