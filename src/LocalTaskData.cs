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
//	              Invalid         = 0,           //  无效类型
//	              AddBreakStage,                 //  破关次数（男神之路）
//	              AddGetProp,                    //  获取道具（男神之路）
//	              AddKillMonster,                //  击杀的怪物（男神之路）
//	              AddJumpNum,                    //  跳跃次数（男神之路）
//	              AddStillNum,                   //  泡妞次数（男神之路）
//	              AddPlayerNum,                  //  挑战次数（男神之路）
//	              AddSingleGold,                 //  单局最高分数（男神之路）
//	              unknow8,
//	              Init_goldUpgrade,              //  道具升级（初尝奖金）
//	              Init_flyUpgrade,               //  道具升级（初尝奖金）
//	              Init_jumpUpgrade,              //  道具升级（初尝奖金）
//	              Init_skillCard,                //  技能转化（初尝奖金）
//	              Init_goldenLeather,            //  金钱豹（初尝奖金）
//	              Init_LuckLeather,              //  幸运豹（初尝奖金）
//	              Init_hugeLeather,              //  巨灵豹（初尝奖金）
//	              nenuse8,
//	              ThirtyTask_BreakStage,         //  破关次数（30实验）
//	              ThirtyTask_JumpNum,            //  跳跃次数（30实验）
//	              ThirtyTask_GetProp,            //  获取道具（30实验）
//	              ThirtyTask_KillMonster,        //  击杀的怪物（30实验）
//	              ThirtyTask_SingleGold,         //  单局最高分数（30实验）
//	              ThirtyTask_StillNum,           //  泡妞次数（30实验）
//	              ThirtyTask_PlayerNum,          //  挑战次数（30实验）
//	              Last
//	          };
//	      };
//----------------------------------------------
using UnityEngine;
using System.Collections;
using LuaInterface;
using System;											// Exception
using System.Xml;										// xml
using Debuger;

/// <summary>
/// Task list plus the current stage and task count. The DataType and DataTable attributes carry
/// metadata about each field, read by code outside this file.
/// </summary>
public class LocalTaskData : LocalDataBase
{
	//--------------
	//  任务数组
	//--------------
	[DataType(typeof(LocalTask))]
	protected ArrayList		m_values;
	
    //----------------------------------
    //  任务阶段
    //----------------------------------
	[DataTable("mission", "Stage")]
	protected int			m_stage;

    //----------------------------------
    //  任务数量
    //----------------------------------
	[DataTable("nil", "nil")]
	protected int			m_taskcount;
	
	public 	LocalTaskData()
	{
		m_values			= new ArrayList();
		// -1 means no stage chosen yet, while the count starts at 0.
		m_stage				= -1;
		m_taskcount			= 0;
	}
	
	
	/************************************
 	*  任务数组 
	*/
	public ArrayList values
	{
		get { return m_values;}
	}
	

	/********************************
 	*  当前任务ID
	*/
	public int stage
	{
		get { return m_stage;}
		set{m_stage = value;}
	}

    /********************************
     *  任务数量 
	*/
	public int taskcount
	{
		get { return m_taskcount;}
		set{m_taskcount = value;}
	}

}
