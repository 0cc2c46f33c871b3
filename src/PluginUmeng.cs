/*
 * Static wrappers that forward analytics calls to the Umeng Analytics and GA APIs. They cover
 * start-up with keys read from config, events with optional labels, attributes or durations, page
 * tracking, payments, item purchase and use, level progress and process exit. The component keeps
 * no state of its own, and every call goes straight through.
 */
using System;
using System.Collections.Generic;
using SimpleFramework;
using LitJson;
using LuaInterface;
using UnityEngine;
public class PluginUmeng : MonoBehaviour
{
    /// <summary>
    /// Passed as the pay source by both Pay overloads; the second casts it to Umeng.GA.PaySource
    /// first.
    /// </summary>
    private const int PaySourceMobile = 5;

    public PluginUmeng()
    {
    }

    /// <summary>
    /// Reads the device info JSON from Umeng, takes its 'mac' field and removes the colons, so
    /// 'aa:bb:cc' becomes 'aabbcc'. An empty result falls back to a fixed string.
    /// </summary>
    public static string getDeviceIdentifier()
    {
        string macAddress = string.Empty;
        string device = Umeng.Analytics.GetDeviceInfo();
        JsonData jsondata = JsonMapper.ToObject(device);
        string macStr = jsondata["mac"].ToString();

        macStr = macStr.Replace(":", string.Empty);
        macAddress = macStr;

        if (macAddress == null || macAddress == string.Empty)
        {
            macAddress = "happyrun";
        }
        return macAddress;
    }

    /// <summary>
    /// Both values come from the Lua config keys umengAppKey and umengchannel.
    /// </summary>
    public static void StartAnalytics()
    {
        string umengKey =string.Empty;
        umengKey = LuaManager.getConfigData ("umengAppKey");
        string umengchannel = LuaManager.getConfigData("umengchannel");
		Umeng.Analytics.StartWithAppKeyAndChannelId(umengKey,umengchannel);
    }

    // 事件
    public static void Event(string eventId)
    {
        Umeng.Analytics.Event(eventId);
    }

    public static void Event(string eventId, string label)
    {
        Umeng.Analytics.Event(eventId, label);
    }

    /// <summary>
    /// Pairs the arguments as key, value: ('lv','3','mode','easy') gives {lv:3, mode:easy}. A
    /// trailing unpaired key is ignored, a repeated key makes Dictionary.Add throw, and an empty
    /// list sends a plain event.
    /// </summary>
    static public void EventWithAttributes(string eventId, params string[] keyvalue)
    {
        if (keyvalue.Length <= 0)
        {
            Umeng.Analytics.Event(eventId);
            return;
        }

        int count = keyvalue.Length / 2;
        Dictionary<string, string> dict = new Dictionary<string, string>();
        for (int i = 0; i < count; i++)
        {
            int index1 = i * 2;
            int index2 = i * 2 + 1;
            dict.Add(keyvalue[index1], keyvalue[index2]);
        }

        Umeng.Analytics.Event(eventId, dict);
    }

    public static void EventBegin(string eventId)
    {
        Umeng.Analytics.EventBegin(eventId);
    }

    public static void EventEnd(string eventId)
    {
        Umeng.Analytics.EventEnd(eventId);
    }
    
    public static void EventBegin(string eventId, string label)
    {
        Umeng.Analytics.EventBegin(eventId, label);
    }

    public static void EventEnd(string eventId, string label)
    {
        Umeng.Analytics.EventEnd(eventId, label);
    }

    public static void EventDuration(string eventId, int milliseconds)
    {
        Umeng.Analytics.EventDuration(eventId, milliseconds);
    }

    public static void EventDuration(string eventId, string label, int milliseconds)
    {
        Umeng.Analytics.EventDuration(eventId, label, milliseconds);
    }

    // 页面，记录发生页面切换的时候的页面 ID
    public static void PageBegin(String pageName)
    {
        Umeng.Analytics.PageBegin(pageName);

    }

    public static void PageEnd(String pageName)
    {
        Umeng.Analytics.PageEnd(pageName);
    }

    // 统计

    // 玩家充值
    public static void Pay(double cash, double diamond)
    {
        Umeng.GA.Pay(cash, PaySourceMobile, diamond);
    }

    /// <summary>
    /// Reports cash times 10 as the last argument, so 6 cash gives 60.
    /// </summary>
    public static void Pay(double cash, string item, int amount)
    {
        Umeng.GA.Pay(cash, (Umeng.GA.PaySource)PaySourceMobile, item, amount, cash * 10);
    }

    // 玩家购买道具
    public static void Buy(string item, int amount)
    {
        // The third argument is always 0, here and in Use.
        Umeng.GA.Buy(item, amount, 0);
    }

    // 游戏消耗
    public static void Use(string item, int amount)
    {
        Umeng.GA.Use(item, amount, 0);
    }

    // Mission
    public static void StartLevel(string level)
    {
        Umeng.GA.StartLevel(level);
    }

    public static void FinishLevel(string level)
    {
        Umeng.GA.FinishLevel(level);
    }
    public static void FailLevel(string level)
    {
        Umeng.GA.FailLevel(level);
    }
    public static void Quit()
    {
        UnityEngine.Debug.Log("Umeng:Quit");
        // Logs first, then calls onKillProcess.
        Umeng.Analytics.onKillProcess();

    }
}
