/*
 * Bridges in-app payment between the game and a native Android plugin, with an optional
 * server-side bill step. Purchase picks a route from config keys: a direct native purchase, or
 * connect, request a bill id and pack it into the pay code. The native side reports back through
 * onIAPBillingFinish. When a bill id is held, a successful payment is first confirmed with the
 * server. BillOver then parses the 'key:value|key:value' result and calls the stored C# or Lua
 * callback once. mPayId, mBuynum, mBillId and mBillRequesting carry one purchase across these
 * asynchronous steps, so a second purchase started mid-flow overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using System;
using SimpleFramework;
using SimpleFramework.Manager;

public class IAPPayment : MonoBehaviour
{
    /// <summary>
    /// Result codes shared with the native side. BillOver casts the parsed 'state' integer straight
    /// to this enum, and onIAPBillingFinish compares it with Success (1).
    /// </summary>
    public enum PayRes
    {
        Success = 1,
        Fail = 2,
        Cancel = 3,
        TimeOut = 4,
        SimIllegal = -1,
        ChargeIllegal = -2,
        UnknowOperator = -3,
        NoSimcard = -11,
        NoNotice = -100
    }
    public delegate void FeeCallback(PayRes state, Dictionary<string, string> info);
    /// <summary>
    /// Both callbacks are single-use: BillOver calls whichever is set and then clears it, and the
    /// Lua one is also disposed.
    /// </summary>
    protected FeeCallback mCallback;
    protected LuaFunction mCallbackLua;
    /// <summary>
    /// Set by Awake, so getInstance returns null before any IAPPayment component has awakened.
    /// </summary>
    protected static IAPPayment m_instance = null;
    protected int mPayId;
    protected int mBuynum;
    /// <summary>
    /// Empty means no server bill is held. MessageCallBack clears it and a successful ReqBill reply
    /// sets it. onIAPBillingFinish uses it to decide whether a native success must be confirmed
    /// with the server.
    /// </summary>
    protected string mBillId = string.Empty;
    /// <summary>
    /// 1 only between requestBillResult and either the BillResult reply or a network error. A
    /// network error in that window saves the bill locally for a later retry.
    /// </summary>
    protected int mBillRequesting = 0;
    protected int m_gamePort = 0;
    protected string m_gameIp = string.Empty;

    public IAPPayment()
    {
    }

    public static IAPPayment getInstance()
    {
        return m_instance;
    }

    /// <summary>
    /// Reuses a GameObject named 'SDKPlugin' if one exists and adds this component only when it is
    /// missing, so repeated calls do not duplicate it. A newly created object survives scene loads.
    /// </summary>
    public static void InitPayment()
    {
        print("IAPPayment InitPayment begin");
        GameObject gameObject = GameObject.Find("SDKPlugin");
        if (gameObject == null)
        {
            gameObject = new GameObject();
            gameObject.AddComponent<IAPPayment>();
            gameObject.name = "SDKPlugin";
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            IAPPayment iapPayment = (IAPPayment)gameObject.GetComponent<IAPPayment>();
            if (iapPayment == null)
            {
                gameObject.AddComponent<IAPPayment>();
            }
        }
    }

    /// <summary>
    /// Registers the singleton, then initialises the native plugin. An exception from the Java
    /// bridge is logged, not rethrown, so the component stays alive even if native init fails.
    /// </summary>
    void Awake()
    {
        m_instance = this;
        mCallback = null;
        mCallbackLua = null;
        Debug.Log("SDKPlugin IAPPayment Start");
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            androidJavaClass.CallStatic("InitPayment", new object[0]);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void Start()
    {
        // Listens for network errors so that a pending BillResult request is saved if the
        // connection drops.
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_NetworkError", new UNotificationEventHandler(this.MsgCallback));
    }

    void OnDestroy()
    {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_NetworkError", new UNotificationEventHandler(this.MsgCallback));
    }

    void Update()
    {

    }

    [NoToLua]
    private bool MessageCallBack(int buttonIndex)
    {
        // Cleared first so that a bill id left from an earlier purchase cannot make
        // onIAPBillingFinish confirm this one with the server.
        mBillId = string.Empty;
        bool isConnect = SystemManager.isNetworkAvailable();
        if (buttonIndex == 0)
        {
            int noticeFlag = 0;
            string paycode = packagePayData(mPayId);
            paycode += string.Format("|{0}|dingdanhao", noticeFlag);
            Purchase(paycode, mBuynum, mCallback);
        }
        else if (isConnect)
        {
            connectNetwork();
        }
        else
        {
            UITiplayer.Show("没有网络，支付无法使用。");
        }
        return true;
    }

    /// <summary>
    /// Handles the server replies for both bill steps. A successful ReqBill stores the bill id and
    /// launches the native purchase with notice flag 1; a failed one closes the connection.
    /// BillResult ends the confirmation: it clears the pending flag, maps succeed to state 1 or 2,
    /// saves the bill for a retry on failure, and hands a built 'state:N' string to BillOver.
    /// </summary>
    private void NetworkCallback(int protoNum, byte[] data)
    {
        string protoName = LuaManager.getProtoName(protoNum);
        LuaTable jsonData = LuaManager.getLuaReceiveData(protoName, data);
        if (protoName == "ReqBill")//请求计费
        {
            LuaTable resultTable = (LuaTable)jsonData["res"];
            bool success = Util.Bool(resultTable["succeed"]);
            if (success)
            {
                mBillId = jsonData["bill_id"].ToString();
                print("IAPPayment NetworkCallback ReqBill mBillId = " + mBillId);
                int noticeFlag = 1;
                string paycode = packagePayData(mPayId);
                // For example, pay data 'A01|6' with bill id 'B9' becomes 'A01|6|1|B9'.
                paycode += string.Format("|{0}|{1}", noticeFlag, mBillId);
                Purchase(paycode, mBuynum, mCallback);
            }
            else
            {
                UITiplayer.Show("获取订单号失败");
                NetworkManager.getInstance().CloseNetwork();
                UILoadingLayer.hide();
            }
        }
        else if (protoName == "BillResult")//请求计费结果
        {
            mBillRequesting = 0;
            NetworkManager.getInstance().CloseNetwork();
            UILoadingLayer.hide();
            LuaTable resultTable = (LuaTable)jsonData["res"];
            bool success = Util.Bool(resultTable["succeed"]);
            print("IAPPayment NetworkCallback BillResult succeed = " + success);
            // 2 matches PayRes.Fail and 1 matches PayRes.Success, so BillOver's cast yields those
            // values.
            int state = 2;
            if (success)
            {
                state = 1;
            }
            else
            {
                saveBillInfo();
            }
            string retInfo = string.Format("state:{0}", state);
            BillOver(retInfo);
        }
    }

    /// <summary>
    /// Only Msg_NetworkError is handled. The loading layer is hidden and, if a BillResult request
    /// was outstanding, the bill is stored locally before the flag is reset.
    /// </summary>
    public void MsgCallback(string msg, params object[] param)
    {
        if (msg == "Msg_NetworkError")
        {
            UILoadingLayer.hide();
            if (mBillRequesting == 1)
            {
                saveBillInfo();
            }
            mBillRequesting = 0;
        }
    }

    /// <summary>
    /// Stores the pay id, the bill id and the current total seconds through the Lua
    /// LocalBillInfo.addBill function, so the confirmation can be requested again later, and then
    /// tells the player.
    /// </summary>
    private void saveBillInfo()
    {
        long seconds = DateManager.getInstance().getTotalSeconds();
        LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.addBill", new object[] { mPayId, mBillId, seconds.ToString() });
        UITiplayer.Show("请求支付结果超时，请去设置界面重新发起请求");
    }

    /// <summary>
    /// Asks the server for a bill id. The configured price is turned into integer hundredths: a
    /// price of 6 becomes 600, and with the changeprice key the price is forced to 1, giving 100. A
    /// user id of zero or below is sent as 1. The reply arrives in NetworkCallback as ReqBill.
    /// </summary>
    private void requestBill()
    {
        string protoName = "ReqBill";
        float price = Util.Float(LuaManager.callFunctionWithOneParam("config/payment", "Payment.getPayFieldByPayId", new object[] { mPayId, "price" }));
        if (LuaManager.ConfigHaveKey("changeprice"))
        {
            price = 1f;
        }
        int fee = (int)(price * 100);

        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int user_id = Util.Int(playerinfo["m_userId"]);
        int channel_id = Util.Int(LuaManager.getConfigData("sdkpaychannelid"));
        if (user_id <= 0)
        {
            user_id = 1;
        }
        byte[] protoData = LuaManager.getLuaSendData(protoName, mPayId, mBuynum, fee, user_id, channel_id);
        int protoId = LuaManager.getProtoId(protoName);
        NetworkManager.getInstance().SendMessage(protoId, protoData, NetworkCallback);
        print(string.Format("begin requestBill = {0},{1},{2}", mPayId, fee, channel_id));
    }

    /// <summary>
    /// Asks the server to confirm the current mBillId. Raising mBillRequesting lets MsgCallback
    /// save the bill if the connection fails before the BillResult reply.
    /// </summary>
    private void requestBillResult()
    {
        string protoName = "BillResult";
        int channel_id = Util.Int(LuaManager.getConfigData("sdkpaychannelid"));
        byte[] protoData = LuaManager.getLuaSendData(protoName, mBillId, channel_id);
        int protoId = LuaManager.getProtoId(protoName);
        NetworkManager.getInstance().SendMessage(protoId, protoData, NetworkCallback);
        print(string.Format("begin requestBillResult = {0},{1}", mBillId, channel_id));
        mBillRequesting = 1;
    }

    /// <summary>
    /// Closes any existing connection before reconnecting and shows the loading layer.
    /// connectCallback goes on to requestBill only when the result is 1; otherwise it hides the
    /// layer.
    /// </summary>
    private void connectNetwork()
    {
        NetworkManager.getInstance().CloseNetwork();
        UILoadingLayer.show(true);
        NetworkManager.getInstance().ConnectNetwork(new NetworkManager.NetworkConnectCB(connectCallback));
    }

    private void connectCallback(int ret)
    {
        if (ret == 1)
        {
            print("网络连接成功！");
            requestBill();
        }
        else
        {
            UITiplayer.Show("网络连接失败");
            UILoadingLayer.hide();
        }
    }

    [NoToLua]
    public void Purchase(int payid, int buynum, FeeCallback callback)
    {
        if (!UIHome.checkPackageSign())
        {
            return;
        }
        mPayId = payid;
        mBuynum = buynum;
        mCallback = callback;
        if (LuaManager.ConfigHaveKey("otherpay"))
        {
            string channels = LuaManager.getConfigData("otherpay");
            print("IAPPayment otherpay = " + channels);
            if (channels.Length > 1)
            {
                UIMessagebox.Show("请选择支付方式", "短信支付", channels);
                UIMessagebox.setCallBack(new UIMessagebox.MessageCallBack(MessageCallBack));
            }
            else
            {

                int selIndex = Util.Int(channels);
                MessageCallBack(selIndex);
            }
            return;
        }
        if (LuaManager.ConfigHaveKey("limitmoney"))
        {
            string strlimit = LuaManager.getConfigData("limitmoney");
            float limit = float.Parse(strlimit);
            
            object money = LuaManager.callFunctionWithOneParam("config/payment", "Payment.getPayFieldByPayId", new object[] { payid, "price" });
            float price = float.Parse(money.ToString());
            print("IAPPayment limitmoney = " + limit + "," + price);
            if (price <= limit)
            {
                MessageCallBack(0);
            }
            else
            {
                MessageCallBack(1);
            }
            return;
        }

        // An exception while packing the pay code, such as a failed Lua lookup, is only logged,
        // and no callback is called.
        try
        {
            string paycode = string.Empty;
            paycode = packagePayData(payid);
            Purchase(paycode, buynum, callback);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }


    /// <summary>
    /// Lua entry point. It skips the otherpay and limitmoney routing and always packs the pay code
    /// and sends it directly, so it never runs MessageCallBack or the server bill request.
    /// </summary>
    public void Purchase(int payid, int buynum, LuaFunction callback)
    {
        if (!UIHome.checkPackageSign())
        {
            return;
        }
        mPayId = payid;
        mBuynum = buynum;
        mCallbackLua = callback;
        try
        {
            string paycode = string.Empty;
            paycode = packagePayData(payid);
            Purchase(paycode, buynum, callback);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Builds the pipe-joined pay code for a pay id. Without a payinfo config entry,
    /// Payment.getPayCode supplies the whole code, or it stays empty. With payinfo such as
    /// 'code|price', each named field is looked up for the pay id and joined: code 'A01' and price
    /// 6 give 'A01|6', or 'A01|1' when changeprice is set. The payextra key appends '|' plus the
    /// result of getPayInfo.
    /// </summary>
    protected static string packagePayData(int payid)
    {
        string paycode = string.Empty;
        object result = LuaManager.callFunctionWithOneParam("config/config", "getConfigData", "payinfo");
        if (result == null)
        {
            object[] payresult = LuaManager.callFunction("config/payment", "Payment.getPayCode", payid);
            if (payresult != null&&payresult[0]!=null)
            {
                paycode = payresult[0].ToString();
            }
        }
        else
        {
            string payconfig = result.ToString();
            string[] items = payconfig.Split('|');
            for (int i = 0; i < items.Length; i++)
            {
                result = LuaManager.callFunctionWithOneParam("config/payment", "Payment.getPayFieldByPayId", payid, items[i]);
                string out_data = result.ToString();
                if (LuaManager.ConfigHaveKey("changeprice") && items[i] == "price")
                {
                    out_data = "1";
                }
                paycode += string.Format("{0}|", out_data);
            }
            // Drops the separator added after the last field.
            if (paycode.EndsWith("|"))
            {
                int index = paycode.Length;
                paycode = paycode.Remove(index - 1);
            }
        }

        if (LuaManager.ConfigHaveKey("payextra"))
        {
            string info = LuaManager.callFunctionWithOneParam("config/config", "getPayInfo").ToString();
            paycode += "|";
            paycode += info;
        }
        return paycode;
    }

    [NoToLua]
    protected void Purchase(string paycode, int buynum, FeeCallback callback)
    {
        UILoadingLayer.show(false);
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            androidJavaClass.CallStatic("Purchase", paycode, buynum);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void Purchase(string paycode, int buynum, LuaFunction callback)
    {
        UILoadingLayer.show(false);
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            androidJavaClass.CallStatic("Purchase", paycode, buynum);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void MoreGame()
    {
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            androidJavaClass.CallStatic("Moregame");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void ExitGame()
    {
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            androidJavaClass.CallStatic("OnExit");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Asks the native plugin whether music is enabled. If the call throws, the exception is logged
    /// and true is returned.
    /// </summary>
    public bool getSoundState()
    {
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            bool isMusicEnabled = androidJavaClass.CallStatic<bool>("isMusicEnabled");
            return isMusicEnabled;
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        return true;
    }
	
	public void ShareScreen()
    {
        try
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.sdk.plugin.IAPPayment");
            androidJavaClass.CallStatic("ShareScreen");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void ExitCallback(string msg)
    {
        SystemManager.Instance.keyPadCallback(msg);
    }

    [NoToLua]
    public void onIAPInitFinish(string result)
    {
        Debug.Log("onIAPInitFinish = " + result);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_IAPInitFinish", result);
    }

    /// <summary>
    /// Delivers the final result and hides the loading layer first. Data such as 'state:1|msg:ok'
    /// is parsed into a dictionary. The C# callback gets the state cast to PayRes; the Lua callback
    /// gets the raw int and the unparsed string. Each callback is cleared after use, so later
    /// results find nothing to call. A missing 'state' key throws KeyNotFoundException.
    /// </summary>
    private void BillOver(string result)
    {
        UILoadingLayer.hide();
        string data = result;
        Debug.Log("BillOver = " + data);
        if (mCallback != null)
        {
            Dictionary<string, string> info = parseArg(data);
            foreach (KeyValuePair<string, string> kvp in info)
            {
                Debug.Log(string.Format("{0} = {1}", kvp.Key, kvp.Value));
            }
            int state = System.Convert.ToInt32(info["state"]);
            mCallback((PayRes)state, info);
            mCallback = null;
        }
        if (mCallbackLua != null)
        {
            Dictionary<string, string> info = parseArg(data);
            foreach (KeyValuePair<string, string> kvp in info)
            {
                Debug.Log(string.Format("{0} = {1}", kvp.Key, kvp.Value));
            }
            int state = System.Convert.ToInt32(info["state"]);
            mCallbackLua.Call(state, data);
            mCallbackLua.Dispose();
            mCallbackLua = null;
        }
    }

    [NoToLua]
    public void onIAPBillingFinish(string arg)
    {
        print(string.Format("onIAPBillingFinish info = {0},{1}", arg, mBillId));
        if (mBillId != string.Empty)
        {
            Dictionary<string, string> info = parseArg(arg);
            int state = System.Convert.ToInt32(info["state"]);
            if (state == (int)PayRes.Success)
            {
                requestBillResult();
            }
            else
            {
                NetworkManager.getInstance().CloseNetwork();
                UILoadingLayer.hide();
                BillOver(arg);
            }
        }
        else
        {
            BillOver(arg);
        }
    }

    [NoToLua]
    public void onIAPQueryFinish(string arg)
    {

    }

    [NoToLua]
    public void onIAPUnsubscribeFinish(string result)
    {

    }

    [NoToLua]
    private Dictionary<string,string> parseArg(string arg)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
    	string []f1 = arg.Split('|');
        foreach (string s in f1)
        {
            if (string.IsNullOrEmpty(s))
            {
                continue;
            }
            string []f2 = s.Split(':');
            if (f2.Length > 1)
            {
                result.Add(f2[0], f2[1]);
            }
        }
        return result;
    }
}
