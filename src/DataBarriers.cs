/*
 * Builds the obstacle layout for one stage as a flat list of DataUnit slots, three per distance
 * step (left, middle, right), using row data read through LuaManager calls on the obstacle-part
 * Lua table. getDebugUnits first sizes the list from the stage's distance, rounded up to a
 * multiple of getUnitCount, and fills it with empty units. It then places a prop in each slot
 * named by the stage's non-blank rows. Column positions are looked up once and cached in the
 * static m_keyinfo, and getUnitCount caches its constant in UnitCount, so both are shared by every
 * later call.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;

public class DataBarriers : XlsDataBase
{
    public int NextId;
    /// <summary>
    /// Cached count of units per block; 0 means not yet read, so getUnitCount reads the constant on
    /// first use.
    /// </summary>
    protected static int UnitCount = 0;

    public DataBarriers(int id, int nextId)
    {
        Id = id;
        NextId = nextId;
    }

    /// <summary>
    /// Maps a column name to its position in the row array returned by getValueByIndex; filled on
    /// the first getDebugUnits call with a positive id and reused by every later call.
    /// </summary>
    public static Dictionary<string, int> m_keyinfo = null;
    /// <summary>
    /// Instance shortcut that lays out this object's own Id.
    /// </summary>
    public List<DataUnit> getUnits(bool bClearBoss = false)
    {
        return getDebugUnits(this.Id, bClearBoss);
    }

    /// <summary>
    /// For id &lt;= 0 the result is a list of empty units whose length still depends on the
    /// distance Lua returns for that id; otherwise each non-blank row adds one prop to each of its
    /// three slots.
    /// </summary>
    public static List<DataUnit> getDebugUnits(int id, bool bClearBoss = false)
    {
        object[] results = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_obstacle_part", "LuaData_obstacle_part.getDistance", id);
        int distance = Util.Int(results[0]);

        int count = getUnitCount();
        // Rounds distance up to the next multiple of the unit count, e.g. distance 40 with count
        // 36: 40 % 36 = 4, so 36 - 4 = 32 is added and distance becomes 72; a distance of 0 stays
        // 0 and gives an empty list.
        if (distance % count != 0)
        {
            Debug.LogWarning("DataBarriers.getDebugUnits distance error = " + distance);
            distance += (count - distance % count);
        }

        // Three slots per distance step, in the order left, middle, right, so step d occupies
        // indexes 3d, 3d+1 and 3d+2.
        int eachdis = 3;
        List<DataUnit> retlist = new List<DataUnit>();
        for (int i = 0; i < distance * eachdis; i++)
        {
            DataUnit iu = new DataUnit();
            retlist.Add(iu);
        }

        // Blank layouts stop here, before any column lookup or row read.
        if (0 >= id)
            return retlist;

        if (null == m_keyinfo)
        {
            m_keyinfo = new Dictionary<string, int>();
            object[] keyinfos = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_obstacle_part", "LuaData_obstacle_part.getKeysInfo");
            // keyinfos alternates name, position; integer division skips a trailing unpaired
            // entry, and a repeated name makes Dictionary.Add throw.
            for (int i = 0; i < keyinfos.Length / 2; i++)
            {
                string k = keyinfos[i * 2].ToString();
                int v = Util.Int(keyinfos[i * 2 + 1]);
                m_keyinfo.Add(k, v);
            }
        }

        // The returned Lua table is 1-based, hence the loops run from 1 to Count inclusive.
        LuaTable luaindexs = (LuaTable)LuaManager.callFunction(XlsDataBase.PREFIX + "ld_obstacle_part", "LuaData_obstacle_part.getNoBlankIndexs", id)[0];
        int indexscount = luaindexs.Count;

        if (bClearBoss)
        {
            for (int i = 1; i <= indexscount; i++)
            {
                int index = Util.Int(luaindexs[i]);
                object[] objs = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_obstacle_part", "LuaData_obstacle_part.getValueByIndex", index);

                int distanceI = m_keyinfo["distance"];
                int leftI = m_keyinfo["left"];
                int middleI = m_keyinfo["middle"];
                int rightI = m_keyinfo["right"];
                int left_xI = m_keyinfo["left_x"];
                int left_yI = m_keyinfo["left_y"];
                int left_zI = m_keyinfo["left_z"];
                int middle_xI = m_keyinfo["middle_x"];
                int middle_yI = m_keyinfo["middle_y"];
                int middle_zI = m_keyinfo["middle_z"];
                int right_xI = m_keyinfo["right_x"];
                int right_yI = m_keyinfo["right_y"];
                int right_zI = m_keyinfo["right_z"];

                int partDistance = Util.Int(objs[distanceI]);
                int left = Util.Int(objs[leftI]);
                int middle = Util.Int(objs[middleI]);
                int right = Util.Int(objs[rightI]);
                float left_x = Util.Float(objs[left_xI]);
                float left_y = Util.Float(objs[left_yI]);
                float left_z = Util.Float(objs[left_zI]);
                float middle_x = Util.Float(objs[middle_xI]);
                float middle_y = Util.Float(objs[middle_yI]);
                float middle_z = Util.Float(objs[middle_zI]);
                float right_x = Util.Float(objs[right_xI]);
                float right_y = Util.Float(objs[right_yI]);
                float right_z = Util.Float(objs[right_zI]);

                // With bClearBoss set, a middle id in [31000, 32000) becomes 0 before the prop is
                // added; this is the only difference from the else branch.
                if (31000 <= middle && 32000 > middle)
                {
                    middle = 0;
                }

                // Row distances are 1-based; e.g. partDistance 5 gives pos 4, so the props go into
                // slots 12, 13 and 14.
                int pos = partDistance - 1;
                try
                {
                    DataUnit left_unit = retlist[pos * eachdis];
                    DataUnit middle_unit = retlist[pos * eachdis + 1];
                    DataUnit right_unit = retlist[pos * eachdis + 2];
                    DataProp left_prop = left_unit.addProp(left);
                    DataProp middle_prop = middle_unit.addProp(middle);
                    DataProp right_prop = right_unit.addProp(right);
                    left_prop.setPosOffset(left_x, left_y, left_z);
                    middle_prop.setPosOffset(middle_x, middle_y, middle_z);
                    right_prop.setPosOffset(right_x, right_y, right_z);
                }
                catch (System.Exception ex)
                {
                    // A row whose distance falls outside the list raises an index exception that
                    // is logged here, and the loop moves on to the next row.
                    Debug.LogError(ex);
                }
            }
        }
        else
        {
        // Same placement as above, but the middle id is used unchanged.
        for (int i = 1; i <= indexscount; i++)
        {
            int index = Util.Int(luaindexs[i]);
            object[] objs = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_obstacle_part", "LuaData_obstacle_part.getValueByIndex", index);

            int distanceI = m_keyinfo["distance"];
            int leftI = m_keyinfo["left"];
            int middleI = m_keyinfo["middle"];
            int rightI = m_keyinfo["right"];
            int left_xI = m_keyinfo["left_x"];
            int left_yI = m_keyinfo["left_y"];
            int left_zI = m_keyinfo["left_z"];
            int middle_xI = m_keyinfo["middle_x"];
            int middle_yI = m_keyinfo["middle_y"];
            int middle_zI = m_keyinfo["middle_z"];
            int right_xI = m_keyinfo["right_x"];
            int right_yI = m_keyinfo["right_y"];
            int right_zI = m_keyinfo["right_z"];

            int partDistance = Util.Int(objs[distanceI]);
            int left = Util.Int(objs[leftI]);
            int middle = Util.Int(objs[middleI]);
            int right = Util.Int(objs[rightI]);
            float left_x = Util.Float(objs[left_xI]);
            float left_y = Util.Float(objs[left_yI]);
            float left_z = Util.Float(objs[left_zI]);
            float middle_x = Util.Float(objs[middle_xI]);
            float middle_y = Util.Float(objs[middle_yI]);
            float middle_z = Util.Float(objs[middle_zI]);
            float right_x = Util.Float(objs[right_xI]);
            float right_y = Util.Float(objs[right_yI]);
            float right_z = Util.Float(objs[right_zI]);

            int pos = partDistance - 1;
            DataUnit left_unit = null;
            DataUnit middle_unit = null;
            DataUnit right_unit = null;
            DataProp left_prop = null;
            DataProp middle_prop = null;
            DataProp right_prop = null;

            try
            {
            left_unit = retlist[pos * eachdis];
            middle_unit = retlist[pos * eachdis + 1];
            right_unit = retlist[pos * eachdis + 2];
            left_prop = left_unit.addProp(left);
            middle_prop = middle_unit.addProp(middle);
            right_prop = right_unit.addProp(right);
            left_prop.setPosOffset(left_x, left_y, left_z);
            middle_prop.setPosOffset(middle_x, middle_y, middle_z);
            right_prop.setPosOffset(right_x, right_y, right_z);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        }

        return retlist;
    }

    public static int getUnitCount()
    {
        // TryParse sets UnitCount to 0 when it fails, so the fallback of 36 is assigned after it
        // and logged; a successful read is never repeated.
        if (0 == UnitCount && !int.TryParse(DataConst.getConstValue("obstracle_count"), out UnitCount))
        {
            Debug.LogError("DataBarriers.getUnitCount error!");
            UnitCount = 36;
        }
        return UnitCount;
    }
}
