/*
 * Loads stage rows from the Lua stage table and groups stage ids by type. The constructor parses
 * one row into typed fields and logs each id it loads. Arrange builds, on first use, a map from
 * the Type column to an ascending list of ids. getCountByType, initData and RandomEndlessId call
 * Arrange first and then read from that map. initData builds full DataStage objects only for
 * normal stages. RandomEndlessId returns only an id.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataStage : XlsDataBase
{

    public static string LUANAME = "xlsdata/ld_stage";

    public static List<int> getAllId()
    {
        string callFunc = "LuaData_stage.getIds";
        List<int> ids = DataManager.getIds(LUANAME, callFunc);
        return ids;
    }

    /// <summary>
    /// Maps each Type column value to the ids of that type, sorted ascending; it stays null until
    /// Arrange runs.
    /// </summary>
    protected static Dictionary<int, List<int>> m_stagesInfo;

    public enum StageType //关卡类型
    {
        E_Stage = 1,    //正常关卡
        E_Endless = 2,  //无尽模式
        E_ChallengeBoss = 3,    //boss挑战
    }

    /// <summary>
    /// 关卡类型
    /// </summary>
    public StageType SType;

    /// <summary>
    /// 开启所需要的星数
    /// </summary>
    public int LockStar;

    /// <summary>
    /// 关卡挑战BOSS所需要的星数
    /// </summary>
    public int BossSign;

    /// <summary>
    /// 关卡场景ID
    /// </summary>
    public int SceneId;

    /// <summary>
    /// 关卡任务ID
    /// </summary>
    public int MissionId1;
    /// <summary>
    /// 关卡任务ID
    /// </summary>
    public int MissionId2;
    /// <summary>
    /// 关卡任务ID
    /// </summary>
    public int MissionId3;
    /// <summary>
    /// 关卡长度
    /// </summary>
    public int Length;
    /// <summary>
    /// 关卡天气
    /// </summary>
    public int Weather;
    /// <summary>
    /// 关卡动作类型
    /// </summary>
    public int Pattern;
    /// <summary>
    /// 关卡时间
    /// </summary>
    public int time;
    /// <summary>
    /// 关卡BOSS
    /// </summary>
    public int Monster_id;
    
    public DataStage(int id)
    {
        Id = id;
        Debug.Log("DataStage id = " + id);

        string callFunc = "LuaData_stage.getValue";
        string keyCallFunc = "LuaData_stage.getKeysInfo";
        LuaData luaData = LuaManager.Instance[LUANAME];
        LuaInterface.LuaFunction func = luaData.getFunction(callFunc);
        LuaInterface.LuaFunction keyFunc = luaData.getFunction(keyCallFunc);

        object[] keys = keyFunc.Call();
        object[] objs = func.Call((double)Id);

        Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);
        int nameIndex = keysInfo["name"];
        int explainIndex = keysInfo["explain"];
        int typeIndex = keysInfo["Type"];
        int lockIndex = keysInfo["lock"];
        int bossIndex = keysInfo["BOSS"];
        int sceneIndex = keysInfo["scene_id"];
        int missionIndex1 = keysInfo["stagemission_id1"];
        int missionIndex2 = keysInfo["stagemission_id2"];
        int missionIndex3 = keysInfo["stagemission_id3"];
        int lengthIndex = keysInfo["length"];
        int weatherIndex = keysInfo["weather"];
        int patternIndex = keysInfo["Pattern"];
        int timeIndex = keysInfo["time"];
        int monsteridIndex = keysInfo["monster_id"];

        Name = objs[nameIndex].ToString();
        Description = objs[explainIndex].ToString();
        SType = (StageType)int.Parse(objs[typeIndex].ToString());
        LockStar = int.Parse(objs[lockIndex].ToString());
        BossSign = int.Parse(objs[bossIndex].ToString());
        SceneId = int.Parse(objs[sceneIndex].ToString());
        MissionId1 = int.Parse(objs[missionIndex1].ToString());
        MissionId2 = int.Parse(objs[missionIndex2].ToString());
        MissionId3 = int.Parse(objs[missionIndex3].ToString());
        Length = int.Parse(objs[lengthIndex].ToString());
        Weather = int.Parse(objs[weatherIndex].ToString());
        Pattern = int.Parse(objs[patternIndex].ToString());
        time = int.Parse(objs[timeIndex].ToString());
        Monster_id = int.Parse(objs[monsteridIndex].ToString());
    }

    public static int getCountByType(StageType stageType)
    {
        Arrange();
        // Only normal and endless stages are counted; boss challenge and any other value return 0.
        switch (stageType)
        {
            case StageType.E_Stage:
            case StageType.E_Endless:
                break;
            default:
                return 0;
        }
        int type = (int)stageType;
        // A type with no stages is absent from the map, so this indexer throws
        // KeyNotFoundException.
        List<int> levels = m_stagesInfo[type];
        return levels.Count;
    }

    public static List<DataStage> initData()
    {
        Arrange();
        List<DataStage> data = new List<DataStage>();
        List<int> levels = m_stagesInfo[(int)StageType.E_Stage];
        for (int i = 0; i < levels.Count; i++)
        {
            // This one id is never loaded into the returned list.
            if (levels[i] == 149999)
            {
                continue;
            }
            DataStage ds = new DataStage(levels[i]);
            data.Add(ds);
        }
        return data;
    }

    public static void Arrange()
    {
        // The map is built once; later calls return at once and never refresh it.
        if (m_stagesInfo != null)
        {
            return;
        }

        m_stagesInfo = new Dictionary<int, List<int>>();

        List<int> allId = getAllId();
        for (int i = 0, l = allId.Count; i < l; i++)
        {
            int id = allId[i];

            string callFunc = "LuaData_stage.seekValue";
            List<string> info = DataManager.getLuaValue(LUANAME, callFunc, id, "Type");

            // Each id costs one Lua seek for its Type column, and a non-numeric Type throws.
            int type = int.Parse(info[0]);

            if (false == m_stagesInfo.ContainsKey(type))
            {
                m_stagesInfo.Add(type, new List<int>());
            }
            List<int> levels = m_stagesInfo[type];
            levels.Add(id);
        }

        foreach (KeyValuePair<int, List<int>> item in m_stagesInfo)
        {
            item.Value.Sort();
        }
    }

    public static int RandomEndlessId()
    {
        Arrange();
        List<int> ids = m_stagesInfo[(int)StageType.E_Endless];
        int count = ids.Count;
        // Picks one endless stage id at random; if no endless stages are configured, the map
        // lookup above throws.
        int index = GamePlugin.Random(0, count);
        return ids[index];
    }
}
