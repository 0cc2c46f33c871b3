/*
 * Loads achievement rows from a Lua data module and turns each into a typed object. The
 * constructor asks the module for its column layout, maps column names to indexes, then fetches
 * one row by id and parses each column into a field. initData visits every id, keeps the smallest
 * id for each achievement type, rebuilds those rows and returns them sorted by ascending id.
 * getTypeCount runs the same per-type pass but reads only the Type column, and returns how many
 * distinct types exist. All three go through the module named by LUANAME.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;

public class DataAchievement : XlsDataBase {


    /// <summary>
    /// Values come from the Type column through a plain cast, so a number not listed here still
    /// becomes an unnamed AchieveType value.
    /// </summary>
    public enum AchieveType
    {
        E_RoleUpgradeLevel = 1,                 //英雄升级
       E_GetCoinNum = 2,                       //金币收集总数
       E_BossNum = 3,                          //杀死boss数量
       E_UseItemCount = 4,                     //道具使用总数
       E_SprintCount = 5,                      //冲刺总数
       E_RoleNum = 6,                          //所有英雄等级上限和
       E_StarNum = 7,                          //关卡获得星级
       E_MonsterNum = 8,                       //消灭小怪数
       E_ReliveCount =9 ,                       //复活总次数
       E_MagnetUseCount= 10,                    //磁铁使用总数
       E_AirshipCount=11 ,                       //飞艇使用总数
        E_BombCount =12 ,                        //炸弹使用总数
    };

    public AchieveType AType;
    /// <summary>
    /// Read from the "Next" column; Value comes from "data" and RewardId from "reward".
    /// </summary>
    public int NextId;
    public int Value;
    public int RewardId;

    public DataAchievement(int id)
    {
        Id = id;

        
        string funcName = "LuaData_achievement.getValue";
        string keysFuncName = "LuaData_achievement.getKeysInfo";
        LuaData ld = LuaManager.Instance[LUANAME];
        LuaFunction seekFunc = ld.getFunction(funcName);
        LuaFunction keysInfoFunc = ld.getFunction(keysFuncName);

        // The key info gives the column layout, so columns are found by name instead of fixed
        // position. A missing column name makes the dictionary indexer throw KeyNotFoundException.
        object[] keyinfos = keysInfoFunc.Call();
        // The id is passed as a double to match Lua's number type.
        object[] values = seekFunc.Call((double)Id);
        Dictionary<string, int> keys = XlsDataBase.getKeysInfo(keyinfos);
        int iNext = keys["Next"];
        int iType = keys["Type"];
        int itask = keys["task"];
        int iData = keys["data"];
        int ireward = keys["reward"];

        // Each cell goes through ToString and then int.Parse, so a cell that is not a whole-number
        // string throws FormatException.
        NextId = int.Parse(values[iNext].ToString());
        AType = (AchieveType)(int.Parse(values[iType].ToString()));
        Name = values[itask].ToString();
        Value = int.Parse(values[iData].ToString());
        RewardId = int.Parse(values[ireward].ToString());
    
    }

    public static string LUANAME = "xlsdata/ld_achievement";
    public static List<int> getAllId()
    {
        string funcName = "LuaData_achievement.getIds";

        List<int> ids = DataManager.getIds(LUANAME,funcName);
        return ids;
    }

    /// <summary>
    /// 加载每种类型可以领取的在一套
    /// </summary>
    /// <returns></returns>
    public static List<DataAchievement> initData()
    {
        List<int> ids = getAllId();
        // Maps each type to the lowest id seen so far. For example, ids 101 and 102 of type 1 and
        // id 201 of type 2 end as {1:101, 2:201}.
        Dictionary<AchieveType, int> typeNext = new Dictionary<AchieveType, int>();

        for (int i=0;i<ids.Count;i++)
        {
            DataAchievement ad = new DataAchievement(ids[i]);
            if (typeNext.ContainsKey(ad.AType))
            {
                if (typeNext[ad.AType] > ad.Id)
                {
                    typeNext[ad.AType] = ad.Id;
                }
            }
            else
            {
                typeNext.Add(ad.AType, ad.Id);
            }
        }
        List<DataAchievement> das = new List<DataAchievement>();
        // Each kept id is loaded again as a new object. Dictionary order is not defined, which is
        // why the list is sorted afterwards.
        foreach(var item in typeNext)
        {
            int id = item.Value;
            das.Add(new DataAchievement(id));
        }

        // The comparer sorts by Id, ascending, so the example above yields [101, 201].
        das.Sort(
            delegate(DataAchievement x, DataAchievement y)
            {
                if (x.Id > y.Id)
                {
                    return 1;
                }
                else if (x.Id < y.Id)
                {
                    return -1;
                }
                return 0;
            }
        );
        return das;
    }

    /// <summary>
    /// Counts distinct achievement types. Tracking the minimum id does not change Count, because
    /// only whether a key is present matters.
    /// </summary>
    public static int getTypeCount()
    {
        List<int> ids = getAllId();
        Dictionary<AchieveType, int> typeNext = new Dictionary<AchieveType, int>();

        for (int i = 0; i < ids.Count; i++)
        {
            int id = ids[i];
            string funcName = "LuaData_achievement.seekValue";
            List<string> keys = DataManager.getLuaValue(LUANAME,funcName, id, "Type");
            // keys[0] holds the Type cell as text for this id.
            AchieveType am = (AchieveType)(int.Parse(keys[0]));
            if (typeNext.ContainsKey(am))
            {
                if (typeNext[am] > id)
                {
                    typeNext[am] = id;
                }
            }
            else
            {
                typeNext.Add(am, id);
            }
        }

        return typeNext.Count;
    }

}
