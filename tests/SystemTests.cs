// Network time and the daily reset, the back button, background and resume, sound and the log file:
// DateManager, HttpHelper, SystemManager and SoundManager in scene 0, with the HTTP time stand-in answering
// the host DateManager names (mapped by the config's timeHost, as the example does); the Lua timers of an
// ObjectBase and posts of the notification hub.
using System;
using System.Globalization;
using System.IO;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class SystemTests
{
    /// <summary>Home as BootToHome reaches it, but with the time source's answer in before home opens: asked 0.2 s
    /// after start, its answer is waited for in real time with no frame run meanwhile, so the update check and login
    /// cannot get ahead of it.</summary>
    static GameObject HomeWithTime(bool keepData)
    {
        GameHost.Boot(1, keepData);
        WWW ask = null;
        for (int i = 0; i < 600 && (ask = TimeAsk()) == null; i++) Engine.Frame(1f / 60f);
        Assert.NotNull(ask);
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!ask.isDone && DateTime.UtcNow < end) System.Threading.Thread.Sleep(2);
        Assert.True(ask.isDone);
        RunUntil(() => UIHome.SignState == 1);
        Assert.Null(GameObject.Find("ui_home"));
        RunUntil(() => LuaManager.Instance["main"] != null);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GuideStageEnd");
        RunUntil(() => GameObject.Find("ui_home") != null, 30);
        Engine.RunFrames(2);
        return GameObject.Find("ui_home");
    }

    /// <summary>The request HttpHelper's coroutine waits on (the engine's coroutines), or null.</summary>
    static WWW TimeAsk()
    {
        foreach (Coroutine co in (System.Collections.Generic.List<Coroutine>)typeof(Engine).GetField("s_coroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
            if (co.m_owner == HttpHelper.Instance && co.m_wait is WWW) return (WWW)co.m_wait;
        return null;
    }

    static int Power() { return Util.Int(Player()["m_Power"]); }
    /// <summary>A stored "yyyy-MM-dd-HH:mm:ss" time is the local time of utc (DateManager takes the UTC offset from two
    /// clock reads, so it may come out a second early).</summary>
    static void SameTime(DateTime utc, object stored)
    {
        DateTime t = DateTime.ParseExact(stored.ToString(), DateManager.TimeFormat, CultureInfo.CurrentCulture);
        Assert.InRange((utc.ToLocalTime() - t).TotalSeconds, 0, 1);
    }

    /// <summary>What the host sends when the app goes to the background or comes back (as the example's pause/resume).</summary>
    static void Background(bool paused)
    {
        foreach (GameObject go in Engine.AllObjects())
        {
            go.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnApplicationFocus", !paused, SendMessageOptions.DontRequireReceiver);
        }
    }

    [Fact]
    public void StartAsksTheTimeSourceAndANewDayBringsSignInAndDailyReset()
    {
        DateTime day1 = new DateTime(2030, 5, 6, 4, 0, 0, DateTimeKind.Utc);
        using (TimeSource time = new TimeSource(day1))
        {
            HomeWithTime(false);
            Assert.True(time.Requests >= 1);
            SameTime(day1, UIHome.SignDate.ToString(DateManager.TimeFormat, CultureInfo.CurrentCulture));
            SameTime(day1, Player()["m_newdayTime"]);
            Assert.Equal(1, GameObject.Find("ui_sign").GetComponent<UISign>().daycount);
            int coin = Coins();
            Click("ui_sign/Anchor_center/Button_sign");
            Assert.Equal(coin + 500, Coins());
            Assert.Equal(1, Util.Int(Player()["m_signId"]));
            Player()["m_newDay"] = 1;
            Player()["m_ChallengeCountReset"] = 1;
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

            // later the same day: no sign-in, the day's state kept
            time.Utc = day1.AddHours(3);
            HomeWithTime(true);
            Assert.Null(GameObject.Find("ui_sign"));
            Assert.Equal(1, Util.Int(Player()["m_newDay"]));
            SameTime(time.Utc, Player()["m_newdayTime"]);

            // the next day: day 2 of the sign-in and the daily flags reset
            time.Utc = day1.AddDays(1);
            HomeWithTime(true);
            Assert.Equal(2, GameObject.Find("ui_sign").GetComponent<UISign>().daycount);
            Assert.Equal(0, Util.Int(Player()["m_newDay"]));
            Assert.Equal(0, Util.Int(Player()["m_ChallengeCountReset"]));
        }
    }

    [Fact]
    public void ResumeReasksTheTimeAndCreditsPowerForTheTimeAway()
    {
        DateTime day1 = new DateTime(2030, 5, 6, 4, 0, 0, DateTimeKind.Utc);
        using (TimeSource time = new TimeSource(day1))
        {
            GameHost.BootToHome();
            RunUntil(() => time.Requests == 1 && UIHome.SignState != 0);
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangePower", -10, true);
            int before = Power();

            Background(true);
            // the last-seen time is saved on the way out; the app then stays away 20 minutes
            DateTime saved = DateTime.ParseExact(Player()["m_time"].ToString(), DateManager.TimeFormat, CultureInfo.CurrentCulture);
            Assert.InRange((DateTime.Now - saved).TotalSeconds, -1, 2);
            saved = saved.AddMinutes(-20);
            Player()["m_time"] = saved.ToString(DateManager.TimeFormat, CultureInfo.CurrentCulture);
            time.Utc = day1.AddDays(1);
            long from = Marks(DateTime.Now);
            Background(false);
            long to = Marks(DateTime.Now);

            // one point per 5-minute mark passed since the saved time
            Assert.InRange(Power() - before, from - Marks(saved), to - Marks(saved));
            Assert.Equal(0, UIHome.SignState);
            RunUntil(() => time.Requests == 2 && UIHome.SignState == 1);
            SameTime(day1.AddDays(1), UIHome.SignDate.ToString(DateManager.TimeFormat, CultureInfo.CurrentCulture));
        }
    }

    static long Marks(DateTime local) { return (long)(local - new DateTime(1970, 1, 1)).TotalSeconds / 300; }

    [Fact]
    public void BackButtonShowsTheExitPromptCancelResumesAndOkQuits()
    {
        GameHost.BootToHome();
        int cancels = 0;
        UNotificationEventHandler count = (m, p) => cancels++;
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BackButtonCannel", count);
        for (int i = 0; i < 2; i++)
        {
            Input.PressKey(KeyCode.Escape);
            Engine.Frame(1f / 60f);
            Input.ReleaseKey(KeyCode.Escape);
        }
        Assert.Equal("SystemManager", Device.OpenDialog);
        Assert.Equal(new[] { "警告", "是否退出游戏?", "是", "取消" }, Device.OpenDialogTexts);
        Assert.Single(Device.Calls.FindAll(c => c.Contains("showMessageBox")));
        Assert.Equal(0f, Time.timeScale);

        Device.AnswerMessageBox("1");
        Engine.Frame(1f / 60f);
        Assert.Equal(1, cancels);
        Assert.Equal(1f, Time.timeScale);
        float t = Time.time;
        Engine.RunFrames(30);
        Assert.True(Time.time > t + 0.4f);
        Assert.False(Device.QuitCalled);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BackButtonCannel", count);

        // the prompt comes again; OK saves the last-seen time and quits 0.2 s later
        Player()["m_time"] = "";
        Input.PressKey(KeyCode.Escape);
        Engine.Frame(1f / 60f);
        Input.ReleaseKey(KeyCode.Escape);
        Device.AnswerMessageBox("0");
        Engine.Frame(1f / 60f);
        Assert.NotEqual("", Player()["m_time"].ToString());
        Assert.False(Device.QuitCalled);
        Engine.RunFrames(15);
        Assert.True(Device.QuitCalled);
        Assert.True(Application.QuitRequested);
    }

    /// <summary>Home, then the first stage entered from its info popup; the music source on the boot scene's SoundManager.</summary>
    static AudioSource HomeThenRun(Action<AudioSource> atHome)
    {
        GameHost.BootToHome();
        AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
        atHome(music);
        UIController.pushUI("stage/ui_stageinfo", 150000);
        Engine.RunFrames(2);
        Assert.True(UICamera.Click(GameObject.Find("ui_stageinfo/Anchor_center/Button_enterfight")));
        RunUntil(() => GameObject.Find("ui_Fight") != null);
        Engine.RunFrames(2);
        return music;
    }

    [Fact]
    public void MusicChangesFromHomeToRunAndIsSilentWithSoundOff()
    {
        AudioSource music = HomeThenRun(m => Assert.False(m.isPlaying));
        Assert.True(music.isPlaying);
        Assert.Equal("stage", music.clip.name);
        Assert.True(music.loop);

        // sound turned off in the settings: saved, and the next run is silent
        music = HomeThenRun(m =>
        {
            Click("ui_home/root1/Anchor_right/Button_setting");
            Click("ui_setting/Anchor_center/Sprite_bg1/Button_sound");
            Click("ui_setting/Anchor_center/Button_close");
            Assert.False(SoundManager.SoundEnable);
            Assert.Equal(0, Util.Int(Player()["m_soundState"]));
        });
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void LogFileIsRestartedAndFilledOnceTheHomeBackdoorOpensIt()
    {
        Directory.CreateDirectory(GameHost.Data);
        File.WriteAllText(Path.Combine(GameHost.Data, "app.log"), "last run\n");
        GameObject home = GameHost.BootToHome(true);
        string log = Path.Combine(Application.persistentDataPath, "app.log");
        Assert.Equal("", File.ReadAllText(log));
        foreach (string b in new[] { "Anchor_lefttop/Button_blackdoor1", "Anchor_top/Button_blackdoor2", "Anchor_righttop/Button_blackdoor3" })
            for (int i = 0; i < 3; i++) Assert.True(UICamera.Click(home.transform.Find(b).gameObject));
        Assert.True(UICamera.Click(home.transform.Find("root1/Anchor_right/Button_setting").gameObject));
        Assert.True(UICamera.Click(home.transform.Find("Anchor_top/Button_LogState").gameObject));
        Assert.True(AppConst.ShowLog);
        Debug.Log("a line");
        Debug.LogError("a fault");
        string text = File.ReadAllText(log);
        Assert.Matches(@"(?m)^\[happyrun\]\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3}\]\[Log\]:a line\n", text);
        Assert.Contains("[Error]:a fault\n\t", text);
    }

    [Fact]
    public void HttpHelperAnswersLuaWithBodyAndHeadersAndDropsASecondRequestWhileBusy()
    {
        using (TimeSource time = new TimeSource(new DateTime(2030, 5, 6, 4, 0, 0, DateTimeKind.Utc)))
        {
            GameHost.BootLua();
            RunUntil(() => UIHome.SignState == 1);
            LuaScriptMgr lua = LuaManager.Instance.getMgr();
            string ask = "HttpHelper.Instance:Request('http://" + time.Host + "/city', function(ok, t) answers[#answers + 1] = { ok = ok, text = t.text, date = t.DATE } end)";
            lua.DoString("answers = {} " + ask + " " + ask);
            RunUntil(() => Convert.ToDouble(lua.DoString("return #answers")[0]) == 1);
            Engine.RunFrames(30);
            Assert.Equal(1.0, Convert.ToDouble(lua.DoString("return #answers")[0]));
            Assert.Equal(2, time.Requests);
            object[] a = lua.DoString("return answers[1].ok, answers[1].text, answers[1].date");
            Assert.Equal(true, a[0]);
            Assert.Equal("Mon, 06 May 2030 04:00:00 GMT", a[2]);

            // free again once answered
            lua.DoString(ask);
            RunUntil(() => Convert.ToDouble(lua.DoString("return #answers")[0]) == 2);
        }
    }

    [Fact]
    public void LuaTimersMayCancelAndScheduleFromACallbackAndKeepTheirDelayAtAnyFrameRate()
    {
        GameHost.BootLua();
        LuaScriptMgr lua = LuaManager.Instance.getMgr();
        // the LuaLoader runs the Lua timers (EnterLoading.host, as the guide uses it)
        lua.DoString(@"fired = { a = 0 }
            local host = EnterLoading.host
            host:InvokeLua(function()
                fired.a = fired.a + 1
                host:CancelInvokeLua('b')
                host:InvokeLua(function() fired.c = true end, 'c', 0.4)
            end, 'a', 0.4)
            host:InvokeLua(function() fired.b = true end, 'b', 0.4)
            host:InvokeLua(function() fired.e = true end, 'e', 0.4)");
        // the timer after them is due in the same pass
        for (int i = 0; i < 60 && Convert.ToDouble(lua.DoString("return fired.a")[0]) == 0; i++) Engine.Frame(1f / 60f);
        Assert.Equal(true, lua.DoString("return fired.e")[0]);
        Engine.RunFrames(60);
        object[] f = lua.DoString("return fired.a, fired.b, fired.c");
        Assert.Equal(1.0, Convert.ToDouble(f[0]));
        Assert.Null(f[1]);
        Assert.Equal(true, f[2]);

        // a 1 s delay at 30 frames a second
        lua.DoString("EnterLoading.host:InvokeLua(function() fired.d = true end, 'd', 1)");
        for (int i = 0; i < 21; i++) Engine.Frame(1f / 30f);
        Assert.Null(lua.DoString("return fired.d")[0]);
        for (int i = 0; i < 15; i++) Engine.Frame(1f / 30f);
        Assert.Equal(true, lua.DoString("return fired.d")[0]);
    }

    [Fact]
    public void AnObserverRemovingItselfOrPurgingTheHubDuringAPostSkipsNoOtherObserver()
    {
        GameHost.Boot();
        UNotificationCenter hub = UNotificationCenter.sharedNotificationCenter();
        string calls = "";
        UNotificationEventHandler first = null, second = (m, p) => calls += "2";
        first = (m, p) => { calls += "1"; hub.removeObserver("Msg_Test", first); };
        hub.addObserver("Msg_Test", first);
        hub.addObserver("Msg_Test", second);
        hub.postNotification("Msg_Test");
        Assert.Equal("12", calls);
        hub.postNotification("Msg_Test");
        Assert.Equal("122", calls);

        // a purge during a post: no observer is called after it
        UNotificationEventHandler purge = (m, p) => { calls += "P"; hub.purgeNotificationCenter(); };
        hub.addObserver("Msg_Test", purge);
        hub.addObserver("Msg_Test", first);
        calls = "";
        hub.postNotification("Msg_Test");
        Assert.Equal("2P", calls);
    }
}
