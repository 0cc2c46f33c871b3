// The boss challenge (stage 170000, type 3): the boss killed before the countdown ends opens the win result with the
// time used, the countdown running out opens the lost result, both back home; and the leaderboard's rules screen.
using GameServer;
using UnityEngine;
using Xunit;
using static GameHost;

public class BossChallengeTests
{
    const float Dt = 1f / 60f;

    /// <summary>The challenge run past the camera intro, the runner kept alive (the countdown is what ends it).</summary>
    static void StartChallenge()
    {
        StartRun(170000);
        RunIntro();
        GameAttribute.gameAttribute.MaxRoleHp = GameAttribute.gameAttribute.CurRoleHP = 1e6f;
    }

    [Fact]
    public void KillingTheBossInTimeWinsWithTheTimeUsedAndGoesHome()
    {
        StartChallenge();
        int dead = 0;
        UNotificationEventHandler onDead = (msg, p) => dead++;
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BossDead", onDead);
        try
        {
            for (int i = 0; i < 60 * 100 && dead == 0; i++)
            {
                if (FightUIControll.m_instance.m_enableattack && Time.timeScale == 1) Tap();
                else Engine.Frame(Dt);
            }
        }
        finally { UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossDead", onDead); }
        Assert.Equal(1, dead);
        string[] left = Text("ChallengeTimeLabel").Split(':');
        int secondsLeft = int.Parse(left[0]) * 60 + int.Parse(left[1]);
        Assert.Equal(0, GameAttribute.gameAttribute.moveSpeed);

        // the result waits 3 s, then shows the seconds used of the stage's 120
        Engine.RunFrames(150);
        Assert.Null(GameObject.Find("ui_BossFightWin"));
        WaitFor("ui_BossFightWin", 60);
        Engine.Frame(Dt);
        Assert.Contains(Text("CostTime"), new[] { "用时" + (119 - secondsLeft) + "秒", "用时" + (120 - secondsLeft) + "秒" });
        // the countdown stopped with the boss: no lost result follows when its time would have run out
        Engine.RunFrames(60 * (secondsLeft + 2));
        Assert.Null(GameObject.Find("ui_BossFightLost"));

        Assert.True(TryClick("ui_BossFightWin/Anchor_Center/ButtonContinue", 0));
        WaitFor("ui_home", 300);
    }

    [Fact]
    public void TheCountdownRunningOutLosesTheChallengeAndGoesHome()
    {
        StartChallenge();
        WaitFor("ui_BossFightLost", 60 * 200);
        Assert.Equal("00:00", Text("ChallengeTimeLabel"));
        Assert.Equal(0, GameAttribute.gameAttribute.moveSpeed);
        Assert.Equal(1f, Time.timeScale);
        float z = playerControl.instance.transform.position.z;
        Engine.RunFrames(30);
        Assert.Equal(z, playerControl.instance.transform.position.z);

        Assert.True(TryClick("ui_BossFightLost/Anchor_Center/ButtonClose", 0));
        WaitFor("ui_home", 300);
    }

    [Fact]
    public void TheLeaderboardRulesOpenOverTheBoardAndCloseBackToIt()
    {
        BootToHome();
        for (int id = 150000; id <= 150003; id++) LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", id, 1, 0, 0, 0);
        Click("Button_mode2");
        Server server = StartServer();
        try
        {
            Click("Button_highscore");
            RunUntil(() => GameObject.Find("ui_highscore") != null);
            Engine.RunFrames(2);
        }
        finally { StopServer(server); }
        Click("Button_desc");
        Assert.Equal("排行榜规则", Text("ui_rule/Anchor_center/Label_title"));
        // the board below takes no touch while the rules cover it
        Assert.False(TryClick("ui_highscore/Anchor_center/Button_close"));

        Click("ui_rule/Anchor_center/Button_close");
        Assert.Null(GameObject.Find("ui_rule"));
        Click("ui_highscore/Anchor_center/Button_close");
        Assert.Null(GameObject.Find("ui_highscore"));
        Assert.NotNull(GameObject.Find("ui_endless"));
    }
}
