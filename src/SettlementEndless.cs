/*
 * Builds the endless-mode results screen when the Unity object starts, using the finished run held
 * in GameAttribute and player data kept in Lua tables. Start resets time scale, loads the current
 * stage, may hide the share button and may offer a random package, then calls initUI. initUI shows
 * the best score, the boss list, the bonus percentages and the final totals, then writes
 * daily-task and achievement progress back through Lua. initAdd sums the two bonus fields that
 * initScoreAndCoin applies, so it must run first. Button presses are routed by object name to
 * scene changes or a screen share.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.UI;
using LuaInterface;
using SimpleFramework;

public class SettlementEndless : UIBase
{
    /// <summary>
    /// Created in Start from GameAttribute.StageId; CheckShowRandomPackage reads its type, so it
    /// must exist before that call.
    /// </summary>
    private DataStage m_stage;
    /// <summary>
    /// Score bonus as a fraction, where 0.15 means +15%; summed in initAdd and applied in
    /// initScoreAndCoin.
    /// </summary>
    private float m_ScoreAdd = 0;
    /// <summary>
    /// Coin bonus fraction, built and used the same way as m_ScoreAdd.
    /// </summary>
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
    }

    //首次上传时或者没有截图权限则不显示截图按钮
    private void ShowShareButton()
    {
        bool bShareScreen = LuaManager.ConfigHaveKey("bShareScreen");
        // When the config lacks the bShareScreen key, the share button is hidden and the continue
        // button is moved to local position (0, -405, 0).
        if (bShareScreen == false)
        {
            GameObject shareButton = GetGameObjectByName("ButtonShare");
            shareButton.SetActive(false);

            GameObject continueButton = GetGameObjectByName("ButtonContinue");
            continueButton.transform.localPosition = new Vector3(0, -405, 0);

        }
    }

    //显示随机大礼包
    private void CheckShowRandomPackage()
    {
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int firstPass3 = Util.Int(playerinfo["m_firstPassStage3"]);
        int autoShowLibao = Util.Int(playerinfo["m_autoShowLibao"]);
        // The package needs m_firstPassStage3 equal to 1 and m_autoShowLibao still 0, plus an
        // endless stage, a lost stage or fewer than three stars.
        if (firstPass3 == 1 && autoShowLibao == 0)
            if (m_stage.SType == DataStage.StageType.E_Endless || GameAttribute.gameAttribute.isStageWin == false || FightUIControll.getInstance().GetStarNum() < 3)//挑战或者未过关或者没拿满三星
            {
                // The flag is set and saved before the package opens, so later settlement screens
                // see 1 and skip it.
                playerinfo["m_autoShowLibao"] = "1";
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                UILibao.ShowRandomPackage();
            }
    }

    private void initUI()
    {
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");

        //最高记录
        int best = Util.Int(playerinfo["m_MaxScore"]);

        GameObject bestLabel = GetGameObjectByName("MaxScore");
        UILabel bestComponent = bestLabel.GetComponent<UILabel>();
        bestComponent.text = best.ToString();

        //判断是否刷新了最高记录
        if ((GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore) < best)
        {
            GameObject recentBest = GetGameObjectByName("BestScore");
            recentBest.SetActive(false);
        }
        else
        {
            int bestScore = GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.SetMaxScore", bestScore, true);
            PluginUmeng.EventWithAttributes("WJbestNum", new string[] { "score", bestScore.ToString() });	//记录最高无尽分数
        }


        //记录无尽模式金币次数
        PluginUmeng.EventWithAttributes("JBwujinNum", new string[] { "coin", GameAttribute.gameAttribute.Coin.ToString() });	//统计金币的个数

        initBoss();
        // initAdd must come before initScoreAndCoin, which multiplies by the bonuses it sums.
        initAdd();
        initScoreAndCoin();

        //记录每日任务
        SaveDailytask();
    }

    /// <summary>
    /// Dispatches on the pressed object's name; Continue and Close both reload the game scene with
    /// no extra UI, while BeStrong also clears UIHome.bRandRole and opens the home and level-up
    /// UIs.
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
            SceneController.replaceScene(SceneController.SceneType.E_Game);
        }
        if (button.name == "ButtonShare")
        {
            IAPPayment.getInstance().ShareScreen();
        }
        if (button.name == "ButtonClose")
        {
            SceneController.replaceScene(SceneController.SceneType.E_Game);
        }
    }

    private void initScoreAndCoin()
    {
        GameObject integralLabel = GetGameObjectByName("Integral");
        UILabel integralComponent = integralLabel.GetComponent<UILabel>();
        // Truncates the bonus-scaled total to int, so 1000 points with m_ScoreAdd 0.15 gives 1150,
        // then inserts thousands separators by digit count.
        string integralScore = ((int)((GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore) * (1+m_ScoreAdd))).ToString();
        if (integralScore.Length > 9)
        {
            // Each insert lengthens the string by one, so the offsets still land right: 1234567890
            // becomes 1,234567890, then 1,234,567890, then 1,234,567,890.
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
        // Coins use the same truncation and separator rules, with m_coinAdd as the multiplier.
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
    /// Returns the first matching Transform among this object and its descendants, or null;
    /// GetComponentsInChildren without includeInactive skips inactive objects, and callers use the
    /// result directly, so each name they pass must exist and be active.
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
    /// Sums bonus fractions from the equipped skill and from two held item types, then shows each
    /// bonus as a percentage or hides its row.
    /// </summary>
    private void initAdd()
    {
        int p_skillid = 0;
        // In teach mode the skill is the role table's skill_1 for the current role id; otherwise
        // it is the current role's m_Skill2.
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
        // Only a score or coin skill adds its Value; any other skill type adds nothing.
        if (skill.SType == DataSkill.SkillType.E_Score)
        {
            m_ScoreAdd += skill.Value;
        }
        else if (skill.SType == DataSkill.SkillType.E_Coin)
        {
            m_coinAdd += skill.Value;
        }

        // Each held item 70030 adds its table value as a percent to the coin bonus, so value 5
        // with 3 items adds 0.15.
        int itemnum = Util.Int(LuaManager.callFunction("localdata/localitemlist","LocalItemList.getItemNum",70030)[0]);
        if (itemnum > 0)
        {
            LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70030)[0];
            int value = Util.Int(item["value"]);
            m_coinAdd += ((value) / 100f) * itemnum;
        }
        // Item 70031 works the same way but feeds the score bonus.
        itemnum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70031)[0]);
        if (itemnum > 0)
        {
            LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70031)[0];
            int value = Util.Int(item["value"]);
            m_ScoreAdd += ((value) / 100f) * itemnum;
        }

        
        // A bonus of zero or less hides its whole row instead of showing a percentage.
        if (m_ScoreAdd > 0)
        {
            m_scoreAddLabel = GetGameObjectByName("ScoreAddNum");
            UILabel scoreAddLabel = m_scoreAddLabel.GetComponent<UILabel>();
            // Shows the fraction times 100, so 0.15 appears as +15%.
            scoreAddLabel.text = "+" + (m_ScoreAdd * 100).ToString() + "%";
        }
        else
        {
            m_scoreAddNode = GetGameObjectByName("ScoreAdditional");
            m_scoreAddNode.SetActive(false);
        }
        if (m_coinAdd > 0)
        {
            m_coinAddLabel = GetGameObjectByName("CoinAddNum");
            UILabel coinAddLabel = m_coinAddLabel.GetComponent<UILabel>();
            coinAddLabel.text = "+" + (m_coinAdd * 100).ToString() + "%";
        }
        else
        {
            m_coinAddNode = GetGameObjectByName("CoinAdditionnal");
            m_coinAddNode.SetActive(false);
        }
    }

    /// <summary>
    /// Sizes the BossList table to the number of bosses met in the fight; the cell callback and the
    /// reload run only when there is at least one boss.
    /// </summary>
    private void initBoss()
    {
        GameObject monsters = GetGameObjectByName("BossList");
        TableView bossTable = monsters.GetComponent<TableView>();
        int currentBossCount = FightUIControll.getInstance().GetBossList().Count;
        bossTable.setCellNumber(currentBossCount);
        if (currentBossCount > 0)
        {
            bossTable.UpdateCell = new TableView.UpdateCellDelegate(initBossItem);
            bossTable.Reload();
        }
    }

    /// <summary>
    /// Fills one cell from the boss at the same index in FightUIControll's list; the level label's
    /// current text serves as the format string, so it must hold a {0} placeholder.
    /// </summary>
    private void initBossItem(int index)
    {
        GameObject monsters = GetGameObjectByName("BossList");
        TableView bossTable = monsters.GetComponent<TableView>();
        Transform cell = bossTable.getCellAtIndex(index);
        List<BossData> datalist = FightUIControll.getInstance().GetBossList();
        DataMonster monsterData = new DataMonster(datalist[index].id);

        Transform bosslevel = cell.FindChild("Boss1Level");
        UILabel bosslevelCom = bosslevel.GetComponent<UILabel>();
        bosslevelCom.text = String.Format(bosslevelCom.text, datalist[index].level);

        Transform boss = cell.FindChild("Boss1Icon");
        UISprite bossSprite = boss.GetComponent<UISprite>();
        // The icon sprite name is card followed by the monster's ImageId.
        bossSprite.spriteName = "card" + monsterData.ImageId;
    }

    //记录每日任务
    private void SaveDailytask()
    {

        //记录无尽模式最高分数
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessScore", GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore);
        //记录无尽模式距离
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessDistance", GameAttribute.Distance);
        //记录挑战无尽次数
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessCount", 1);
        //总金币
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_coin", GameAttribute.gameAttribute.Coin);
        //怪物次数
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_monsterNum", GameAttribute.gameAttribute.MonsterNum);
        //boss次数
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_bossNum", GameAttribute.gameAttribute.BossNum);
        // Totals, distance, coins and kill counts are passed as values, while the endless count
        // and the no-harm count pass 1 per settlement, the latter only when isIntact is set.
        if (GameAttribute.gameAttribute.isIntact)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_noharmStageNum", 1);
        }

        //记成就
        int id = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_MonsterNum")[0]);
        // Each achievement id is looked up by type name, then credited with this run's monster or
        // boss count.
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", id, GameAttribute.gameAttribute.MonsterNum);

        id = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_BossNum")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", id, GameAttribute.gameAttribute.BossNum);
    }
}
