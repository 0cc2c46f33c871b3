// Stand-in for the Android SDK plugin the game links: the Java classes com.sdk.plugin.IAPPayment (payment SDK:
// InitPayment, Purchase, Moregame, OnExit, isMusicEnabled, ShareScreen) and com.sdk.plugin.IAPUserLogin
// (account SDK: Login). They answer as the native SDK does, through UnitySendMessage to the "SDKPlugin"
// object, so the answers reach the game at the start of the next frame:
//   InitPayment -> onIAPInitFinish("init finished")
//   Purchase    -> onIAPBillingFinish("state:2|...") : never paid, unless a test's own code set
//                  Device.PaySucceedsForTest, then "state:1|..."
//   OnExit      -> the SDK's exit dialog; Device.AnswerMessageBox answers it with ExitCallback("0"|"1")
//   Login       -> onLoginFinish("state:1|uin:...|token:...|extra:|app_data:")
using System;
using UnityEngine;

static class SdkPluginJava
{
    /// <summary>The object the SDK messages (IAPPayment.InitPayment / IAPUserLogin.InitLogin create it).</summary>
    public const string PluginObject = "SDKPlugin";
    static int s_order;

    internal static void Register()
    {
        AndroidJavaClass.Register("com.sdk.plugin.IAPPayment", Payment);
        AndroidJavaClass.Register("com.sdk.plugin.IAPUserLogin", UserLogin);
    }

    static object Payment(JavaCall call)
    {
        if (call.Kind != JavaCallKind.CallStatic) throw Device.NoSuchMember(call);
        switch (call.Member)
        {
            case "InitPayment":
                Device.Record(call);
                AndroidJavaClass.UnitySendMessage(PluginObject, "onIAPInitFinish", "init finished");
                return null;
            case "Purchase":
                {
                    Device.Record(call);
                    string paycode = SystemManagerJava.Arg(call, 0);
                    Device.Purchases.Add(paycode);
                    // the pay code's first piece is the SDK's item code; the rest is the game's own data
                    string item = paycode.Split('|')[0];
                    string answer;
                    if (Device.PaySucceedsForTest)
                        answer = string.Format("state:1|paycode:{0}|orderid:T{1:D8}", item, ++s_order);
                    else
                        answer = string.Format("state:2|paycode:{0}|errcode:1001|errmsg:unpaid", item);
                    Debug.Log("[device] purchase " + item + " -> " + answer);
                    AndroidJavaClass.UnitySendMessage(PluginObject, "onIAPBillingFinish", answer);
                    return null;
                }
            case "Moregame":
                Device.Record(call);
                Device.MoreGameCount++;
                return null;
            case "OnExit":
                Device.Record(call);
                Device.ShowDialog("Exit", "exit the game?");
                return null;
            case "isMusicEnabled":
                return Device.MusicEnabled;
            case "ShareScreen":
                Device.Record(call);
                return null;
            default:
                throw Device.NoSuchMember(call);
        }
    }

    static object UserLogin(JavaCall call)
    {
        if (call.Kind != JavaCallKind.CallStatic) throw Device.NoSuchMember(call);
        switch (call.Member)
        {
            case "Login":
                {
                    Device.Record(call);
                    string answer;
                    if (Device.LoginState == 1)
                        answer = string.Format("state:1|uin:{0}|token:{1}|extra:|app_data:", Device.Uin, Guid.NewGuid().ToString("N"));
                    else
                        answer = "state:" + Device.LoginState;
                    AndroidJavaClass.UnitySendMessage(PluginObject, "onLoginFinish", answer);
                    return null;
                }
            default:
                throw Device.NoSuchMember(call);
        }
    }
}
