/*
 * Bridges the game to the Android Java side and to app lifecycle events. Start sets the static
 * Instance, empties a log file and routes Unity log messages into it when AppConst.ShowLog is set.
 * Update measures FPS for OnGUI to draw. Escape opens a native exit dialog whose answer returns
 * through keyPadCallback, which either quits after a delay or resumes time and posts a cancel
 * notification. Pause and focus callbacks drive a two-flag sequence that posts enter-background
 * and resume notifications. The static helpers each call a Java class, and several of them log and
 * return a default when the call throws.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using SimpleFramework;

public class SystemManager : ObjectBase
{
    public static string DeviceIdentifier;

    protected string m_logPath;

    /// <summary>
    /// The two flags sequence the lifecycle callbacks: the first pause sets state1, the following
    /// focus sets state2, and the next pause with both set fires the resume handling and clears
    /// both.
    /// </summary>
    private bool m_bAppState1 = false;
    private bool m_bAppState2 = false;
    private bool m_bQuit = false;

    /// <summary>
    /// Holds the last frame's FPS as text; Update writes it and OnGUI draws it.
    /// </summary>
    private string m_fps = string.Empty;

    /// <summary>
    /// Assigned only in Start, so it stays null until this component has started.
    /// </summary>
    public static SystemManager Instance = null;

    void Start()
    {
        Instance = this;
        Application.RegisterLogCallback(logCallback);

        string dirPath = Application.dataPath;
        // In the Windows editor the log goes one level above Assets, which is the project folder.
        // Everywhere else it goes to persistentDataPath.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            dirPath = Application.dataPath + "/..";
        }
        else
        {
            dirPath = Application.persistentDataPath;
        }

        m_logPath = string.Format("{0}/app.log", dirPath);

        // FileMode.Create truncates any earlier log, so each run starts with an empty file.
        FileStream fs = new FileStream(m_logPath, FileMode.Create);
        fs.Close();

        m_bAppState1 = false;
        m_bAppState2 = false;
        m_bQuit = false;
    }

    void OnDestroy()
    {
        MonoBehaviour.print("SystemManager OnDestroy!");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            showMessageBox("警告", "是否退出游戏?", "是", "取消");
        }

        // Unscaled time keeps the FPS readable while timeScale is 0 during the dialog. For
        // example, 0.016 s gives "62.50".
        float curFps = 1.0f / Time.unscaledDeltaTime;
        m_fps = string.Format("{0:F2}", curFps);
    }

    public void showMessageBox(string title, string msg, string okButton, string cancelButton)
    {
        // The current timeScale is sent with Msg_BackButtonClicked before the game is paused, so
        // listeners receive the speed the game was running at.
        float timeScale = Time.timeScale;
        Time.timeScale = 0;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_BackButtonClicked", timeScale);
        // When the config has bExit, the exit goes to OnExit of a plugin Java class instead, and
        // the native dialog path is skipped.
        if (LuaManager.ConfigHaveKey("bExit"))
        {
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
                jc.CallStatic("OnExit");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // No exit handling is shown, so the game goes on as after a cancel.
                keyPadCallback("1");
            }
            return;
        }
        // m_bQuit blocks a second native dialog while one is open; it is reset only in
        // keyPadCallback (also called as a cancel when the dialog cannot be shown).
        if (!m_bQuit)
        {
            m_bQuit = true;
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
                jc.CallStatic("showMessageBox", title, msg, okButton, cancelButton);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // No dialog is shown, so the game goes on as after a cancel.
                keyPadCallback("1");
                return;
            }

            m_bQuit = true;
        }
    }

    /// <summary>
    /// 退出游戏的回掉函数
    /// </summary>
    /// <param name="msg">0:退出;1:取消</param>
    public void keyPadCallback(string msg)
    {
        // Java sends "0" to quit or "1" to cancel. Text that is not a number throws
        // FormatException, and any number other than 0 counts as cancel.
        int button = Convert.ToInt32(msg);
        if (button == 0)
        {
            // Invoke runs on scaled time, so timeScale must be 1 again before delayQuit is
            // scheduled, or it would not fire. The name string must match delayQuit, which calls
            // the static Quit wrapper 0.2 s later.
            Time.timeScale = 1;
            DateManager.saveTimeInfo();
            PluginUmeng.Quit();
            
            base.Invoke("delayQuit", 0.2f);
        }
        else
        {
            Time.timeScale = 1;
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_BackButtonCannel");
        }

        m_bQuit = false;
    }

    private void delayQuit()
    {
        Quit();
    }

    /// <summary>
    /// Trace: the first pause sets state1; a focus then posts enter-background and sets state2; the
    /// next pause posts the resume and clears both flags. A pause while state1 is set but state2 is
    /// not changes nothing.
    /// </summary>
    private void OnApplicationPause()
    {
        MonoBehaviour.print("OnApplicationPause pause");
        if (!m_bAppState1)
        {
            if (!m_bAppState2)
            {
                m_bAppState1 = true;
            }
        }
        else
        {
            if (m_bAppState2)
            {
                OnResumeBackground(string.Empty);
                m_bAppState1 = false;
                m_bAppState2 = false;
            }
        }
    }

    private void OnApplicationFocus()
    {
        MonoBehaviour.print("OnApplicationFocus focus");
        if (m_bAppState1 && !m_bAppState2)
        {
            OnEnterBackground(string.Empty);
            m_bAppState2 = true;
        }
    }

    private void OnEnterBackground(string info)
    {
        MonoBehaviour.print("====================OnEnterBackground===================");
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_EnterBackground");

    }

    private void OnResumeBackground(string info)
    {
        MonoBehaviour.print("===================OnResumeBackground===================");
        // Resuming resets UIHome.SignState and requests network time with UIHome.NetTimeCallback
        // before listeners hear Msg_ResumeBackground.
        UIHome.SignState = 0;
        DateManager.requestNetworkTime(UIHome.NetTimeCallback);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ResumeBackground");
    }

    /// <summary>
    /// 读取Assets目录下的文件
    /// </summary>
    /// <param name="pFileName"></param>
    /// <returns></returns>
    public static byte[] getAssetsByteData(string pFileName)
    {
        // Stays null when the Java call throws.
        byte[] data = null;

        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            data = jc.CallStatic<byte[]>("getAssetsByteData", pFileName);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return data;
    }

    /// <summary>
    /// 获取应用的版本号
    /// </summary>
    /// <returns></returns>
    public static string getAppVersion()
    {
        string version = string.Empty;
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            version = jc.CallStatic<string>("getAppVersion");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return version;
    }
    public static string getAPKSignature(string packageName)
    {
        string signature = string.Empty;
        try
        {
            // For this AppName the signature is computed in C# by getAPKSignature2. Any exception
            // it throws is caught below and yields an empty string.
            if (AppConst.AppName == "doulong")
            {
                signature = getAPKSignature2();
                return signature;
            }
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            signature = jc.CallStatic<string>("getAPKSignature",packageName);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return signature;
    }

    /// <summary>
    /// Reads the first signing certificate through PackageManager, takes its SHA-1 as hex,
    /// DES-encrypts the UTF-8 bytes with EncryptPatch, decodes the result back as UTF-8 text,
    /// hashes that with Util.md5 and uppercases it. It has no catch of its own.
    /// </summary>
    public static string getAPKSignature2() {
        string signature = string.Empty;
        AndroidJavaClass PackageManager = new AndroidJavaClass("android.content.pm.PackageManager");
        int GET_SIGNATURES = PackageManager.GetStatic<int>("GET_SIGNATURES");

        AndroidJavaClass SystemManager = new AndroidJavaClass("platform.system.manager.SystemManager");
        AndroidJavaObject currentActivity = SystemManager.CallStatic<AndroidJavaObject>("getContext");
        string PackageName = currentActivity.Call<string>("getPackageName");

        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", PackageName, GET_SIGNATURES);

        AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
        // Only the first signature is used; an empty array throws IndexOutOfRangeException.
        AndroidJavaObject signature2 = signatures[0];
        byte[] data=signature2.Call<byte[]>("toByteArray");
        signature = Sha1(data);
        byte[] dataDess=System.Text.Encoding.UTF8.GetBytes(signature);
        byte[] rawData = EncryptPatch.EncryptDES(dataDess);
        signature = System.Text.Encoding.UTF8.GetString(rawData);
        signature = Util.md5(signature);
        signature = signature.ToUpper();
        return signature;

    }

    public static string Sha1(byte[] data) 
    {
        try
        {
            AndroidJavaClass javamd = new AndroidJavaClass("java.security.MessageDigest");
            AndroidJavaObject messagedigest = javamd.CallStatic<AndroidJavaObject>("getInstance","SHA-1");
            // 添加要进行计算摘要的信息 
            messagedigest.Call("update", data);
            // 计算出摘要
            byte[] digesta = messagedigest.Call<byte[]>("digest");
            messagedigest.Call("reset");
            // Returns uppercase hex, or an empty string if any Java call fails.
            return bytesToHex(digesta); 

        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            return string.Empty;
        }

    } 

    public static string bytesToHex(byte[] bytes)
    {
        char[] hexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8',
            '9', 'A', 'B', 'C', 'D', 'E', 'F'};
        // Two characters per byte, high nibble first. For example, byte 0xA7 gives v=167 and p=10,
        // then 'A', then v&0xf=7, so "A7". Because v is 0..255 here, MoveByte always takes its
        // plain-shift branch.
        char[] buf = new char[bytes.Length * 2];
        int j=0;

        for (int i = 0; i < bytes.Length; i++)
        {
            int v = bytes[i] & 0xff;
            int p = MoveByte(v, 4);
            buf[j++] = hexDigits[p];
            buf[j++] = hexDigits[v & 0xf];
        }
        return new String(buf);
    }

    public static string getPackageName()
    {
        AndroidJavaClass SystemManager = new AndroidJavaClass("platform.system.manager.SystemManager");
        AndroidJavaObject currentActivity = SystemManager.CallStatic<AndroidJavaObject>("getContext");
        string PackageName = currentActivity.Call<string>("getPackageName");
        return PackageName;

    }


    /// <summary>
    /// 网络是否可用
    /// </summary>
    /// <returns></returns>
    public static bool isNetworkAvailable2()
    {
        // Reads the CONNECTIVITY_SERVICE constant, gets that service from the Java context, and
        // returns true at the first network whose state name is CONNECTED, logging its type name.
        // It throws on Java failure; isNetworkAvailable wraps it and returns false instead.
        AndroidJavaClass Context = new AndroidJavaClass("android.content.Context");
        string CONNECTIVITY_SERVICE = Context.GetStatic<string>("CONNECTIVITY_SERVICE");

        AndroidJavaClass SystemManager = new AndroidJavaClass("platform.system.manager.SystemManager");
        AndroidJavaObject currentActivity = SystemManager.CallStatic<AndroidJavaObject>("getContext");

        AndroidJavaObject service = currentActivity.Call<AndroidJavaObject>("getSystemService", CONNECTIVITY_SERVICE);

        if (service == null)
        {
            return false;
        }
        AndroidJavaObject[] info = service.Call<AndroidJavaObject[]>("getAllNetworkInfo");

        if (info != null && info.Length > 0)
        {
            for (int i = 0; i < info.Length; i++)
            {
                AndroidJavaObject ni = info[i];
                string name = ni.Call<string>("getTypeName");
                AndroidJavaObject state = ni.Call<AndroidJavaObject>("getState");
                string strState = state.Call<string>("name");
                if (strState == "CONNECTED")
                {
                    Debug.Log(string.Format("Network state = {0}", name));
                    return true;
                }

            }
        }

        return false;
    }
    /// <summary>
    /// 将一个整数右移pos位，负数时高位补0
    /// </summary>
    /// <param name="value"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static int MoveByte(int value, int pos)
    {
        // For a negative value, Convert.ToString gives all 32 binary digits. Each pass drops the
        // last digit and prepends '0', which makes a logical right shift. Example: -16
        // (0xFFFFFFF0) with pos 4 gives 0x0FFFFFFF = 268435455.
        if (value < 0)
        {
            string a = Convert.ToString(value, 2);
            for (int i = 0; i < pos; i++)
            {
                a = "0" + a.Substring(0, 31);
            }
            return Convert.ToInt32(a, 2);
        }
        else
        {
            return (value >> pos);
        }
    }
    public static bool isNetworkAvailable()
    {
        bool result = false;
        try
        {
            result = isNetworkAvailable2();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return result;
    }

    /// <summary>
    /// 打开网页
    /// </summary>
    /// <param name="url"></param>
    public static void openWebpage(string url)
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            jc.CallStatic("openWebpage", url);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 获取外部存储路径，优先SD卡，无SD返回内存路径。
    /// </summary>
    /// <returns></returns>
    public static string getExternDataPath()
    {
        string root = string.Empty;
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            root = jc.CallStatic<string>("getExternDataPath");
            // An empty Java result falls back to persistentDataPath. If the call throws, root
            // stays empty with no fallback.
            if (root == string.Empty)
            {
                root = Application.persistentDataPath;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return root;
    }

    /// <summary>
    /// 通过手机卡信息判断运营商
    /// </summary>
    /// <returns></returns>
    public static string getSimOperatorName()
    {
        string simOperatorName = string.Empty;
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            simOperatorName = jc.CallStatic<string>("getSimOperatorName");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return simOperatorName;
    }

    /// <summary>
    /// 通过manifestmetadata获取推广包标记
    /// </summary>
    /// <returns></returns>
    public static string getMobileMark()
    {
        string mobileMark = string.Empty;
        try
        {
            // Reads from a different Java class than the other wrappers.
            AndroidJavaClass jc = new AndroidJavaClass("com.fenvavel.happyrun.MyApplication");
            mobileMark = jc.CallStatic<string>("getMobileMark");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return mobileMark;
    }

    /// <summary>
    /// 获取手机卡状态
    /// </summary>
    /// <returns></returns>
    public static int getSimState()
    {
        // This default is returned unchanged when the Java call throws.
        int result = 5;
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            result = jc.CallStatic<int>("getSimState");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return result;
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public static void Quit()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("platform.system.manager.SystemManager");
            jc.CallStatic("Quit");           
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 读取指定目录下的文件
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public static byte[] getFileByteData(string fileName, string path)
    {
        // Path and name are joined with '/'. The method returns null when the file does not exist;
        // otherwise it reads the file with a single call sized to its length.
        string fullFilePath = string.Format("{0}/{1}", path, fileName);

        if (File.Exists(fullFilePath))
        {
            FileStream fs = new FileStream(fullFilePath, FileMode.Open);
            int length = (int)fs.Length;
            byte[] rawData = new byte[length];
            fs.Read(rawData, 0, length);
            fs.Close();
            return rawData;
        }

        return null;
    }

    private void logCallback(string condition, string stackTrace, LogType type)
    {
        // With ShowLog off nothing is written, though Start has still created the empty file.
        if (!AppConst.ShowLog)
            return;

        DateTime now = DateTime.Now;

        string str = null;
        // Plain logs take one line. Every other type adds its stack trace on an indented second
        // line. Timestamps include milliseconds.
        if (type == LogType.Log)
        {
            str = string.Format("[happyrun][{0}][{1}]:{2}\n", now.ToString("yyyy-MM-dd HH:mm:ss:fff"), type.ToString(), condition);
        }
        else
        {
            str = string.Format("[happyrun][{0}][{1}]:{2}\n\t{3}\n", now.ToString("yyyy-MM-dd HH:mm:ss:fff"), type.ToString(), condition, stackTrace);
        }

        writeLog(str);
    }

    protected void writeLog(string str)
    {
        // The file is opened and closed for every message, so each line is on disk once the call
        // returns.
        FileStream fs = new FileStream(m_logPath, FileMode.Append);
        byte[] data = System.Text.Encoding.Default.GetBytes(str);
        fs.Position = fs.Length;
        fs.Write(data, 0, data.Length);
        fs.Close();
    }

    GUIStyle m_guistyle;
    private void OnGUI()
    {
        // The FPS is always drawn in the editor and on desktop; on mobile only when ShowFps is
        // set. The style is built once on first use, and the label sits in a 100x100 box at the
        // bottom-right.
        if (Application.isMobilePlatform && !AppConst.ShowFps)
        {
            return;
        }
        if (m_guistyle == null)
        {
            m_guistyle = new GUIStyle();
            m_guistyle.alignment = TextAnchor.LowerRight;
            m_guistyle.normal.textColor = new Color(1, 0, 0);
            m_guistyle.fontSize = 32;
        }

        GUI.Label(new Rect(Screen.width - 100, Screen.height - 100, 100, 100), m_fps, m_guistyle);
    }
}
