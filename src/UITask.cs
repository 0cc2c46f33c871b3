/*
 * Drives the daily task panel. It loads the task table kept in Lua, refreshes each entry's
 * progress from the daily counters, and fills a TableView through the UpdateCell and OnTouch
 * delegates. Clicking a cell claims that task and opens a reward dialog. The dialog's callback
 * either refreshes the cell or, after the third claim, moves to the next stage and reloads the
 * data. getHongbiaoNum applies the same claimable test as the cell renderer to count pending
 * rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleFramework;

public class UITask : UIBase
{

	/// <summary>
	/// Lua table with m_stage, m_taskcount and a 1-based m_values list of task entries; numbers are
	/// stored in it as strings.
	/// </summary>
	public LuaInterface.LuaTable data_task=null;
	/// <summary>
	/// Static, so the reward callback and every instance share the last TableView found in Start.
	/// </summary>
	public static TableView script;
	
	/// <summary>
	/// Number of claims made in the current stage, mirrored into m_taskcount as a string.
	/// </summary>
	protected int taskcount;
	
	/// <summary>
	/// 0-based index of the last clicked cell, which daojuCallback uses to redraw that cell.
	/// </summary>
	protected int currentindex;
	
	// Use this for initialization
	void Start () {
		
		//是否第一次显示界面
		isShow();
		
		
		data_task = getTaskData(1);
		
		// Progress values must be filled before the table is built, because UpdateCellDelegate
		// reads each entry's value.
		getTaskValue(data_task);
		
		taskcount = Util.Int(data_task["m_taskcount"]);
		
		currentindex = 0;
		
		//储存当前界面的任务属性
		GameObject go = GameObject.Find("list_task");
		script = go.GetComponent<TableView>();
		
		script.setCellNumber(((LuaInterface.LuaTable)data_task["m_values"]).Count);
		
		// The delegates are set before Reload so that the first fill goes through
		// UpdateCellDelegate.
		script.OnTouch = onTableViewClick;
		script.UpdateCell = UpdateCellDelegate;
		script.Reload();
		
	}
	
	//是否第一次显示界面
	void isShow()
	{
		bool isAni = true;
		// With no Data the intro animation plays; otherwise Data[0] must be a bool, and it
		// switches the animation on or off.
		if (Data != null)
		{
			isAni = (bool)Data[0];
		}
		UnityEngine.Transform tran = this.transform.FindChild("Anchor_center");
		Animator anim = tran.GetComponent<Animator>();
		anim.enabled = isAni;
	}
	
	//cell点击
	public void onTableViewClick(int cellIndex,string buttonName)
	{
		currentindex = cellIndex;
		
		LuaInterface.LuaTable listdata = (LuaInterface.LuaTable)data_task["m_values"];
		// Cells are 0-based and the Lua list is 1-based, so cell 0 reads entry 1.
		LuaInterface.LuaTable cellData = (LuaInterface.LuaTable)listdata[cellIndex+1];

		DataMission dataMission = new DataMission(Util.Int(cellData["Id"]));
		// State 1 marks the reward as claimed, and UpdateCellDelegate then shows the cell as
		// completed.
		cellData["m_state"] = "1";
		
		taskcount++;
		
		data_task["m_taskcount"] = taskcount.ToString();

		List<DataDrop> rewards = new DataDrops(dataMission.RewardId).Random();
		
		LuaManager.callFunction("localdata/localtaskdata", "LocalTaskData.Save");
		
		PluginUmeng.Event("MRRWFinishNum");
		// Uses the first random drop, so the reward set must yield at least one item.
		PluginUmeng.EventWithAttributes("JBrenwuNum", new string[]{"coin",rewards[0].Number.ToString(),"name","每日任务"});
		
		UIRewardLayer.getReward(dataMission.RewardId);
		
		UIDaojuReward.setCallBack(daojuCallback);
	}
	
	public bool daojuCallback(int buttonIndex)
	{
		// Only button 0 acts; any other index just returns true.
		if (buttonIndex == 0)
		{
			// Below three claims the stage continues and only the clicked cell is redrawn.
			if (taskcount<3)
			{
				script.UpdateCellAtIndex(currentindex);
				return true;
			}else{
				
				data_task["m_stage"] = (Util.Int(data_task["m_stage"])+1).ToString();
				
				// The stage wraps to 1 once it passes the maximum. For example, with a maximum of
				// 5, stage 5 becomes 6 and is then reset to 1.
				if (Util.Int(data_task["m_stage"])>DataMission.getMaxStage())
				{
					data_task["m_stage"] ="1";
				}
				
				//初始化任务数据
				LuaManager.callFunction("localdata/localtaskdata", "LocalTaskData.InitData", Util.Int(data_task["m_stage"]));
				
				//重置突破任务和每日任务
				data_task = getTaskData(Util.Int(data_task["m_stage"]));
				
				// taskcount is reread from the reloaded table, so the count follows the new
				// stage's data.
				taskcount = Util.Int(data_task["m_taskcount"]);
				//重置
				LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.ResetData");
				
				// The clicked cell is marked completed directly, without a redraw, before the
				// chest panel is pushed.
				Transform trans = script.getCellAtIndex(currentindex);
				
				Transform spr = trans.FindChild("Sprite");
						
				spr.FindChild("Button").gameObject.SetActive(false);
				spr.FindChild("Label_ing").gameObject.SetActive(true);
				spr.FindChild("Label_ing").GetComponent<UILabel>().text = "已完成";				
				
				UIController.pushUI("task/ui_baoxiang");
				
				
				
				PluginUmeng.Event("MRRWChestNum");
				
				
				
				
				// False is returned only on this stage-advance path.
				return false;
			}
			
		}
		
		return true;
		
	}
	
	public override void onButtonClick(GameObject button)
	{
		if (button.name == "Button_achievement")
		{
			UIController.runUI("task/ui_achievement", false);
		}else if (button.name == "Button_close") {
			UIController.popUI();
		}
	}
	
	//cell 处理
	public void UpdateCellDelegate(int index)
	{
		GameObject main_go = GameObject.Find("ui_task/Anchor_center");
		Transform tran = script.getCellAtIndex(index);
		
		
		Transform spr = tran.FindChild("Sprite");
		Transform cardhead = spr.FindChild("Sprite/cardhead");
		Transform label_desc = spr.FindChild("Label_desc");
		Transform label_reward = spr.FindChild("Sprite/Label_reward");
		Transform label_pro = spr.FindChild("Progress Bar/Label_pro");		
		
		Transform progress_bar = spr.FindChild("Progress Bar");
		
		
		LuaInterface.LuaTable listdata = (LuaInterface.LuaTable)data_task["m_values"];
		LuaInterface.LuaTable cellData = (LuaInterface.LuaTable)listdata[index+1];
		
		DataMission dataMission = new DataMission(Util.Int(cellData["Id"]));
		DataDrops dataDrops = new DataDrops(dataMission.RewardId);
		
		//Reward 根据rewardId 来查找表格里对应的内容
		label_desc.GetComponent<UILabel>().text = dataMission.Name;
		CardHead.setHead(cardhead.gameObject, dataDrops.getItemAtIndex(0).Id, false);
		label_reward.GetComponent<UILabel>().text = "x"+dataDrops.getItemAtIndex(0).Number.ToString();
		
		label_pro.GetComponent<UILabel>().text = cellData["value"].ToString()+"/"+dataMission.Value.ToString();
		// Progress is value over target. For example, 3 of 5 gives 0.6 and the in-progress label.
		// A target of 0 gives infinity, or NaN when the value is also 0, and NaN fails the test
		// below.
		progress_bar.GetComponent<UIProgressBar>().value = 1.0f* Util.Int(cellData["value"]) / dataMission.Value;
		
		if (progress_bar.GetComponent<UIProgressBar>().value >= 1)
		{
			int m_state = Util.Int(cellData["m_state"]);
			
			// A full task whose state is at or below 0 is normalised to 0 and saved, which marks
			// it as claimable.
			if (m_state<=0)
			{
				cellData["m_state"]="0";
				LuaManager.callFunction("localdata/localtaskdata", "LocalTaskData.Save");
				m_state = 0;
			}
			
			// State 0 shows the claim button; any other state, such as 1 after a claim, shows the
			// completed label.
			if (m_state==0)
			{
				spr.FindChild("Button").gameObject.SetActive(true);
				spr.FindChild("Label_ing").gameObject.SetActive(false);
			}else{
				spr.FindChild("Button").gameObject.SetActive(false);
				spr.FindChild("Label_ing").gameObject.SetActive(true);
				spr.FindChild("Label_ing").GetComponent<UILabel>().text = "已完成";				
			}
			
		}else{
			spr.FindChild("Button").gameObject.SetActive(false);
			spr.FindChild("Label_ing").gameObject.SetActive(true);
			spr.FindChild("Label_ing").GetComponent<UILabel>().text = "进行中";				
			
		}
	}
	
	//获取每日任务值
	public static void getTaskValue(LuaInterface.LuaTable taskdata)
	{
		// Count is read again on each pass. Each entry's m_type picks which daily counter fills
		// its value, and unknown types get 0.
		for (int i=0;i<((LuaInterface.LuaTable)taskdata["m_values"]).Count;i++)
		{
			LuaInterface.LuaTable m_values = (LuaInterface.LuaTable)taskdata["m_values"];
			LuaInterface.LuaTable cellData = (LuaInterface.LuaTable)m_values[i+1];
			
			switch((DataMission.MissionType)Util.Int(cellData["m_type"]))
			{
				case DataMission.MissionType.E_EndlessScore:
					// The first return value of the Lua call is stored as a string.
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_endlessScore")[0].ToString();
					break;
				case DataMission.MissionType.E_Coin:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_coin")[0].ToString();
					break;
				case DataMission.MissionType.E_MonsterNum:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_monsterNum")[0].ToString();
					break;
				case DataMission.MissionType.E_BossNum:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_bossNum")[0].ToString();
					break;	
				case DataMission.MissionType.E_EndlessNum:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_endlessCount")[0].ToString();
					break;
				case DataMission.MissionType.E_StageNum:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_stagePassNum")[0].ToString();
					break;	
				case DataMission.MissionType.E_RoleUpCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_roleLevelUpCount")[0].ToString();
					break;	
				case DataMission.MissionType.E_ItemBuyCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_itemBuyCount")[0].ToString();
					break;
				case DataMission.MissionType.E_EndlessDistance:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_endlessDistance")[0].ToString();
					break;
				case DataMission.MissionType.E_ItemUseCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_itemUseCount")[0].ToString();
					break;
				case DataMission.MissionType.E_ReliveCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_reliveCount")[0].ToString();
					break;
				case DataMission.MissionType.E_SprintCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_sprintCount")[0].ToString();
					break;
				case DataMission.MissionType.E_BombCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_hpCount")[0].ToString();
					break;	
				case DataMission.MissionType.E_AirshipCount:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_airshipCount")[0].ToString();
					break;
				case DataMission.MissionType.E_NoharmStageNum:
					cellData["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_noharmStageNum")[0].ToString();
					break;
				default:
					cellData["value"] = "0";
					break;
			}			
		}
		// The refreshed values are saved once, after the loop.
		LuaManager.callFunction("localdata/localtaskdata", "LocalTaskData.Save");
		return;
	}
	
	//获取

	public static LuaInterface.LuaTable getTaskData(int stage)
	{
		// When saved task data exists it is read back and stage is ignored. Otherwise the table is
		// initialised for stage and the daily counters are reset.
		if(LocalDataManager.haveKey("LocalTaskData")) {
			LuaManager.callFunction("localdata/localtaskdata", "LocalTaskData.readData");
			LuaInterface.LuaTable data = LuaManager.Instance["localdata/localtaskdata"].getTable("LocalTaskData");
			
			return data;
		}else{
			LuaManager.callFunction("localdata/localtaskdata", "LocalTaskData.InitData", stage);
			LuaInterface.LuaTable data = LuaManager.Instance["localdata/localtaskdata"].getTable("LocalTaskData");
			LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.ResetData");
			return data;
		}
	}
	
	//每日任务红标
	public int getHongbiaoNum()
	{
		int count = 0;
		//首先获得进度
		data_task = getTaskData(1);
		
		//计算进度值
		getTaskValue(data_task);
		
		LuaInterface.LuaTable m_values = (LuaInterface.LuaTable)data_task["m_values"];
		
		for (int i=0;i<m_values.Count;i++)
		{
			LuaInterface.LuaTable cellData = (LuaInterface.LuaTable)m_values[i+1];
			
			DataMission dataMission = new DataMission(Util.Int(cellData["Id"]));
			
			float progress = 1.0f* Util.Int(cellData["value"]) / dataMission.Value;
			
			int m_state = Util.Int(cellData["m_state"]);
			
			// Same claimable test as UpdateCellDelegate: full progress and a reward not yet
			// claimed.
			if (progress>=1 && m_state<=0)
			{
				count++;
			}
			
		}
		return count;
	}
	
}
