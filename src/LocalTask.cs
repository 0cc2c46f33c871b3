//----------------------------------------------
//  本地数据
//	任务数据
//  任务结构：
//	      struct taskstate
//	      {
//	          enum Type
//	          {
//	              NoStart  = 0,           //  未开始
//	              Running,                //  正在进行
//	              Finish,                 //  已完成
//	              Draw,                   //  已领取奖励
//	              Last                    //  已是最后一个类型
//	          };
//	      };
//      struct taskheader
//	      {
//	          enum Type
//	          {
//	              BreakStage      = 0,           //  破关次数
//	              GoldNum,                       //  金币数量
//	              GetProp,                       //  获取道具
//	              KillMonster,                   //  击杀的怪物
//	              JumpNum,                       //  跳跃次数
//	              StillNum,                      //  泡妞次数
//	              PlayerNum,                     //  挑战次数
//	              SingleGold,                    //  单局最高分数
//	              Last                           //  已是最后一个类型
//	          };
//	      };
//----------------------------------------------
using UnityEngine;
using LuaInterface;
using System;											// Exception
using System.Xml;										// xml
using Debuger;

/// <summary>
/// One task record. -1 in every field marks an instance that has not been filled in. state and type
/// hold the numeric values of the enums in the header.
/// </summary>
public class LocalTask : LocalDataBase
{
	//--------------
	//  任务状态
	//--------------
	protected int				m_state;
	
	//--------------
	//  任务类型
	//--------------
	protected int				m_type;
	
	//--------------
	//  任务数值
	//--------------
	public int				value;
	
	public 	LocalTask()
	{
		Id				= -1;
		m_state			= -1;
		m_type			= -1;
		value			= -1;
	}
	
	
	/************************************
 	*  任务状态 
	*/
	public int state
	{
		get { return m_state;}
		set{m_state = value;}
	}
	
	/************************************
 	*  任务类型 
	*/
	public int type
	{
		get { return m_type;}
		set{m_type = value;}
	}
	

	
}
