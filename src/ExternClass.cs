/*
 * Wraps a Type and an optional instance so public methods can be invoked by name through
 * reflection. Instance calls need an object, and static calls need none. LuaLoader builds these
 * wrappers with CreateInstance or CreateClass. Every failure, including a missing method, is
 * logged rather than thrown, and the generic forms then return the default value.
 */
using System;
using System.Reflection;
using Assets.Script.CommonData;
using UnityEngine;

public class ExternClass
{
	protected Type m_type;
	protected object m_obj;
	
	public ExternClass(Type type, object obj = null)
	{
		m_type = type;
		m_obj = obj;
	}
	
	// 实例化对象调用
	public void Call(string funcName, params object[] param)
	{
		try
		{
			// Instance calls are refused when no object was given; the thrown exception only
			// reaches the logger below.
			if(m_obj != null)
			{
				// 获取函数信息
				MethodInfo minfo = m_type.GetMethod(funcName);
				minfo.Invoke(m_obj, param);
			}
			else
			{
				throw new System.Exception();
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	// 静态类调用
	public void CallStatic(string funcName, params object[] param)
	{
		try
		{
			// With Static and Public flags, GetMethod finds only public static methods. An
			// instance-only name therefore gives a null MethodInfo, and the resulting exception is
			// logged.
			if(m_obj == null)
			{
				// 获取函数信息
				MethodInfo minfo = m_type.GetMethod(funcName , BindingFlags.Static | BindingFlags.Public);
				minfo.Invoke(null, param);
			}
			else
			{
				throw new System.Exception();
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	public ReturnType Call<ReturnType>(string funcName, params object[] param)
	{
		try
		{
			if(m_obj != null)
			{
				// 获取函数信息
				MethodInfo minfo = m_type.GetMethod(funcName);
				// The cast fails for a void method or a mismatched return type. The exception is
				// then logged and default(ReturnType) is returned, such as 0 for int or null for a
				// reference type.
				ReturnType value = (ReturnType)minfo.Invoke(m_obj, param);
				return value;
			}
			else
			{
				throw new System.Exception();
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
		return default(ReturnType);
	}
	
	public ReturnType CallStatic<ReturnType>(string funcName, params object[] param)
	{
		try
		{
			if(m_obj == null)
			{
				// 获取函数信息
				MethodInfo minfo = m_type.GetMethod(funcName , BindingFlags.Static | BindingFlags.Public);
				ReturnType value = (ReturnType)minfo.Invoke(m_obj, param);
				return value;
			}
			else
			{
				throw new System.Exception();
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
		return default(ReturnType);
	}
}
