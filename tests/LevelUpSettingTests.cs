// Role level-up and skills (CharacterLevelUp/ui_CharacterLevelUp) and the settings screen (setting/ui_setting),
// opened from the home screen as a player does.
using GameServer;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class LevelUpSettingTests
{
    /// <summary>The newest active object of the name (unlike GameObject.Find, which gives the first one made): the
    /// level-up and settings screens' names are plain ("LevelUp", "Label_info", "Button_close"), so this file's
    /// Click and Text look them up this way.</summary>
    static GameObject Find(string name)
    {
        GameObject best = null;
        foreach (GameObject go in Engine.AllObjects())
            if (go.activeInHierarchy && go.name == name && (best == null || go.GetInstanceID() > best.GetInstanceID())) best = go;
        return best;
    }

    static void Click(string name)
    {
        GameObject go = Find(name);
        Assert.True(go != null, "no " + name);
        // UICamera.Click returns false when the object takes no touch, for example when it is
        // covered; the failure message names the object. Two frames then run so the screen can
        // react.
        Assert.True(UICamera.Click(go), name + " takes no touch");
        Engine.RunFrames(2);
    }

    static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

    /// <summary>Home with the given coins, then the level-up screen through Button_levelup.</summary>
    static GameObject OpenLevelUp(int coins)
    {
        GameHost.BootToHome();
        // Coins are written straight into the player table, before the screen opens, so the screen
        // reads this amount.
        Player()["m_Coin"] = coins;
        Click("Button_levelup");
        GameObject ui = GameObject.Find("ui_CharacterLevelUp");
        Assert.NotNull(ui);
        return ui;
    }

    [Fact]
    public void LevelUpFromHomeShowsNextRowAndTakesTheCost()
    {
        // Level 1 with 1000 coins costs 100 to level up. That leaves 900 and raises attack from 10
        // to 12 and life from 100 to 120; the next level costs 200.
        OpenLevelUp(1000);
        Assert.Equal("Lv1", Text("CurrentLevel"));
        Assert.Equal("10", Text("CurrentAttack"));
        Assert.Equal("100", Text("CurrentLife"));
        Assert.Equal("100", Text("LevelUpMoney"));

        Click("LevelUp");

        // The level is held in the role id: 10000 is Lv1 and 10001 is Lv2. The tests further down
        // reach Lv5 at 10004.
        Assert.Equal(10001, Util.Int(Player()["m_CurRoleId"]));
        Assert.Equal(900, Coins());
        Assert.Equal("Lv2", Text("CurrentLevel"));
        Assert.Equal("12", Text("CurrentAttack"));
        Assert.Equal("120", Text("CurrentLife"));
        Assert.Equal("Lv3", Text("NextLevel"));
        Assert.Equal("200", Text("LevelUpMoney"));
        // The daily-task counter for role level-ups goes up by one per level-up.
        Assert.Equal(1, Util.Int(LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_roleLevelUpCount")[0]));
    }

    [Fact]
    public void LevelUpClicksWaitForTheTipAndTooFewCoinsOpenBuyCoinTip()
    {
        // The costs run 100, 200, 300. With 300 coins, the second paid click spends the last 200
        // and the third cannot pay. The 130 frames between clicks let each tip expire.
        OpenLevelUp(300);
        Click("LevelUp");
        Click("LevelUp");                       // within the 2 s tip: ignored
        Assert.Equal(10001, Util.Int(Player()["m_CurRoleId"]));
        Engine.RunFrames(130);
        Click("LevelUp");                       // 200 of 200 left
        Assert.Equal(10002, Util.Int(Player()["m_CurRoleId"]));
        Assert.Equal(0, Coins());
        Engine.RunFrames(130);
        Click("LevelUp");                       // 300 needed
        Assert.NotNull(GameObject.Find("ui_BuyCoinTip"));
        Assert.Equal(10002, Util.Int(Player()["m_CurRoleId"]));
    }

    [Fact]
    public void LastLevelUpShowsMaxStateAndReachesTheLevelAchievement()
    {
        OpenLevelUp(1000);
        // Four level-ups cost 100 + 200 + 300 + 400 = 1000, which ends at Lv5 (10004) with 0
        // coins. Each level adds 2 attack and 20 life, which gives 18 and 180.
        for (int i = 0; i < 4; i++) { Click("LevelUp"); Engine.RunFrames(130); }
        Assert.Equal(10004, Util.Int(Player()["m_CurRoleId"]));
        Assert.Equal(0, Coins());
        // At the top level both level-up buttons are gone and only the max marker shows.
        Assert.Null(Find("LevelUp"));
        Assert.Null(Find("MaxLevelUp"));
        Assert.NotNull(Find("LevelMax"));
        Assert.Equal("Lv5", Text("CurrentLevel"));
        Assert.Equal("18", Text("CurrentAttack"));
        Assert.Equal("180", Text("CurrentLife"));
        // Row 1 of the achievement list holds the highest role level reached, now 5.
        LuaTable row = (LuaTable)((LuaTable)Table("localdata/localachievementdata", "LocalAchievementData")["m_achieves"])[1];
        Assert.Equal(5, Util.Int(row["m_value"]));
    }

    [Fact]
    public void MaxLevelUpUnpaidChangesNothing()
    {
        // Without payment nothing changes: the id stays 10000, the level stays Lv1, and the paid
        // max button is still there.
        OpenLevelUp(0);
        Assert.Equal("6元", Text("MaxUpMoney"));
        Click("MaxLevelUp");
        Engine.RunFrames(60);
        Assert.Equal("付费失败", Text("Label_info"));
        Assert.Equal(10000, Util.Int(Player()["m_CurRoleId"]));
        Assert.Equal("Lv1", Text("CurrentLevel"));
        Assert.NotNull(Find("MaxLevelUp"));
    }

    [Fact]
    public void SkillUpgradeShowsTheNewLevelUntilMax()
    {
        // With 2000 coins, skill 1 costs 500 and then 1000, leaving 1500 and then 500. At Lv3 its
        // button goes after one frame. The skill id also encodes the level: 20002 is Lv3.
        OpenLevelUp(2000);
        Assert.Equal("[20ff02]火球[-][ffff00]Lv1", Text("Skill1Name"));
        Click("Skill1LevelUp");
        Assert.Equal("[20ff02]火球[-][ffff00]Lv2", Text("Skill1Name"));
        // After the upgrade, the price label shows the next step's cost.
        Assert.Equal("1000", Text("upgrade1Money"));
        Assert.Equal(1500, Coins());
        Click("Skill1LevelUp");
        Assert.Equal("[20ff02]火球[-][ffff00]Lv3", Text("Skill1Name"));
        Assert.Equal(500, Coins());
        Engine.RunFrames(1);
        Assert.Null(Find("Skill1LevelUp"));
        LuaTable cur = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
        Assert.Equal(20002, Util.Int(cur["m_Skill1"]));
        // Skill 2's first upgrade spends the remaining 500. The next one needs 1000, so it opens
        // the buy-coin tip.
        Click("Skill2LevelUp");                 // 500 of 500
        Assert.Equal("[20ff02]金币加成[-][ffff00]Lv2", Text("Skill2Name"));
        Click("Skill2LevelUp");                 // 1000 needed, 0 left
        Assert.NotNull(GameObject.Find("ui_BuyCoinTip"));
    }

    [Fact]
    public void HpBonusItemRaisesTheShownLife()
    {
        GameHost.BootToHome();
        // The item is added twice.
        LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70033, 2);
        Click("Button_levelup");
        Assert.Equal("120", Text("CurrentLife"));    // 100 x (1 + 10% x 2)
        // The next level's base life is 120, and 120 × 1.2 = 144.
        Assert.Equal("144", Text("NextLife"));
    }

    [Fact]
    public void UnconfirmedBillButtonOnlyWithABillAndNeedsNetwork()
    {
        GameHost.BootToHome();
        Click("Button_setting");
        // Without a stored bill the settings screen has no bill button.
        Assert.Null(Find("Button_dingdan"));
        Click("Button_more");
        // The "more" button is counted on Device.MoreGameCount.
        Assert.Equal(1, Device.MoreGameCount);
        Click("Button_close");

        // The bill is stored with pay id 9, bill id B100 and the current time in seconds as a
        // string.
        long now = DateManager.getInstance().getTotalSeconds();
        LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.addBill", 9, "B100", now.ToString());
        Click("Button_setting");
        Assert.NotNull(Find("Button_dingdan"));
        Click("Button_dingdan");                // offline: a tip, the bill stays
        Assert.Equal("没有网络，请打开网络后重试", Text("Label_info"));
        // While offline the bill count stays 1 and the role is not changed.
        Assert.Equal(1, Util.Int(LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.getBillCount")[0]));
        Assert.Equal(10000, Util.Int(Player()["m_CurRoleId"]));
    }

    [Fact]
    public void UnconfirmedBillIsConfirmedByTheServerAndRewarded()
    {
        GameHost.BootToHome();
        Server server = StartServer();
        try
        {
            // a bill the server gave out for the one-click max offer (pay id 9, drop 309: 100 coins) whose result never came
            byte[] reply = server.Answer(LuaManager.getProtoId("ReqBill"), LuaManager.getLuaSendData("ReqBill", 9, 1, 600, 1, 0));
            // The reply is decoded under the same message name to read bill_id. PayBillForTest
            // then marks that bill paid, so the later confirm succeeds.
            string bill = LuaManager.getLuaReceiveData("ReqBill", reply)["bill_id"].ToString();
            server.PayBillForTest(bill);
            LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.addBill", 9, bill, DateManager.getInstance().getTotalSeconds().ToString());
            Player()["m_Coin"] = 0;
            Device.NetworkAvailable = true;
            Click("Button_setting");
            Click("Button_dingdan");
            // RunUntil waits for the bill list to become empty. The two extra frames let the
            // settings screen refresh.
            RunUntil(() => Util.Int(LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.getBillCount")[0]) == 0);
            Engine.RunFrames(2);
            Assert.Equal(0, Util.Int(LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.getBillCount")[0]));
            // Coins go from 0 to 100, which is drop 309's amount, and the confirmed bill takes its
            // button with it.
            Assert.Equal(100, Coins());
            Assert.Null(Find("Button_dingdan"));
        }
        finally { StopServer(server); }
    }
}
