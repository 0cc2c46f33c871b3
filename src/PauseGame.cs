/*
 * Pause dialog for a running level. Start freezes game time, raises the fight's pause flag and
 * loads the current stage. It then fills up to three mission rows, each with a name label, a
 * "progress/target" label and a slider. Normal stages use stage missions measured from in-run
 * counters, boss-challenge stages hide the mission area, and every other stage type shows daily
 * tasks. For daily tasks, the values from Lua task data are merged with this run's numbers. The
 * button handlers either resume the fight or, after confirmation, replace the scene.
 */
using UnityEngine;
using SimpleFramework;
using LuaInterface;

public class PauseGame : UIBase
{
	/// <summary>
	/// Progress bars for mission rows 1 to 3, matched by position to the "Mission{n}Name" and
	/// "missionPercent{n}" labels.
	/// </summary>
	public UISlider mission1Slider;
	public UISlider mission2Slider;
	public UISlider mission3Slider;

	/// <summary>
	/// Row roots for stage missions; rows beyond the stage's mission count are deactivated by
	/// InitStageMission.
	/// </summary>
	public GameObject missionNode1;
	public GameObject missionNode2;
	public GameObject missionNode3;

	private DataStage m_stage;
	/// <summary>
	/// Set by initMissionData to the position of the last non-zero mission id. For example, ids 5,
	/// 0, 7 give 3, not 2.
	/// </summary>
	private int m_missionCount = 0;
	private DataStageMission m_missionData1;
	private DataStageMission m_missionData2;
	private DataStageMission m_missionData3;

	private DataStageMission.StageMissionType m_missionType;

	void Start () 
    {
		// The UIPanel is fetched from this dialog's own GameObject.
		UIPanel root = GetComponent<UIPanel>();
        //Dialog 的父节点包含了UIPanel，这里主动把Dialog的优先级设置为1
        //以允许监听UI事件
        root.depth = 1;
		// Zero time scale halts time-scaled updates while the dialog is open. Each resume path in
		// onButtonClick and MessageboxCallback sets it back to 1, directly or through
		// FightUIControll.
		Time.timeScale = 0f;
        FightUIControll.m_isGamePaused = true;
        // Stage rows are read fresh from the stage id stored globally in GameAttribute.
        m_stage = new DataStage(GameAttribute.StageId);
        // E_Stage shows stage missions and E_ChallengeBoss hides the whole mission area. Any other
        // stage type falls through to daily tasks.
        if (m_stage.SType == DataStage.StageType.E_Stage)
        {
            InitStageMission();
        }
        else if (m_stage.SType == DataStage.StageType.E_ChallengeBoss)
        {
            GameObject missionNodes = GetGameObjectByName("MissionNode");
            missionNodes.SetActive(false);
        }
        else
            InitDayMission();
    }

    private void initMissionData()
    {
        // Each non-zero id loads its mission definition; zero ids leave the matching field unset.
        if (m_stage.MissionId1 != 0)
        {
            m_missionData1 = new DataStageMission(m_stage.MissionId1);
            m_missionCount = 1;
        }
        if (m_stage.MissionId2 != 0)
        {
            m_missionData2 = new DataStageMission(m_stage.MissionId2);
            m_missionCount = 2;
        }
        if (m_stage.MissionId3 != 0)
        {
            m_missionData3 = new DataStageMission(m_stage.MissionId3);
            m_missionCount = 3;
        }
        // The first mission's type is kept as the dialog's mission type.
        m_missionType = m_missionData1.MType;
    }

    private void InitStageMission()
    {        
        initMissionData();

        // The count picks how many rows to fill and which row roots to hide. A count of 0 or above
        // 3 touches no row.
        if (m_missionCount == 3)
        {
            InitStageMissionNode(1);
            InitStageMissionNode(2);
            InitStageMissionNode(3);           
        }
        else if (m_missionCount == 2)
        {
            InitStageMissionNode(1);
            InitStageMissionNode(2);
            missionNode3.SetActive(false);
        }
        else if (m_missionCount == 1)
        {
            InitStageMissionNode(1);
            missionNode2.SetActive(false);
            missionNode3.SetActive(false);
        }
    }

    /// <summary>
    /// Maps a mission type to the player's current progress, read from global counters in
    /// GameAttribute and the FightUIControll instance. Only E_KillBossInTime uses index, to look up
    /// that row's target.
    /// </summary>
    private int GetMissionValue(DataStageMission.StageMissionType missionType,int index)
    {
        switch (missionType)
        {
            case DataStageMission.StageMissionType.E_Score:
                return GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
            case DataStageMission.StageMissionType.E_Coin:
                // Coin progress is banked coins plus the coins collected so far in this run by
                // FightUIControll.
                return GameAttribute.gameAttribute.Coin + FightUIControll.m_instance.Coin;
                
            case DataStageMission.StageMissionType.E_BossNum:
                return GameAttribute.gameAttribute.BossNum;
                
            case DataStageMission.StageMissionType.E_HurtTime:
                return (int)GameAttribute.gameAttribute.HurtTime;
                
            case DataStageMission.StageMissionType.E_ComboCount:
                return GameAttribute.gameAttribute.ComboNum;
                
            case DataStageMission.StageMissionType.E_ItemCollect:
                return GameAttribute.gameAttribute.GetItemNum;
                
            case DataStageMission.StageMissionType.E_MonsterNum:
                return GameAttribute.gameAttribute.MonsterNum;
            
            case DataStageMission.StageMissionType.E_SkillKill:
                return GameAttribute.gameAttribute.SkillKill;
                
            case DataStageMission.StageMissionType.E_ArrivedHome:
                // Reaching home is a yes/no goal, shown as 1 or 0 against the target.
                return FightUIControll.m_instance.m_isArriveHome?1:0;
            
            case DataStageMission.StageMissionType.E_RunXXMeters:
                return (int)FightUIControll.m_instance.m_distance;
                
            case DataStageMission.StageMissionType.E_ImpactMonster:
                return GameAttribute.gameAttribute.HitMonsterNum;
                
            case DataStageMission.StageMissionType.E_ImpactSpecificMonster:
                return GameAttribute.gameAttribute.ImpactSpecificMonsterNum;

            case DataStageMission.StageMissionType.E_RunAfterSpecificMonster:
                // This type always reports zero progress.
                return 0;
                
            case DataStageMission.StageMissionType.E_SurviveInTime:
                return (int)GameAttribute.gameAttribute.SurviveTime;
                
            case DataStageMission.StageMissionType.E_KillSpecificMonster:
                return GameAttribute.gameAttribute.KillSpecificMonsterNum;
                
            case DataStageMission.StageMissionType.E_KillBossInTime:
                // Remaining time is the row's target minus the elapsed kill-boss time, truncated
                // to int and floored at 0. With a target of 60 and 45.7 elapsed, the result is 60
                // - 45 = 15; with 70 elapsed, it is 0.
                int remainTime = GetMissionValueByIndex(index) - (int)FightUIControll.m_instance.m_StageKillBossTime;
                return remainTime<0?0:remainTime;           
            default:
                // Unlisted types yield -1, which then appears as "-1/target" and as a negative
                // slider ratio.
                return -1;
        }
    }

    private void InitStageMissionNode(int index)
    {
        // Labels are found by child name through GetGameObjectByName, so the names must match the
        // prefab exactly.
        string itemStr = "Mission" + index.ToString() + "Name";
        GameObject itemObj = GetGameObjectByName(itemStr);
        UILabel nameLabel = itemObj.GetComponent<UILabel>();
       
        string percentStr = "missionPercent" + index.ToString();
        GameObject percentObj= GetGameObjectByName(percentStr);
        UILabel percentLabel = percentObj.GetComponent<UILabel>();

        switch (index)
        {
            case 1:
                nameLabel.text = m_missionData1.Name;
                int v1 = GetMissionValue(m_missionData1.MType,1);
                // The ratio is passed to the slider without clamping, unlike the day-mission rows.
                // Progress 150 against a target of 100 gives 1.5.
                mission1Slider.value = (float)v1/m_missionData1.Value;
                // The label shows raw progress against the configured target, for example "15/60".
                percentLabel.text = v1.ToString() + "/" + m_missionData1.Value.ToString();
            
            break;
            case 2:
                nameLabel.text = m_missionData2.Name; 
                int v2 = GetMissionValue(m_missionData2.MType,2);
                mission2Slider.value = (float)v2/m_missionData2.Value;
                percentLabel.text = v2.ToString() + "/" + m_missionData2.Value.ToString();
            break;
            case 3:
                nameLabel.text = m_missionData3.Name;
                int v3 = GetMissionValue(m_missionData3.MType,3);
                mission3Slider.value = (float)v3/m_missionData3.Value;
                percentLabel.text = v3.ToString() + "/" + m_missionData3.Value.ToString();
            break;
        }
    }

    /// <summary>
    /// Returns the configured target of mission row 1 to 3, or -1 for any other index.
    /// GetMissionValue uses it for the time-limited boss mission.
    /// </summary>
    private int GetMissionValueByIndex(int index)
    {
        switch (index)
        {
            case 1:
                return m_missionData1.Value;
            case 2:
                return m_missionData2.Value;
            case 3:
                return m_missionData3.Value;
            default:
                return -1;
        }
    }

    private void InitDayMission()
    {
        // getTaskValue and getCurrentTaskValue both write into the same taskData, so they must run
        // before "m_values" is read below; the second pass overrides "value" with stored daily
        // totals plus this run's numbers.
        LuaTable taskData = UITask.getTaskData(1);
		UITask.getTaskValue(taskData);
		getCurrentTaskValue(taskData);

		LuaTable valueTable = (LuaTable)taskData["m_values"];
		// Lua tables are 1-based, so i runs from 1 to Count and doubles as the UI row index.
		for(int i =1;i<=valueTable.Count;i++)
		{
			LuaTable taskTable =  (LuaTable)valueTable[i];
			// The name and target come from the DataMission row for the task's Id. Progress comes
			// from the "value" field that getCurrentTaskValue just wrote.
			DataMission dataMission = new DataMission(Util.Int(taskTable["Id"]));
            InitDayMissionNode(i, dataMission.Name, Util.Int(taskTable["value"]), dataMission.Value);
		}
    }

    private void InitDayMissionNode(int index,string name,int progress,int value)
    {
        // The same label naming as the stage rows is used, so both modes share the three rows.
        string itemStr = "Mission" + index.ToString() + "Name";
        GameObject itemObj = GetGameObjectByName(itemStr);
        UILabel nameLabel = itemObj.GetComponent<UILabel>();
        nameLabel.text = name;

        
        string percentStr = "missionPercent" + index.ToString();
        GameObject percentObj = GetGameObjectByName(percentStr);
        UILabel percentLabel = percentObj.GetComponent<UILabel>();
        percentLabel.text = progress.ToString() + "/" + value.ToString();

        // Only indexes 1 to 3 have sliders; any other index updates the labels alone.
        switch (index)
        {
            case 1:
                // Progress at or past the target is shown as a full bar instead of a ratio above
                // 1; the label still shows the raw "progress/value".
                if (progress >= value)
                {
                    mission1Slider.value = 1;
                }
                else
                    mission1Slider.value = (float)progress/value;
                break;
            case 2:
                if (progress >= value)
                {
                    mission2Slider.value = 1;
                }
                else
                    mission2Slider.value = (float)progress/value;
                break;
            case 3:
                if (progress >= value)
                {
                    mission3Slider.value = 1;
                }
                else
                    mission3Slider.value = (float)progress/value;
                break;
            default:
                break;
        }
    }

    //获得当前任务数值
    public void getCurrentTaskValue(LuaTable taskdata)
    {
        // The loop is 0-based and reads Lua entries at i + 1. The "m_values" table is re-read from
        // taskdata on each pass.
        for (int i = 0; i < ((LuaTable)taskdata["m_values"]).Count; i++)
        {
            LuaTable value_data = (LuaTable)taskdata["m_values"];
            LuaTable taskdata_item = (LuaTable)value_data[i + 1];
            // The Lua "m_type" number is cast to DataMission.MissionType to choose which saved
            // counter to read.
            switch ((DataMission.MissionType)Util.Int(taskdata_item["m_type"]))
            {
                case DataMission.MissionType.E_EndlessScore:
                    // The saved daily total comes from LocalDailyTask.getValue in the
                    // localdata/localdailytask Lua script, taking its first return value as a
                    // string. For score, coin, monster, boss and endless-distance tasks, this
                    // run's live counters are added. For example, a stored 1200 plus run score 300
                    // and other score 50 gives 1550.
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_endlessScore")[0].ToString();
                    taskdata_item["value"] = Util.Int(taskdata_item["value"]) + GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
                    break;
                case DataMission.MissionType.E_Coin:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_coin")[0].ToString();
                    // Daily coin progress adds only GameAttribute's coin count, while stage coin
                    // missions also add FightUIControll's run coins.
                    taskdata_item["value"] = Util.Int(taskdata_item["value"]) + GameAttribute.gameAttribute.Coin;
                    break;
                case DataMission.MissionType.E_MonsterNum:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_monsterNum")[0].ToString();
                    taskdata_item["value"] = Util.Int(taskdata_item["value"]) + GameAttribute.gameAttribute.MonsterNum;
                    break;
                case DataMission.MissionType.E_BossNum:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_bossNum")[0].ToString();
                    taskdata_item["value"] = Util.Int(taskdata_item["value"]) + GameAttribute.gameAttribute.BossNum;
                    break;
                case DataMission.MissionType.E_EndlessNum:
                    // This type and the others without an addition show only the saved total, with
                    // nothing from the current run added.
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_endlessCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_StageNum:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_stagePassNum")[0].ToString();
                    break;
                case DataMission.MissionType.E_RoleUpCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_roleLevelUpCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_ItemBuyCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_itemBuyCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_EndlessDistance:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_endlessDistance")[0].ToString();
                    // Distance is read from the static GameAttribute.Distance, not from the
                    // gameAttribute instance.
                    taskdata_item["value"] = Util.Int(taskdata_item["value"]) + GameAttribute.Distance;
                    break;
                case DataMission.MissionType.E_ItemUseCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_itemUseCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_ReliveCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_reliveCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_SprintCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_sprintCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_BombCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_hpCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_AirshipCount:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_airshipCount")[0].ToString();
                    break;
                case DataMission.MissionType.E_NoharmStageNum:
                    taskdata_item["value"] = LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_noharmStageNum")[0].ToString();
                    break;
                default:
                    // Unknown task types store "0", which Util.Int converts back when
                    // InitDayMission reads it.
                    taskdata_item["value"] = "0";
                    break;
            }
        }
    }

    public override void onButtonClick(GameObject button)
    {
        // Close pops the dialog, restores normal time and clears the global pause flag.
        if (button.name == "ButtonClose")
        {
            UIController.popUI();
            Time.timeScale = 1f;
            FightUIControll.m_isGamePaused = false;
        }
        else if (button.name == "ButtonContinue")
        {
            UIController.popUI();
            // With the hero alive, resuming is handed to FightUIControll.SetIsPause(true), and the
            // time scale and pause flag are not touched here. Otherwise the time scale is restored
            // directly.
            if (GameAttribute.gameAttribute.CurRoleHP > 0)
            {
                FightUIControll.getInstance().SetIsPause(true);
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
        else if (button.name == "ButtonHome")
        {
            // Going home asks for confirmation first, and MessageboxCallback carries out the
            // choice.
            UIMessagebox.ShowWithNoAni("还未记录分数，是否返回主界面？", "确定", "取消");
            UIMessagebox.setCallBack(MessageboxCallback);
            
        }
    }
    /// <summary>
    /// Button index 0 confirms: it sends an analytics event through PluginUmeng, swaps to the
    /// E_Game scene, and restores time and the pause flag. Any other index does nothing and returns
    /// true.
    /// </summary>
    bool MessageboxCallback(int buttonIndex)
    {
        if (buttonIndex == 0)
        {
            PluginUmeng.Event("GKClickLayerNum", "主界面");
            SceneController.replaceScene(SceneController.SceneType.E_Game);
            // Time is restored after the scene swap is requested, so the scale is not left at 0
            // for the new scene.
            Time.timeScale = 1f;
            FightUIControll.m_isGamePaused = false;

            //关闭Dilog的Messagebox不关闭Dialog
            return false;
        }
        else
            return true;

    }

    GameObject GetGameObjectByName(string name)
    {
        // GetComponentsInChildren includes this object itself but skips inactive children. This
        // means deactivated nodes cannot be found by name.
        Transform[] transform = gameObject.GetComponentsInChildren<Transform>();

        // The first Transform whose name matches exactly wins, in the order Unity returns them;
        // null is returned if none match.
        foreach(Transform trans in transform)
        {
            if (trans.name == name)
            {
                return trans.gameObject;
            }
        }

        return null;
    }
}
