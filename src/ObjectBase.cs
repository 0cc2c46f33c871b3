/*
 * Lets a Unity component drive Lua scripts. Each LuaFiles entry names a script file and a Lua
 * table, and that table's Awake, OnEnable, OnDisable, Start, Update and OnDestroy functions are
 * looked up once per file and cached in LuaManager. The Unity lifecycle methods forward to those
 * cached functions, passing this component first. The component also keeps Lua timers in
 * m_invokeFunc, all advanced by one shared repeating InvokeLuaCallback that runs every 0.2 s while
 * at least one timer exists.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using Assets.Script.Game;
using UnityEngine;

public class ObjectBase : MonoBehaviour
{
	[Serializable]
	[NoToLua]
	public class LuaFile
	{
		/// <summary>
		/// fileName is the script passed to DoFile and the key in LuaManager. modeName prefixes
		/// function names, so modeName Hero gives Hero.Update.
		/// </summary>
		public string fileName;
		public string modeName;
	}
	
	[NoToLua]
	public class InvokeFunc
	{
		public LuaFunction Func;
		public float DelayTime;
		public float RepeatTime;
		/// <summary>
		/// LoopTime counts the seconds since the last call in 0.2 s steps. bFirst makes the first
		/// wait use DelayTime instead of RepeatTime.
		/// </summary>
		public float LoopTime;
		public bool bFirst;
		
		public InvokeFunc(LuaFunction func, float delayTime, float repeatTime)
		{
			Func = func;
			DelayTime = delayTime;
			RepeatTime = repeatTime;
			LoopTime = 0;
			bFirst = true;
		}
	}
	
	[NoToLua]
	public LuaFile[] LuaFiles;
	
	/// <summary>
	/// Stays null until bindLuaFunc runs with a LuaManager present, so the timer methods depend on
	/// that having happened first.
	/// </summary>
	private Dictionary<string, InvokeFunc> m_invokeFunc = null;
	
	/// <summary>
	/// A repeat rate of -1 marks a one-shot timer, which InvokeLuaCallback removes after its first
	/// call.
	/// </summary>
	public void InvokeLua(LuaFunction function, string methodname, float time)
	{
		InvokeRepeatingLua(function, methodname, time, -1);
	}
	
	public void InvokeRepeatingLua(LuaFunction function, string methodname, float time, float repeatRate)
	{
		// Reusing a name replaces the old timer and disposes its function.
		if(m_invokeFunc.ContainsKey(methodname))
		{
			CancelInvokeLua(methodname);
		}
		// Rates from 0 up to 0.2 s are raised to 0.2 s, because the shared tick fires no faster.
		// Negative rates stay as one-shot markers.
		if(repeatRate >= 0 && repeatRate < 0.2f)
		{
			repeatRate = 0.2f;
		}
		// The shared tick is started only when no timer exists yet.
		if(m_invokeFunc.Count <= 0)
		{
			InvokeRepeating("InvokeLuaCallback", 0, 0.2f);
		}
		
		// The delay is in seconds and is counted in 0.2 s ticks: a delay of 0.5 fires on the third
		// tick, when LoopTime reaches 0.6.
		InvokeFunc func = new InvokeFunc(function, time, repeatRate);
		m_invokeFunc.Add(methodname, func);
	}
	
	public void CancelInvokeLua(string funcName)
	{
		if(m_invokeFunc.ContainsKey(funcName))
		{
			m_invokeFunc[funcName].Func.Dispose();
			m_invokeFunc.Remove(funcName);
		}
		
		if(m_invokeFunc.Count <= 0)
		{
			CancelInvoke("InvokeLuaCallback");
		}
	}
	
	[NoToLua]
	public void Awake()
	{
		bindLuaFunc();
	}
	
	[NoToLua]
	public void bindLuaFunc()
	{
		// Without a LuaManager nothing is bound, and m_invokeFunc stays null.
		if(LuaManager.Instance == null)
		{
			return;
		}
		
		m_invokeFunc = new Dictionary<string, InvokeFunc>();
		if(LuaFiles != null)
		{
			string[] functionNames = {
				"Awake",
				"OnEnable",
				"OnDisable",
				"Start",
				"Update",
				"OnDestroy"
			};
			
			LuaScriptMgr mgr = LuaManager.Instance.getMgr();
			int len = LuaFiles.Length;
			for(int i = 0;i < len;++i)
			{
				string filename = LuaFiles[i].fileName;
				
				// dofile 文件
				mgr.DoFile(filename);
				
				string modename = LuaFiles[i].modeName;
				LuaData data = LuaManager.Instance[filename];
				// Functions are resolved only by the first object that loads a given file, and
				// later objects reuse the cached LuaData. DoFile above still runs for each object.
				if(data == null)
				{
					data = new LuaData(filename);
					
					// 绑定该对象所有的成员函数
					foreach(string funcName in functionNames)
					{
						string strFunc = string.Format("{0}.{1}", modename, funcName);
						if(mgr.IsFuncExists(strFunc))
						{
							LuaFunction func = mgr.GetLuaFunction(strFunc);
							data.setFunction(strFunc, func);
						}
					}
					
					LuaManager.Instance[filename] = data;
				}

				// Awake is called on every object, cached or not, with this component as its
				// argument.
				string strAwake = string.Format("{0}.{1}", modename, "Awake");
				if (data.getFunction(strAwake) != null)
				{
					data.getFunction(strAwake).Call(this);
				}
			}
		}
	}
	
	[NoToLua]
	public void OnEnable()
	{
		callLuaFunction("OnEnable");
	}
	
	[NoToLua]
	public void OnDisable()
	{
		callLuaFunction("OnDisable");
	}
	
	[NoToLua]
	public void Start()
	{
		callLuaFunction("Start");
	}
	
	[NoToLua]
	public void Update()
	{
		callLuaFunction("Update");
	}
	
	[NoToLua]
	public void OnDestroy()
	{
		callLuaFunction("OnDestroy");
	}
	
	[NoToLua]
	public void OnTriggerEnter(Collider e)
	{
		callLuaFunction("OnTriggerEnter", e);
	}
	
	[NoToLua]
	public void InvokeLuaCallback()
	{
		List<string> removeFuncName = new List<string>();
		// A copy is walked, so a callback may schedule or cancel timers on this object; a timer
		// cancelled by an earlier callback of this pass is skipped.
		foreach(var entry in new List<KeyValuePair<string, InvokeFunc>>(m_invokeFunc))
		{
			InvokeFunc f = entry.Value;
			if(!m_invokeFunc.ContainsKey(entry.Key) || m_invokeFunc[entry.Key] != f)
			{
				continue;
			}
			// This runs every 0.2 s (see InvokeRepeating above).
			f.LoopTime += 0.2f;
			
			float repeatTime = f.RepeatTime;
			// The first call waits DelayTime and later calls wait RepeatTime, with LoopTime reset
			// to 0 after each call.
			if(f.bFirst)
			{
				repeatTime = f.DelayTime;
			}
			if(f.LoopTime >= repeatTime)
			{
				f.Func.Call(this);
				
				f.bFirst = false;
				f.LoopTime = 0f;
				
				// 只调用一次 (unless the callback cancelled it or scheduled another under its name)
				if(f.RepeatTime <= 0 && m_invokeFunc.ContainsKey(entry.Key) && m_invokeFunc[entry.Key] == f)
				{
					removeFuncName.Add(entry.Key);
					f.Func.Dispose();
				}
			}
		}
		foreach(var key in removeFuncName)
		{
			// Also stops the 0.2 s callback once no timer is left, so the next one does not start a second.
			CancelInvokeLua(key);
		}
	}

	/// <summary>
	/// Calls modeName.funcName in every listed file that has it, passing this component first and
	/// any extra arguments after it. Files not yet bound are skipped.
	/// </summary>
	protected void callLuaFunction(string funcName, params object[] param)
	{
		if(LuaManager.Instance == null)
		{
			return;
		}
		
		if(LuaFiles != null)
		{
			LuaScriptMgr mgr = LuaManager.Instance.getMgr();
			int len = LuaFiles.Length;
			for(int i = 0;i < len;++i)
			{
				string filename = LuaFiles[i].fileName;
				string modename = LuaFiles[i].modeName;
				
				LuaData data = LuaManager.Instance[filename];
				if(data == null)
				{
					continue;
				}
				
				string strFunc = string.Format("{0}.{1}", modename, funcName);
				LuaFunction func = data.getFunction(strFunc);
				if(func != null)
				{
					if(param != null && param.Length > 0)
					{
						data.getFunction(strFunc).Call(this, param);
					}
					else
					{
						data.getFunction(strFunc).Call(this);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Looks up a function outside the default lifecycle list, such as OnTriggerEnter, and caches
	/// it. It stops at the first file whose data already has or now gains the function, so later
	/// files are not checked.
	/// </summary>
	protected void registerLuaFunction(string funcName)
	{
		if(LuaFiles != null)
		{
			LuaScriptMgr mgr = LuaManager.Instance.getMgr();
			int len = LuaFiles.Length;
			for(int i = 0;i < len;++i)
			{
				string filename = LuaFiles[i].fileName;
				string modename = LuaFiles[i].modeName;
				
				LuaData data = LuaManager.Instance[filename];
				if(data == null)
				{
					continue;
				}
				
				string strFunc = string.Format("{0}.{1}", modename, funcName);
				LuaFunction func = data.getFunction(strFunc);
				if(func == null && mgr.IsFuncExists(strFunc))
				{
					func = mgr.GetLuaFunction(strFunc);
					data.setFunction(strFunc, func);
				}
				if(func != null)
				{
					break;
				}
			}
		}
	}
}
