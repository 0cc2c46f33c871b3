//----------------------------------------------
//  本地数据
//	关卡数据
//----------------------------------------------
using UnityEngine;
using LuaInterface;
using System;											// Exception
using System.Xml;										// xml
using Debuger;

/// <summary>
/// A stage record: stageId starts at -1 and stageStar at 0 until they are set, and the inherited Id
/// is separate and stays 0 unless set.
/// </summary>
public class LocalStage : LocalDataBase
{
	//--------------
	//  关卡ID
	//--------------
	protected int				m_stageId;
	
	//--------------
	//  关卡开启星数
	//--------------
	protected int				m_stageStar;
	
	public 	LocalStage()
	{
		m_stageId			= -1;
		m_stageStar			= 0;
	}
	
	/************************************
 	*  关卡ID 
	*/
	public int stageId
	{
		get { return m_stageId;}
		set{m_stageId = value;}
	}
	
	/************************************
 	*  关卡开启星星数 
	*/
	public int stageStar
	{
		get { return m_stageStar;}
		set{m_stageStar = value;}
	}
	
}
