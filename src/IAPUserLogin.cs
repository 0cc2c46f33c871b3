/*
 * Runs the native Android login and, when the bSDKLogin config key is set, verifies it with the
 * game server. Login stores the callback and calls the plugin. onLoginFinish parses the
 * 'key:value|...' result into the static mLoginInfo, then either calls back at once or connects,
 * sends SDKLogin built from that map and calls back from NetworkCallback. Every callback call here
 * passes LoginRes.Success with null info and then clears the callback. Results, including the
 * server's user_id, are read later through getLoginInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SimpleFramework;
using SimpleFramework.Manager;
using LuaInterface;
using UnityEngine;
public class IAPUserLogin : MonoBehaviour
{
    public enum LoginRes
    {
        Success = 1,
        Fail = 2,
        Cancel = 3,
        TimeOut = 4,
    }

    [NoToLua]
    public delegate void LoginCallback(LoginRes state, Dictionary<string, string> info);
    protected LoginCallback mCallback;
    [NoToLua]
    protected static IAPUserLogin m_instance = null;
    /// <summary>
    /// Static so that getLoginInfo works without an instance. Login replaces it so values from a
    /// previous login do not carry into a new one.
    /// </summary>
    protected static Dictionary<string, string> mLoginInfo = new Dictionary<string, string>();
    protected int m_gamePort = 0;
    protected string m_gameIp = string.Empty;

    [NoToLua]
    public static IAPUserLogin getInstance()
    {
        return m_instance;
    }

    /// <summary>
    /// Uses the same 'SDKPlugin' object as IAPPayment.InitPayment: whichever runs first creates it,
    /// and the other only adds its component.
    /// </summary>
    public static void InitLogin()
    {
        print("IAPUserLogin InitLogin begin");
        GameObject gameObject = GameObject.Find("SDKPlugin");
        if (gameObject == null)
        {
            gameObject = new GameObject();
            gameObject.AddComponent<IAPUserLogin>();
            gameObject.name = "SDKPlugin";
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            IAPUserLogin iapUserLogin = (IAPUserLogin)gameObject.GetComponent<IAPUserLogin>();
            if (iapUserLogin == null)
            {
                gameObject.AddComponent<IAPUserLogin>();
            }
        }
    }

    [NoToLua]
    public void Login(LoginCallback callback)
    {
        print("IAPUserLogin login");
        mCallback = callback;
        mLoginInfo = new Dictionary<string, string>();
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPUserLogin");
            androidJavaClass.CallStatic("Login");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    [NoToLua]
    public void onLoginFinish(string loginInfo)
    {
        print("IAPUserLogin:onLoginFinish");
        bool isSdkLogin = LuaManager.ConfigHaveKey("bSDKLogin");
        mLoginInfo = stringToMap(loginInfo);
        LoginRes state = (LoginRes)Util.Int(mLoginInfo["state"].ToString());
        if (state == LoginRes.Success)
        {
            if (isSdkLogin)
            {
                connectNetwork();
            }
            else
            {
                mCallback(LoginRes.Success, null);
                mCallback = null;
            }
        }
        else
        {
            mCallback(LoginRes.Success, null);
            mCallback = null;
        }
    }

    private void connectNetwork()
    {
        NetworkManager.getInstance().ConnectNetwork(new NetworkManager.NetworkConnectCB(connectCallback));
        UILoadingLayer.show(false);
    }

    /// <summary>
    /// 1 proceeds to SendData, and -1 and -2 end the flow through the callback. Any other value
    /// does nothing here, leaving the callback set.
    /// </summary>
    private void connectCallback(int ret)
    {
        if (ret == 1)
        {
            print("网络连接成功！");
            SendData();
        }
        else if (ret == -1)
        {
            print("网络连接超时！");
            mCallback(LoginRes.Success, null);
            mCallback = null;
        }
        else if (ret == -2)
        {
            print("网络连接失败！");
            mCallback(LoginRes.Success, null);
            mCallback = null;
        }
    }

    /// <summary>
    /// Builds the SDKLogin request. token, extra and app_data are sent as UTF-8 LuaStringBuffer
    /// objects when present and as empty strings otherwise; uin stays a plain string. The token's
    /// value is not printed, unlike extra and app_data.
    /// </summary>
    private void SendData()
    {
        string protoName = "SDKLogin";
        string umengKey = LuaManager.getConfigData("umengchannel");
        object token = string.Empty;
        object extra = string.Empty;
        object appData = string.Empty;
        string uin = string.Empty;
        if (mLoginInfo.ContainsKey("token"))
        {
            string tokenstr = mLoginInfo["token"];
            print("IAPUserLogin Login token received");
            byte[] utf8 = Encoding.UTF8.GetBytes(tokenstr);
            token = new LuaStringBuffer(utf8);
        }
        if (mLoginInfo.ContainsKey("extra"))
        {
            string extrastr = mLoginInfo["extra"];
            print("IAPUserLogin Login extrastr = " + extrastr);
            byte[] utf8 = Encoding.UTF8.GetBytes(extrastr);
            extra = new LuaStringBuffer(utf8);
        }
        if (mLoginInfo.ContainsKey("app_data"))
        {
            string app_datastr = mLoginInfo["app_data"];
            print("IAPUserLogin Login app_datastr = " + app_datastr);
            byte[] utf8 = Encoding.UTF8.GetBytes(app_datastr);
            appData = new LuaStringBuffer(utf8);
        }
        if (mLoginInfo.ContainsKey("uin"))
        {
            uin = mLoginInfo["uin"];
        }
        byte[] protoData = LuaManager.getLuaSendData(protoName, umengKey, uin, token, extra, appData);
        int protoId = LuaManager.getProtoId(protoName);
        NetworkManager.getInstance().SendMessage(protoId, protoData, NetworkCallback);
    }

    /// <summary>
    /// Result 0 stores the server's user_id in mLoginInfo for getLoginInfo, and any other result
    /// shows a failure tip. Either way the connection is closed and the callback fires.
    /// </summary>
    public void NetworkCallback(int protoNum, byte[] data)
    {
        UILoadingLayer.hide();
        string protoName = LuaManager.getProtoName(protoNum);
        LuaTable jsonData = LuaManager.getLuaReceiveData(protoName, data);
        if (protoName == "SDKLogin")
        {
            int ret = Util.Int(jsonData["result"]);
            print("IAPUserLogin Login NetworkCallback result = " + ret);
            object msg = jsonData["result2"];
            if (ret == 0)
            {
                string user_id = jsonData["user_id"].ToString();
                mLoginInfo["user_id"] = user_id;
                print("IAPUserLogin Login NetworkCallback success = " + user_id);
            }
            else
            {
                UITiplayer.Show("登录失败");
            }
            NetworkManager.getInstance().CloseNetwork();
            mCallback(LoginRes.Success, null);
            mCallback = null;      
        }
    }

    /// <summary>
    /// Returns an empty string for unknown keys instead of throwing.
    /// </summary>
    public static string getLoginInfo(string key)
    {
        if (mLoginInfo.ContainsKey(key))
        {
            return mLoginInfo[key];
        }
        else {
            return string.Empty;
        }
    }

    [NoToLua]
    public static Dictionary<string, string> stringToMap(string loginInfo)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (loginInfo == null || loginInfo == string.Empty)
        {
            return result;
        }

        string[] sp1 = loginInfo.Split('|');
        foreach (string info in sp1)
        {
            if ((info == null && info == string.Empty) || !info.Contains(":"))
            {
                continue;
            }
            string[] sp2 = info.Split(':');
            if (sp2[0].Length >= 1)
            {
                result.Add(sp2[0], sp2[1]);
            }
        }
        return result;
    }

    [NoToLua]
    void Awake()
    {
        // Only registers the instance; getInstance returns null before this runs.
        m_instance = this;
    }
}
