using System;
using UnityEngine;
using LuaInterface;

public class SceneControllerWrap
{
	public SceneControllerWrap(){}
	
	private static Type classType = typeof(SceneController);
	
	public static void Register(IntPtr L)
	{
		// The boot script leaves scene 0 with SceneController.replaceScene(1).
		LuaMethod[] regs = new LuaMethod[]
		{
		new LuaMethod("replaceScene", replaceScene),
		new LuaMethod("GetClassType", GetClassType),
		};
		
		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "SceneController", typeof(SceneController), regs, fields, typeof(object));
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int replaceScene(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);
		
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		// Every value after the scene id is a screen path to open there.
		object[] arg1 = LuaScriptMgr.GetParamsObject(L, 2, count - 1);
		SceneController.replaceScene(arg0,arg1);
		return 0;
	}
}
