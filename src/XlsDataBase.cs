/*
 * Shared definitions for spreadsheet data read from the xlsdata Lua scripts: names of XML nodes
 * and attributes, a mapping from id ranges to object kinds, and a parser for flat name and index
 * lists. Instances carry the fields common to every record.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//数据库Db基类

public class XlsDataBase
{
    //表所在的Lua目录
    public static string PREFIX = "xlsdata/";
    //表名定义
    public static string NODE_ID = "id";
    public static string NODE_NAME = "name";
    public static string NODE_DES = "description";
    public static string NODE_RAPIDINDEX = "rapidindex";
    public static string NODE_KEYS = "keys";
    public static string NODE_IDKEYS = "idkeys";
    public static string NODE_VALUES = "values";
    public static string ATTR_KEY = "key";
    public static string ATTR_VALUES = "value";
    public static string ATTR_INDEX = "index";

    //启动编号分开
    public enum ObjectType
    {
        E_Unknown = 0,
        E_Item = 1,
        E_Obstacle = 2,
        E_Monster = 3,
        E_Boss = 4,
        E_Skill = 5,
        E_Role = 6,
    }

    //通过启动编号判断类型

    public static XlsDataBase.ObjectType getObjectType(int id)
    {
        //道具
        if (id >= 70000 && id < 72000)
        {
            return ObjectType.E_Item;
        }
        //障碍物
        if (id >= 40000 && id < 42000)
        {
            return ObjectType.E_Obstacle;
        }
        //怪物
        if (id >= 30000 && id < 31000)
        {
            return ObjectType.E_Monster;
        }
        //Boss
        if (id >= 31000 && id < 32000)
        {
            return ObjectType.E_Boss;
        }
        //技能
        if (id >= 20000 && id < 32000)
        {
            // Checks run in order, so Monster and Boss claim 30000 to 31999 first and Skill is
            // returned only for 20000 to 29999; for example 25000 gives Skill, 31500 gives Boss
            // and 72000 gives Unknown.
            return ObjectType.E_Skill;
        }
        //角色
        if (id >= 10000 && id < 20000)
        {
            return ObjectType.E_Role;
        }
        // Ids below 10000 or outside every range, including 32000 to 39999, give Unknown.
        return ObjectType.E_Unknown;
    }

    public static Dictionary<string, int> getKeysInfo(object[] keysInfo)
    {
        Dictionary<string, int> keys = new Dictionary<string, int>();

        // keysInfo alternates name and index, and integer division drops a trailing unpaired
        // element; for example {"hp", 3, "name", 1} maps hp to 3 and name to 1.
        int count = keysInfo.Length / 2;
        for (int i = 0; i < count; i++)
        {
            string key = (String)(keysInfo[i * 2]);
            int v = int.Parse(keysInfo[i * 2 + 1].ToString());
            // Dictionary.Add throws ArgumentException on a repeated name.
            keys.Add(key, v);
        }
        return keys;
    }

    public int Id;
    public ObjectType Type;
    public string Name;
    public string Description;
    public int ImageId;
}
