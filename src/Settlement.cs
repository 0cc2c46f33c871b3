/*
 * Builds the result screen shown after a run and records the run's outcome. Start creates the
 * stage record from GameAttribute.StageId and, in stage mode, loads up to three missions before
 * initUI runs, because the mission rows and reward chain read those fields. initUI fills
 * mode-specific parts: the best score and boss list for endless, or stars and missions for a won
 * stage. It then applies skill and item bonuses to the shown score and coin, and writes daily-task
 * and achievement progress through Lua. Mission results appear in a chain of 0.5 s Invoke steps
 * that collects reward ids and grants them at the end, while button clicks switch scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using DdmHighPerformanceTableView;
using LuaInterface;
using CorePluginEventTool;
using SimpleFramework;

/// <summary>
/// Every UI node is found through GetGameObjectByName, so the strings used here must match node
/// names under this object.
/// </summary>
public class Settlement : UIBase
{

	/// <summary>
	/// Created in Start. Its SType chooses between the endless and stage branches in Start,
	/// ShowShareButton, initUI, onButtonClick and SaveDailytask.
	/// </summary>
	private DataStage m_stage;
    /// <summary>
    /// Bonus fractions, where 0.1 means +10%. initAdd accumulates them and initScoreAndCoin
    /// multiplies the totals by 1 plus this value.
    /// </summary>
    private float m_ScoreAdd;
    private float m_coinAdd;
    private int m_starNum;
    /// <summary>
    /// Set by initMissionData to the highest slot whose mission id is nonzero. It stays 0 in
    /// endless mode, and initMission uses it to decide which mission rows stay visible.
    /// </summary>
    private int m_missionCount;
    /// <summary>
    /// Reward ids gathered by the ShowMissionNComplete steps, at most one per step. GetStageReward
    /// passes one to three of them to UIRewardLayer.getReward.
    /// </summary>
    private List<int> m_dropId;

	/// <summary>
	/// Complete markers looked up and hidden in initMissionItem. The timed reveal steps switch them
	/// on, so initMissionItem must run for a slot before its reveal.
	/// </summary>
	private GameObject m_complete1;
	private GameObject m_complete2;
	private GameObject m_complete3;

	private GameObject m_star1;
	private GameObject m_star2;
	private GameObject m_star3;

    private GameObject m_scoreAddLabel;
    private GameObject m_coinAddLabel;

    private GameObject m_scoreAddNode;
    private GameObject m_coinAddNode;

    /// <summary>
    /// Each slot is null when the stage's id for that slot is 0.
    /// </summary>
    private DataStageMission m_mission1;
    private DataStageMission m_mission2;
    private DataStageMission m_mission3;

    public static bool m_isWin = true;
	// Use this for initialization
	void Start () {
		// Invoke timers run on scaled time, so the 0.5 s mission reveals would not fire if the
		// fight left the time scale at 0.
		Time.timeScale = 1;
        m_stage = new DataStage(GameAttribute.StageId);
        m_dropId = new List<int>();

        // Missions must be loaded before initUI, because initMission and the reveal chain read
        // m_missionCount and these mission objects.
        if (m_stage.SType == DataStage.StageType.E_Stage)
        {
            initMissionData();
        }

        ShowShareButton();
        CheckShowRandomPackage();

        initUI();
        Teach();
	}

    //////////////////////////////////////////////////////////////////////////////////////

    private void ShowShareButton()
    {
        // When the config has no bShareScreen key, the share button is hidden and the remaining
        // button is moved to a fixed spot. ButtonContinue moves for endless runs or won stages,
        // and ButtonBeStrong moves for lost stages.
        if (!LuaManager.ConfigHaveKey("bShareScreen"))
        {
            GameObject share = GetGameObjectByName("ButtonShare");
            share.SetActive(false);

            if (m_stage.SType == DataStage.StageType.E_Endless)
            {
                GameObject conti = GetGameObjectByName("ButtonContinue");
                conti.transform.localPosition = new Vector3(0, -405, 0);
            }
            else if (m_stage.SType == DataStage.StageType.E_Stage)
            {
                if (GameAttribute.gameAttribute.isStageWin)
                {
                    GameObject conti = GetGameObjectByName("ButtonContinue");
                    conti.transform.localPosition = new Vector3(0, -405, 0);
                }
                else
                {
                    GameObject be = GetGameObjectByName("ButtonBeStrong");
                    be.transform.localPosition = new Vector3(0, -185, 0);
                }
            }
        }
    }

    private void CheckShowRandomPackage()
    {
        // The player record is a Lua table, so values written into it here stay in Lua state until
        // LocalPlayerInfo.Save persists them.
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int pass3 = Util.Int(playerinfo["m_firstPassStage3"]);
        int show = Util.Int(playerinfo["m_autoShowLibao"]);

        // Runs only once: it needs m_firstPassStage3 to be 1 and m_autoShowLibao to still be 0.
        // The package then appears only after an endless run, a lost stage, or a stage with fewer
        // than three stars.
        if (pass3 == 1 && show == 0)
        {
            if (m_stage.SType == DataStage.StageType.E_Endless
                || !GameAttribute.gameAttribute.isStageWin 
                || FightUIControll.getInstance().GetStarNum() < 3)
            {
                // The flag is set and saved before the package is shown, so later settlements skip
                // this block.
                playerinfo["m_autoShowLibao"] = "1";

                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

                UILibao.ShowRandomPackage();
            }
        }
    }

    /// <summary>
    /// Adds at most one reward id, because only the first matching branch runs. For example, a
    /// stored star count of 1 with three missions fails the first test (1 &lt; 1) and adds
    /// m_mission2's reward.
    /// </summary>
    void initDropId()
    {
     
        int starnum = GameAttribute.gameAttribute.StageStarNum;

        if (starnum < 1 && m_missionCount >= 1)
        {
            m_dropId.Add(m_mission1.RewardId);
        }
        else if (starnum < 2 && m_missionCount >= 2)
        {
            m_dropId.Add(m_mission2.RewardId);
        }
        else if (starnum < 3 && m_missionCount >= 3)
        {
            m_dropId.Add(m_mission3.RewardId);
        }
    }

    void Teach()
    {
        // callFunction returns an array of the Lua results, and element 0 holds the first return
        // value.
        int index = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]);
        LuaTable guideTable = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
        // The guide step is current when its index equals the guide table's jiaocheng entry. In
        // that case the current role id is set to 10000 and Msg_GuideStageEnd is posted.
        if (index == Util.Int(guideTable["jiaocheng"].ToString()))
        {
            LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            playerinfo["m_CurRoleId"] = 10000;

            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GuideStageEnd", string.Empty);
        }
    }

    /// <summary>
    /// Slots are checked in order, and each nonzero id overwrites m_missionCount. The count
    /// therefore ends as the highest filled slot number, or 0 when all ids are 0.
    /// </summary>
    void initMissionData()
    {
        if (m_stage.MissionId1 != 0)
        {
            m_mission1 = new DataStageMission(m_stage.MissionId1);
            m_missionCount = 1;
        }

        if (m_stage.MissionId2 != 0)
        {
            m_mission2 = new DataStageMission(m_stage.MissionId2);
            m_missionCount = 2;
        }

        if (m_stage.MissionId3 != 0)
        {
            m_mission3 = new DataStageMission(m_stage.MissionId3);
            m_missionCount = 3;
        }
    }

    void initUI()
    {
        if (m_stage.SType == DataStage.StageType.E_Endless)
        {
            LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            // The stored max is read before any update, so the MaxScore label shows the previous
            // best even when this run beats it.
            int maxscore = Util.Int(playerinfo["m_MaxScore"]);

            GameObject maxScoreNode = GetGameObjectByName("MaxScore");
            UILabel maxlabel = maxScoreNode.GetComponent<UILabel>();
            maxlabel.text = maxscore.ToString();

            // A run total equal to the stored max still counts as best. It is written back through
            // SetMaxScore and reported as an analytics event.
            if (GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore < maxscore)
            {
                GameObject bestScoreNode = GetGameObjectByName("BestScore");
                bestScoreNode.SetActive(false);
            }
            else//统计土豪最佳
            {
                int runmaxScore = GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.SetMaxScore", runmaxScore, true);
                PluginUmeng.EventWithAttributes("WJbestNum", new string[] { "score", runmaxScore.ToString() });
            }
            //金币 无尽模式+统计
            PluginUmeng.EventWithAttributes("JBwujinNum", new string[] { "coin", GameAttribute.gameAttribute.Coin.ToString() });

            // The boss list appears only in endless mode.
            initBoss();
        }
        else if (m_stage.SType == DataStage.StageType.E_Stage)
        {
            // stage模式
            if (GameAttribute.gameAttribute.isStageWin)
            {
                initStars();
                initMission();

                PluginUmeng.Event("GKFinishNum", m_stage.Id.ToString());
            }

            //金币 stage模式+统计
            PluginUmeng.EventWithAttributes("JBguankaNum", new string[] { "coin", GameAttribute.gameAttribute.Coin.ToString() });

        }

        // initAdd fills m_ScoreAdd and m_coinAdd, so it must run before initScoreAndCoin formats
        // the boosted totals. SaveDailytask runs last in both modes.
        initAdd();
        initScoreAndCoin();
        SaveDailytask();
    }

    /// <summary>
    /// Dispatch keys on the clicked object's name, so renaming a button node in the prefab silently
    /// disables its branch.
    /// </summary>
    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonBeStrong")
        {
            // Replaces the scene with the home UI and opens the character level-up UI on top.
            SceneController.replaceScene(SceneController.SceneType.E_Game, "homepage/ui_home", "CharacterLevelUp/ui_CharacterLevelUp");
        }
        else if (button.name == "ButtonContinue")
        {
            if (m_stage.SType == DataStage.StageType.E_Endless)
            {
                SceneController.replaceScene(SceneController.SceneType.E_Game);
            }
            else if (m_stage.SType == DataStage.StageType.E_Stage)
            {
                // While the tutorial guide step is active, Continue goes straight back into the
                // game scene. Otherwise it opens the stage selection UI.
                int index = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]);
                LuaTable guideTable = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
                if (index == Util.Int(guideTable["jiaocheng"].ToString()))
                {
                    SceneController.replaceScene(SceneController.SceneType.E_Game);
                }
                else
                {
                    SceneController.replaceScene(SceneController.SceneType.E_Game, "stage/ui_stage");
                }
                
            }
            
        }
        else if (button.name == "ButtonShare")
        {
            IAPPayment.getInstance().ShareScreen();
        }
        else if (button.name == "ButtonClose")
        {
            SceneController.replaceScene(SceneController.SceneType.E_Game);
        }
    }

    /// <summary>
    /// Counts how many mission thresholds the run meets, using only mission1's type for all three
    /// slots. Slot 3 is tested first, so the thresholds are read as ascending; for example, coin
    /// 150 against values 100/200/300 gives 1. It reads all three mission slots, and E_SkillKill or
    /// any other type returns 0.
    /// </summary>
    private int CheckMissionComplete()
    {
        if (m_mission1.MType == DataStageMission.StageMissionType.E_Coin)
        {
            if (GameAttribute.gameAttribute.Coin >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.Coin >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.Coin >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_Score)
        {
            if (GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_HurtTime)
        {
            if (GameAttribute.gameAttribute.HurtTime >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.HurtTime >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.HurtTime >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_BossNum)
        {
            if (GameAttribute.gameAttribute.BossNum >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.BossNum >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.BossNum >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_ComboCount)
        {
            if (GameAttribute.gameAttribute.ComboNum >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.ComboNum >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.ComboNum >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_ItemCollect)
        {
            if (GameAttribute.gameAttribute.GetItemNum >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.GetItemNum >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.GetItemNum >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_MonsterNum)
        {
            if (GameAttribute.gameAttribute.MonsterNum >= m_mission3.Value)
            {
                return 3;
            }
            else if (GameAttribute.gameAttribute.MonsterNum >= m_mission2.Value)
            {
                return 2;
            }
            else if (GameAttribute.gameAttribute.MonsterNum >= m_mission1.Value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_SkillKill)
        {
            //暂时无用
            return 0;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns the run's current progress for mission1's type, and the rows for slots 2 and 3
    /// display this same value. HurtTime is cast to int, which truncates fractions, so 4.8 shows as
    /// 4.
    /// </summary>
    private int GetMissionNum()
    {
        if (m_mission1.MType == DataStageMission.StageMissionType.E_Coin)
        {
            return GameAttribute.gameAttribute.Coin;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_Score)
        {
            return GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_HurtTime)
        {
            return (int)GameAttribute.gameAttribute.HurtTime;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_BossNum)
        {
            return GameAttribute.gameAttribute.BossNum;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_ComboCount)
        {
            return GameAttribute.gameAttribute.ComboNum;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_ItemCollect)
        {
            return GameAttribute.gameAttribute.GetItemNum;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_MonsterNum)
        {
            return GameAttribute.gameAttribute.MonsterNum;
        }
        else if (m_mission1.MType == DataStageMission.StageMissionType.E_SkillKill)
        {
            return GameAttribute.gameAttribute.SkillKill;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Labels are found as Mission{index}Name and Percent{index}. Slot 1 always shows value/value,
    /// while slots 2 and 3 show value/value only when GetCompleteNum reaches the slot number.
    /// Otherwise they show current progress over the target; for example, progress 150 with target
    /// 200 gives "150/200".
    /// </summary>
    void initMissionItem(int index)
    {
        string missionlabel = "Mission" + index.ToString() + "Name";
        GameObject objMission = GetGameObjectByName(missionlabel);
        UILabel nameLabel = objMission.GetComponent<UILabel>();

        string perlabel = "Percent" + index.ToString();
        GameObject objPercent = GetGameObjectByName(perlabel);
        UILabel percentLabel = objPercent.GetComponent<UILabel>();


        if (index == 1)
        {
            nameLabel.text = "1." + m_mission1.Name;
            percentLabel.text = m_mission1.Value.ToString() + "/" + m_mission1.Value.ToString();
			// Hidden now and shown by ShowMission1Complete. Hiding it here also means
			// GetGameObjectByName can no longer find it, so the field is the only handle.
			m_complete1 = GetGameObjectByName("Complete1");
			m_complete1.SetActive (false);

        }
        else if (index == 2)
        {
            nameLabel.text = "2." + m_mission2.Name;
            if (FightUIControll.getInstance().GetCompleteNum() >= 2)
            {
                percentLabel.text = m_mission2.Value.ToString() + "/" + m_mission2.Value.ToString();
            }
            else
            {
                percentLabel.text = GetMissionNum().ToString() + "/" + m_mission2.Value.ToString();
            }
			m_complete2 = GetGameObjectByName("Complete2");
			m_complete2.SetActive (false);

        }
        else if (index == 3)
        {
            nameLabel.text = "3." + m_mission3.Name;
            if (FightUIControll.getInstance().GetCompleteNum() >= 3)
            {
                percentLabel.text = m_mission3.Value.ToString() + "/" + m_mission3.Value.ToString();
            }
            else
            {
                percentLabel.text = GetMissionNum().ToString() + "/" + m_mission3.Value.ToString();
            }
			m_complete3 = GetGameObjectByName("Complete3");
			m_complete3.SetActive (false);
        }
    }

    void GetStageReward()
    {
        // Only counts 1 to 3 reach a getReward call, and an empty list returns before the
        // analytics event is sent.
        int count = m_dropId.Count;
        if (count < 1)
        {
            return;
        }
        else if (count == 1)
        {
            UIRewardLayer.getReward(m_dropId[0]);
        }
        else if (count == 2)
        {
            UIRewardLayer.getReward(m_dropId[0], m_dropId[1]);
        }
        else if (count == 3)
        {
            UIRewardLayer.getReward(m_dropId[0], m_dropId[1], m_dropId[2]);
        }

        int coinnum = 0;
        //统计关卡任务获得金币

        for (int i = 0; i < count; i ++ )
        {
            LuaTable config = (LuaTable)LuaManager.callFunction("xlsdata/ld_drop", "LuaData_drop.getValueTable", m_dropId[i])[0];
            int dropNum = Util.Int(config["drop_num"]);
            coinnum += dropNum;
        }


        PluginUmeng.EventWithAttributes("JBrenwuNum", new string[] { "coin", coinnum.ToString(), "name", "关卡任务"});

    }

    /// <summary>
    /// Rows beyond m_missionCount are hidden, the visible rows are filled, and the reveal chain
    /// starts 0.5 s later. The chain runs step 1, then step 2 if there are two or more missions and
    /// GetCompleteNum is at least 2, then step 3 if there are three missions and it equals 3.
    /// Whichever step stops the chain calls GetStageReward exactly once.
    /// </summary>
    void initMission()
    {
        if (m_missionCount == 3)
        {
            initMissionItem(1);
            initMissionItem(2);
            initMissionItem(3);
        }
        else if (m_missionCount == 2)
        {
            GameObject objM3 = GetGameObjectByName("mission3");
            objM3.SetActive(false);

			initMissionItem(1);
			initMissionItem(2);
        }
        else if (m_missionCount == 1)
        {
            GameObject objM2 = GetGameObjectByName("mission2");
            objM2.SetActive(false);

            GameObject objM3 = GetGameObjectByName("mission3");
            objM3.SetActive(false);


            initMissionItem(1);
        }

        // Invoke looks the method up by its string name, so renaming ShowMission1Complete breaks
        // the chain without any compile error.
        Invoke("ShowMission1Complete", 0.5f);

    }

    /// <summary>
    /// Mission 1 is shown complete unconditionally, since this chain starts only after a won stage.
    /// </summary>
    void ShowMission1Complete()
    {
        GameObject objPercent = GetGameObjectByName("Percent1");
        objPercent.SetActive(false);
        m_complete1.SetActive(true);

        int storedStars = GameAttribute.gameAttribute.StageStarNum;
        // The reward is collected only when GameAttribute.StageStarNum is 0. For example, a value
        // of 1 or more adds nothing here.
        if (storedStars < 1)
        {
            m_dropId.Add(m_mission1.RewardId);
        }

        // Decides whether the chain goes on to step 2 or ends by granting the collected rewards.
        if (m_missionCount >= 2
            && FightUIControll.getInstance().GetCompleteNum() >= 2)
        {
            Invoke("ShowMission2Complete", 0.5f);
        }
        else
        {
            GetStageReward();
        }

    }

    void ShowMission2Complete()
    {
        int storedStars = GameAttribute.gameAttribute.StageStarNum;
        // Slot 2's reward is added only while StageStarNum is below 2.
        if (storedStars < 2)
        {
            m_dropId.Add(m_mission2.RewardId);
        }

        GameObject objPercent = GetGameObjectByName("Percent2");
        objPercent.SetActive(false);
        m_complete2.SetActive(true);

        int completenum = FightUIControll.m_instance.GetCompleteNum();
        // Step 3 needs the complete count to equal 3 exactly, not merely reach it.
        if (m_missionCount >= 3
            && FightUIControll.getInstance().GetCompleteNum() == 3)
        {
            Invoke("ShowMission3Complete", 0.5f);
        }
        else
        {
            GetStageReward();
        }

    }

    void ShowMission3Complete()
    {
        int storedStars = GameAttribute.gameAttribute.StageStarNum;
        // Slot 3's reward is added only while StageStarNum is below 3. This is always the final
        // step, so it grants the rewards.
        if (storedStars < 3)
        {
            m_dropId.Add(m_mission3.RewardId);
        }
        GameObject objPercent = GetGameObjectByName("Percent3");
        objPercent.SetActive(false);
        m_complete3.SetActive(true);

        GetStageReward();
    }

    void initScoreAndCoin()
    {
        
        GameObject objScore = GetGameObjectByName("Integral");
        UILabel score = objScore.GetComponent<UILabel>();
        // The total is boosted, then truncated by the int cast. For example, score 1000 with
        // m_ScoreAdd 0.1 gives 1100.
        string scoreNum = ((int)((GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore) * (1f + m_ScoreAdd))).ToString();

        // Separators are inserted from the right, recomputing Length after each insert. For
        // example, "1234567" becomes "1,234567" at index 1 and then "1,234,567" at index 5. A
        // 10-digit value gets three commas.
        if (scoreNum.Length > 9)
        {
            scoreNum = scoreNum.Insert(scoreNum.Length - 9, ",");
            scoreNum = scoreNum.Insert(scoreNum.Length - 6, ",");
            scoreNum = scoreNum.Insert(scoreNum.Length - 3, ",");
        }
        else if (scoreNum.Length > 6)
        {
            scoreNum = scoreNum.Insert(scoreNum.Length - 6, ",");
            scoreNum = scoreNum.Insert(scoreNum.Length - 3, ",");
        }
        else if (scoreNum.Length > 3)
        {
            scoreNum = scoreNum.Insert(scoreNum.Length - 3, ",");
        }

        score.text = scoreNum;


        GameObject objCoin = GetGameObjectByName("Coin");
        UILabel coin = objCoin.GetComponent<UILabel>();
        // Coin uses the same boost and separator steps with m_coinAdd. For example, 2500 coins
        // with 0.2 gives 3000, shown as "3,000".
        string coinNum = ((int)(GameAttribute.gameAttribute.Coin * (1f + m_coinAdd))).ToString();

        if (coinNum.Length > 9)
        {
            coinNum = coinNum.Insert(coinNum.Length - 9, ",");
            coinNum = coinNum.Insert(coinNum.Length - 6, ",");
            coinNum = coinNum.Insert(coinNum.Length - 3, ",");
        }
        else if (coinNum.Length > 6)
        {
            coinNum = coinNum.Insert(coinNum.Length - 6, ",");
            coinNum = coinNum.Insert(coinNum.Length - 3, ",");
        }
        else if (coinNum.Length > 3)
        {
            coinNum = coinNum.Insert(coinNum.Length - 3, ",");
        }

        coin.text = coinNum;

    }

    /// <summary>
    /// Only the second and third shine objects are toggled: two stars show Star2Shine, three show
    /// both, and one hides both. Any other count leaves them as set in the prefab.
    /// </summary>
    void initStars()
    {
		m_star2 = GetGameObjectByName ("Star2Shine");
		m_star3 = GetGameObjectByName ("Star3Shine");

		int starnum = FightUIControll.getInstance ().GetStarNum ();

		if (starnum == 3) {
			m_star2.SetActive (true);
			m_star3.SetActive (true);
		} else if (starnum == 2) {
			m_star2.SetActive (true);
			m_star3.SetActive (false);
		} else if (starnum == 1) {
			m_star2.SetActive (false);
			m_star3.SetActive (false);
		}

    }

    GameObject GetGameObjectByName(string name)
    {

        // GetComponentsInChildren without includeInactive returns this object and its active
        // descendants only. A node already hidden with SetActive(false) is not found, and null
        // comes back.
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            // The first name match in traversal order wins, so duplicate node names resolve to
            // whichever comes first. Each call walks the whole hierarchy again.
            if (child.name == name)
            {
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Picks one skill: in teach mode it is the current role's skill_1 from the role config, and
    /// otherwise the current role entry's m_Skill2. A score-type or coin-type skill adds its Value
    /// to the matching bonus fraction, and other skill types add nothing.
    /// </summary>
    void initAdd()
    {
        int skillId = 0;
        if (GameAttribute.gameAttribute.isTeachMode)
        {
            
            LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
			int id = Util.Int (playerinfo ["m_CurRoleId"]);
			LuaTable rolecfg = (LuaTable)LuaManager.callFunction ("xlsdata/ld_role", "LuaData_role.getValueTable", id) [0];
			skillId = Util.Int (rolecfg ["skill_1"]);

        }
        else
        {
            LuaTable rolecfg = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
            skillId = Util.Int(rolecfg["m_Skill2"]);
        }
       

        DataSkill dataSkill = new DataSkill(skillId);
        if (dataSkill.SType == DataSkill.SkillType.E_Score)
        {
            m_ScoreAdd += dataSkill.Value;
        }
        else if (dataSkill.SType == DataSkill.SkillType.E_Coin)
        {
            m_coinAdd += dataSkill.Value;
        }

        //幸运狗
        int luckydognum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70030)[0]);
        // Each owned item adds value/100 to the coin bonus. For example, a config value of 5 with
        // 2 owned adds 0.1, which shows as "+10%".
        if (luckydognum > 0)
        {
            LuaTable config = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70030)[0];
            int value = Util.Int(config["value"]);
            // Dividing by 100f keeps the fraction, whereas integer division would turn a value
            // below 100 into 0.
            m_coinAdd += (value / 100f) * luckydognum;
        }


        //美洲豹
        int jaguarnum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70031)[0]);
        if (jaguarnum > 0)
        {
            LuaTable config = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70031)[0];
            int value = Util.Int(config["value"]);
            // Item 70031 works the same way but adds to the score bonus.
            m_ScoreAdd += (value / 100f) * jaguarnum;

        }
            

        // A zero bonus hides the whole bonus node. A positive one shows the fraction times 100
        // with a percent sign.
        if (m_ScoreAdd > 0)
        {
            m_scoreAddLabel = GetGameObjectByName("ScoreAddNum");
            UILabel label = m_scoreAddLabel.GetComponent<UILabel>();
            label.text = "+" + (m_ScoreAdd * 100f).ToString() + "%";
        }
        else
        {
            m_scoreAddNode = GetGameObjectByName("ScoreAdditional");
            m_scoreAddNode.SetActive(false);
        }

        if (m_coinAdd > 0)
        {
            m_coinAddLabel = GetGameObjectByName("CoinAddNum");
            UILabel label = m_coinAddLabel.GetComponent<UILabel>();
            label.text = "+" + (m_coinAdd * 100f).ToString() + "%";
        }
        else
        {
            m_coinAddNode = GetGameObjectByName("CoinAdditionnal");
            m_coinAddNode.SetActive(false);
        }
    }

    /// <summary>
    /// The cell count is always set to the boss list size, but the fill callback is attached and
    /// Reload called only when that count is above 0.
    /// </summary>
    void initBoss()
    {
        GameObject bossListNode = GetGameObjectByName("BossList");

        TableView bossTable = bossListNode.GetComponent<TableView>();


        int canCount = FightUIControll.getInstance().GetBossList().Count;

        bossTable.setCellNumber(canCount);

        if (canCount > 0)
        {
            bossTable.UpdateCell = initBossItem;
            bossTable.Reload();
        }
            

        
    }

    /// <summary>
    /// Called by the TableView for each cell index. It fetches the table and boss list again on
    /// every call and indexes the list with the same index as the cell.
    /// </summary>
    void initBossItem(int index)
    {

        GameObject bossListNode = GetGameObjectByName("BossList");
        TableView bossTable = bossListNode.GetComponent<TableView>();

        Transform cell = bossTable.getCellAtIndex(index);

        List<BossData> bossList = FightUIControll.getInstance().GetBossList();

        DataMonster monsterData = new DataMonster(bossList[index].id);

        Transform transLevel = cell.FindChild("Boss1Level");
        UILabel labelLevel = transLevel.GetComponent<UILabel>();

        // The label's current text is used as the format template, with {0} replaced by the boss
        // level.
        labelLevel.text = string.Format(labelLevel.text, bossList[index].level);

        Transform transIcon = cell.FindChild("Boss1Icon");
        UISprite icon = transIcon.GetComponent<UISprite>();
        // The icon sprite name is "card" followed by the monster's ImageId.
        icon.spriteName = "card" + monsterData.ImageId;

    }

    //无尽模式&Stage全部保存--每日任务
    void SaveDailytask()
    {
        // Endless runs record score, distance, one run and coin in the daily tasks. Stage runs
        // record the pass and coin achievement instead. Both modes then record monster and boss
        // counts, plus the no-damage flag.
        if (m_stage.SType == DataStage.StageType.E_Endless)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessScore", GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore);
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessDistance", GameAttribute.Distance);
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessCount", 1);
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_coin", GameAttribute.gameAttribute.Coin);

        }
        else if (m_stage.SType == DataStage.StageType.E_Stage)
        {
			// Teach mode records neither a stage pass nor a pass count. The star count passed to
			// StagePass comes from the fight UI.
			if (!GameAttribute.gameAttribute.isTeachMode) {
				int starnum = FightUIControll.m_instance.GetStarNum ();
				LuaManager.callFunction ("localdata/localstagedata", "LocalStageData.StagePass", GameAttribute.StageId, starnum);
				LuaManager.callFunction ("localdata/localdailytask", "LocalDailyTask.setValue", "m_stagePassNum", 1);
			}

            // The achievement id is looked up by its type name, and this run's coin is then added
            // to that achievement.
            int achieveID = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_GetCoinNum")[0]);
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveID, GameAttribute.gameAttribute.Coin);         

        }


        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_monsterNum", GameAttribute.gameAttribute.MonsterNum);
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_bossNum", GameAttribute.gameAttribute.BossNum);
        // The no-damage daily task gets 1 only when isIntact is set, and is not written otherwise.
        if (GameAttribute.gameAttribute.isIntact)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_noharmStageNum", 1);
        }


        // Achievement ids are looked up again by type name before each addValue. This happens in
        // both modes, for monsters and bosses.
        int achieveID2 = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_MonsterNum")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveID2, GameAttribute.gameAttribute.MonsterNum);

        achieveID2 = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_BossNum")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveID2, GameAttribute.gameAttribute.BossNum);


    }



}
