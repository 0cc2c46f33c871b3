/*
 * Builds the stage-mode results screen, using the finished fight held in GameAttribute and player
 * data kept in Lua tables. Start resets time scale, loads the current stage, may hide the share
 * button and may offer a random package, fills the bonus percentages and the final score and coin
 * totals, then checks the tutorial guide. initAdd sums bonuses from the equipped skill and held
 * items, and initScoreAndCoin, which must follow it, applies them. Progress is written back only
 * as monster and boss achievements, plus one coin analytics event. Button presses return to the
 * stage UI or start a screen share.
 */
using UnityEngine;

using UnityEngine.UI;
using LuaInterface;
using SimpleFramework;

public class SettlementLost : UIBase
{
    /// <summary>
    /// CheckShowRandomPackage reads this stage's type, so Start creates it before that call.
    /// </summary>
    private DataStage m_stage;
    /// <summary>
    /// Score bonus fraction, where 0.2 means +20%; summed in initAdd and applied in
    /// initScoreAndCoin.
    /// </summary>
    private float m_ScoreAdd = 0;
    private float m_coinAdd = 0;
    private GameObject m_scoreAddLabel;
    private GameObject m_coinAddLabel;
    private GameObject m_scoreAddNode;
    private GameObject m_coinAddNode;

    private void Start()
    {
        //初始化时游戏继续
        Time.timeScale = 1;

        //数据
        m_stage = new DataStage(GameAttribute.StageId);

        //首次上传时或者没有截图权限则不显示截图按钮
        ShowShareButton();

        //显示随机大礼包
        CheckShowRandomPackage();

        initUI();

        // Teach runs after initUI, so in teach mode initAdd reads the role id before Teach
        // overwrites m_CurRoleId.
        Teach();
    }

    //首次上传时或者没有截图权限则不显示截图按钮
    private void ShowShareButton()
    {
        bool bShareScreen = LuaManager.ConfigHaveKey("bShareScreen");
        // Without the bShareScreen key the share button is hidden and the BeStrong button moves to
        // a position chosen by AppConst.AppName; any other app name leaves it in place.
        if (bShareScreen == false)
        {
            GameObject shareButton = GetGameObjectByName("ButtonShare");
            shareButton.SetActive(false);

            GameObject beStrongButton = GetGameObjectByName("ButtonBeStrong");
            string appName = SimpleFramework.AppConst.AppName;
            if (appName == "happyrun")
                beStrongButton.transform.localPosition = new Vector3(0, -185, 0);
            else if (appName == "doulong")
                beStrongButton.transform.localPosition = new Vector3(0, -260, 0);

        }
    }

    //显示随机大礼包
    private void CheckShowRandomPackage()
    {
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int firstPass3 = Util.Int(playerinfo["m_firstPassStage3"]);
        int autoShowLibao = Util.Int(playerinfo["m_autoShowLibao"]);
        // Shown once: it needs the first-pass flag at 1 and the auto-show flag at 0, then an
        // endless stage, a lost stage or fewer than three stars; the flag is saved as 1 before the
        // package opens.
        if (firstPass3 == 1 && autoShowLibao == 0)
            if (m_stage.SType == DataStage.StageType.E_Endless || GameAttribute.gameAttribute.isStageWin == false || FightUIControll.getInstance().GetStarNum() < 3)//挑战或者未过关或者没拿满三星
            {
                playerinfo["m_autoShowLibao"] = "1";
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                UILibao.ShowRandomPackage();
            }
    }

    /// <summary>
    /// When the stored guide index equals the guide table's jiaocheng entry, sets the current role
    /// id to 10000 and posts Msg_GuideStageEnd with an empty payload.
    /// </summary>
    private void Teach()
    {
        int guideIndex = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]);
        LuaTable lua_guidetable = (LuaTable)(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0]);
        if (guideIndex == Util.Int(lua_guidetable["jiaocheng"].ToString()))
        {
            LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            playerinfo["m_CurRoleId"] = 10000;
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GuideStageEnd", string.Empty);
        }
    }

    /// <summary>
    /// No best score or boss list is shown here, unlike the endless screen.
    /// </summary>
    private void initUI()
    {
        initAdd();
        initScoreAndCoin();

        //记录每日任务
        SaveDailytask();

        //记录金币
        PluginUmeng.EventWithAttributes("JBguankaNum", new string[] { "coin", GameAttribute.gameAttribute.Coin.ToString() });	//统计关卡模式下金币
    }

    /// <summary>
    /// Dispatches on object name; Continue and Close both reload the game scene with
    /// stage/ui_stage, and BeStrong also clears UIHome.bRandRole.
    /// </summary>
    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonBeStrong")
        {
            UIHome.bRandRole = false;
            SceneController.replaceScene(SceneController.SceneType.E_Game, "homepage/ui_home", "CharacterLevelUp/ui_CharacterLevelUp");
        }
        if (button.name == "ButtonContinue")
        {
            SceneController.replaceScene(SceneController.SceneType.E_Game, "stage/ui_stage");
        }
        if (button.name == "ButtonShare")
        {
            IAPPayment.getInstance().ShareScreen();
        }
        if (button.name == "ButtonClose")
        {
            SceneController.replaceScene(SceneController.SceneType.E_Game, "stage/ui_stage");
        }
    }

    private void initScoreAndCoin()
    {
        GameObject integralLabel = GetGameObjectByName("Integral");
        UILabel integralComponent = integralLabel.GetComponent<UILabel>();
        // The bonus-scaled total is truncated to int and separated by digit count: 1234567 has 7
        // digits, gets a comma at index 1, then one at the new length minus 3, giving 1,234,567.
        string integralScore = ((int)((GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore) * (1 + m_ScoreAdd))).ToString();
        if (integralScore.Length > 9)
        {
            integralScore = integralScore.Insert(integralScore.Length - 9, ",");
            integralScore = integralScore.Insert(integralScore.Length - 6, ",");
            integralScore = integralScore.Insert(integralScore.Length - 3, ",");
        }
        else if (integralScore.Length > 6)
        {
            integralScore = integralScore.Insert(integralScore.Length - 6, ",");
            integralScore = integralScore.Insert(integralScore.Length - 3, ",");
        }
        else if (integralScore.Length > 3)
        {
            integralScore = integralScore.Insert(integralScore.Length - 3, ",");
        }
        integralComponent.text = integralScore;

        GameObject coinLabel = GetGameObjectByName("Coin");
        UILabel coinComponent = coinLabel.GetComponent<UILabel>();
        // Coins follow the same rule with m_coinAdd.
        string coinScore = ((int)(GameAttribute.gameAttribute.Coin * (1 + m_coinAdd))).ToString();
        if (coinScore.Length > 9)
        {
            coinScore = coinScore.Insert(coinScore.Length - 9, ",");
            coinScore = coinScore.Insert(coinScore.Length - 6, ",");
            coinScore = coinScore.Insert(coinScore.Length - 3, ",");
        }
        else if (coinScore.Length > 6)
        {
            coinScore = coinScore.Insert(coinScore.Length - 6, ",");
            coinScore = coinScore.Insert(coinScore.Length - 3, ",");
        }
        else if (coinScore.Length > 3)
        {
            coinScore = coinScore.Insert(coinScore.Length - 3, ",");
        }
        coinComponent.text = coinScore;
    }

    /// <summary>
    /// Returns the first active match among this object and its descendants, or null; callers use
    /// the result directly.
    /// </summary>
    private GameObject GetGameObjectByName(string name)
    {
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in transforms)
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same bonus sources as the endless screen: the teach-mode role's skill_1 or the
    /// current role's m_Skill2, plus items 70030 for coins and 70031 for score at value/100 per
    /// item held.
    /// </summary>
    private void initAdd()
    {
        int p_skillid = 0;
        if (GameAttribute.gameAttribute.isTeachMode)
        {
            LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int roleid = Util.Int(playerinfo["m_CurRoleId"]);
            LuaTable role_datas = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleid)[0];
            p_skillid = Util.Int(role_datas["skill_1"]);
        }
        else
        {
            LuaTable rolelist = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
            p_skillid = Util.Int(rolelist["m_Skill2"]);
        }

        DataSkill skill = new DataSkill(p_skillid);
        if (skill.SType == DataSkill.SkillType.E_Score)
        {
            m_ScoreAdd += skill.Value;
        }
        else if (skill.SType == DataSkill.SkillType.E_Coin)
        {
            m_coinAdd += skill.Value;
        }

        int itemnum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70030)[0]);
        if (itemnum > 0)
        {
            LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70030)[0];
            int value = Util.Int(item["value"]);
            // A table value of 10 with 2 items held adds 0.2, which the label shows as +20%.
            m_coinAdd += ((value) / 100f) * itemnum;
        }
        itemnum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70031)[0]);
        if (itemnum > 0)
        {
            LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70031)[0];
            int value = Util.Int(item["value"]);
            m_ScoreAdd += ((value) / 100f) * itemnum;
        }



        // A bonus of zero or less hides its row rather than showing a percentage.
        if (m_ScoreAdd > 0)
        {
            m_scoreAddLabel = GetGameObjectByName("ScoreAddNum");
            UILabel m_scoreAddLabelComponent = m_scoreAddLabel.GetComponent<UILabel>();
            m_scoreAddLabelComponent.text = "+" + (m_ScoreAdd * 100).ToString() + "%";
        }
        else
        {
            m_scoreAddNode = GetGameObjectByName("ScoreAdditional");
            m_scoreAddNode.SetActive(false);
        }
        if (m_coinAdd > 0)
        {
            m_coinAddLabel = GetGameObjectByName("CoinAddNum");
            UILabel m_coinAddLabelComponent = m_coinAddLabel.GetComponent<UILabel>();
            m_coinAddLabelComponent.text = "+" + (m_coinAdd * 100).ToString() + "%";
        }
        else
        {
            m_coinAddNode = GetGameObjectByName("CoinAdditionnal");
            m_coinAddNode.SetActive(false);
        }
    }

    //记录每日任务
    private void SaveDailytask()
    {

        //记成就
        int id = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_MonsterNum")[0]);
        // Achievement ids are looked up by type name, then credited with this fight's monster and
        // boss counts.
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", id, GameAttribute.gameAttribute.MonsterNum);

        id = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_BossNum")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", id, GameAttribute.gameAttribute.BossNum);
    }
}
