/*
 * Loads the name and image id of one road segment from the Lua road table. An id of zero or less
 * returns before any lookup and leaves both fields unset.
 */
using UnityEngine;
using LuaInterface;
using SimpleFramework;

/// <summary>
/// 这里有一个坑，要把地图全部配置完了再进行路面组合配置，因为组合配置中可能含有地图中没有配置的组段，会导致报错
/// </summary>
public class DataRoad : XlsDataBase
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public DataRoad(int id)
    {
        Id = id;
        if (Id <= 0)
        {
            return;
        }
        //获取地图段的数据
        LuaTable data = (LuaTable)LuaManager.callFunction("xlsdata/ld_road", "LuaData_road.getValueTable", id)[0];
        Name = data["name"].ToString();
        ImageId = Util.Int(data["image"]);
    }
}
