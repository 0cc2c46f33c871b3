// The device stand-in as the game reaches it: AndroidJavaClass calls, and answers that come back through
// UnitySendMessage at the start of the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>Stands on "SDKPlugin" in these tests and records what the SDK sends it.</summary>
public class SdkPluginProbe : MonoBehaviour
{
    public readonly List<string> Got = new List<string>();
    void onIAPInitFinish(string s) { Got.Add("init:" + s); }
    void onIAPBillingFinish(string s) { Got.Add("bill:" + s); }
    void onLoginFinish(string s) { Got.Add("login:" + s); }
    void ExitCallback(string s) { Got.Add("exit:" + s); }
}

public class DeviceTests
{
    static SdkPluginProbe Plugin()
    {
        Engine.Init(GameHost.Root, Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid().ToString("N")));
        return new GameObject("SDKPlugin").AddComponent<SdkPluginProbe>();
    }

    static AndroidJavaClass Sys() { return new AndroidJavaClass("platform.system.manager.SystemManager"); }

    [Fact]
    public void SystemManagerAnswersFromTheAssetsFolderAndTheDeviceSettings()
    {
        Plugin();
        byte[] asset = Sys().CallStatic<byte[]>("getAssetsByteData", "lua/protocol/protocolhelper.lua");
        Assert.Equal(File.ReadAllBytes(Path.Combine(GameHost.Root, "assets", "lua", "protocol", "protocolhelper.lua")), asset);
        Assert.Null(Sys().CallStatic<byte[]>("getAssetsByteData", "lua/no/such.lua"));
        Assert.Equal("1", Sys().CallStatic<string>("getAppVersion"));
        Device.AppVersion = "7";
        Assert.Equal(7, int.Parse(Sys().CallStatic<string>("getAppVersion")));
        Assert.Equal("", Sys().CallStatic<string>("getExternDataPath"));
        Assert.Equal(5, Sys().CallStatic<int>("getSimState"));
        Assert.Equal(Device.SignatureOf(Device.SigningCertificate), Sys().CallStatic<string>("getAPKSignature", Device.PackageName));
        Sys().CallStatic("openWebpage", "http://example.invalid/x");
        Assert.Equal(new[] { "http://example.invalid/x" }, Device.OpenedWebpages.ToArray());
        Assert.Throws<AndroidJavaException>(() => Sys().CallStatic("noSuchMethod"));
    }

    [Fact]
    public void NetworkStateIsTheDevicesOwnAndShowsThroughTheContext()
    {
        Plugin();
        Func<bool> connected = () =>
        {
            string svc = new AndroidJavaClass("android.content.Context").GetStatic<string>("CONNECTIVITY_SERVICE");
            AndroidJavaObject cm = Sys().CallStatic<AndroidJavaObject>("getContext").Call<AndroidJavaObject>("getSystemService", svc);
            foreach (AndroidJavaObject ni in cm.Call<AndroidJavaObject[]>("getAllNetworkInfo"))
                if (ni.Call<AndroidJavaObject>("getState").Call<string>("name") == "CONNECTED") return true;
            return false;
        };
        Assert.True(connected());
        Device.NetworkAvailable = false;
        Assert.False(connected());
        Engine.Reset();
        Assert.True(Device.NetworkAvailable);
    }

    [Fact]
    public void SignatureThroughThePackageManagerIsTheCertificatesSha1()
    {
        Plugin();
        AndroidJavaObject ctx = Sys().CallStatic<AndroidJavaObject>("getContext");
        int flags = new AndroidJavaClass("android.content.pm.PackageManager").GetStatic<int>("GET_SIGNATURES");
        AndroidJavaObject info = ctx.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", ctx.Call<string>("getPackageName"), flags);
        byte[] cert = info.Get<AndroidJavaObject[]>("signatures")[0].Call<byte[]>("toByteArray");
        AndroidJavaObject md = new AndroidJavaClass("java.security.MessageDigest").CallStatic<AndroidJavaObject>("getInstance", "SHA-1");
        md.Call("update", cert);
        byte[] digest = md.Call<byte[]>("digest");
        Assert.Equal(System.Security.Cryptography.SHA1.HashData(Device.SigningCertificate), digest);
    }

    [Fact]
    public void InitPaymentAnswersOneFrameLaterOnSdkPlugin()
    {
        SdkPluginProbe p = Plugin();
        new AndroidJavaClass("com.sdk.plugin.IAPPayment").CallStatic("InitPayment", new object[0]);
        Assert.Empty(p.Got);
        Engine.Frame(1f / 60);
        Assert.Equal(new[] { "init:init finished" }, p.Got.ToArray());
    }

    [Fact]
    public void PurchaseIsNeverPaidUnlessTheTestSaysSo()
    {
        SdkPluginProbe p = Plugin();
        AndroidJavaClass pay = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
        pay.CallStatic("Purchase", "30000912|1|B1", 1);
        Engine.Frame(1f / 60);
        Assert.StartsWith("bill:state:2|", p.Got[0]);

        Device.PaySucceedsForTest = true;
        pay.CallStatic("Purchase", "30000912|1|B2", 1);
        Engine.Frame(1f / 60);
        Assert.StartsWith("bill:state:1|paycode:30000912|", p.Got[1]);
        Assert.Equal(new[] { "30000912|1|B1", "30000912|1|B2" }, Device.Purchases.ToArray());

        Engine.Reset();
        Assert.False(Device.PaySucceedsForTest);
    }

    [Fact]
    public void LoginAnswersWithAStableUinAndATokenOnSdkPlugin()
    {
        SdkPluginProbe p = Plugin();
        new AndroidJavaClass("com.sdk.plugin.IAPUserLogin").CallStatic("Login");
        new AndroidJavaClass("com.sdk.plugin.IAPUserLogin").CallStatic("Login");
        Engine.Frame(1f / 60);
        Assert.Equal(2, p.Got.Count);
        Assert.StartsWith("login:state:1|uin:" + Device.Uin + "|token:", p.Got[0]);
        Assert.EndsWith("|extra:|app_data:", p.Got[0]);
        Assert.NotEqual(p.Got[0], p.Got[1]);   // a new token each login
    }

    [Fact]
    public void TheExitDialogWaitsForTheUsersAnswer()
    {
        SdkPluginProbe p = Plugin();
        AndroidJavaClass pay = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
        pay.CallStatic("OnExit");
        Engine.RunFrames(3);
        Assert.Equal("Exit", Device.OpenDialog);
        Assert.Empty(p.Got);
        Device.AnswerMessageBox("1");
        Assert.Null(Device.OpenDialog);
        Engine.Frame(1f / 60);
        Assert.Equal(new[] { "exit:1" }, p.Got.ToArray());

        Device.AnswerMessageBox("0");   // answered ahead: the next dialog closes as it opens
        pay.CallStatic("OnExit");
        Engine.Frame(1f / 60);
        Assert.Equal("exit:0", p.Got[1]);
        Assert.False(pay.CallStatic<bool>("isMusicEnabled") == false);
    }
}
