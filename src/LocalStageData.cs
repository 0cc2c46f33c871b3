//----------------------------------------------
//  本地数据
//	关卡数据
//----------------------------------------------
using UnityEngine;
using System.Collections;
using LuaInterface;
using System;											// Exception
using System.Xml;										// xml
using System.Collections.Generic;						
using Debuger;

/// <summary>
/// Holds the list of LocalStage records as a single shared instance. The protected constructor
/// means instances come only from getInstance, which creates the instance on its first call and
/// returns it on every later call.
/// </summary>
public class LocalStageData : LocalDataBase
{
	//--------------
	//  任务数组
	//--------------
	[DataType(typeof(LocalStage))]
	protected ArrayList	m_stages;
	
	protected static LocalStageData m_instance;
	
	protected LocalStageData()
	{
		// Each new instance starts with an empty list, so stages is never null.
		m_stages			= new ArrayList();
	}
	

	public static LocalStageData getInstance()
	{
		if (m_instance == null)
		{
			m_instance = new LocalStageData();
		}
		return m_instance;
	}
	
	/************************************
 	*  任务数组 
	*/
	public ArrayList stages
	{
		get { return m_stages;}
	}
	
	/// <summary>
	/// Orders stages by ascending stageId through the sign of the difference: ids 3 and 5 give -2,
	/// so stage 3 sorts first. The casts throw if either item is not a LocalStage.
	/// </summary>
	private class myStageCompare : IComparer
	{
	    public myStageCompare () {}
		
	    public int Compare (object x, object y)
	    {
			LocalStage eX = (LocalStage)x;
			LocalStage eY = (LocalStage)y;
	     	return (eX.stageId- eY.stageId);
	    }
	}
}
