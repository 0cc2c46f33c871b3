// Daily sign-in, daily tasks with the chest, achievements and the reward popups, from the home screen: the
// screens' claims through clicks, and the rewards landing in the Lua save modules (coins on home's label,
// items in LocalItemList, roles in LocalRoleList).
using System;
using System.Reflection;
using GameServer;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;

public class SignTaskTests
{
    /// <summary>The HTTP time stand-in answering utc at the host DateManager names; no request left from an earlier boot.</summary>
    sealed class TimeSource : IDisposable
    {
        readonly TimeServer m_server;
        readonly string m_host;
        public DateTime Utc;

        public TimeSource(DateTime utc)
        {
            Utc = utc;
            ServerConfig c = ServerConfig.Read(GameHost.Root);
            m_server = TimeServer.Start(new Uri(c.TimeUrl).Host, 0);
            m_server.Now = () => Utc;
            m_host = c.TimeHost;
            WWW.HostMap[m_host] = m_server.Host + ":" + m_server.Port;
            typeof(DateManager).GetField("m_netcallback", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            WWW.HostMap.Remove(m_host);
            m_server.Stop();
        }
    }

    static LuaTable Table(string file, string name) { return LuaManager.Instance[file].getTable(name); }
    static LuaTable Player() { return Table("localdata/localplayerinfo", "LocalPlayerInfo"); }
    static int Coin() { return Util.Int(Player()["m_Coin"]); }
    static int HomeCoin() { return int.Parse(GameObject.Find("ui_home/Anchor_top/Sprite_bg/Label_jinbi").GetComponent<UILabel>().text); }
    static int Items(int id) { return Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", id)[0]); }
    static int GuideIndex() { return Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]); }
    static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    /// <summary>A tap as the example's click: false when the object is missing or takes no touch now.</summary>
    static bool Click(string path)
    {
        GameObject g = GameObject.Find(path);
        bool ok = g != null && UICamera.Click(g);
        Engine.RunFrames(2);
        return ok;
    }

    /// <summary>The item reward popup's close, which takes a touch only after its first second.</summary>
    static void CloseItemReward()
    {
        Assert.False(Click("ui_daojureward/Anchor_center/Button_close"));
        Engine.RunFrames(60);
        Assert.True(Click("ui_daojureward/Anchor_center/Button_close"));
        Assert.Null(GameObject.Find("ui_daojureward"));
    }

    /// <summary>Home as a new process reaches it: no observers or screen stack left from an earlier boot of the run.</summary>
    static GameObject BootToHome(bool keepData = false)
    {
        UNotificationCenter.sharedNotificationCenter().purgeNotificationCenter();
        UIController.clear();
        return GameHost.BootToHome(keepData);
    }

    /// <summary>Frames with a little real time between them, until the time source has answered (home then checks the day).</summary>
    static void UntilTimeKnown()
    {
        for (int i = 0; i < 3000 && UIHome.SignState != 1; i++) { Engine.Frame(1f / 60f); System.Threading.Thread.Sleep(2); }
        Assert.Equal(1, UIHome.SignState);
        Engine.RunFrames(2);
    }

    const string TaskCell = "ui_task/Anchor_center/list_task/Grid/item{0}/Sprite/";

    [Fact]
    public void NewDaySignInPaysTheDayAndHomeShowsIt()
    {
        DateTime day1 = new DateTime(2030, 5, 6, 4, 0, 0, DateTimeKind.Utc);
        using (TimeSource time = new TimeSource(day1))
        {
            BootToHome();
            UntilTimeKnown();
            Assert.Equal(1, GameObject.Find("ui_sign").GetComponent<UISign>().daycount);
            Assert.Equal("x500", Text("ui_sign/Anchor_center/Sprite_bg2/Sprite_item1/Label_count"));
            int coin = HomeCoin();
            Assert.True(Click("ui_sign/Anchor_center/Button_sign"));
            Assert.Null(GameObject.Find("ui_sign"));
            Assert.Equal("x500", Text("ui_daojureward/Anchor_center/Node_reward/Sprite0/Label_count"));
            Assert.Equal(coin + 500, HomeCoin());
            Assert.Equal(1, Util.Int(Player()["m_signId"]));
            Assert.Equal(3, GuideIndex());
            CloseItemReward();

            // the same day again: no prompt; the next day: day 2 pays two potions into the item list
            BootToHome(true);
            UntilTimeKnown();
            Assert.Null(GameObject.Find("ui_sign"));
            time.Utc = day1.AddDays(1);
            BootToHome(true);
            UntilTimeKnown();
            Assert.Equal(2, GameObject.Find("ui_sign").GetComponent<UISign>().daycount);
            Assert.True(Click("ui_sign/Anchor_center/Button_sign"));
            Assert.Equal(2, Items(70006));
            Assert.Equal(2, Util.Int(Player()["m_signId"]));
            Assert.Equal(3, GuideIndex());
        }
    }

    [Fact]
    public void FinishedTasksPayOnceAndTheThirdClaimOpensTheChest()
    {
        BootToHome();
        Assert.True(Click("ui_home/root1/Anchor_right/Button_renwu"));
        Assert.False(Click(string.Format(TaskCell, 0) + "Button"));
        Assert.Equal("进行中", Text(string.Format(TaskCell, 0) + "Label_ing"));
        Assert.True(Click("ui_task/Anchor_center/Button_close"));

        // play finishes every stage-1 task (counters through the game's daily-task call)
        foreach (string k in new[] { "m_coin", "m_monsterNum", "m_stagePassNum", "m_sprintCount" })
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", k, 1000);
        Assert.True(Click("ui_home/root1/Anchor_right/Button_renwu"));
        LuaTable values = (LuaTable)Table("localdata/localtaskdata", "LocalTaskData")["m_values"];
        for (int i = 0; i < 3; i++)
        {
            int coin = Coin(), potions = Items(70006);
            int reward = new DataMission(Util.Int(((LuaTable)values[i + 1])["Id"])).RewardId;
            DataDrops drops = new DataDrops(reward);
            Assert.True(Click(string.Format(TaskCell, i) + "Button"));
            Assert.False(Click(string.Format(TaskCell, i) + "Button"));
            foreach (DataDrop d in drops.Items)
                if (d.Id == 70000) Assert.Equal(coin + d.Number, Coin());
                else if (d.Id == 70006) Assert.Equal(potions + d.Number, Items(70006));
            CloseItemReward();
            if (i < 2)
            {
                Assert.Null(GameObject.Find("ui_baoxiang"));
                Assert.Equal("已完成", Text(string.Format(TaskCell, i) + "Label_ing"));
            }
        }

        // the chest: one drop, then the next task stage with fresh counters
        Assert.NotNull(GameObject.Find("ui_baoxiang"));
        LuaTable task = Table("localdata/localtaskdata", "LocalTaskData");
        Assert.Equal(2, Util.Int(task["m_stage"]));
        Assert.Equal(0, Util.Int(task["m_taskcount"]));
        Assert.True(Click("ui_baoxiang/Anchor_center/Button"));
        Assert.Null(GameObject.Find("ui_baoxiang"));
        Assert.Single(UIRewardLayer.data_daoju);
        CloseItemReward();
        Assert.Equal("进行中", Text(string.Format(TaskCell, 0) + "Label_ing"));
        Assert.Equal(0, Util.Int(LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.getValue", "m_coin")[0]));
    }

    [Fact]
    public void AchievementTierPaysAndTheNextTierShows()
    {
        // home's first entry counts the starting hero's level: tier 101 "英雄升级1次" is reached
        BootToHome();
        Assert.True(Click("ui_home/root1/Anchor_right/Button_renwu"));
        Assert.True(Click("ui_task/Anchor_center/Button_achievement"));
        Assert.Null(GameObject.Find("ui_task"));
        UIAchievement screen = GameObject.Find("ui_achievement").GetComponent<UIAchievement>();
        Assert.Equal(1, screen.getHongbiaoNum());
        const string cell = "ui_achievement/Anchor_center/list_achievement/Grid/item0/Sprite/";
        Assert.Equal("1/1", Text(cell + "Progress Bar/Label_pro"));
        int coin = Coin();
        Assert.True(Click(cell + "Button"));
        Assert.Equal(coin + 500, Coin());
        Assert.Equal(102, Util.Int(((LuaTable)((LuaTable)Table("localdata/localachievementdata", "LocalAchievementData")["m_achieves"])[1])["m_id"]));
        CloseItemReward();
        Assert.Equal("1/5", Text(cell + "Progress Bar/Label_pro"));
        Assert.Equal("进行中", Text(cell + "Label_ing"));
        Assert.False(Click(cell + "Button"));
        Assert.Equal(0, screen.getHongbiaoNum());
    }

    [Fact]
    public void RewardedRoleIsAddedOrRaisesTheOwnedRole()
    {
        BootToHome();
        // a new type: added at level 1 and shown on the role popup, which has no item screen after it
        UIRewardLayer.getReward(602);
        Engine.RunFrames(2);
        Assert.NotNull(GameObject.Find("ui_rolereward"));
        LuaTable roles = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getRoles")[0];
        Assert.Equal(2, roles.Count);
        Assert.Equal(10020, Util.Int(((LuaTable)roles[2])["m_ObjectId"]));
        Engine.RunFrames(60);
        Assert.True(Click("ui_rolereward/Anchor_center/Button_close"));
        Assert.Null(GameObject.Find("ui_rolereward"));
        Assert.Null(GameObject.Find("ui_daojureward"));

        // the same type again: no second copy, the owned role goes to its top level
        UIRewardLayer.getReward(602);
        Assert.Equal(2, Util.Int(LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCount")[0]));
        Assert.Equal(10024, Util.Int(((LuaTable)roles[2])["m_ObjectId"]));
    }

    [Fact]
    public void RewardsPostedFromLuaAreGrantedAndNumbersAreNot()
    {
        BootToHome();
        LuaScriptMgr mgr = LuaManager.Instance.getMgr();
        mgr.DoString("UNotificationCenter.sharedNotificationCenter():postNotification('Msg_GetReward', { { id = 70006, num = 3 }, { id = 70000, num = 40 } })");
        Engine.RunFrames(2);
        Assert.Equal(3, Items(70006));
        Assert.Equal(2, UIRewardLayer.data_daoju.Count);
        CloseItemReward();

        int coin = Coin();
        mgr.DoString("UNotificationCenter.sharedNotificationCenter():postNotification('Msg_GetReward', 201)");
        Engine.RunFrames(2);
        Assert.Equal(coin, Coin());
        Assert.Null(GameObject.Find("ui_daojureward"));
    }
}
