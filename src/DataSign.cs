/*
 * Loads the seven-day sign-in rewards. Each row gives a reward item id, its count and a name.
 * getDayIds fetches every row id from Lua and sorts the ids ascending. initData builds one
 * DataSign per id in that order, so the returned list is ordered by id. A missing column or a
 * value that does not parse throws out of the constructor and stops initData.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleFramework;

public class DataSign : XlsDataBase
{
    public static string SHEETNAME = "sevenday";
    public static string LUANAME = "xlsdata/ld_sevenday";

    public int ItemId;

    public int ItemNum;

    public DataSign(int id)
    {
        Id = id;

        string callFunc = "LuaData_sevenday.getValue";
        string keyCallFunc = "LuaData_sevenday.getKeysInfo";
        LuaData luaData = LuaManager.Instance[LUANAME];
        LuaInterface.LuaFunction func = luaData.getFunction(callFunc);
        LuaInterface.LuaFunction keyFunc = luaData.getFunction(keyCallFunc);

        object[] keys = keyFunc.Call();
        object[] objs = func.Call((double)Id);

        Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);

        int rewardIndex = keysInfo["reward"];
        int itemnumIndex = keysInfo["itemnum"];
        int nameIndex = keysInfo["name"];

        // The reward column is stored as ItemId.
        ItemId = int.Parse(objs[rewardIndex].ToString());
        ItemNum = int.Parse(objs[itemnumIndex].ToString());
        Name = objs[nameIndex].ToString();
    }

    /// <summary>
    /// 获取所有id用来做加载
    /// </summary>
    /// <returns></returns>
    public static List<int> getDayIds()
    {
        List<int> ids = new List<int>();
        // Every value returned by the Lua call becomes an id; none are filtered out before
        // sorting.
        object[] objs = LuaManager.callFunction(LUANAME, "LuaData_sevenday.getIds", new object[0]);
        foreach (object obj in objs)
        {
            int id = Util.Int(obj);
            ids.Add(id);
        }

        ids.Sort();
        return ids;
    }

    /// <summary>
    /// 初始化签到数据，返回所有数据，供外部取出
    /// </summary>
    public static List<DataSign> initData()
    {
        //初始化奖励数据
        List<DataSign> dataList = new List<DataSign>();
        List<int> ids = getDayIds();
        for (int i = 0; i < ids.Count; i++)
        {
            DataSign dt = new DataSign(ids[i]);
            dataList.Add(dt);
        }
        return dataList;
    }
}
