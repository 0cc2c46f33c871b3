/*
 * Builds the building layout for a stage as a fixed list of getUnitCount() × 3 DataBuilding slots
 * (left, middle, right per distance step). Unlike the obstacle layout, the size does not depend on
 * the stage's distance. Each non-blank row of the building-part Lua table replaces its three slots
 * with buildings loaded by id. Column positions are cached once in the static m_keyinfo.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;

public class DataBuildings : XlsDataBase
{
    public int NextId;

    public DataBuildings(int id, int nextId)
    {
        Id = id;
        NextId = nextId;
    }

    /// <summary>
    /// Separate cache from DataBarriers.m_keyinfo, filled from the building-part table's own column
    /// list.
    /// </summary>
    public static Dictionary<string, int> m_keyinfo = null;
    public List<DataBuilding> getBuildings()
    {
        return getDebugBuildings(Id);
    }

    public static List<DataBuilding> getDebugBuildings(int id)
    {
        int unitcount = DataBarriers.getUnitCount();
        int eachcnt = 3;

        List<DataBuilding> retlist = new List<DataBuilding>();
        for (int i = 0; i < unitcount * eachcnt; i++)
        {
            // DataBuilding(0) makes no Lua call, so unused slots stay cheap blanks.
            retlist.Add(new DataBuilding(0));
        }

        if (0 >= id)
            return retlist;

        if (null == m_keyinfo)
        {
            m_keyinfo = new Dictionary<string, int>();
            object[] keyinfos = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_building_part", "LuaData_building_part.getKeysInfo");
            for (int i = 0; i < keyinfos.Length / 2; i++)
            {
                string k = keyinfos[i * 2].ToString();
                int v = Util.Int(keyinfos[i * 2 + 1]);
                m_keyinfo.Add(k, v);
            }
        }

        LuaTable luaindexs = (LuaTable)LuaManager.callFunction(XlsDataBase.PREFIX + "ld_building_part", "LuaData_building_part.getNoBlankIndexs", id)[0];
        int indexscount = luaindexs.Count;
        for (int i = 1; i <= indexscount; i++)
        {
            int index = Util.Int(luaindexs[i]);
            object[] objs = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_building_part", "LuaData_building_part.getValueByIndex", index);
            int distanceI = m_keyinfo["distance"];
            int leftI = m_keyinfo["left"];
            int middleI = m_keyinfo["middle"];
            int rightI = m_keyinfo["right"];

            int distance = Util.Int(objs[distanceI]);
            int left = Util.Int(objs[leftI]);
            int middle = Util.Int(objs[middleI]);
            int right = Util.Int(objs[rightI]);

            // The first row past the last distance step stops the loop, so every row after it is
            // skipped too, whatever its distance.
            if (distance > unitcount)
            {
                break;
            }
            int pos = distance - 1;
            try
            {
                // A distance of 0 or less gives a negative index; the resulting exception is
                // logged and the loop goes on. Each nonzero id here triggers its own Lua row read.
                retlist[pos * eachcnt] = new DataBuilding(left);
                retlist[pos * eachcnt + 1] = new DataBuilding(middle);
                retlist[pos * eachcnt + 2] = new DataBuilding(right);

            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        return retlist;
    }
}
