// Endless mode (supplies, start, leaderboard, naming) and the stage map (stages, stage info, start), opened
// from the home screen by clicks, with the game server stand-in for ranks and names.
using System;
using GameServer;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// Each test drives the UI by clicking objects found by path, then checks label texts, player
/// fields and the loaded scene.
/// </summary>
public class EndlessStageTests
{
    /// <summary>Home with the first four stages passed (endless mode opens after them) and some coins.</summary>
    static void HomeWithEndless()
    {
        GameHost.BootToHome();
        // Passes stages 150000 to 150003, the four that open endless mode; 1000 coins leave room
        // for exactly three 300-coin supplies.
        for (int id = 150000; id <= 150003; id++) LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", id, 1, 0, 0, 0);
        Player()["m_Coin"] = 1000;
        Click("Button_mode2");
        Assert.NotNull(GameObject.Find("ui_endless"));
    }

    [Fact]
    public void EndlessBuysASupplyAndStartsARunInSceneTwo()
    {
        HomeWithEndless();
        Assert.Equal("0", Text("list_item/Grid/item0/Sprite_bg/Sprite/Sprite_num/Label_num"));
        // One buy of supply item0 takes the coins from 1000 to 700, so it costs 300, and raises
        // both its label and the bag count of item 70006 from zero to one.
        Click("list_item/Grid/item0/Sprite_bg/Button");
        Assert.Equal(700, Coins());
        Assert.Equal("1", Text("list_item/Grid/item0/Sprite_bg/Sprite/Sprite_num/Label_num"));
        Assert.Equal(1, ItemNum(70006));

        // Starting the run costs one power, sets an endless-type stage id and loads scene 2.
        int power = Util.Int(Player()["m_Power"]);
        Click("Button_fight");
        Assert.Equal(power - 1, Util.Int(Player()["m_Power"]));
        Assert.Equal(DataStage.StageType.E_Endless, new DataStage(GameAttribute.StageId).SType);
        Assert.Equal(2, Application.loadedLevel);
        Assert.NotNull(GameObject.Find("GameRunScene"));
    }

    [Fact]
    public void ShortOfCoinsOrDiamondsOrPowerTheEndlessScreenSaysSo()
    {
        HomeWithEndless();
        // 299 is one coin short of the 300 the first supply costs, so the coin notice opens and
        // nothing is charged.
        Player()["m_Coin"] = 299;
        Click("list_item/Grid/item0/Sprite_bg/Button");
        Assert.NotNull(GameObject.Find("ui_noticecoin"));
        Assert.Equal(299, Coins());
        Click("ui_noticecoin/Anchor_center/Button_close");

        // Four diamonds are too few for the third supply, which answers with a message box rather
        // than the coin notice.
        Player()["m_Diamond"] = 4;
        Click("list_item/Grid/item2/Sprite_bg/Button");
        Assert.Equal("钻石不足,请充值", Text("ui_messagebox/Anchor_center/Label_info"));
        Click("ui_messagebox/Anchor_center/Button_cancel");

        // With zero power the fight button only shows the message box; the loaded level stays 1,
        // the home scene.
        Player()["m_Power"] = 0;
        Click("Button_fight");
        Assert.Equal("体力不足，请去商城购买体力", Text("ui_messagebox/Anchor_center/Label_info"));
        Assert.Equal(1, Application.loadedLevel);
        Click("ui_messagebox/Anchor_center/Button_cancel");
    }

    [Fact]
    public void TheLeaderboardRanksTheSentScoresAndTakesANewName()
    {
        HomeWithEndless();
        Server server = StartServer();
        try
        {
            // two other players have sent their scores before
            foreach (var other in new[] { Tuple.Create("高手", 5000), Tuple.Create("新手", 100) })
            {
                // Each other player is registered first, its id read from field 2 of the answer,
                // and its score is then sent under that id.
                byte[] reg = server.Answer(Protocol.Register, new WireWriter().Str(1, other.Item1).ToArray());
                int id = WireMessage.Decode(reg).Int(2);
                server.Answer(Protocol.RankList, new WireWriter().Int(1, id).Int(2, other.Item2).ToArray());
            }
            // With 1200 between 5000 and 100 the player should rank second.
            string myName = Player()["m_name"].ToString();
            Player()["m_MaxScore"] = 1200;

            Click("Button_highscore");
            RunUntil(() => GameObject.Find("ui_highscore") != null);
            Engine.RunFrames(2);
            // m_userId above zero shows the player was registered with the server when the board
            // opened.
            Assert.True(Util.Int(Player()["m_userId"]) > 0);
            Assert.Equal("2", Text("ui_highscore/Anchor_center/Node/Label_myrank"));
            Assert.Equal("1200", Text("ui_highscore/Anchor_center/Node/Label_myscore"));
            Assert.Equal("高手", Text("list_rank/Grid/item0/Sprite_bg/Label_name"));
            // Scores in the list carry thousands separators, while the player's own score label
            // does not.
            Assert.Equal("5,000", Text("list_rank/Grid/item0/Sprite_bg/Label_score"));
            Assert.Equal(myName, Text("list_rank/Grid/item1/Sprite_bg/Label_name"));
            Assert.Equal("1,200", Text("list_rank/Grid/item1/Sprite_bg/Label_score"));
            Assert.Equal("新手", Text("list_rank/Grid/item2/Sprite_bg/Label_name"));
            // Only the player's own row carries the rename button.
            Assert.Null(GameObject.Find("list_rank/Grid/item0/Sprite_bg/Button_changename"));

            Click("list_rank/Grid/item1/Sprite_bg/Button_changename");
            UIInput input = GameObject.Find("ui_inputname/Anchor_center/Input").GetComponent<UIInput>();

            // Nine characters are rejected as too long; each message box is closed with
            // Button_submit2 before the next try.
            input.value = "一二三四五六七八九";
            Click("Button_comit");
            Assert.Equal("名称太长，请重新输入", Text("ui_messagebox/Anchor_center/Label_info"));
            Click("ui_messagebox/Anchor_center/Button_submit2");

            // The unchanged name is refused only after a wait, so the check waits for the message
            // box to appear.
            input.value = myName;
            Click("Button_comit");
            RunUntil(() => GameObject.Find("ui_messagebox") != null);
            Assert.Equal("角色姓名更改失败,与原角色名称相同.", Text("ui_messagebox/Anchor_center/Label_info"));
            Click("ui_messagebox/Anchor_center/Button_submit2");

            // A new name closes the input window, updates m_name and the player's row, and the row
            // no longer offers the rename button.
            input.value = "跑酷王";
            Click("Button_comit");
            RunUntil(() => GameObject.Find("ui_inputname") == null);
            Assert.Equal("角色姓名更改成功.", Text("ui_messagebox/Anchor_center/Label_info"));
            Click("ui_messagebox/Anchor_center/Button_submit2");
            Assert.Equal("跑酷王", Player()["m_name"].ToString());
            Assert.Equal("跑酷王", Text("list_rank/Grid/item1/Sprite_bg/Label_name"));
            Assert.Null(GameObject.Find("list_rank/Grid/item1/Sprite_bg/Button_changename"));
        }
        finally { StopServer(server); }
    }

    [Fact]
    public void BelowTheTopTwentyTheBoardMarksTheGapBeforeThePlayerAboveAndThePlayer()
    {
        HomeWithEndless();
        Server server = StartServer();
        try
        {
            // Players p1 to p22 get 9999 down to 9978, all above the player's 5, which puts the
            // player 23rd.
            for (int i = 1; i <= 22; i++)
            {
                int id = WireMessage.Decode(server.Answer(Protocol.Register, new WireWriter().Str(1, "p" + i).ToArray())).Int(2);
                server.Answer(Protocol.RankList, new WireWriter().Int(1, id).Int(2, 10000 - i).ToArray());
            }
            Player()["m_MaxScore"] = 5;
            Click("Button_highscore");
            RunUntil(() => GameObject.Find("ui_highscore") != null);
            Engine.RunFrames(2);
            Assert.Equal("23", Text("ui_highscore/Anchor_center/Node/Label_myrank"));
            // Rows 0 to 19 are the top twenty; row 20 is only a loading marker with no Sprite_bg;
            // row 21 holds rank 22, the player just above; row 22 is the player with the rename
            // button.
            Assert.Equal("20", Text("list_rank/Grid/item19/Sprite_bg/Label_rank"));
            Assert.NotNull(GameObject.Find("list_rank/Grid/item20/Label_loading"));
            Assert.Null(GameObject.Find("list_rank/Grid/item20/Sprite_bg"));
            Assert.Equal("22", Text("list_rank/Grid/item21/Sprite_bg/Label_rank"));
            Assert.Equal("23", Text("list_rank/Grid/item22/Sprite_bg/Label_rank"));
            Assert.Equal(Player()["m_name"].ToString(), Text("list_rank/Grid/item22/Sprite_bg/Label_name"));
            Assert.NotNull(GameObject.Find("list_rank/Grid/item22/Sprite_bg/Button_changename"));
        }
        finally { StopServer(server); }
    }

    [Fact]
    public void TheWeeklyRankRewardIsGivenOncePerWeek()
    {
        HomeWithEndless();
        Server server = StartServer();
        try
        {
            // With no other scores on the server, 800 ranks first.
            Player()["m_MaxScore"] = 800;
            Player()["m_firstPassStage3"] = 1;   // the first-charge offer after a reward was seen before
            Click("Button_highscore");
            RunUntil(() => GameObject.Find("ui_highscore") != null);
            Engine.RunFrames(2);
            Assert.Equal("1", Text("ui_highscore/Anchor_center/Node/Label_myrank"));

            int diamonds = Util.Int(Player()["m_Diamond"]);
            Click("Button_getreward");
            // The claim is counted as done once m_rankrewardState reads -1; the diamonds are
            // checked two frames later.
            RunUntil(() => Util.Int(Player()["m_rankrewardState"]) == -1);
            Engine.RunFrames(2);
            Assert.Equal(diamonds + 100, Util.Int(Player()["m_Diamond"]));   // rank 1: ld_ranking 1 -> drop 241
            Engine.RunFrames(60);
            Click("ui_daojureward/Anchor_center/Button_close");

            // A second claim in the same week only shows a tip and leaves the diamonds at the
            // first claim's total.
            Click("Button_getreward");
            RunUntil(() => GameObject.Find("ui_tiplayer") != null);
            Assert.Equal("本周已经领取，下周再来吧", Text("ui_tiplayer/Anchor_center/Label_info"));
            Assert.Equal(diamonds + 100, Util.Int(Player()["m_Diamond"]));
        }
        finally { StopServer(server); }
    }

    [Fact]
    public void WithoutTheServerTheLeaderboardSaysTheConnectionFailed()
    {
        HomeWithEndless();
        // The server is started and stopped at once, so the leaderboard request finds nothing to
        // answer it.
        Server server = StartServer();
        StopServer(server);
        Click("Button_highscore");
        RunUntil(() => GameObject.Find("ui_messagebox") != null);
        Assert.Equal("网络连接失败！", Text("ui_messagebox/Anchor_center/Label_info"));
        Assert.Null(GameObject.Find("ui_highscore"));
        Click("ui_messagebox/Anchor_center/Button_submit2");
    }

    [Fact]
    public void TheStageMapOpensTheFirstStageAndItsStartSpendsPowerAndLoadsSceneTwo()
    {
        GameHost.BootToHome();
        // The stage map replaces the home screen, and with no stage passed stagesign sits on
        // StageNode0.
        Click("Button_mode1");
        Assert.NotNull(GameObject.Find("ui_stage"));
        Assert.Null(GameObject.Find("ui_home"));
        Assert.Equal("StageNode0", GameObject.Find("stagesign").transform.parent.name);
        // three chapters, the first one in the last cell
        Assert.Equal("1", Text("list_stage/Grid/item2/StageNode0/stagenum"));

        // a finger drawn upwards moves the map up
        Transform map = GameObject.Find("ui_stage/Sprite_bg").transform;
        // Dragging from y 480 up to 600 in three 40-pixel steps, one frame each, must raise the
        // map's local y.
        float y = map.localPosition.y;
        Input.MouseDown(new Vector3(320, 480, 0));
        Engine.Frame(1f / 60f);
        for (int i = 1; i <= 3; i++) { Input.MouseMove(new Vector3(320, 480 + 40 * i, 0)); Engine.Frame(1f / 60f); }
        Input.MouseUp(new Vector3(320, 600, 0));
        Engine.Frame(1f / 60f);
        Assert.True(map.localPosition.y > y);

        // Choosing stage 2 before stage 1 is passed gives a message box and opens no stage info
        // window.
        Click("item2/StageNode1/Button1");
        Assert.Equal("请先通关前面的关卡", Text("ui_messagebox/Anchor_center/Label_info"));
        Click("ui_messagebox/Anchor_center/Button_submit2");
        Assert.Null(GameObject.Find("ui_stageinfo"));

        // The first stage's info window shows its title, its first task and that task's count of
        // 100.
        Click("item2/StageNode0/Button0");
        Assert.Equal("第一关", Text("ui_stageinfo/Anchor_center/Sprite_bg2/text_stageinfo"));
        Assert.Equal("1.收集100个金币", Text("ui_stageinfo/Anchor_center/Sprite_task1/desc1"));
        Assert.Equal("100", Text("ui_stageinfo/Anchor_center/Sprite_task1/count1"));

        int power = Util.Int(Player()["m_Power"]);
        // Entering costs one power, sets StageId to the first stage, 150000, and loads scene 2.
        Click("Button_enterfight");
        Assert.Equal(power - 1, Util.Int(Player()["m_Power"]));
        Assert.Equal(150000, GameAttribute.StageId);
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void TheStageListEmptiedAndFilledAgainBuildsItsCells()
    {
        GameHost.BootToHome();
        Click("Button_mode1");
        // Setting the count to 0 and back to 3 with Reload must rebuild the cells: the bottom cell
        // again starts at stage 1 and the one above it at stage 12.
        TableView list = GameObject.Find("ui_stage").GetComponent<UIStage>().script;
        list.setCellNumber(0);
        Assert.Equal(0, list.getCellNumber());
        list.setCellNumber(3);
        list.Reload();
        Assert.Equal(3, list.getCellNumber());
        Assert.Equal("1", Text("list_stage/Grid/item2/StageNode0/stagenum"));
        Assert.Equal("12", Text("list_stage/Grid/item1/StageNode0/stagenum"));
    }

    [Fact]
    public void AStageRunFromTheMapEndsAtItsHomeWithTheBarFull()
    {
        GameHost.BootToHome();
        Click("Button_mode1");
        Click("item2/StageNode0/Button0");
        Click("Button_enterfight");
        RunUntil(() => GameObject.Find("ui_Fight") != null);
        Engine.Frame(1f / 60f);
        RunIntro();
        float bar = 0;
        int distance = 0;
        // Records the progress bar value and the distance at the moment Msg_StagePass is posted.
        UNotificationEventHandler onHome = (msg, p) => { bar = FightUIControll.m_instance.stageDistanceSlider.value; distance = GameAttribute.Distance; };
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_StagePass", onHome);
        try
        {
            // the runner is kept alive on the random track and taps down the bosses its road brings
            for (int i = 0; i < 60 * 300 && GameObject.Find("ui_SettlementWin") == null; i++)
            {
                // HP is refilled every frame so the runner cannot die; the loop ends at the win
                // screen or after 18000 frames, which is 300 seconds at 60 frames a second.
                GameAttribute.gameAttribute.CurRoleHP = GameAttribute.gameAttribute.MaxRoleHp;
                // Taps only while attack is enabled and time runs at normal speed; otherwise a
                // plain frame advances the game.
                if (FightUIControll.m_instance.m_enableattack && Time.timeScale == 1) Tap();
                else Engine.Frame(1f / 60f);
            }
        }
        finally
        {
            // The observer is removed even when the run fails, so it cannot fire during later
            // tests.
            UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_StagePass", onHome);
        }
        Assert.NotNull(GameObject.Find("ui_SettlementWin"));
        // The pass must come at a distance of 1000 or more, with the bar full at 1.
        Assert.True(distance >= 1000, "home at " + distance);
        Assert.Equal(1f, bar);
    }

    [Fact]
    public void AStageNeedsItsStarsAndPower()
    {
        GameHost.BootToHome();
        // Passing stage 150000 moves stagesign to StageNode1 and sets the star counter to one.
        LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", 150000, 1, 0, 0, 0);
        Click("Button_mode1");
        Assert.Equal("StageNode1", GameObject.Find("stagesign").transform.parent.name);
        Assert.Equal("获得星星数：1", Text("ui_stage/Anchor_rightbottom/Sprite/text_count"));

        // stage 2 needs 2 stars
        Assert.Equal("2", Text("list_stage/Grid/item2/StageNode1/Sprite_lock/Label_lockstar"));
        // Stage 2 is now open by order but locked by stars, so this message differs from the one
        // for an unpassed earlier stage.
        Click("item2/StageNode1/Button1");
        Assert.Equal("请完成累计星数以解锁当前关卡", Text("ui_messagebox/Anchor_center/Label_info"));
        Click("ui_messagebox/Anchor_center/Button_submit2");

        Click("item2/StageNode0/Button0");
        // Power is zeroed after the info window opens, so the start is refused and scene 1 stays
        // loaded.
        Player()["m_Power"] = 0;
        Click("Button_enterfight");
        Assert.Equal("体力不足，请去商城购买体力", Text("ui_messagebox/Anchor_center/Label_info"));
        Assert.Equal(1, Application.loadedLevel);
        Click("ui_messagebox/Anchor_center/Button_cancel");
    }
}
