/*
 * Keeps local time for the game and stamps it into the Lua-side LocalPlayerInfo data. Start
 * registers the component as the static instance and subscribes MsgCallback to background and
 * resume notifications. Going to the background or destroying the component saves the time, and
 * resuming reads that stamp back to compute a power value. The static tick and network-time
 * helpers go through the same instance, so Start must have run first. Network time is read from
 * the Date header of an HTTP response and handed to one pending callback at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class DateManager : ObjectBase {

    public delegate void NetTimeCallback(bool bSuccess, DateTime date);

    public static string TimeFormat = "yyyy-MM-dd-HH:mm:ss";

    protected static DateManager m_instance;
    protected static float m_AlertInterval = 3f;
    protected static float m_updateInterval = 0.3f;
    protected float m_updateTime;
    public int PowerTime;
    protected DateTime m_date;
    protected bool bNettime;
    protected bool m_bPowerAlert;

    protected static double m_tickMilliseconds;

    protected static NetTimeCallback m_netcallback;
    
    void Start () {
        m_instance = this;
        bNettime = false;

        m_updateTime = 0f;
        PowerTime = 5*60;

        m_bPowerAlert = false;

        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ResumeBackground", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_EnterBackground", MsgCallback); 
    }

    void OnDestroy()
    {
        print("DateManager OnDestroy:!");
        saveTimeInfo();

        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ResumeBackground", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_EnterBackground", MsgCallback); 
    }
    
    public void MsgCallback(string msg, params object[] param)
    {
        if (msg == "Msg_ResumeBackground")
        {
            // Without the LocalPlayerInfo key, or before the home page has been entered, there is
            // no stamp to restore and the resume is ignored.
            if (LocalDataManager.haveKey("LocalPlayerInfo")) {

                if (!UIHome.bEnterHomePage) {
                    return;
                }

                string manager = "localdata/localplayerinfo";
                string key     = "LocalPlayerInfo";

                LuaInterface.LuaTable data = LuaManager.Instance[manager].getTable(key);
                string lastTime             = data["m_time"].ToString();
                // The string read here is the one saveTimeInfo wrote in TimeFormat. The power
                // computed from it goes to Lua's LocalPlayerInfo.ChangePower with true as the
                // second argument.
                int power = UIHome.EnterGameLoadPowerTime(lastTime);

                
                LuaManager.callFunction(manager, "LocalPlayerInfo.ChangePower", power, true);
            }
        }
        else if (msg == "Msg_EnterBackground")
        {
            saveTimeInfo();
        }
    }

    void Update () {

    }

    public static DateManager getInstance() {
        return m_instance;
    }

    /// <summary>
    /// 获取当前日期
    /// </summary>
    /// <returns></returns>
    public DateTime getDateTime() {
        m_date = DateTime.Now;
        return m_date;
    }

    /// <summary>
    /// 获取距离自1970.1.1到目前为止的总秒数
    /// </summary>
    /// <returns>秒数</returns>
    public long getTotalSeconds() {
        m_date = DateTime.Now;
        TimeSpan ts = m_date - new DateTime(1970, 1, 1, 0, 0, 0);
        return (long)ts.TotalSeconds;
    }

    /// <summary>
    /// 获取距离自1970.1.1到目前为止的总毫秒数
    /// </summary>
    /// <returns>毫秒数</returns>
    public double getTotalMilliseconds() {
        m_date = DateTime.Now;
        TimeSpan ts = m_date - new DateTime(1970, 1, 1, 0, 0, 0);
        return ts.TotalMilliseconds;
    }

    /// <summary>
    /// Does nothing before the home page is entered or before Start sets the instance. Otherwise it
    /// writes the current local time into LocalPlayerInfo.m_time and calls the Lua Save, which
    /// gives MsgCallback's resume path its stamp.
    /// </summary>
    public static void saveTimeInfo()
    {
        if (!UIHome.bEnterHomePage) {
            return;
        }

        print("DateManager saveTimeInfo!");
        DateManager _instance=DateManager.getInstance();
        if (_instance != null){
            
            DateTime dt=_instance.getDateTime();

            if (LocalDataManager.haveKey("LocalPlayerInfo")) {

                string manager = "localdata/localplayerinfo";
                LuaInterface.LuaTable data = LuaManager.Instance[manager].getTable("LocalPlayerInfo");
                data["m_time"] = dt.ToString(TimeFormat, CultureInfo.CurrentCulture);

                print("beijing time = " + data["m_time"].ToString());

                LuaManager.callFunction(manager, "LocalPlayerInfo.Save");
            }
        }
    }
    

    /// <summary>
    /// 开始计时
    /// </summary>
    public static void tickBegin() {
        m_tickMilliseconds = getInstance().getTotalMilliseconds();
    }

    /// <summary>
    /// 计时结束
    /// </summary>
    /// <returns>间隔时间，秒为单位</returns>
    public static double tickEnd() {
        // Returns the seconds since the last tickBegin or tickEnd and restarts the interval from
        // now, so back-to-back calls measure consecutive laps. For example, a begin at 1000 ms and
        // an end at 3500 ms gives 2.5.
        double now = getInstance().getTotalMilliseconds();
        double ms = now - m_tickMilliseconds;
        m_tickMilliseconds = now;
        return ms / 1000.0;
    }
    
    /// <summary>
    /// 网络时间请求
    /// </summary>
    public static void requestNetworkTime(NetTimeCallback callback) {
        // Only one request may be pending. While m_netcallback is set, a new call is dropped and
        // its callback is never invoked.
        if (m_netcallback != null) {
            return;
        }
        m_netcallback = callback;
        string serverUrl = "http://apistore.baidu.com/microservice/cityinfo?cityname=beijing";
        HttpHelper.Instance.Request(serverUrl, NetworkTimeCallback);
    }

    public static void NetworkTimeCallback(bool state, WWW www) {
        DateTime tm=new DateTime(1970,1,1,0,0,0);
        if(state) {
            Dictionary<string, string> nHeaders = www.responseHeaders;
            // The header is expected as 'Day, DD Mon YYYY HH:MM:SS GMT'. After splitting on
            // spaces, items[1] is the day, items[2] the month abbreviation looked up below,
            // items[3] the year and items[4] the time.
            string nTimeStr = nHeaders["DATE"];

            Dictionary<string, int> nMonthDays = new Dictionary<string, int>();
            nMonthDays.Add("Jan", 1);
            nMonthDays.Add("Feb", 2);
            nMonthDays.Add("Mar", 3);
            nMonthDays.Add("Apr", 4);
            nMonthDays.Add("May", 5);
            nMonthDays.Add("Jun", 6);
            nMonthDays.Add("Jul", 7);
            nMonthDays.Add("Aug", 8);
            nMonthDays.Add("Sep", 9);
            nMonthDays.Add("Oct", 10);
            nMonthDays.Add("Nov", 11);
            nMonthDays.Add("Dec", 12);

            try {
                string[] items = nTimeStr.Split(' ');
                int nDay = int.Parse(items[1]);
                int nMonth = nMonthDays[items[2]];
                int nYear = int.Parse(items[3]);

                string[] hms = items[4].Split(':');

                int nHour = int.Parse(hms[0]);
                int nMinute = int.Parse(hms[1]);
                int nSecond = int.Parse(hms[2]);

                DateTime nDateTime = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
                // The header time is UTC, and adding the current gap between local and UTC time
                // converts it to local time.
                TimeSpan nSpan = DateTime.Now - DateTime.UtcNow;
                tm = nDateTime.Add(nSpan);
            }
            catch (System.Exception) {
                Debug.LogError("NetworkTimeCallback parse Exception!");
            }
        }
        // The pending callback is cleared before it is invoked, so the callback itself can start a
        // new requestNetworkTime.
        NetTimeCallback cb = m_netcallback;
        m_netcallback = null;
        cb(state, tm);
    }
}
