// Test helper: starts the engine stand-in on the test run's data folder, as the example does, each boot as a new
// process; and the small helpers the test files share (clicks, taps, swipes and labels by path, frames until a
// condition or an object, the Lua save's tables, a run in scene 2, the game server and time source stand-ins).
using System;
using System.IO;
using System.Reflection;
using GameServer;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;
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

    /// <summary>As a new process starts: the previous boot's objects go as on quitting (their OnDestroy clears the
    /// screens' statics and observers), then no observer, screen stack, message box or time request is left and the
    /// game's per-session statics are back at their start values; a fresh engine on the device's storage, emptied
    /// (a new player) unless keepData.</summary>
    public static void NewProcess(bool keepData = false)
    {
        foreach (GameObject go in Engine.AllObjects()) if (go != null && go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
        UNotificationCenter.sharedNotificationCenter().purgeNotificationCenter();
        UIController.clear();
        SetStatic(typeof(UIMessagebox), "m_instance", null);
        SetStatic(typeof(DateManager), "m_netcallback", null);
        SetStatic(typeof(NetworkManager), "m_instance", null);
        UIHome.bEnterHomePage = false;
        UIHome.SignState = 0;
        UIHome.TaskState = 0;
        UpdateManager.bDisableGame = 0;
        UpdateManager.bUpdateGame = 0;
        SoundManager.SoundEnable = true;
        AppConst.ShowLog = false;
        if (!keepData && Directory.Exists(Data)) Directory.Delete(Data, true);
        Engine.Init(Root, Data);
    }

    static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
    }

    /// <summary>A new process with scene 0 loaded and run for the given frames; a new player unless keepData.</summary>
    public static string Boot(int frames = 1, bool keepData = false)
    {
        NewProcess(keepData);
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

    /// <summary>Boots to the home scene (guide done), runs the given setup, chooses the stage as UIStageInfo does
    /// and loads scene 2 until the fight screen is up.</summary>
    public static void StartRun(int stageId, Action setup = null)
    {
        BootToHome();
        if (setup != null) setup();
        GameAttribute.StageId = stageId;
        SceneController.replaceScene(2);
        WaitFor("ui_Fight", 600);
        Engine.Frame(1f / 60f);
    }

    /// <summary>Runs until the camera intro ends (AnimationManager.Prepare gives the runner its speed and touch).</summary>
    public static void RunIntro()
    {
        for (int i = 0; i < 600 && CameraFollow.instance.isFly; i++) Engine.Frame(1f / 60f);
        Assert.False(CameraFollow.instance.isFly);
    }

    // ---- input and screens ----

    /// <summary>A tap as the example's click on the object at path, which must be there and take the touch; then frames.</summary>
    public static void Click(string path, int frames = 2)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no object " + path);
        Assert.True(UICamera.Click(go), path + " takes no touch");
        Engine.RunFrames(frames);
    }

    /// <summary>A tap as the example's click, then frames: false when the object is missing or takes no touch now.</summary>
    public static bool TryClick(string path, int frames = 2)
    {
        GameObject go = GameObject.Find(path);
        bool ok = go != null && UICamera.Click(go);
        Engine.RunFrames(frames);
        return ok;
    }

    /// <summary>A tap at the screen's middle, as the example's tap command: down, a frame, up, a frame.</summary>
    public static void Tap()
    {
        Vector3 at = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.MouseDown(at);
        Engine.Frame(1f / 60f);
        Input.MouseUp(at);
        Engine.Frame(1f / 60f);
    }

    /// <summary>A finger drawn from the screen's middle over four frames, (x, y) pixels a frame, as the example's swipe
    /// command draws it.</summary>
    public static void Swipe(float x, float y)
    {
        Vector3 from = new Vector3(Screen.width / 2, Screen.height / 2, 0), step = new Vector3(x, y, 0);
        Input.MouseDown(from);
        Engine.Frame(1f / 60f);
        for (int i = 1; i <= 3; i++) { Input.MouseMove(from + step * i); Engine.Frame(1f / 60f); }
        Input.MouseUp(from + step * 3);
        Engine.Frame(1f / 60f);
    }

    /// <summary>Frames (at most the given number) until the object at name/path is there, which must come; returns it.</summary>
    public static GameObject WaitFor(string name, int frames)
    {
        for (int i = 0; i < frames && GameObject.Find(name) == null; i++) Engine.Frame(1f / 60f);
        Assert.NotNull(GameObject.Find(name));
        return GameObject.Find(name);
    }

    /// <summary>The text of the label at path.</summary>
    public static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    /// <summary>Frames with a little real time between them (for the loopback answers) until cond holds.</summary>
    public static void RunUntil(Func<bool> cond, double seconds = 10)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!cond())
        {
            Assert.True(DateTime.UtcNow < end, "condition not met in " + seconds + " s");
            Engine.Frame(1f / 60f);
            System.Threading.Thread.Sleep(2);
        }
    }

    // ---- the Lua side ----

    /// <summary>A table of a loaded Lua module.</summary>
    public static LuaTable Table(string file, string name) { return LuaManager.Instance[file].getTable(name); }
    /// <summary>The player's save (LocalPlayerInfo).</summary>
    public static LuaTable Player() { return Table("localdata/localplayerinfo", "LocalPlayerInfo"); }
    public static int Coins() { return Util.Int(Player()["m_Coin"]); }
    public static int ItemNum(int id) { return Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", id)[0]); }
    public static int GuideIndex() { return Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]); }
    /// <summary>The game's Lua config (main's getConfigTable: serverPort, limitmoney, bGiftUI...).</summary>
    public static LuaTable LuaConfig() { return (LuaTable)LuaManager.callFunction("main", "getConfigTable")[0]; }

    // ---- the stand-in servers ----

    /// <summary>A quiet game server stand-in on a free port of the config's host, which the game's Lua config then names
    /// (config/config's table, there from the boot's first frame, before main).</summary>
    public static Server StartServer()
    {
        Server s = Server.Start(ServerConfig.Read(Root).Host, 0);
        s.Log = m => { };
        Table("config/config", "Config")["serverPort"] = s.Port;
        return s;
    }

    /// <summary>The game's connection closed, then the server stopped.</summary>
    public static void StopServer(Server s)
    {
        NetworkManager.getInstance().CloseNetwork();
        s.Stop();
    }
}

/// <summary>The HTTP time stand-in on a free port of the config's time host, answering Utc, and the host the game's
/// code names (DateManager) mapped to it.</summary>
public sealed class TimeSource : IDisposable
{
    public readonly TimeServer Server;
    public readonly string Host;
    public DateTime Utc;

    public TimeSource(DateTime utc)
    {
        Utc = utc;
        ServerConfig c = ServerConfig.Read(GameHost.Root);
        Server = TimeServer.Start(new Uri(c.TimeUrl).Host, 0);
        Server.Now = () => Utc;
        Host = c.TimeHost;
        WWW.HostMap[Host] = Server.Host + ":" + Server.Port;
    }

    public int Requests { get { lock (Server.Requests) return Server.Requests.Count; } }

    public void Dispose()
    {
        WWW.HostMap.Remove(Host);
        Server.Stop();
    }
}
