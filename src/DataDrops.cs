/*
 * Loads one drop group's entries from the drop Lua table and picks loot from them with a single
 * roll. The constructor asks Lua for the row indexes belonging to the group id, reads each row
 * through the column positions from getKeysInfo, and stores one DataDrop per row in Items. Random
 * then returns every entry whose half-open range contains the roll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LuaInterface;
using UnityEngine;

public class DataDrops : XlsDataBase
{
    public static string LUANAME = PREFIX + "ld_drop";

    public List<DataDrop> Items;

    public DataDrops(int id)
    {
        Id = id;
        Items = new List<DataDrop>();

        string valuename = "LuaData_drop.getValueByIndex";
        string indexsname = "LuaData_drop.getValueIndexs";
        string keysinfoname = "LuaData_drop.getKeysInfo";

        LuaData luadata = LuaManager.Instance[LUANAME];
        LuaFunction valuefunc = luadata.getFunction(valuename);
        LuaFunction keysinfofunc = luadata.getFunction(keysinfoname);
        LuaFunction indexsfunc = luadata.getFunction(indexsname);

        object[] keysinfos = keysinfofunc.Call();
        object[] indexs = indexsfunc.Call(Id);
        Dictionary<string, int> keyinfo = XlsDataBase.getKeysInfo(keysinfos);

        int item_idindex = keyinfo["item_id"];
        int rangeminindex = keyinfo["rangemin"];
        int rangemaxindex = keyinfo["rangemax"];
        int drop_numindex = keyinfo["drop_num"];
        int nameindex = keyinfo["name"];

        LuaTable idstable = (LuaTable)indexs[0];
        int cnt = idstable.Count;
        for (int i = 1; i <= cnt; i++)
        {
            // Indexes come from a 1-based Lua table and are parsed from their string form; a
            // non-numeric value makes int.Parse throw.
            int index = int.Parse(idstable[i].ToString());
            object[] objs = valuefunc.Call(index);

            int itemid = int.Parse(objs[item_idindex].ToString());
            // Type is overwritten on every row, so it ends up matching the last row's item, or
            // stays unchanged when the group has no rows.
            Type = getObjectType(itemid);
            int rangemin = int.Parse(objs[rangeminindex].ToString());
            int rangemax = int.Parse(objs[rangemaxindex].ToString());
            int drop_num = int.Parse(objs[drop_numindex].ToString());
            string name = objs[nameindex].ToString();
            DataDrop dd = new DataDrop(itemid, drop_num, rangemin, rangemax, name);
            Items.Add(dd);
        }
    }

    public int getItemCount()
    {
        return Items.Count;
    }

    public DataDrop getItemAtIndex(int index)
    {
        int count = Items.Count;
        // Out-of-range indexes return null instead of throwing.
        if (0 > index || count <= index)
        {
            return null;
        }
        return Items[index];
    }

    public List<DataDrop> Random()
    {
        List<DataDrop> retList = new List<DataDrop>();
        // One roll is shared by all entries, so overlapping ranges can return several drops and
        // uncovered values return none; e.g. with [1, 5000) and [5000, 10000), a roll of 5000
        // matches only the second.
        int rand = GamePlugin.Random(1, 10000);
        for (int i = 0; i < Items.Count; i++)
        {
            DataDrop dd = Items[i];
            if (rand >= dd.Rand_min && rand < dd.Rand_max)
            {
                retList.Add(dd);
            }
        }
        return retList;
    }

    public static void RandomTest()
    {
        int rand = GamePlugin.Random(1, 10000);
        write(rand);
    }

    public static void write(int num)
    {
        string path = "fuck.csv";
        FileStream fs = File.Open(path, FileMode.OpenOrCreate);
        string write = string.Format("{0}\n", num);
        byte[] strbyte = System.Text.Encoding.UTF8.GetBytes(write);
        // Moving to the end before writing appends the UTF-8 number and newline after any existing
        // content.
        fs.Position = fs.Length;
        fs.Write(strbyte, 0, strbyte.Length);
        fs.Close();
    }
}
