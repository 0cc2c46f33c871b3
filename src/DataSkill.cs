/*
 * Loads one skill level from the Lua skill table. A row holds the skill type, its value, the level
 * and maximum level, the upgrade cost, an image, a cooldown, the time column and the id of the
 * next level. getKeysInfo resolves column names to row positions before each value is parsed. A
 * missing column or a value that does not parse throws out of the constructor.
 */
using System;
using System.Collections.Generic;

public class DataSkill : XlsDataBase
{
    public static string LUANAME = "xlsdata/ld_skill";

    public enum SkillType
    {
        E_Damage = 1,   //伤害，增加移速
        E_Hp = 2,   //回血加个数
        E_ProtectCover = 3,   //防护罩，增加数量
        E_Score = 4,    //分数吸附
        E_Coin = 5, //金币吸附
    }

    /// <summary>
    /// 下一个等级
    /// </summary>
    public int NextId;
    /// <summary>
    /// 技能类型
    /// </summary>
    public SkillType SType;
    /// <summary>
    /// 技能属性数值
    /// </summary>
    public float Value;
    /// <summary>
    /// 技能等级
    /// </summary>
    public int Level;
    /// <summary>
    /// 最大等级
    /// </summary>
    public int LevelMax;
    /// <summary>
    /// 技能升级花费
    /// </summary>
    public int UpgradeCost;
    /// <summary>
    /// 技能cd时间，单位是秒
    /// </summary>
    public int CDTime;
    /// <summary>
    /// 技能持续时间，单位是秒
    /// </summary>
    public int UseCount;

    public DataSkill(int id)
    {
        Id = id;
        string callFunc = "LuaData_skill.getValue";
        string keyCallFunc = "LuaData_skill.getKeysInfo";
        LuaData luaData = LuaManager.Instance[LUANAME];
        LuaInterface.LuaFunction func = luaData.getFunction(callFunc);
        LuaInterface.LuaFunction keyFunc = luaData.getFunction(keyCallFunc);

        object[] keys = keyFunc.Call();
        object[] objs = func.Call((double)Id);

        Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);

        int nextIndex = keysInfo["Next"];
        int typeIndex = keysInfo["Type"];
        int nameIndex = keysInfo["name"];
        int attributeIndex = keysInfo["attribute"];
        int valueIndex = keysInfo["value"];
        int levelIndex = keysInfo["level"];
        int levelMaxIndex = keysInfo["level_max"];
        int upgradeIndex = keysInfo["upgrade"];
        int imgidIndex = keysInfo["imgid"];
        int cdIndex = keysInfo["CD"];
        int timeIndex = keysInfo["time"];

        // The Next column gives the id of another skill row, which can be loaded with its own
        // DataSkill.
        NextId = int.Parse(objs[nextIndex].ToString());
        SType = (SkillType)int.Parse(objs[typeIndex].ToString());
        Name = objs[nameIndex].ToString();
        // The attribute column fills Description.
        Description = objs[attributeIndex].ToString();
        Value = float.Parse(objs[valueIndex].ToString());
        Level = int.Parse(objs[levelIndex].ToString());
        LevelMax = int.Parse(objs[levelMaxIndex].ToString());
        UpgradeCost = int.Parse(objs[upgradeIndex].ToString());
        ImageId = int.Parse(objs[imgidIndex].ToString());
        // CD and time are read as whole numbers, so a decimal value makes int.Parse throw.
        CDTime = int.Parse(objs[cdIndex].ToString());
        // UseCount is filled from the time column.
        UseCount = int.Parse(objs[timeIndex].ToString());
    }

}
