/*
 * Shows a loading screen with a random tip while a coroutine loads a fixed list of item, building
 * and road prefabs one per frame into the static GameObj dictionary, keyed by their ids. Update
 * turns the loaded count into slider progress, which fills for doulong and empties for happyrun.
 * When every prefab is loaded it runs a Lua garbage collection and posts Msg_GameLoadingFinish. It
 * also listens for the back-button message to set the fight time scale.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using System.Collections;
using System;
using SimpleFramework;
public class UIGameLoading : MonoBehaviour
{
    /// <summary>
    /// Recreated in every Start, so assets from an earlier loading screen are dropped before
    /// reloading.
    /// </summary>
    public static Dictionary<int, UnityEngine.Object> GameObj;
    
    protected UISlider m_slider;
    protected int m_loadingCount;
    protected int m_loadingIndex;
    protected UILabel m_tips;

    // Use this for initialization
    void Start()
    {
        GameObj = new Dictionary<int, UnityEngine.Object>();
        m_slider = transform.FindChild("Anchor_bottom/Progress Bar").GetComponent<UISlider>();
        m_tips = transform.FindChild("Anchor_bottom/Label").GetComponent<UILabel>();
        m_loadingIndex = 0;
        // Starting the count at 1 keeps Update from dividing by zero before the coroutine sets the
        // real total.
        m_loadingCount = 1;
        m_slider.value = 0;
        object[] items = LuaManager.callFunction("xlsdata/ld_tips", "LuaData_tips.getValuesCount");
        int tipsCount = Util.Int(items[0]);
        // The upper bound is one past the tip count and the next check clamps it, so with 5 tips a
        // draw of 6 becomes 5.
        int index = GamePlugin.Random(1, tipsCount + 1);
        if (index > tipsCount)
        {
            index = tipsCount;
        }
        object[] itemsTable = LuaManager.callFunction("xlsdata/ld_tips", "LuaData_tips.getValueTableByIndex", index);
        LuaInterface.LuaTable table = (LuaInterface.LuaTable)itemsTable[0];
        string content = table["content"].ToString();
        m_tips.text = content;
        StartCoroutine("InitLoadingFile");

        //Register event
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BackButtonClicked", MsgCallback);
    }

    public void MsgCallback (string msg , params object[] param)
    {
        switch (msg) 
        {
            case "Msg_BackButtonClicked":
                // The first parameter is parsed as a float; a non-numeric value would make
                // float.Parse throw.
                FightUIControll.totalTimescale = float.Parse(param[0].ToString());
                break;
        }
    }

    IEnumerator InitLoadingFile()
    {
        int[] itemIds = new int[]{
            30000,30001,30002,30003,30004,30005,30006,30007,30008,30010,
            40000,40001,40002,40003,40004,40005,40006,40007,40013,40014,40015,40019,40020,40021,40022,40023,40024,40025,40029,40030,40031,40032,40033,40034,40035,40036,
            41000,
            70000,70001,70002,70003,70006,70007,70008,70009,70010,70011,70012,70013,70014,70016,70021,70024,70025,70026,
            71001,71002,71003,71004,71005,71006,71007,71008,71009,71010,71011,71012,71013,71014,71015,71016,71017,71018,71019,71020,71021,71022,71023,71024,71025,71026,71027,71028
        };

        int[] buildingIds = new int[]{ 
            80001,80002,80003,80004,80007,80008,80009,80010,80011,80012,80013,80014,80015,80016,80017,80018,80019,80020,80021,80022,80023,80024,80025,80026,80027,80028,80029,80030,80031,80032,80033,80034,80035,80036,
            81000,81001,81002
        };

        int[] roadIds = new int[] { 110000, 110001, 110002, 110003, 110004, 110005, 110006, 110011, 110012, 110013, 110014 };

        m_loadingIndex = 0;
        // The total covers all three arrays, so progress reaches 1 only after the last road
        // prefab.
        m_loadingCount = itemIds.Length + buildingIds.Length + roadIds.Length;

        for (int i = 0; i < itemIds.Length; ++i)
        {
            int id = itemIds[i];
            string path = string.Format("Prefabs/daoju/daoju_{0}", id);

            UnityEngine.Object obj = AssetsManager.Load(path);
            // Dictionary.Add throws on a repeated key, so ids must be unique across all three
            // arrays.
            GameObj.Add(id, obj);
            
            m_loadingIndex++;
            // Yielding after each load spreads the work over frames and lets Update redraw the
            // slider between loads.
            yield return 0;
        }
        for (int i = 0; i < buildingIds.Length; ++i)
        {
            int id = buildingIds[i];
            string path = string.Format("Prefabs/buildings/building_{0}", id);

            UnityEngine.Object obj = AssetsManager.Load(path);
            GameObj.Add(id, obj);

            m_loadingIndex++;
            yield return 0;
        }
        for (int i = 0; i < roadIds.Length; ++i)
        {
            int id = roadIds[i];
            string path = string.Format("Prefabs/newroad/ground_{0}", id);

            UnityEngine.Object obj = AssetsManager.Load(path);
            GameObj.Add(id, obj);

            m_loadingIndex++;
            yield return 0;
        }
        StopCoroutine("InitLoadingFile");

        LuaManager.Instance.getMgr().LuaGC();

        // Posted only after all prefabs are in GameObj and the Lua collection has run.
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GameLoadingFinish");
        yield return 0;
    }

    // Update is called once per frame
	void Update () {
        // Example: after 30 of 120 loads the percent is 0.25, shown as 0.25 for doulong and 0.75
        // for happyrun.
        float percent = (float)m_loadingIndex / m_loadingCount;

        //修改读条
        string appName = SimpleFramework.AppConst.AppName;
        if (appName == "happyrun")
        {
            m_slider.value = 1 - percent;
        }
        else if (appName == "doulong") 
        {
            m_slider.value = percent;
        }
	}
    void OnDestroy() 
    {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BackButtonClicked", MsgCallback);
    }
}
