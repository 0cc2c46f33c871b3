/*
 * Reads character rows from the Lua role table and indexes characters by type and level. The
 * constructor maps column names to positions with getKeysInfo and parses one row into typed
 * fields. Arrange builds, on its first call only, two maps: type to a sorted id list, and id to
 * type. getRoleId and getRoleType read these maps without calling Arrange. Something that builds
 * them, such as getRolesCount, getRolesType or Arrange itself, must run first. getRoleBianType
 * scans every role using single-field Lua lookups.
 */
using System;
using System.Collections.Generic;
using SimpleFramework;

public class DataRole : XlsDataBase
{
    public static string LUANAME = "xlsdata/ld_role";

    /// <summary>
    /// Returns the id list exactly as DataManager supplies it for this table.
    /// </summary>
    public static List<int> getAllId()
    {
        string callFunc = "LuaData_role.getIds";
        List<int> ids = DataManager.getIds(LUANAME, callFunc);
        return ids;
    }

    /// <summary>
    /// 人物不同等级的集合，按类分
    /// </summary>
    protected static Dictionary<int, List<int>> m_rolesInfo;
    /// <summary>
    /// Maps each role id to the value of its Type column; it is filled together with m_rolesInfo.
    /// </summary>
    protected static Dictionary<int, int> m_reverseRolesInfo;

    /// <summary>
    /// 角色等级
    /// </summary>
    public int Level;
    /// <summary>
    /// 角色下一等级的角色，用于升级
    /// </summary>
    public int NextId;
    /// <summary>
    /// 最大等级
    /// </summary>
    public int LevelMax;
    /// <summary>
    /// 角色品质
    /// </summary>
    public int Quality;
    /// <summary>
    /// 角色血量
    /// </summary>
    public int HP;
    /// <summary>
    /// 角色魔法量
    /// </summary>
    public int MP;
    /// <summary>
    /// 角色技能1
    /// </summary>
    public int Skill1;
    /// <summary>
    /// 角色技能2
    /// </summary>
    public int Skill2;
    /// <summary>
    /// 角色技能3
    /// </summary>
    public int Skill3;
    /// <summary>
    /// 升级花费
    /// </summary>
    public int UpgradeCost;
    /// <summary>
    /// 攻击力
    /// </summary>
    public int Attack;
    /// <summary>
    /// 角色类型
    /// </summary>
    public int RType;
    /// <summary>
    /// 角色解锁金币数量
    /// </summary>
    public int CoinNum;
    /// <summary>
    /// 角色解锁钻石数量
    /// </summary>
    public int DiamondNum;
    /// <summary>
    /// 角色子弹攻击频率赔率
    /// </summary>
    public float AttackRate;
    /// <summary>
    /// 角色变身类型
    /// </summary>
    public int BianType;
    /// <summary>
    /// 角色生命加成星级
    /// </summary>
    public int HPStar;
    /// <summary>
    /// 角色攻击加成星级
    /// </summary>
    public int AttackStar;
    /// <summary>
    /// 角色是否二段跳
    /// </summary>
    public int DoubleJump;

    public DataRole(int id)
    {
        Id = id;
        string callFunc = "LuaData_role.getValue";
        string keyCallFunc = "LuaData_role.getKeysInfo";
        LuaData luaData = LuaManager.Instance[LUANAME];
        LuaInterface.LuaFunction func = luaData.getFunction(callFunc);
        LuaInterface.LuaFunction keyFunc = luaData.getFunction(keyCallFunc);

        // keys holds the column names and objs the row values; keysInfo turns each name into its
        // index in objs.
        object[] keys = keyFunc.Call();
        object[] objs = func.Call((double)Id);

        Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);

        // These lookups sit outside the try block, so a missing column name throws out of the
        // constructor.
        int nameIndex = keysInfo["name"];
        int imageIndex = keysInfo["image"];
        int levelIndex = keysInfo["level"];
        int levelMaxIndex = keysInfo["level_max"];
        int qualityIndex = keysInfo["quality"];
        int hpIndex = keysInfo["HP"];
        int mpIndex = keysInfo["MP"];
        int skillIndex1 = keysInfo["skill_1"];
        int skillIndex2 = keysInfo["skill_2"];
        int skillIndex3 = keysInfo["skill_3"];
        int upgradeIndex = keysInfo["upgrade"];
        int nextIdIndex = keysInfo["next_id"];
        int attackIndex = keysInfo["attack"];
        int descriptionIndex = keysInfo["intro"];
        int rTypeIndex = keysInfo["Type"];
        int unlockgoldIndex = keysInfo["unlockgold"];
        int unlockjewIndex = keysInfo["unlockjew"];
        int atkrateIndex = keysInfo["atkrate"];
        int bianidIndex = keysInfo["bianid"];
        int hpqualityIndex = keysInfo["Hpquality"];
        int attackqualityIndex = keysInfo["attackquality"];
        int twojumpIndex = keysInfo["twojump"];


        // A value that fails to parse is logged. Fields assigned before it keep their values, and
        // the rest stay at their defaults.
        try
        {
            Name = objs[nameIndex].ToString();
            ImageId = int.Parse(objs[imageIndex].ToString());
            Level = int.Parse(objs[levelIndex].ToString());
            NextId = int.Parse(objs[nextIdIndex].ToString());
            LevelMax = int.Parse(objs[levelMaxIndex].ToString());
            Quality = int.Parse(objs[qualityIndex].ToString());
            HP = int.Parse(objs[hpIndex].ToString());
            MP = int.Parse(objs[mpIndex].ToString());
            Skill1 = int.Parse(objs[skillIndex1].ToString());
            Skill2 = int.Parse(objs[skillIndex2].ToString());
            Skill3 = int.Parse(objs[skillIndex3].ToString());
            UpgradeCost = int.Parse(objs[upgradeIndex].ToString());
            Attack = int.Parse(objs[attackIndex].ToString());

            Description = objs[descriptionIndex].ToString();
            RType = int.Parse(objs[rTypeIndex].ToString());
            CoinNum = int.Parse(objs[unlockgoldIndex].ToString());
            DiamondNum = int.Parse(objs[unlockjewIndex].ToString());
            AttackRate = float.Parse(objs[atkrateIndex].ToString());
            BianType = int.Parse(objs[bianidIndex].ToString());
            HPStar = int.Parse(objs[hpqualityIndex].ToString());
            AttackStar = int.Parse(objs[attackqualityIndex].ToString());
            DoubleJump = int.Parse(objs[twojumpIndex].ToString());
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    public static int getRolesCount()
    {
        Arrange();
        return m_rolesInfo.Count;
    }

    public static List<int> getRolesType()
    {
        Arrange();
        List<int> types = new List<int>();
        foreach(KeyValuePair<int, List<int>> item in m_rolesInfo)
        {
            types.Add(item.Key);
        }
        return types;
    }

    /// <summary>
    /// level is 1-based: level n returns the n-th entry of the type's sorted id list. An unknown
    /// type returns -1, and a level outside 1..count throws.
    /// </summary>
    public static int getRoleId(int type, int level)
    {
        if (false == m_rolesInfo.ContainsKey(type))
        {
            return -1;
        }
        List<int> levels = m_rolesInfo[type];
        int index = level - 1;
        return levels[index];
    }

    /// <summary>
    /// Returns -1 for an id that Arrange did not record.
    /// </summary>
    public static int getRoleType(int id)
    {
        if (false == m_reverseRolesInfo.ContainsKey(id))
        {
            return -1;
        }
        return m_reverseRolesInfo[id];
    }

    /// <summary>
    /// Finds the first role whose bianid equals the current role's type and returns that role's
    /// Type, or 0 if none matches. Each role checked costs one Lua call, and the matching role
    /// costs two.
    /// </summary>
    public static int getRoleBianType(int curid)
    {
        int type = getRoleType(curid);
        List<int> ids = getAllId();
        foreach (int id in ids)
        {
            object[] objs = LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.quickseekValue", new object[] { id, "bianid" });
            int bianid = Util.Int(objs[0]);
            if (bianid == type)
            {
                objs = LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.quickseekValue", new object[] { id, "Type" });
                int bianType = Util.Int(objs[0]);
                return bianType;
            }
        }
        return 0;
    }

    public static void Arrange()
    {
        // Only the first call builds the maps; later calls return at once and never refresh them.
        if (m_rolesInfo != null)
        {
            return;
        }

        m_rolesInfo = new Dictionary<int, List<int>>();
        m_reverseRolesInfo = new Dictionary<int, int>();
        List<int> allId = getAllId();
        for (int i = 0, l = allId.Count; i < l; i++)
        {
            int id = allId[i];

            string callFunc = "LuaData_role.seekValue";
            List<string> info = DataManager.getLuaValue(LUANAME, callFunc, id, "Type");

            int type = int.Parse(info[0]);

            // Dictionary.Add throws on a repeated id.
            m_reverseRolesInfo.Add(id, type);

            if (false == m_rolesInfo.ContainsKey(type))
            {
                m_rolesInfo.Add(type, new List<int>());
            }
            List<int> levels = m_rolesInfo[type];
            levels.Add(id);
        }

        // Each type's ids are sorted ascending, and getRoleId relies on this order. Example: ids
        // 1003, 1001 and 1002 of type 1 become [1001,1002,1003], so level 2 maps to 1002.
        foreach (KeyValuePair<int, List<int>> item in m_rolesInfo)
        {
            item.Value.Sort();
        }
    }
}
