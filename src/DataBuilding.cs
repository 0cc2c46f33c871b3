/*
 * Loads one building's name, image id and move speed from its Lua row; an id of 0 or less yields a
 * blank building with zero speed.
 */
using UnityEngine;
using LuaInterface;
using SimpleFramework;

public class DataBuilding : XlsDataBase
{
    public Vector3 MoveSpeed;

    public DataBuilding(int id)
    {
        Id = id;

        MoveSpeed = Vector3.zero;

        // Placeholders stop here without calling Lua.
        if (0 >= Id)
            return;

        LuaTable luatb = (LuaTable)LuaManager.callFunction(PREFIX + "ld_building", "LuaData_building.getValueTable", id)[0];
        Name = luatb["name"].ToString();
        ImageId = Util.Int(luatb["image"]);
        float speedx = Util.Float(luatb["speed_x"]);
        float speedy = Util.Float(luatb["speed_y"]);
        float speedz = Util.Float(luatb["speed_z"]);
        MoveSpeed = new Vector3(speedx, speedy, speedz);
    }
}
