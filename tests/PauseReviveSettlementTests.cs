// The end of a run: the pause panel over the fight screen and its 3-2-1 resume, death into the revive
// offer (diamonds, the baton, its countdown, giving up), the stage won at the home with its stars and rewards, the
// stage lost, and the endless result with the best score.
using System;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class PauseReviveSettlementTests
{
    /// <summary>
    /// Dt is one frame at 60 frames per second and is passed to Engine.Frame.
    /// </summary>
    const float Dt = 1f / 60f;

    /// <summary>StartRun (with the given setup), then the camera intro played through; the runner.</summary>
    static playerControl StartRunPastIntro(int stageId, Action setup = null)
    {
        StartRun(stageId, setup);
        RunIntro();
        return playerControl.instance;
    }

    /// <summary>
    /// Saved reads an integer field of the player's saved table.
    /// </summary>
    static int Saved(string field)
    {
        return Util.Int(Player()[field]);
    }

    /// <summary>HP to zero as a deadly obstacle leaves it (Item: CurRoleHP, Msg_SubHp): the runner's death clip
    /// ends in Msg_GameOver, which opens the revive offer.</summary>
    static Revive Die()
    {
        GameAttribute.gameAttribute.CurRoleHP = 0;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
        // The wait allows up to 300 frames for the offer to appear. One more frame then runs
        // before its component is returned.
        GameObject revive = WaitFor("ui_Revive", 300);
        Engine.Frame(Dt);
        return revive.GetComponent<Revive>();
    }

    /// <summary>The stage's end piece's home (宅博士家) a few units ahead of the runner, with nothing else of the
    /// track near it: its back door is left about a second later.</summary>
    static void PlaceHome(playerControl player)
    {
        // Every item within 20 units is destroyed so that nothing else on the track can act first.
        // The home is placed 8 units ahead along the runner's forward direction, facing the same
        // way.
        foreach (Item other in UnityEngine.Object.FindObjectsOfType(typeof(Item)))
            if (Vector3.Distance(other.transform.position, player.transform.position) < 20) UnityEngine.Object.Destroy(other.gameObject);
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/buildings/building_81000"), player.transform.position + player.transform.forward * 8, player.transform.rotation);
    }

    static int LuaInt(string module, string function, params object[] args)
    {
        return Util.Int(LuaManager.callFunction(module, function, args)[0]);
    }

    /// <summary>The stage's ld_stage row with the given mission ids (stagemission_id1..3, columns 8-10): the table
    /// made again from its rows by the game's CreateXlsTable and registered as the data module is at load.</summary>
    static void SetStageMissions(int stageId, int mission1, int mission2, int mission3)
    {
        // The odd entries of getKeysInfo are the column names. Every row is copied, and only the
        // row whose first column is the stage id gets new columns 8 to 10. This must run before
        // the stage reads its missions, which is why the tests pass it as StartRun's setup.
        LuaManager.Instance.getMgr().DoString(
            "local cols, rows, keys = {}, {}, { LuaData_stage.getKeysInfo() } " +
            "for i = 1, #keys, 2 do cols[#cols + 1] = keys[i] end " +
            "for i = 1, LuaData_stage.getValuesCount() do " +
            "  local row = { LuaData_stage.getValueByIndex(i) } " +
            "  if row[1] == " + stageId + " then row[8], row[9], row[10] = " + mission1 + ", " + mission2 + ", " + mission3 + " end " +
            "  rows[i] = row " +
            "end " +
            "LuaData_stage = CreateXlsTable(cols, rows) " +
            "RegisterLuaData('xlsdata/ld_stage', { LuaData_stage = LuaData_stage })");
    }

    [Fact]
    public void PauseStopsTheRunShowsTheMissionsAndContinueCountsDown()
    {
        playerControl player = StartRunPastIntro(150000);
        Engine.RunFrames(30);
        // The speed is recorded here so the test can check it is restored after the countdown.
        int speed = GameAttribute.gameAttribute.moveSpeed;
        Assert.True(TryClick("PauseButton", 0));
        Engine.Frame(Dt);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("收集100个金币", Text("Mission1Name"));
        // Mission 1 shows the coins collected against 100, and mission 3 shows 0 of 1.
        Assert.Equal(FightUIControll.m_instance.Coin + "/100", Text("missionPercent1"));
        Assert.Equal("0/1", Text("missionPercent3"));
        float z = player.transform.position.z;
        Engine.RunFrames(30);
        // While paused, the runner does not move over 30 frames.
        Assert.Equal(z, player.transform.position.z);

        // the panel goes and the fight screen counts 3-2-1 while time stays stopped, then the run goes on
        Assert.True(TryClick("ButtonContinue", 0));
        Engine.Frame(Dt);
        Assert.Null(GameObject.Find("ui_PauseGame"));
        UISprite count = GameObject.Find("PauseTime").GetComponent<UISprite>();
        Engine.RunFrames(30);
        // 30 frames into the countdown it shows 2, and the runner is still in place.
        Assert.Equal("battle_num2", count.spriteName);
        Assert.Equal(z, player.transform.position.z);
        // Up to 120 frames run, stopping as soon as time restarts.
        for (int i = 0; i < 120 && Time.timeScale == 0; i++) Engine.Frame(Dt);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(FightUIControll.m_isGamePaused);
        Assert.False(count.gameObject.activeSelf);
        Assert.Equal(speed, GameAttribute.gameAttribute.moveSpeed);
        Engine.RunFrames(10);
        Assert.True(player.transform.position.z > z);
    }

    [Fact]
    public void HomeFromThePauseAsksFirstThenLeavesTheRun()
    {
        StartRunPastIntro(150000);
        TryClick("PauseButton", 0);
        Engine.Frame(Dt);
        Assert.True(TryClick("ButtonHome", 0));
        // Leaving from the pause asks first. Cancel closes only the box, keeping the pause panel
        // and time stopped. Submit loads home, resets timeScale to 1 and clears the paused flag.
        Assert.Equal("还未记录分数，是否返回主界面？", Text("Label_info"));
        Assert.True(TryClick("Button_cancel", 0));
        Engine.Frame(Dt);
        Assert.Null(GameObject.Find("ui_messagebox"));
        Assert.NotNull(GameObject.Find("ui_PauseGame"));
        Assert.Equal(0f, Time.timeScale);

        TryClick("ButtonHome", 0);
        Assert.True(TryClick("Button_submit", 0));
        WaitFor("ui_home", 300);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(FightUIControll.m_isGamePaused);
    }

    [Fact]
    public void TheBackButtonStopsTheRunAndCancellingItWhilePausedKeepsThePause()
    {
        StartRunPastIntro(150000);
        // Escape stops time and raises the device message box. The answer "1" dismisses it, and
        // without a pause time restarts.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame(Dt);
        Assert.Equal(0f, Time.timeScale);
        Device.AnswerMessageBox("1");
        Engine.Frame(Dt);
        Assert.Equal(1f, Time.timeScale);

        TryClick("PauseButton", 0);
        Engine.Frame(Dt);
        Input.PressKey(KeyCode.Escape);
        Engine.Frame(Dt);
        Device.AnswerMessageBox("1");
        Engine.Frame(Dt);
        // When the pause panel was already open, the same answer leaves time stopped and the panel
        // in place.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(GameObject.Find("ui_PauseGame"));
    }

    [Fact]
    public void DeathOffersARevivalThatDiamondsBuyWithFullHp()
    {
        playerControl player = StartRunPastIntro(150000);
        int diamonds = Saved("m_Diamond");
        Die();
        // The offer stops the runner. It shows the run's coins, a cost of 10 diamonds and the
        // balance.
        Assert.Equal(0, GameAttribute.gameAttribute.moveSpeed);
        Assert.Equal("x" + FightUIControll.m_instance.Coin, Text("Trophy1Num"));
        Assert.Equal("x10", Text("CostNum"));
        Assert.Equal("( 剩余钻石：" + diamonds + " )", Text("LeftNum"));

        Assert.True(TryClick("ButtonRevive", 0));
        Engine.Frame(Dt);
        Assert.Null(GameObject.Find("ui_Revive"));
        // Reviving spends the 10 diamonds and refills HP and the HP bar. The same runner moves
        // more than 5 units within 30 frames.
        Assert.Equal(diamonds - 10, Saved("m_Diamond"));
        Assert.Equal(GameAttribute.gameAttribute.MaxRoleHp, GameAttribute.gameAttribute.CurRoleHP);
        Assert.Equal(1f, FightUIControll.m_instance.hpSlider.value);
        float z = player.transform.position.z;
        Engine.RunFrames(30);
        Assert.True(player.transform.position.z > z + 5);
        Assert.Same(player, playerControl.instance);

        // each revival costs 5 more
        Die();
        // The second revival costs 10 + 5 = 15.
        Assert.Equal("x15", Text("CostNum"));
    }

    [Fact]
    public void ABatonSwapsInAnotherRole()
    {
        StartRunPastIntro(150000, () =>
        {
            // Setup adds role 10010 and one baton, 70028. With a baton in hand, the offer is paid
            // with the baton at a cost of 1 instead of diamonds.
            LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", 10010, true);
            LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70028, 1);
        });
        playerControl old = playerControl.instance;
        int diamonds = Saved("m_Diamond");
        Revive revive = Die();
        Assert.Equal("金色接力棒", revive.m_ReviveLabel.GetComponent<UILabel>().text);
        Assert.Equal("x1", Text("CostNum"));
        Assert.Equal("( 剩余接力棒：1 )", Text("LeftNum"));

        Assert.True(TryClick("ButtonRevive", 0));
        Engine.RunFrames(2);
        Assert.Null(GameObject.Find("ui_Revive"));
        Assert.Equal(0, ItemNum(70028));
        Assert.Equal(diamonds, Saved("m_Diamond"));
        playerControl player = playerControl.instance;
        // Unity's == treats a destroyed object as null, which Assert.Null would not see, so the
        // old runner must be gone.
        Assert.True(old == null);
        Assert.Same(player, FightUIControll.m_instance.player);
        // The baton's role becomes the saved current role and starts with full HP.
        Assert.Equal(10010, Saved("m_CurRoleId"));
        Assert.True(GameAttribute.gameAttribute.CurRoleHP > 0);
        Assert.Equal(GameAttribute.gameAttribute.MaxRoleHp, GameAttribute.gameAttribute.CurRoleHP);
        float z = player.transform.position.z;
        Engine.RunFrames(30);
        Assert.True(player.transform.position.z > z + 5);
    }

    [Fact]
    public void GivingUpLosesTheStageAndLeadsBackToTheStageMap()
    {
        StartRunPastIntro(150000);
        Engine.RunFrames(60);
        Die();
        Assert.True(TryClick("ButtonClose", 0));
        Engine.Frame(Dt);
        Assert.Null(GameObject.Find("ui_Revive"));
        Assert.NotNull(GameObject.Find("ui_SettlementLost"));
        // The lost screen shows RunScore plus OtherScore as its score.
        Assert.Equal((GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore).ToString(), Text("Integral"));
        // coins not yet taken home are lost with the run
        Assert.Equal("0", Text("Coin"));

        Assert.True(TryClick("ButtonContinue", 0));
        // Continue leads to the stage map within 300 frames.
        WaitFor("ui_stage", 300);
    }

    [Fact]
    public void TheRevivalCountdownRunningOutLosesTheStage()
    {
        StartRunPastIntro(150000);
        Revive revive = Die();
        Engine.RunFrames(250);
        // After 250 frames the cover's fill sits near half, and the offer is still open.
        Assert.InRange(revive.m_cover.fillAmount, 0.4f, 0.6f);
        Assert.NotNull(GameObject.Find("ui_Revive"));
        WaitFor("ui_SettlementLost", 300);
        Assert.Null(GameObject.Find("ui_Revive"));
        // When the countdown runs out, the lost screen opens and HP stays 0.
        Assert.Equal(0f, GameAttribute.gameAttribute.CurRoleHP);
    }

    [Fact]
    public void ShortOfDiamondsTheRevivalOffersThePayScreenAndTheCountdownGoesOn()
    {
        // The balance is lowered by far more than it holds, and it is shown as 0.
        StartRunPastIntro(150000, () => LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -100000));
        Die();
        Assert.Equal("( 剩余钻石：0 )", Text("LeftNum"));
        Assert.True(TryClick("ButtonRevive", 0));
        // Submitting the box opens the pay screen. Closing that screen returns to the still-open
        // offer, whose countdown goes on to the lost screen.
        Assert.Equal("钻石不足,请充值！", Text("Label_info"));
        Assert.True(TryClick("Button_submit", 0));
        Engine.Frame(Dt);
        Assert.Null(GameObject.Find("ui_messagebox"));
        Assert.NotNull(GameObject.Find("ui_pay"));

        Assert.True(TryClick("Button_close", 0));
        Engine.Frame(Dt);
        Assert.Null(GameObject.Find("ui_pay"));
        Assert.NotNull(GameObject.Find("ui_Revive"));
        Assert.Equal(0f, GameAttribute.gameAttribute.CurRoleHP);
        WaitFor("ui_SettlementLost", 600);
    }

    [Fact]
    public void LeavingTheHomeWinsTheStageWithItsStarsAndPaysTheRewards()
    {
        playerControl player = StartRunPastIntro(150000);
        int coins = Saved("m_Coin");
        int diamonds = Saved("m_Diamond");
        // the coin mission (100 coins), as picked-up coins post it
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddCoin", 100);
        PlaceHome(player);
        // Up to 120 frames run until the stage counts as won. Arriving at the home stops the
        // runner.
        for (int i = 0; i < 120 && !GameAttribute.gameAttribute.isStageWin; i++) Engine.Frame(Dt);
        Assert.True(FightUIControll.m_instance.m_isArriveHome);
        Assert.True(GameAttribute.gameAttribute.isStageWin);
        Assert.Equal(0, GameAttribute.gameAttribute.moveSpeed);

        Transform win = WaitFor("ui_SettlementWin", 240).transform;
        Engine.Frame(Dt);
        // Two stars: the coin mission and the home mission are done, while mission 2, at 0 of 5,
        // is not.
        Assert.Equal(2, FightUIControll.m_instance.GetStarNum());
        Assert.True(win.Find("Anchor_Center/Stars/Star2Shine").gameObject.activeSelf);
        Assert.False(win.Find("Anchor_Center/Stars/Star3Shine").gameObject.activeSelf);
        GameObject complete1 = win.Find("Anchor_Center/mission1/Complete1").gameObject;
        GameObject complete3 = win.Find("Anchor_Center/mission3/Complete3").gameObject;
        Assert.False(complete1.activeSelf);

        // the missions done are revealed one by one, then their rewards are paid
        Engine.RunFrames(45);
        // After 45 frames the first mark has appeared but not the third. The third is shown by the
        // time the reward popup opens.
        Assert.True(complete1.activeSelf);
        Assert.False(complete3.activeSelf);
        WaitFor("ui_daojureward", 60);
        Assert.True(complete3.activeSelf);
        Assert.False(win.Find("Anchor_Center/mission2/Complete2").gameObject.activeSelf);
        Assert.Equal("0/5", Text("Percent2"));
        // The saved stars are 2. Reward flag 1 is set and flag 2 is not, and the daily count of
        // stages passed is 1.
        Assert.Equal(2, LuaInt("localdata/localstagedata", "LocalStageData.getStarByStageid", 150000));
        Assert.Equal(1, LuaInt("localdata/localstagedata", "LocalStageData.GetRewardByIndex", 150000, 1));
        Assert.Equal(0, LuaInt("localdata/localstagedata", "LocalStageData.GetRewardByIndex", 150000, 2));
        Assert.Equal(1, LuaInt("localdata/localdailytask", "LocalDailyTask.getValue", "m_stagePassNum"));
        // the coins taken home and mission 1's 100 coins; mission 3's 5 diamonds
        Assert.Equal(coins + GameAttribute.gameAttribute.Coin + 100, Saved("m_Coin"));
        Assert.Equal(diamonds + 5, Saved("m_Diamond"));

        // on to the stage map: two stars on the first stage, the second one open (the reward closes after a second)
        Engine.RunFrames(65);
        Assert.True(TryClick("Button_close", 0));
        Engine.Frame(Dt);
        Assert.True(TryClick("ButtonContinue", 0));
        GameObject map = WaitFor("ui_stage", 300);
        Engine.Frame(Dt);
        // three chapters, the first one in the last cell
        Transform grid = map.transform.Find("Sprite_bg/list_stage/Grid/item2");
        Assert.True(grid.Find("StageNode0/star2").gameObject.activeSelf);
        Assert.False(grid.Find("StageNode0/star3").gameObject.activeSelf);
        // The next stage node shows its sign and has no lock.
        Assert.True(RunActorsTests.Child(grid.Find("StageNode1"), "stagesign").gameObject.activeSelf);
        Assert.False(grid.Find("StageNode1/Sprite_lock").gameObject.activeSelf);
    }

    [Fact]
    public void AStageWonAgainKeepsItsBestStarsAndPaysNoRewardTwice()
    {
        // Setup marks the stage as passed before the run, with these arguments.
        playerControl player = StartRunPastIntro(150000, () => LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", 150000, 3, 1, 0, 1));
        int diamonds = Saved("m_Diamond");
        PlaceHome(player);
        WaitFor("ui_SettlementWin", 360);
        Engine.Frame(Dt);
        WaitFor("ButtonContinue", 120);
        Assert.Null(GameObject.Find("ui_daojureward"));
        // This run earns one star, for reaching the home. The saved 3 stars are kept, no reward
        // popup opens and the diamonds are unchanged.
        Assert.Equal(1, FightUIControll.m_instance.GetStarNum());
        Assert.Null(GameObject.Find("Star2Shine"));
        Assert.Equal(3, LuaInt("localdata/localstagedata", "LocalStageData.getStarByStageid", 150000));
        Assert.Equal(diamonds, Saved("m_Diamond"));
    }

    [Fact]
    public void AStageWonWithNoMissionDoneMarksNoneAndPaysNoReward()
    {
        // the first stage with a score mission (1002: 5000) in the third slot instead of reaching the home
        playerControl player = StartRunPastIntro(150000, () => SetStageMissions(150000, 1001, 1004, 1002));
        int diamonds = Saved("m_Diamond");
        PlaceHome(player);
        Transform win = WaitFor("ui_SettlementWin", 360).transform;
        Engine.Frame(Dt);
        // No mission index is complete, and the third slot now shows the score mission.
        Assert.Empty(FightUIControll.m_instance.m_completeIndex);
        Assert.Equal("3.积分达到5000", Text("Mission3Name"));

        // the buttons come back with no mission marked and no reward paid
        WaitFor("ButtonContinue", 120);
        Engine.RunFrames(60);
        Assert.Null(GameObject.Find("ui_daojureward"));
        Assert.False(win.Find("Anchor_Center/mission3/Complete3").gameObject.activeSelf);
        // Reward flag 3 stays 0.
        Assert.Equal(0, LuaInt("localdata/localstagedata", "LocalStageData.GetRewardByIndex", 150000, 3));
        Assert.Equal(diamonds, Saved("m_Diamond"));
    }

    [Fact]
    public void AStageIsOverAtItsLength()
    {
        StartRunPastIntro(150000);
        int posts = 0;
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_StageFinish", (msg, p) => posts++);
        // Starting at 990, the next 60 frames carry the distance past 1000.
        FightUIControll.m_instance.m_distance = 990;
        Engine.RunFrames(60);
        Assert.True(GameAttribute.Distance > 1000);
        // The finish is posted exactly once, and not again over 30 more frames.
        Assert.Equal(1, posts);
        Engine.RunFrames(30);
        Assert.Equal(1, posts);
    }

    [Fact]
    public void AnEndlessRunSavesAndShowsANewBestScore()
    {
        // Stage 160000 is endless. The score is read right after death, before the result screen
        // opens.
        StartRunPastIntro(160000);
        Engine.RunFrames(120);
        Die();
        int score = GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore;
        Assert.True(TryClick("ButtonClose", 0));
        Engine.Frame(Dt);
        Assert.NotNull(GameObject.Find("ui_SettlementEndless"));
        // The previous best shown is 0. The BestScore marker appears, and the new score is saved
        // as the maximum.
        Assert.Equal("0", Text("MaxScore"));
        Assert.NotNull(GameObject.Find("BestScore"));
        Assert.Equal(score, Saved("m_MaxScore"));
        Assert.True(TryClick("ButtonContinue", 0));
        WaitFor("ui_home", 300);
    }

    [Fact]
    public void AnEndlessRunBelowTheBestKeepsIt()
    {
        // Setup sets a best of 100000, which this short run stays under.
        StartRunPastIntro(160000, () => Player()["m_MaxScore"] = 100000);
        Engine.RunFrames(60);
        Die();
        TryClick("ButtonClose", 0);
        Engine.Frame(Dt);
        Assert.Equal("100000", Text("MaxScore"));
        // With no new best there is no marker, and the saved maximum is unchanged.
        Assert.Null(GameObject.Find("BestScore"));
        Assert.Equal(100000, Saved("m_MaxScore"));
    }
}
