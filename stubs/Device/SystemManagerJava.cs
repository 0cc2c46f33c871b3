// Stand-in for the Android side of the game's SystemManager: the Java class platform.system.manager.SystemManager
// (APK assets, app version, APK signature, the activity context, native message box, web page, storage, SIM,
// quit), com.fenvavel.happyrun.MyApplication (mobile mark) and the few Android framework classes the C# reaches
// through the context: Context, PackageManager / PackageInfo / Signature, ConnectivityManager / NetworkInfo and
// java.security.MessageDigest. Answers come from the Device settings; APK assets are the project's assets/ folder.
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

static class SystemManagerJava
{
    public const string ClassName = "platform.system.manager.SystemManager";
    const string Activity = "com.unity3d.player.UnityPlayerActivity";

    internal static void Register()
    {
        AndroidJavaClass.Register(ClassName, SystemManager);
        AndroidJavaClass.Register("com.fenvavel.happyrun.MyApplication", MyApplication);
        AndroidJavaClass.Register(Activity, ActivityObject);
        AndroidJavaClass.Register("android.content.Context", Context);
        AndroidJavaClass.Register("android.content.pm.PackageManager", PackageManager);
        AndroidJavaClass.Register("android.content.pm.PackageInfo", PackageInfo);
        AndroidJavaClass.Register("android.content.pm.Signature", Signature);
        AndroidJavaClass.Register("android.net.ConnectivityManager", ConnectivityManager);
        AndroidJavaClass.Register("android.net.NetworkInfo", NetworkInfo);
        AndroidJavaClass.Register("android.net.NetworkInfo$State", NetworkState);
        AndroidJavaClass.Register("java.security.MessageDigest", MessageDigest);
    }

    static object SystemManager(JavaCall call)
    {
        if (call.Kind != JavaCallKind.CallStatic) throw Device.NoSuchMember(call);
        switch (call.Member)
        {
            case "getAssetsByteData": return AssetBytes(Arg(call, 0));
            case "getAppVersion": return Device.AppVersion;
            case "getAPKSignature":
                return Arg(call, 0) == Device.PackageName ? Device.SignatureOf(Device.SigningCertificate) : "";
            case "getContext": return AndroidJavaObject.Wrap(Activity, "activity");
            case "showMessageBox":
                Device.Record(call);
                Device.ShowDialog("SystemManager", Arg(call, 0), Arg(call, 1), Arg(call, 2), Arg(call, 3));
                return null;
            case "openWebpage":
                Device.Record(call);
                Device.OpenedWebpages.Add(Arg(call, 0));
                Debug.Log("[device] open web page " + Arg(call, 0));
                return null;
            case "getExternDataPath": return Device.ExternDataPath;
            case "getSimOperatorName": return Device.SimOperatorName;
            case "getSimState": return Device.SimState;
            case "Quit":
                Device.Record(call);
                Device.QuitCalled = true;
                Application.Quit();
                return null;
            default: throw Device.NoSuchMember(call);
        }
    }

    /// <summary>An APK asset: the file under the project's assets/ folder; null when there is none.</summary>
    static byte[] AssetBytes(string path)
    {
        if (string.IsNullOrEmpty(path) || Engine.ProjectRoot == null) return null;
        string full = Path.GetFullPath(Path.Combine(Engine.ProjectRoot, "assets", path.TrimStart('/')));
        string root = Path.GetFullPath(Path.Combine(Engine.ProjectRoot, "assets"));
        if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
        {
            Debug.LogWarning("[device] no asset " + path);
            return null;
        }
        return File.ReadAllBytes(full);
    }

    static object MyApplication(JavaCall call)
    {
        if (call.Kind == JavaCallKind.CallStatic && call.Member == "getMobileMark") return Device.MobileMark;
        throw Device.NoSuchMember(call);
    }

    static object ActivityObject(JavaCall call)
    {
        switch (call.Member)
        {
            case "getPackageName": return Device.PackageName;
            case "getPackageManager": return AndroidJavaObject.Wrap("android.content.pm.PackageManager", "pm");
            case "getSystemService":
                // Any service name but "connectivity" gives null in this stub, while Android's
                // getSystemService returns the service for every name it knows.
                return Arg(call, 0) == "connectivity" ? AndroidJavaObject.Wrap("android.net.ConnectivityManager", "cm") : null;
            default: throw Device.NoSuchMember(call);
        }
    }

    static object Context(JavaCall call)
    {
        if (call.Kind == JavaCallKind.GetStatic && call.Member == "CONNECTIVITY_SERVICE") return "connectivity";
        throw Device.NoSuchMember(call);
    }

    static object PackageManager(JavaCall call)
    {
        if (call.Kind == JavaCallKind.GetStatic && call.Member == "GET_SIGNATURES") return 64;
        if (call.Kind == JavaCallKind.Call && call.Member == "getPackageInfo")
        {
            if (Arg(call, 0) != Device.PackageName) throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + Arg(call, 0));
            return AndroidJavaObject.Wrap("android.content.pm.PackageInfo", Arg(call, 0));
        }
        throw Device.NoSuchMember(call);
    }

    static object PackageInfo(JavaCall call)
    {
        if (call.Kind == JavaCallKind.Get && call.Member == "signatures")
            return new AndroidJavaObject[] { AndroidJavaObject.Wrap("android.content.pm.Signature", "cert") };
        throw Device.NoSuchMember(call);
    }

    static object Signature(JavaCall call)
    {
        if (call.Member == "toByteArray") return (byte[])Device.SigningCertificate.Clone();
        throw Device.NoSuchMember(call);
    }

    static object ConnectivityManager(JavaCall call)
    {
        if (call.Member == "getAllNetworkInfo")
            return new AndroidJavaObject[]
            {
                AndroidJavaObject.Wrap("android.net.NetworkInfo", "WIFI"),
                AndroidJavaObject.Wrap("android.net.NetworkInfo", "MOBILE"),
            };
        throw Device.NoSuchMember(call);
    }

    static object NetworkInfo(JavaCall call)
    {
        string type = (string)call.Instance.Tag;
        bool connected = Device.NetworkAvailable && type == "WIFI";
        switch (call.Member)
        {
            case "getTypeName": return type;
            // MOBILE is always DISCONNECTED, and WIFI is CONNECTED only while
            // Device.NetworkAvailable is set, whereas Android reports each network's real state.
            case "getState": return AndroidJavaObject.Wrap("android.net.NetworkInfo$State", connected ? "CONNECTED" : "DISCONNECTED");
            default: throw Device.NoSuchMember(call);
        }
    }

    static object NetworkState(JavaCall call)
    {
        if (call.Member == "name") return (string)call.Instance.Tag;
        throw Device.NoSuchMember(call);
    }

    /// <summary>java.security.MessageDigest: getInstance(algorithm), update(bytes), digest(), reset().</summary>
    static object MessageDigest(JavaCall call)
    {
        if (call.Kind == JavaCallKind.CallStatic && call.Member == "getInstance")
        {
            string alg = Arg(call, 0).ToUpperInvariant().Replace("-", "");
            // Only SHA-1, MD5 and SHA-256 exist here. Other names such as SHA-512 throw, though
            // Java's standard providers supply them.
            if (alg != "SHA1" && alg != "MD5" && alg != "SHA256")
                throw new AndroidJavaException("java.security.NoSuchAlgorithmException: " + Arg(call, 0));
            return AndroidJavaObject.Wrap("java.security.MessageDigest", new Digest { Algorithm = alg });
        }
        Digest d = call.Instance == null ? null : call.Instance.Tag as Digest;
        if (d == null) throw Device.NoSuchMember(call);
        switch (call.Member)
        {
            case "update":
                {
                    // Only a byte-array first argument is hashed, and always whole. Java's
                    // update(byte[], int, int) hashes just that range, and update(byte) hashes one
                    // byte, which this stub drops.
                    byte[] b = call.Args.Length > 0 ? call.Args[0] as byte[] : null;
                    if (b != null) d.Data.Write(b, 0, b.Length);
                    return null;
                }
            case "digest":
                {
                    // Any argument is ignored here, while Java's digest(byte[]) first hashes that
                    // array into the result.
                    byte[] data = d.Data.ToArray();
                    d.Data.SetLength(0);
                    using (HashAlgorithm h = d.Algorithm == "SHA1" ? (HashAlgorithm)SHA1.Create() : d.Algorithm == "MD5" ? MD5.Create() : SHA256.Create())
                        return h.ComputeHash(data);
                }
            case "reset":
                d.Data.SetLength(0);
                return null;
            default: throw Device.NoSuchMember(call);
        }
    }

    sealed class Digest
    {
        public string Algorithm;
        public readonly MemoryStream Data = new MemoryStream();
    }

    internal static string Arg(JavaCall call, int i)
    {
        return call.Args.Length > i && call.Args[i] != null ? call.Args[i].ToString() : "";
    }
}
