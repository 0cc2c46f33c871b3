using System;
using UnityEngine;
using System.Collections.Generic;

using LuaInterface;
using SLua;

public class DataManager : ObjectBase {

    public static string DATAPATH = AssetsManager.ExtraDir + "/data";

    /// <summary>
    /// Calls a Lua function and reads its first result as a 1-based array, turning each element
    /// into a string.
    /// </summary>
    static public List<string> getLuaValue(string tableName, string funcName, int id, string key)
    {
        LuaData temp = LuaManager.Instance[tableName];
        LuaFunction func = temp.getFunction(funcName);
        object[] ret = func.Call(id, key);
        List<string> rb = new List<string>();
        LuaTable rLt = (LuaTable)ret[0];
        // Lua arrays start at 1, so the loop runs from 1 to Count.
        for (int i = 1; i <= rLt.Count; i ++)
        {
            string str = rLt[i].ToString();
            rb.Add(str);
        }
        return rb;
    }

    /// <summary>
    /// Every value the Lua function returns is read as an integer id. The list comes back sorted in
    /// ascending order.
    /// </summary>
    static public List<int> getIds(string tableName, string funcName)
    {
		LuaData temp = LuaManager.Instance[tableName];
        LuaFunction func = temp.getFunction(funcName);
        object[] ret = func.Call();
        List<int> rb = new List<int>();
        foreach (object ib in ret)
        {
			int id = int.Parse(ib.ToString());
			rb.Add (id);
        }
        rb.Sort ();
        return rb;
    }
}
