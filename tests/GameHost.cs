// Test helper: starts the engine stand-in on the test run's data folder, as the example does.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameHost
{
    /// <summary>The device's storage for the whole test run (the game caches its save path in statics).</summary>
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public static string Root
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Resources", "index.txt"))) return d.FullName;
            throw new DirectoryNotFoundException("Resources/index.txt");
        }
    }

    /// <summary>A new engine with scene 0 loaded and run for the given frames; a new player unless keepData.</summary>
    public static string Boot(int frames = 1, bool keepData = false)
    {
        if (!keepData && Directory.Exists(Data)) Directory.Delete(Data, true);
        Engine.Init(Root, Data);
        Engine.LoadScene(0);
        Engine.RunFrames(frames);
        return Data;
    }

    /// <summary>Boots and runs until LuaLoader has unpacked the scripts and main has loaded every module.</summary>
    public static void BootLua(bool keepData = false)
    {
        Boot(1, keepData);
        for (int i = 0; i < 600 && (LuaManager.Instance == null || LuaManager.Instance["main"] == null); i++) Engine.Frame(1f / 60f);
        Assert.NotNull(LuaManager.Instance["main"]);
    }

    /// <summary>Boots as a new process would (home not yet entered this session) and runs until the home screen
    /// "ui_home" is up, with the new-player guide finished the way the teach stage's end finishes it
    /// (Msg_GuideStageEnd: guide on the sign-in step, saved), so the tutorial stage does not start.
    /// The phone is offline unless online (then start the game server and time source first): offline the
    /// update check and the licence check are skipped, as on a phone without network.</summary>
    public static GameObject BootToHome(bool keepData = false, bool online = false)
    {
        // the previous run's objects go as on quitting (their OnDestroy clears the screens' statics and observers)
        foreach (GameObject go in Engine.AllObjects()) if (go != null && go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
        UNotificationCenter.sharedNotificationCenter().purgeNotificationCenter();
        UIHome.bEnterHomePage = false;
        UIHome.SignState = 0;
        UIHome.TaskState = 0;
        UpdateManager.bDisableGame = 0;
        UpdateManager.bUpdateGame = 0;
        Boot(1, keepData);
        Device.NetworkAvailable = online;
        for (int i = 0; i < 600 && (LuaManager.Instance == null || LuaManager.Instance["main"] == null); i++) Engine.Frame(1f / 60f);
        Assert.NotNull(LuaManager.Instance["main"]);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GuideStageEnd");
        GameObject home = null;
        DateTime end = DateTime.UtcNow.AddSeconds(30);
        while ((home = GameObject.Find("ui_home")) == null && DateTime.UtcNow < end)
        {
            Engine.Frame(1f / 60f);
            if (online) System.Threading.Thread.Sleep(1);
        }
        Assert.NotNull(home);
        Engine.RunFrames(2);
        return home;
    }
}
