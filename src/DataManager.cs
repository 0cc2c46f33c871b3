/*
 * Static helpers that call functions cached in LuaManager's script registry and turn their Lua
 * results into C# lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using LuaInterface;
using SLua;

public class DataManager : ObjectBase {

    /// <summary>
    /// Built once from AssetsManager.ExtraDir when the class is first used.
    /// </summary>
    public static string DATAPATH = AssetsManager.ExtraDir + "/data";

    /// <summary>
    /// Calls funcName(id, key), expects a table as the first result, and copies entries 1 through
    /// table.Count as strings in index order.
    /// </summary>
    static public List<string> getLuaValue(string tableName, string funcName, int id, string key)
    {
        LuaData luaData = LuaManager.Instance[tableName];
        LuaFunction func = luaData.getFunction(funcName);
        object[] ret = func.Call(id, key);
        List<string> values = new List<string>();
        LuaTable table = (LuaTable)ret[0];
        for (int i = 1; i <= table.Count; i ++)
        {
            string str = table[i].ToString();
            values.Add(str);
        }
        return values;
    }

    static public List<int> getIds(string tableName, string funcName)
    {
		LuaData luaData = LuaManager.Instance[tableName];
        LuaFunction func = luaData.getFunction(funcName);
        // Every return value, not a single table, becomes one id; int.Parse throws on values that
        // are not integer text, and the list is sorted ascending.
        object[] ret = func.Call();
        List<int> ids = new List<int>();
        foreach (object ib in ret)
        {
			int id = int.Parse(ib.ToString());
			ids.Add (id);
        }
        ids.Sort ();
        return ids;
    }
}
