// Stand-in for the Android phone the game runs on: its settings (network, app version, package, signing
// certificate, SIM, storage, music switch, SDK account), what the user answers in the native dialogs, and
// the record of what the game asked of it (web pages opened, purchases, quit...). The Java classes the game
// reaches through AndroidJavaClass are answered by SystemManagerJava.cs and SdkPluginJava.cs in this folder;
// they call back into the game only as Android does, through UnitySendMessage(objectName, method, string),
// which the engine stand-in delivers on the main thread at the start of the next frame.
//
// The handlers are registered when this assembly loads. Engine.Init / Engine.Reset put the device back to its
// factory state, so a host or test sets what it needs after Engine.Init.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public static class Device
{
    // ---- settings (the host's or a test's) ----
    /// <summary>Whether the phone has a network connection (ConnectivityManager reports CONNECTED).</summary>
    public static bool NetworkAvailable = true;
    /// <summary>The installed app's version code, an integer string.</summary>
    public static string AppVersion = "1";
    /// <summary>The installed app's package name.</summary>
    public static string PackageName = "com.fenvavel.happyrun";
    /// <summary>The certificate the APK is signed with (Signature.toByteArray).</summary>
    public static byte[] SigningCertificate = Encoding.ASCII.GetBytes("CN=Android Debug,O=Android,C=US (stand-in debug key)");
    /// <summary>External storage root SystemManager.getExternDataPath answers; "" = none, the game uses persistentDataPath.</summary>
    public static string ExternDataPath = "";
    public static string SimOperatorName = "中国移动";
    /// <summary>TelephonyManager SIM state: 5 = SIM_STATE_READY, 1 = SIM_STATE_ABSENT.</summary>
    public static int SimState = 5;
    /// <summary>The promotion-package mark from the manifest metadata.</summary>
    public static string MobileMark = "0";
    /// <summary>The payment SDK's music switch (IAPPayment.isMusicEnabled).</summary>
    public static bool MusicEnabled = true;
    /// <summary>The login SDK's answer state (1 = success).</summary>
    public static int LoginState = 1;
    /// <summary>The SDK account id; null = one derived from this machine.</summary>
    public static string LoginUin = null;

    /// <summary>Whether the payment SDK reports a purchase as paid. Off on every device; only a test's own code
    /// may turn it on (internal: no host, setting or config can), and Engine.Reset turns it off again.</summary>
    internal static bool PaySucceedsForTest = false;

    // ---- what the game asked ----
    public static readonly List<string> OpenedWebpages = new List<string>();
    /// <summary>Pay codes passed to IAPPayment.Purchase, in order.</summary>
    public static readonly List<string> Purchases = new List<string>();
    public static readonly List<string> Calls = new List<string>();
    public static int MoreGameCount;
    public static bool QuitCalled;

    // ---- native dialogs ----
    /// <summary>The native dialog on screen: "SystemManager" (showMessageBox) or "Exit" (the SDK's exit
    /// dialog, OnExit), or null when none is open.</summary>
    public static string OpenDialog { get; private set; }
    /// <summary>The open dialog's texts (title, message, ok, cancel for showMessageBox).</summary>
    public static string[] OpenDialogTexts { get; private set; }
    static string s_presetAnswer;

    /// <summary>The user's answer to the native dialog: "0" = OK / quit, "1" = cancel. Answers the open dialog,
    /// or, with none open, the next one as soon as it opens. The game hears it through UnitySendMessage.</summary>
    public static void AnswerMessageBox(string answer)
    {
        if (OpenDialog == null)
        {
            s_presetAnswer = answer;
            return;
        }
        string kind = OpenDialog;
        OpenDialog = null;
        OpenDialogTexts = null;
        if (kind == "Exit")
        {
            AndroidJavaClass.UnitySendMessage(SdkPluginJava.PluginObject, "ExitCallback", answer);
            return;
        }
        string holder = ObjectWith("SystemManager");
        if (holder == null) Debug.LogWarning("Device: no object holds SystemManager; the dialog's answer goes nowhere");
        else AndroidJavaClass.UnitySendMessage(holder, "keyPadCallback", answer);
    }

    internal static void ShowDialog(string kind, params string[] texts)
    {
        if (OpenDialog != null) return;
        OpenDialog = kind;
        OpenDialogTexts = texts;
        Debug.Log("[device] dialog " + kind + ": " + string.Join(" / ", texts));
        if (s_presetAnswer != null)
        {
            string a = s_presetAnswer;
            s_presetAnswer = null;
            AnswerMessageBox(a);
        }
    }

    /// <summary>The name of the first live object that carries a component of this class name.</summary>
    internal static string ObjectWith(string componentName)
    {
        foreach (GameObject go in Engine.AllObjects())
            if (go != null && go.activeInHierarchy && go.GetComponent(componentName) != null) return go.name;
        return null;
    }

    /// <summary>The signing certificate's fingerprint as the device's getAPKSignature gives it: upper-case hex MD5.</summary>
    public static string SignatureOf(byte[] cert)
    {
        using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(cert)).Replace("-", "");
    }

    /// <summary>The SDK account id this phone logs in with.</summary>
    public static string Uin
    {
        get
        {
            if (!string.IsNullOrEmpty(LoginUin)) return LoginUin;
            return "u" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12);
        }
    }

    internal static void Record(JavaCall call) { Calls.Add(call.ToString()); }

    /// <summary>Factory state: settings back to their defaults, records and dialogs cleared.</summary>
    public static void ResetState()
    {
        NetworkAvailable = true;
        AppVersion = "1";
        PackageName = "com.fenvavel.happyrun";
        SigningCertificate = Encoding.ASCII.GetBytes("CN=Android Debug,O=Android,C=US (stand-in debug key)");
        ExternDataPath = "";
        SimOperatorName = "中国移动";
        SimState = 5;
        MobileMark = "0";
        MusicEnabled = true;
        LoginState = 1;
        LoginUin = null;
        PaySucceedsForTest = false;
        OpenedWebpages.Clear();
        Purchases.Clear();
        Calls.Clear();
        MoreGameCount = 0;
        QuitCalled = false;
        OpenDialog = null;
        OpenDialogTexts = null;
        s_presetAnswer = null;
    }

    static bool s_installed;

#pragma warning disable CA2255
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Install()
    {
        if (s_installed) return;
        s_installed = true;
        SystemManagerJava.Register();
        SdkPluginJava.Register();
        Engine.Resetting += ResetState;
    }

    internal static AndroidJavaException NoSuchMember(JavaCall call)
    {
        return new AndroidJavaException("java.lang.NoSuchMethodError: " + call.ClassName + "." + call.Member);
    }
}
