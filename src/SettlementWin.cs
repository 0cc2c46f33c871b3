/*
 * Runs the end-of-stage results screen. On Start it loads up to three stage missions, fills in
 * their names and progress, and applies out-of-run bonuses to the shown score and coins. It may
 * also pop up a one-time gift package. Completed missions are then revealed one at a time through
 * Invoke calls spaced half a second apart, and each one may queue its reward id in m_dropId. The
 * last step of that chain calls GetStageReward, which saves stage, daily-task and achievement
 * progress, hands the queued ids to UIRewardLayer, and only then shows the buttons. Most game data
 * is read and written as Lua tables through LuaManager.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleFramework;
using LuaInterface;

public class SettlementWin : UIBase {
    public static bool m_isWin = true;

    /// <summary>
    /// Built in Start from GameAttribute.StageId. It supplies the mission ids, the stage type, and
    /// the id used in Lua reward and analytics calls.
    /// </summary>
    private DataStage m_stage;

    /// <summary>
    /// Fractional bonuses summed in initAdd and applied in initScoreAndCoin. A value of 0.2
    /// multiplies the shown amount by 1.2.
    /// </summary>
    private float m_ScoreAdd = 0;
    private float m_coinAdd = 0;

    private int m_starNum;  //获得的星星个数

    /// <summary>
    /// Set in initMissionData to the highest mission slot with a nonzero id. It stays 0 when the
    /// stage has no missions.
    /// </summary>
    private int m_missionCount; //任务个数

    /// <summary>
    /// Reward ids queued by the ShowMissionNComplete steps and consumed by GetStageReward.
    /// GetStageReward opens the reward popup for 1 to 3 entries.
    /// </summary>
    private List<int> m_dropId;

    /// <summary>
    /// Cached by initMissionItem while still active and then hidden. They must be cached because
    /// GetGameObjectByName cannot find inactive objects later.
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
    /// Assigned in the scene. They are hidden in Start and shown by ShowButton only after rewards
    /// are handled.
    /// </summary>
    public GameObject m_buttonClose;
    public GameObject m_buttonShare;
    public GameObject m_buttonContinue;

    DataStageMission m_mission1 = null;
    DataStageMission m_mission2 = null;
    DataStageMission m_mission3 = null;

    /// <summary>
    /// Per-mission reward flags passed to LocalStageData.StagePass. Each stays 0 unless a
    /// ShowMissionNComplete step reads a nonzero value from Lua or sets it to 1.
    /// </summary>
    private int m_reward1;
    private int m_reward2;
    private int m_reward3;

    /// <summary>
    /// Order matters here. Mission data must exist before initUI builds the mission rows. Buttons
    /// are hidden before initUI because the completion chain it starts may call ShowButton at once
    /// when no mission was completed.
    /// </summary>
    void Start () {
	    // Restores normal time so the 0.5 s Invoke delays of the completion chain can elapse.
	    Time.timeScale = 1;
		
        m_stage = new DataStage(GameAttribute.StageId);
        m_dropId = new List<int>(); 

        initMissionData();
            
		HideButton();
		
        CheckShowRandomPackage();

        initUI();

        Teach();
	
	}

    void HideButton() {
        m_buttonClose.SetActive(false);
        m_buttonContinue.SetActive(false);
        m_buttonShare.SetActive(false);
    }

    void ShowButton() {
        m_buttonClose.SetActive(true);
        m_buttonContinue.SetActive(true);
        ShowShareButton();
    }

    void ShowShareButton() {
		if (LuaManager.ConfigHaveKey("bShareScreen") == true)
        {
            m_buttonShare.SetActive(true);
            
        }
        else
        {
            // Without the share button, the continue button moves to a fixed local position
            // instead.
            m_buttonContinue.transform.localPosition = new Vector3(0,-405,0);
        }
    }

    /// <summary>
    /// 检查显示新手礼包（在自动显示一次商城界面后只显示一次新手礼包）（仅需通过的第一关）
    /// </summary>
    void CheckShowRandomPackage()
    {
        LuaTable curPlayer = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");

        int passFirstStage = Util.Int(curPlayer["m_firstPassStage3"]);//玩家已经完成3-1关卡的标识
        int autoShowShopFlag = Util.Int(curPlayer["m_autoShowLibao"]);//玩家是否已经显示一次礼包的标识
        // Runs only while the first-pass flag is 1 and the gift has not been auto-shown yet.
        // Setting m_autoShowLibao to "1" and saving keeps it from appearing again.
        if (passFirstStage == 1 && autoShowShopFlag == 0)
        {
            // Shows the gift for an endless stage, a lost stage, or a win with fewer than 3 stars.
            // A 3-star stage win skips it and leaves the flag at 0, so the gift can still appear
            // on a later stage.
            if ((m_stage.SType == DataStage.StageType.E_Endless) || !GameAttribute.gameAttribute.isStageWin || FightUIControll.getInstance().GetStarNum() < 3)
            {
                curPlayer["m_autoShowLibao"] = "1";
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");//写入autoShowShopFlag=1
                UILibao.ShowRandomPackage();
            }
        }
    }
    
    /// <summary>
    /// 初始化掉落ID
    /// </summary>
    void initDropId() {
        // Adds at most one reward id: the first mission slot whose star threshold the stored star
        // count has not reached. Example: 1 stored star with 3 missions fails the first test (1 <
        // 1) and adds mission 2's reward.
        int storedStars = GameAttribute.gameAttribute.StageStarNum;

        if (storedStars < 1 && m_missionCount >= 1)
        {
            m_dropId.Add(m_mission1.RewardId);
        }
        else if (storedStars < 2 && m_missionCount >= 2)
        {
            m_dropId.Add(m_mission2.RewardId);
        }
        else if (storedStars < 3 && m_missionCount >= 3)
        {
            m_dropId.Add(m_mission3.RewardId);
        }
    }

    /// <summary>
    /// 检查引导是否完成  完成则直接修改数据继续进行下面的操作
    /// </summary>
    void Teach()
    {
        object[] result = LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex");
        int guideIndex = Util.Int(result[0]);

        object[] result2 = LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable");
        LuaTable guide = (LuaTable)result2[0];

        // When the current guide index equals the guide table's jiaocheng entry, this sets the
        // current role to 10000 and posts Msg_GuideStageEnd. It then records stage 150000 as
        // passed with 3 stars and all three reward flags set to 1.
        if (guideIndex == Util.Int(guide["jiaocheng"].ToString()))
        {
            LuaTable player = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            player["m_CurRoleId"] = 10000;
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GuideStageEnd", string.Empty);

            LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", 150000, 3, 1, 1, 1);

        }
    }

    /// <summary>
    /// 初始化任务的数据
    /// </summary>
    void initMissionData() {

        // Each nonzero id creates its mission and raises m_missionCount to that slot number, so
        // the count is the highest filled slot. Slots with id 0 keep a null mission.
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

        string appName = AppConst.AppName;

        // Stars are set only for the happyrun app name. doulong and any other name leave the stars
        // as laid out in the scene.
        if (appName == "happyrun")
        {
            initStars();
        }
        else if (appName == "doulong")
        {

        }



        // initMission also starts the mission completion chain, so its Invoke timers begin here.
        initMission();
        PluginUmeng.Event("GKFinishNum", m_stage.Id.ToString());
        PluginUmeng.EventWithAttributes("JBguankaNum", new[]{
                 "coin",GameAttribute.gameAttribute.Coin.ToString()
            });


       

        // initAdd must run before initScoreAndCoin, because initScoreAndCoin multiplies by the
        // bonuses initAdd sums.
        initAdd();

        initScoreAndCoin();

     
    }

    /// <summary>
    /// Dispatches on the clicked object's name; names not listed do nothing.
    /// </summary>
    public override void onButtonClick(GameObject button)
    {

        if (button.name == "ButtonBeStrong")
        {
            UIHome.bRandRole = false;
            SceneController.replaceScene(SceneType.UI,"homepage/ui_home", "CharacterLevelUp/ui_CharacterLevelUp");
        }
        else if (button.name == "ButtonContinue")
        {
            // Continue loads the default UI scene for endless stages and the stage list for normal
            // stages. Any other stage type stays on this screen.
            if (m_stage.SType == DataStage.StageType.E_Endless)
            {
                SceneController.replaceScene(SceneType.UI);
            }
            else if (m_stage.SType == DataStage.StageType.E_Stage)
            {
                SceneController.replaceScene(SceneType.UI, "stage/ui_stage");
            }
           
        }
        else if (button.name == "ButtonShare")
        {
            IAPPayment.getInstance().ShareScreen();
        }
        else if (button.name == "ButtonClose")
        {
            SceneController.replaceScene(SceneType.UI, "stage/ui_stage");
        }
        
    }

    /// <summary>
    /// Maps a mission type to the matching run statistic from GameAttribute; the index argument is
    /// not read. E_Score adds run score and other score, and E_HurtTime is truncated to int.
    /// E_ArrivedHome yields 1 or 0, and unlisted types give 0.
    /// </summary>
    int GetMissionNum(DataStageMission.StageMissionType missionType, int index) {

        switch (missionType)
        {
            case DataStageMission.StageMissionType.E_Coin:
                return GameAttribute.gameAttribute.Coin;
            case DataStageMission.StageMissionType.E_Score:
                return GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
            case DataStageMission.StageMissionType.E_HurtTime:
                return (int)GameAttribute.gameAttribute.HurtTime;
            case DataStageMission.StageMissionType.E_BossNum:
                return GameAttribute.gameAttribute.BossNum;
            case DataStageMission.StageMissionType.E_ComboCount:
                return GameAttribute.gameAttribute.ComboNum;
            case DataStageMission.StageMissionType.E_ItemCollect:
                return GameAttribute.gameAttribute.GetItemNum;
            case DataStageMission.StageMissionType.E_MonsterNum:
                return GameAttribute.gameAttribute.MonsterNum;
            case DataStageMission.StageMissionType.E_SkillKill:
                return GameAttribute.gameAttribute.SkillKill;
            case DataStageMission.StageMissionType.E_ArrivedHome:
                if (FightUIControll.m_instance.m_isArriveHome)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
           
        }

        return 0;
    }

    /// <summary>
    /// 初始化任务的当前状态
    /// </summary>
    void initMissionItem(int index) {

        // Row nodes are found by names built from the index; for example, index 2 gives
        // Mission2Name and Percent2. The percent label shows current/target, such as 350/500.
        string missionName = "Mission" + index.ToString() + "Name";

        GameObject missionNameNode = GetGameObjectByName(missionName); 

        UILabel missionLabel = missionNameNode.GetComponent<UILabel>();

        string missionPercent = "Percent" + index.ToString();

        GameObject missionPercentNode = GetGameObjectByName(missionPercent);

        UILabel percentLabel = missionPercentNode.GetComponent<UILabel>();
        // An index outside 1 to 3 only looks up the labels and changes nothing.
        if (index == 1)
        {
            missionLabel.text = "1." + m_mission1.Name;
            percentLabel.text = GetMissionNum(m_mission1.MType,index).ToString() + "/" + m_mission1.Value.ToString();
            m_complete1 = GetGameObjectByName("Complete1");
            m_complete1.SetActive(false);
        }
        else if (index == 2)
        {
            missionLabel.text = "2." + m_mission2.Name;
            percentLabel.text = GetMissionNum(m_mission2.MType, index).ToString() + "/" + m_mission2.Value.ToString();
            m_complete2 = GetGameObjectByName("Complete2");
            m_complete2.SetActive(false);
        }
        else if (index == 3)
        {
            missionLabel.text = "3." + m_mission3.Name;
            percentLabel.text = GetMissionNum(m_mission3.MType,index).ToString() + "/" + m_mission3.Value.ToString();
            m_complete3 = GetGameObjectByName("Complete3");
            m_complete3.SetActive(false);
        }
        
    }
 
    /// <summary>
    /// 领取奖励(星级奖励)
    /// </summary>
    void GetStageReward() {

        // Progress is saved before any reward UI opens. The save reads the m_reward flags set
        // during the completion chain.
        SaveDailytask();

        int length = m_dropId.Count;


        // With nothing queued, no popup opens and the buttons appear at once.
        if (length < 1) {
            ShowButton();
            return;
        }

        // getReward is called with one argument per queued id.
        if (length == 1)
        {
            UIRewardLayer.getReward(m_dropId[0]);
        }
        else if (length == 2)
        {
            UIRewardLayer.getReward(m_dropId[0],m_dropId[1]);
        }
        else if (length == 3)
        {
            UIRewardLayer.getReward(m_dropId[0],m_dropId[1],m_dropId[2]);
        }


        // Totals drop_num over every queued drop, using the Lua drop table, for the JBrenwuNum
        // analytics event.
        int coinTotal = 0;
        for (int i = 0; i < length; i++)
        {
            object[] result = LuaManager.callFunction("xlsdata/ld_drop", "LuaData_drop.getValueTable", m_dropId[i]);
            LuaTable ld_drop = (LuaTable)result[0];
            int dropNum = Util.Int(ld_drop["drop_num"]);
            coinTotal += dropNum;
                
        }
        ShowButton();
        PluginUmeng.EventWithAttributes("JBrenwuNum",new []{
                "coin",coinTotal.ToString(),
                 "name","关卡任务"

            });
        
    }

    void initMission() {

        // Rows for unused mission slots are hidden. With a count of 0 no row is touched, but
        // ShowComplete still runs.
        if (m_missionCount == 3)
        {
            initMissionItem(1);
            initMissionItem(2);
            initMissionItem(3);
        }
        else if (m_missionCount == 2)
        {
            GameObject mission3Node = GetGameObjectByName("mission3");
            mission3Node.SetActive(false);
            initMissionItem(1);
            initMissionItem(2);
        }
        else if (m_missionCount == 1)
        {
            GameObject mission2Node = GetGameObjectByName("mission2");
            mission2Node.SetActive(false);

            GameObject mission3Node = GetGameObjectByName("mission3");
            mission3Node.SetActive(false);
            initMissionItem(1);
        }

        ShowComplete();
        

    }

    /// <summary>
    /// 显示完成标志
    /// </summary>
    void ShowComplete() {

        // m_completeIndex holds zero-based indexes of completed missions. The lowest completed one
        // starts the chain after 0.5 s, and each later step looks only for higher indexes, so
        // missions are revealed in the order 1, 2, 3. Example: [2, 0] shows mission 1, then
        // mission 3, then calls GetStageReward. An empty list goes straight to GetStageReward.
        int count = FightUIControll.m_instance.m_completeIndex.Count;


        for (int i = 0; i < count; i++)
        {
            if (FightUIControll.m_instance.m_completeIndex[i] == 0)
            {
                // Invoke finds its target by the method name string, so these methods must keep
                // these exact names.
                Invoke("ShowMission1Complete", 0.5f);
                return;
            }
        }

        for (int i = 0; i < count; i++)
        {
            if (FightUIControll.m_instance.m_completeIndex[i] == 1)
            {
                Invoke("ShowMission2Complete", 0.5f);
                return;
            }
        }

        for (int i = 0; i < count; i++)
        {
            if (FightUIControll.m_instance.m_completeIndex[i] == 2)
            {
                Invoke("ShowMission3Complete", 0.5f);
                return;
            }
        }

        GetStageReward();
    }


    /// <summary>
    /// 显示任务1完成
    /// </summary>
    void ShowMission1Complete() {

        GameObject percentLabel1 = GetGameObjectByName("Percent1");

        percentLabel1.SetActive(false);

        m_complete1.SetActive(true);

        // If GetRewardByIndex returns 0, this mission's reward is queued and its flag is set to 1
        // for StagePass. Any other returned value is kept and queues nothing.
        object[] result = LuaManager.callFunction("localdata/localstagedata", "LocalStageData.GetRewardByIndex", m_stage.Id, 1);
        m_reward1 = Util.Int(result[0]);
        
        
        if(m_reward1 == 0)
        {
            m_dropId.Add(m_mission1.RewardId);
            m_reward1 = 1;
        }

        // Continues the chain with mission 2 if it was completed, otherwise mission 3, otherwise
        // ends with GetStageReward.
        int count = FightUIControll.m_instance.m_completeIndex.Count;

        for (int i = 0; i < count; i++)
        {
            if (FightUIControll.m_instance.m_completeIndex[i] == 1)
            {
                Invoke("ShowMission2Complete",0.5f);
                return;
            }

        }


        for (int i = 0; i < count; i++)
        {
            if (FightUIControll.m_instance.m_completeIndex[i] == 2)
            {
                Invoke("ShowMission3Complete",0.5f);
                return;
            }

        }


        GetStageReward();

    }

    /// <summary>
    /// 显示任务2完成
    /// </summary>
    void ShowMission2Complete()
    {
        // Same reward rule as mission 1; the chain can then move on only to mission 3.
        object[] result = LuaManager.callFunction("localdata/localstagedata", "LocalStageData.GetRewardByIndex", m_stage.Id, 2);
        m_reward2 = Util.Int(result[0]);

        if (m_reward2 == 0)
        {
            m_dropId.Add(m_mission2.RewardId);
            m_reward2 = 1;
        }
		GameObject percentLabel2 = GetGameObjectByName("Percent2");

        percentLabel2.SetActive(false);

        m_complete2.SetActive(true);

        int count = FightUIControll.m_instance.m_completeIndex.Count;

        for (int i = 0; i < count; i++)
        {
            if (FightUIControll.m_instance.m_completeIndex[i] == 2)
            {
                Invoke("ShowMission3Complete", 0.5f);
                return;
            }

        }


        GetStageReward();
    }

    /// <summary>
    /// 显示任务3完成
    /// </summary>
    void ShowMission3Complete()
    {
        // Last step of the chain, which always ends in GetStageReward.
        object[] result = LuaManager.callFunction("localdata/localstagedata", "LocalStageData.GetRewardByIndex", m_stage.Id, 3);
        m_reward3 = Util.Int(result[0]);

        if (m_reward3 == 0)
        {
            m_dropId.Add(m_mission3.RewardId);
            m_reward3 = 1;
        }
		GameObject percentLabel3 = GetGameObjectByName("Percent3");

        percentLabel3.SetActive(false);

        m_complete3.SetActive(true);


        GetStageReward();
    }

    void initScoreAndCoin() {

        //积分
        GameObject integralNode = GetGameObjectByName("Integral");

        UILabel integralLabel = integralNode.GetComponent<UILabel>();

        // Total score times (1 + bonus), truncated to int. For example, 1000 with a 0.15 bonus
        // shows 1150.
        string scoreText = ((int)((GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore)*(1+m_ScoreAdd))).ToString();

        // Separators are inserted left to right. Positions are counted from the end, so earlier
        // inserts do not shift later ones: 1234567 becomes 1,234567 and then 1,234,567. Up to 12
        // digits are grouped.
        if (scoreText.Length > 9)
        {
            scoreText = scoreText.Insert(scoreText.Length - 9, ",");
            scoreText = scoreText.Insert(scoreText.Length - 6, ",");
            scoreText = scoreText.Insert(scoreText.Length - 3, ",");

        }
        else if (scoreText.Length > 6)
        {
            scoreText = scoreText.Insert(scoreText.Length - 6, ",");
            scoreText = scoreText.Insert(scoreText.Length - 3, ",");
        }
        else if (scoreText.Length > 3)
        {
            scoreText = scoreText.Insert(scoreText.Length - 3, ",");
        }
        integralLabel.text = scoreText;

        //金币
        GameObject coinNode = GetGameObjectByName("Coin");

        UILabel coinLabel = coinNode.GetComponent<UILabel>();

        // Coins get the same grouping, applied to coins times (1 + coin bonus).
        string coinText = ((int)(GameAttribute.gameAttribute.Coin * (1+m_coinAdd))).ToString();

        if (coinText.Length > 9)
        {
            coinText = coinText.Insert(coinText.Length - 9, ",");
            coinText = coinText.Insert(coinText.Length - 6, ",");
            coinText = coinText.Insert(coinText.Length - 3, ",");

        }
        else if (coinText.Length > 6)
        {
            coinText = coinText.Insert(coinText.Length - 6, ",");
            coinText = coinText.Insert(coinText.Length - 3, ",");
        }
        else if (coinText.Length > 3)
        {
            coinText = coinText.Insert(coinText.Length - 3, ",");
        }

        coinLabel.text = coinText;
    }

    void initStars() {
        m_star2 = GetGameObjectByName("Star2Shine");
        m_star3 = GetGameObjectByName("Star3Shine");

        // Only Star2Shine and Star3Shine are toggled. 3 stars shows both, 2 shows the second, and
        // 1 hides both; any other count leaves them unchanged.
        int starNum = FightUIControll.getInstance().GetStarNum();

        if (starNum == 3)
        {
            m_star2.SetActive(true);
            m_star3.SetActive(true);
        }
        else if (starNum == 2)
        {
            m_star2.SetActive(true);
            m_star3.SetActive(false);
        }
        else if (starNum == 1)
        {
            m_star2.SetActive(false);
            m_star3.SetActive(false);
        }

      
    }

    GameObject GetGameObjectByName(string name)
    {
        // GetComponentsInChildren without includeInactive returns the object itself and its active
        // descendants only, so hidden nodes cannot be found. The first name match wins, and null
        // means there was no match.
        Transform[] gos = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform go in gos)
        {

            if (go.name == name) return go.gameObject;


        }
        return null;
    }

    /// <summary>
    /// 局外增益
    /// </summary>
    void initAdd() {

        int skillId = 0;

        // In teach mode the skill is the current role's skill_1 from the role table; otherwise it
        // is the current role's m_Skill2. A score or coin skill adds its Value to the matching
        // bonus.
        if (GameAttribute.gameAttribute.isTeachMode)
        {
            LuaTable player = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int roleId = Util.Int(player["m_CurRoleId"]);
            object[] t = LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId);
            LuaTable role1 = (LuaTable)t[0];

            skillId = Util.Int(role1["skill_1"]);
        }
        else {

            object[] t2 = LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole");
            LuaTable role2 = (LuaTable)t2[0];

            skillId = Util.Int(role2["m_Skill2"]);
        }

        DataSkill skill = new DataSkill(skillId);

        if (skill.SType == DataSkill.SkillType.E_Score)
        {
            m_ScoreAdd += skill.Value;
        }
        else if (skill.SType == DataSkill.SkillType.E_Coin)
        {
            m_coinAdd += skill.Value;
        }


        //道具 金元宝
        object[] t1 = LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70030);
        // Each held item adds its table value as a percentage. For example, a value of 10 with 2
        // items held adds 0.2 to the coin bonus.
        int coinItemCount = Util.Int(t1[0]);
        if (coinItemCount > 0)
        {
            object[] t2 = LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70030);
            LuaTable item = (LuaTable)t2[0];
            float add = Util.Int(item["value"]);
            m_coinAdd += add / 100 * coinItemCount;
        }

        //道具 银元宝
        object[] t1_1 = LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70031);
        // Same rule as above, added to the score bonus instead.
        int scoreItemCount = Util.Int(t1_1[0]);
        if (scoreItemCount > 0)
        {
            object[] t2 = LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70031);
            LuaTable item = (LuaTable)t2[0];
            float add = Util.Int(item["value"]);
            m_ScoreAdd += add / 100 * scoreItemCount;
        }

        // A positive bonus fills its +N% label; otherwise the whole bonus node is hidden. The
        // score percentage is truncated to int, while the coin percentage prints the float product
        // without rounding.
        if (m_ScoreAdd > 0)
        {
            m_scoreAddLabel = GetGameObjectByName("ScoreAddNum");

            UILabel scoreAddLabel = m_scoreAddLabel.GetComponent<UILabel>();

            scoreAddLabel.text = "+" + ((int)(m_ScoreAdd * 100)).ToString() + "%";
        }
        else {
            m_scoreAddNode = GetGameObjectByName("ScoreAdditional");
            m_scoreAddNode.SetActive(false);
        }

        if (m_coinAdd > 0)
        {
            m_coinAddLabel = GetGameObjectByName("CoinAddNum");

            UILabel coinAddLabel = m_coinAddLabel.GetComponent<UILabel>();

            coinAddLabel.text = "+" + (m_coinAdd * 100).ToString() + "%";
        }
        else {
            m_coinAddNode = GetGameObjectByName("CoinAdditionnal");
            m_coinAddNode.SetActive(false);
        }
    }




    //更新任务进度
    void SaveDailytask() {
        // In teach mode the stage id is overwritten with 150000 before saving, the same id that
        // Teach passes.
        if (GameAttribute.gameAttribute.isTeachMode)
        {
            GameAttribute.StageId = 150000;
        }
        int starNum = FightUIControll.m_instance.GetStarNum();

        // Records the pass with the star count and the three reward flags. A flag is 0 for any
        // mission not rewarded in this chain.
        LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", GameAttribute.StageId, starNum, m_reward1, m_reward2, m_reward3);

        // Daily tasks receive 1 for the pass, the run's monster and boss counts, and a further 1
        // for an intact run.
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_stagePassNum", 1);

        // Achievement types are looked up by name and return a type id, which addValue then
        // increases by the run's total.
        object[] coinTask = LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_GetCoinNum");
        int coinType = Util.Int(coinTask[0]);

        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", coinType, GameAttribute.gameAttribute.Coin);

        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_monsterNum", GameAttribute.gameAttribute.MonsterNum);

        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_bossNum", GameAttribute.gameAttribute.BossNum);

        if (GameAttribute.gameAttribute.isIntact)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_noharmStageNum", 1);
        }

        object[] task = LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_MonsterNum");
        int achieveType = Util.Int(task[0]);

        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, GameAttribute.gameAttribute.MonsterNum);

        task = LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_BossNum");
        achieveType = Util.Int(task[0]);

        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, GameAttribute.gameAttribute.BossNum);
    }
	
}
