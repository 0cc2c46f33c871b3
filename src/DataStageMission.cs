/*
 * Loads one stage mission row: the mission type, its target value and a reward id, with the task
 * column used as Name. getKeysInfo resolves column positions by name. A missing column or a value
 * that does not parse throws from the constructor.
 */
using System.Collections.Generic;

public class DataStageMission : XlsDataBase
{
    public static string LUANAME = "xlsdata/ld_stagemission";
    public enum StageMissionType
    {
        E_Score = 1,
        E_Coin = 2,
        E_MonsterNum = 3,
        E_BossNum = 4,
        E_ItemCollect = 5,
        E_SkillKill = 6,
        E_ComboCount = 7,
        E_HurtTime = 8,
        E_ArrivedHome = 9,
        E_RunXXMeters = 10,
        E_ImpactMonster = 11,
        E_ImpactSpecificMonster = 12,
        E_RunAfterSpecificMonster = 13,
        E_SurviveInTime = 14,
        E_KillSpecificMonster = 15,
        E_KillBossInTime = 16,
    }

    public StageMissionType MType;
    public int Value;
    public int RewardId;

    public DataStageMission(int id)
    {
        Id = id;

        string callFunc = "LuaData_stagemission.getValue";
        string keyCallFunc = "LuaData_stagemission.getKeysInfo";
        LuaData luaData = LuaManager.Instance[LUANAME];
        LuaInterface.LuaFunction func = luaData.getFunction(callFunc);
        LuaInterface.LuaFunction keyFunc = luaData.getFunction(keyCallFunc);

        object[] keys = keyFunc.Call();
        object[] objs = func.Call((double)Id);

        Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);
        
        int typeIndex = keysInfo["Type"];
        int nameIndex = keysInfo["task"];
        int dataIndex = keysInfo["data"];
        int rewardIndex = keysInfo["reward"];

        // The cast is unchecked, so a Type outside 1-16 is kept as an unnamed StageMissionType.
        MType = (StageMissionType)int.Parse(objs[typeIndex].ToString());
        Name = objs[nameIndex].ToString();
        // Value is the data column read as a whole number, so a decimal value throws.
        Value = int.Parse(objs[dataIndex].ToString());
        RewardId = int.Parse(objs[rewardIndex].ToString());
    }
}
