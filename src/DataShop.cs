/*
 * Loads one store entry from the Lua store table. An entry has a name, the item sold and its
 * count, an image, a description, a currency type and a price. getKeysInfo resolves column names
 * to positions, so each value is read by name. Nothing here catches parse errors, so a bad value
 * or a missing column throws out of the constructor.
 */
using System;
using System.Collections.Generic;

public class DataShop : XlsDataBase
{
    public static string LUANAME = "xlsdata/ld_store";

    public GoodsType GType;

    public float Price;

    public enum GoodsType
    {
        E_Diamond = 1,
        E_Coin = 2,
        E_RMB = 3,  //真实的货币
    }

    public static List<int> getAllId()
    {
        string callFunc = "LuaData_store.getIds";
        List<int> ids = DataManager.getIds(LUANAME, callFunc);
        return ids;
    }

    public int ItemId;

    public int ItemNum;

    public DataShop(int id)
    {
        Id = id;

        string callFunc = "LuaData_store.getValue";
        string keyCallFunc = "LuaData_store.getKeysInfo";
        LuaData luaData = LuaManager.Instance[LUANAME];
        LuaInterface.LuaFunction func = luaData.getFunction(callFunc);
        LuaInterface.LuaFunction keyFunc = luaData.getFunction(keyCallFunc);

        object[] keys = keyFunc.Call();
        object[] objs = func.Call((double)Id);

        Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);

        int nameIndex = keysInfo["name"];
        int itemidIndex = keysInfo["itemid"];
        int imageIndex = keysInfo["image"];
        int explainIndex = keysInfo["explain"];
        int numIndex = keysInfo["num"];
        int typeIndex = keysInfo["Type"];
        int momIndex = keysInfo["mom"];

        Name = objs[nameIndex].ToString();
        ItemId = int.Parse(objs[itemidIndex].ToString());
        ImageId = int.Parse(objs[imageIndex].ToString());
        Description = objs[explainIndex].ToString();
        ItemNum = int.Parse(objs[numIndex].ToString());
        // The cast does not check the value, so a Type outside 1-3 is stored as an unnamed
        // GoodsType.
        GType = (GoodsType)int.Parse(objs[typeIndex].ToString());
        // Price is parsed as float, while DataSupply parses its price as int.
        Price = float.Parse(objs[momIndex].ToString());
    }
}
