// UpdateManager's start-up check and the SDK login, run against the device and server stand-ins with the real
// Lua config and protocol helper: offline it reads the local sign cache, online the licence check is refused
// by the server stand-in, and either way Msg_CheckUpdate lets the boot go on; an old app version gets the
// forced or the optional update prompt.
using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using ICSharpCode.SharpZipLib.BZip2;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class UpdateChainTests : IDisposable
{
    readonly List<string> m_posted = new List<string>();
    readonly UNotificationEventHandler m_observer;
    Server m_server;

    public UpdateChainTests()
    {
        m_observer = (name, args) => m_posted.Add(name);
    }

    void Observe(params string[] names)
    {
        foreach (string n in names) UNotificationCenter.sharedNotificationCenter().addObserver(n, m_observer);
    }

    public void Dispose()
    {
        if (m_server != null) NetHost.Stop(m_server);
        else if (LuaManager.Instance != null) LuaManager.Instance.Destroy();
    }

    static string SignCache { get { return Path.Combine(Application.persistentDataPath, AppConst.AppMark, "basedata.bin"); } }

    [Fact]
    public void OfflineTheCheckReadsTheLocalSignCacheAndPostsMsgCheckUpdate()
    {
        NetHost.StartLua();
        Device.NetworkAvailable = false;
        Assert.False(SystemManager.isNetworkAvailable());
        Observe("Msg_CheckUpdate");
        UpdateManager.bDisableGame = 1;

        UpdateManager.startCheckUpdate();

        Assert.Equal(new[] { "Msg_CheckUpdate" }, m_posted.ToArray());
        Assert.Equal(0, UpdateManager.bDisableGame);          // first start: no cache, nothing to hold against
        Assert.True(Directory.Exists(Path.GetDirectoryName(SignCache)));
        Assert.Null(GameObject.Find(ManagerName.Network));    // no connection was tried
    }

    [Fact]
    public void TheServerRefusesTheLicenceSoTheGameIsDisabledAndStaysSoOffline()
    {
        m_server = NetHost.StartLuaAndServer();
        m_server.GiftState = 0;
        SystemManager.DeviceIdentifier = "device-1";
        Observe("Msg_CheckUpdate", "Msg_NetworkError");
        Assert.True(SystemManager.isNetworkAvailable());

        UpdateManager.startCheckUpdate();
        RunUntil(() => m_posted.Count > 0);

        Assert.Equal(new[] { "Msg_CheckUpdate" }, m_posted.ToArray());
        Assert.Equal(1, UpdateManager.bDisableGame);
        Assert.Equal(new[] { "PackageSign", "GiftSwitch", "CheckVersion" }, m_server.Requests.ToArray());
        Assert.Equal(false, LuaConfig()["bGiftUI"]);   // the server's gift switch
        // closed after CheckVersion: the server dropping it now is no network error
        m_server.DropConnections();
        System.Threading.Thread.Sleep(100);
        Engine.RunFrames(2);
        Assert.True(File.Exists(SignCache));

        // the next start has no network: the refusal kept in the cache still holds
        Device.NetworkAvailable = false;
        UpdateManager.bDisableGame = 0;
        UpdateManager.startCheckUpdate();
        Assert.Equal(1, UpdateManager.bDisableGame);
        Assert.Equal(2, m_posted.Count);
    }

    [Fact]
    public void WithNoServerTheCheckStillFinishes()
    {
        NetHost.StartLua();
        NetHost.SetServerPort(NetHost.FreePort());
        Observe("Msg_CheckUpdate");
        UpdateManager.startCheckUpdate();
        RunUntil(() => m_posted.Count > 0);
        Assert.Equal(new[] { "Msg_CheckUpdate" }, m_posted.ToArray());
        Assert.Equal(0, UpdateManager.bDisableGame);
    }

    [Fact]
    public void SdkLoginGetsAUserIdFromTheServerStablePerAccount()
    {
        m_server = NetHost.StartLuaAndServer();
        IAPUserLogin.InitLogin();
        List<IAPUserLogin.LoginRes> results = new List<IAPUserLogin.LoginRes>();
        IAPUserLogin.getInstance().Login((state, info) => results.Add(state));
        RunUntil(() => results.Count == 1);
        string userId = IAPUserLogin.getLoginInfo("user_id");
        Assert.Equal(IAPUserLogin.LoginRes.Success, results[0]);
        Assert.Equal(Device.Uin, IAPUserLogin.getLoginInfo("uin"));
        Assert.True(Util.Int(userId) > 0);
        Assert.Contains("SDKLogin", m_server.Requests);

        IAPUserLogin.getInstance().Login((state, info) => results.Add(state));
        RunUntil(() => results.Count == 2);
        Assert.Equal(userId, IAPUserLogin.getLoginInfo("user_id"));
        Assert.Null(GameObject.Find("ui_loadingLayer"));
    }

    /// <summary>A boot online with the server stand-in at the given versions and the device reporting appVersion,
    /// run until the update check's prompt is up.</summary>
    void BootToUpdatePrompt(int current, int min, string appVersion)
    {
        GameHost.Boot();
        m_server = StartServer();
        m_server.CurrentVersion = current;
        m_server.MinVersion = min;
        Device.AppVersion = appVersion;
        RunUntil(() => GameObject.Find("ui_messagebox") != null);
        Assert.Equal(new[] { "PackageSign", "GiftSwitch", "CheckVersion" }, m_server.Requests.ToArray());
    }

    [Fact]
    public void BelowTheMinimumVersionTheUpdateIsForcedAboveItOptional()
    {
        // below the minimum: one button, which opens the download page and then asks to quit
        BootToUpdatePrompt(3, 2, "1");
        Assert.Equal("亲，有新版本喔！更多好玩的内容，点击更新吧。", Text("ui_messagebox/Anchor_center/Label_info"));
        Assert.Null(GameObject.Find("ui_messagebox/Anchor_center/Button_cancel"));
        Click("ui_messagebox/Anchor_center/Button_submit2");
        Assert.Equal(1, UpdateManager.bUpdateGame);
        Assert.Equal(new[] { string.Format(UpdateManager.PackageDownUrl, "default") }, Device.OpenedWebpages.ToArray());
        Assert.Equal("正在更新中，请退出游戏。", Text("ui_messagebox/Anchor_center/Label_info"));
        Click("ui_messagebox/Anchor_center/Button_submit2");
        Assert.True(Device.QuitCalled);
        Assert.DoesNotContain("SDKLogin", m_server.Requests);
        StopServer(m_server);

        // at the minimum but below the current version: 更新 or 稍后; later lets the boot go on to the login
        BootToUpdatePrompt(3, 2, "2");
        Assert.Equal("亲，有新版本喔！更多好玩的闯关冒险，想挑战吗？", Text("ui_messagebox/Anchor_center/Label_info"));
        Assert.Equal("更  新", Text("ui_messagebox/Anchor_center/Button_submit/Label"));
        Assert.Equal("稍  后", Text("ui_messagebox/Anchor_center/Button_cancel/Label"));
        Click("ui_messagebox/Anchor_center/Button_cancel");
        RunUntil(() => m_server.Requests.Contains("SDKLogin"));
        Assert.Equal(0, UpdateManager.bUpdateGame);
        Assert.Empty(Device.OpenedWebpages);
        Assert.False(Device.QuitCalled);
    }

    static byte[] BZip(byte[] data)
    {
        MemoryStream m = new MemoryStream();
        using (BZip2OutputStream z = new BZip2OutputStream(m)) z.Write(data, 0, data.Length);
        return m.ToArray();
    }

    static byte[] Int64(long v) { return BitConverter.GetBytes(v); }   // bsdiff's offtout for v >= 0 (little endian)

    [Fact]
    public void APatchBuildsTheNewFileFromTheOld()
    {
        Engine.Init(GameHost.Root, GameHost.Data);
        Directory.CreateDirectory(AssetsManager.WritePath);
        byte[] oldData = System.Text.Encoding.ASCII.GetBytes("hello world");
        byte[] newData = System.Text.Encoding.ASCII.GetBytes("hello there!");
        // one control entry: 6 bytes old+diff ("hello "), 6 bytes from the extra block ("there!"), no seek
        MemoryStream ctrl = new MemoryStream();
        foreach (long v in new long[] { 6, 6, 0 }) ctrl.Write(Int64(v), 0, 8);
        byte[] c = BZip(ctrl.ToArray()), d = BZip(new byte[6]), e = BZip(System.Text.Encoding.ASCII.GetBytes("there!"));
        MemoryStream patch = new MemoryStream();
        patch.Write(System.Text.Encoding.ASCII.GetBytes("BSDIFF40"), 0, 8);
        foreach (long v in new long[] { c.Length, d.Length, newData.Length }) patch.Write(Int64(v), 0, 8);
        patch.Write(c, 0, c.Length); patch.Write(d, 0, d.Length); patch.Write(e, 0, e.Length);
        File.WriteAllBytes(Path.Combine(AssetsManager.WritePath, "old.bin"), oldData);
        File.WriteAllBytes(Path.Combine(AssetsManager.WritePath, "p.patch"), patch.ToArray());

        AssetsManager.buildPatch("old.bin", "new.bin", "p.patch");

        Assert.Equal(newData, File.ReadAllBytes(Path.Combine(AssetsManager.WritePath, "new.bin")));

        // without its patch file the build fails to the caller and leaves no new file
        Assert.Throws<FileNotFoundException>(() => AssetsManager.buildPatch("old.bin", "new2.bin", "missing.patch"));
        Assert.False(File.Exists(Path.Combine(AssetsManager.WritePath, "new2.bin")));
    }
}
