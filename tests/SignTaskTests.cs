// Daily tasks with the chest, achievements and the reward popups, from the home screen: the
// screens' claims through clicks, and the rewards landing in the Lua save modules (coins,
// items in LocalItemList, roles in LocalRoleList).
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class SignTaskTests
{
    /// <summary>The item reward popup's close, which takes a touch only after its first second.</summary>
    static void CloseItemReward()
    {
        Assert.False(TryClick("ui_daojureward/Anchor_center/Button_close"));
        Engine.RunFrames(60);
        Assert.True(TryClick("ui_daojureward/Anchor_center/Button_close"));
        Assert.Null(GameObject.Find("ui_daojureward"));
    }

    const string TaskCell = "ui_task/Anchor_center/list_task/Grid/item{0}/Sprite/";

    [Fact]
    public void FinishedTasksPayOnceAndTheThirdClaimOpensTheChest()
    {
        GameHost.BootToHome();
        Assert.True(TryClick("ui_home/root1/Anchor_right/Button_renwu"));
        Assert.False(TryClick(string.Format(TaskCell, 0) + "Button"));
        Assert.Equal("进行中", Text(string.Format(TaskCell, 0) + "Label_ing"));
        Assert.True(TryClick("ui_task/Anchor_center/Button_close"));

        // play finishes every stage-1 task (counters through the game's daily-task call)
        foreach (string k in new[] { "m_coin", "m_monsterNum", "m_stagePassNum", "m_sprintCount" })
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", k, 1000);
        Assert.True(TryClick("ui_home/root1/Anchor_right/Button_renwu"));
        LuaTable values = (LuaTable)Table("localdata/localtaskdata", "LocalTaskData")["m_values"];
        for (int i = 0; i < 3; i++)
        {
            int coin = Coins(), potions = ItemNum(70006);
            int reward = new DataMission(Util.Int(((LuaTable)values[i + 1])["Id"])).RewardId;
            DataDrops drops = new DataDrops(reward);
            Assert.True(TryClick(string.Format(TaskCell, i) + "Button"));
            Assert.False(TryClick(string.Format(TaskCell, i) + "Button"));
            foreach (DataDrop d in drops.Items)
                if (d.Id == 70000) Assert.Equal(coin + d.Number, Coins());
                else if (d.Id == 70006) Assert.Equal(potions + d.Number, ItemNum(70006));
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
        Assert.True(TryClick("ui_baoxiang/Anchor_center/Button"));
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
        GameHost.BootToHome();
        Assert.True(TryClick("ui_home/root1/Anchor_right/Button_renwu"));
        Assert.True(TryClick("ui_task/Anchor_center/Button_achievement"));
        Assert.Null(GameObject.Find("ui_task"));
        UIAchievement screen = GameObject.Find("ui_achievement").GetComponent<UIAchievement>();
        Assert.Equal(1, screen.getHongbiaoNum());
        const string cell = "ui_achievement/Anchor_center/list_achievement/Grid/item0/Sprite/";
        Assert.Equal("1/1", Text(cell + "Progress Bar/Label_pro"));
        int coin = Coins();
        Assert.True(TryClick(cell + "Button"));
        Assert.Equal(coin + 500, Coins());
        Assert.Equal(102, Util.Int(((LuaTable)((LuaTable)Table("localdata/localachievementdata", "LocalAchievementData")["m_achieves"])[1])["m_id"]));
        CloseItemReward();
        Assert.Equal("1/5", Text(cell + "Progress Bar/Label_pro"));
        Assert.Equal("进行中", Text(cell + "Label_ing"));
        Assert.False(TryClick(cell + "Button"));
        Assert.Equal(0, screen.getHongbiaoNum());
    }

    [Fact]
    public void RewardedRoleIsAddedOrRaisesTheOwnedRole()
    {
        GameHost.BootToHome();
        // a new type: added at level 1 and shown on the role popup, which has no item screen after it
        UIRewardLayer.getReward(602);
        Engine.RunFrames(2);
        Assert.NotNull(GameObject.Find("ui_rolereward"));
        LuaTable roles = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getRoles")[0];
        Assert.Equal(2, roles.Count);
        Assert.Equal(10020, Util.Int(((LuaTable)roles[2])["m_ObjectId"]));
        Engine.RunFrames(60);
        Assert.True(TryClick("ui_rolereward/Anchor_center/Button_close"));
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
        GameHost.BootToHome();
        LuaScriptMgr mgr = LuaManager.Instance.getMgr();
        mgr.DoString("UNotificationCenter.sharedNotificationCenter():postNotification('Msg_GetReward', { { id = 70006, num = 3 }, { id = 70000, num = 40 } })");
        Engine.RunFrames(2);
        Assert.Equal(3, ItemNum(70006));
        Assert.Equal(2, UIRewardLayer.data_daoju.Count);
        CloseItemReward();

        int coin = Coins();
        mgr.DoString("UNotificationCenter.sharedNotificationCenter():postNotification('Msg_GetReward', 201)");
        Engine.RunFrames(2);
        Assert.Equal(coin, Coins());
        Assert.Null(GameObject.Find("ui_daojureward"));
    }
}
