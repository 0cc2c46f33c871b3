/*
 * Loads the supply goods sold for diamonds or coins. Each row gives the item id and count, an
 * image, a description, a currency type and a whole-number price. initData reads the ids through
 * getAllId and builds one DataSupply per id. It keeps the order getAllId returns and does not
 * sort, unlike DataSign. Parse errors are not caught, so one bad row stops the whole list.
 */
using System;
using System.Collections.Generic;

public class DataSupply : XlsDataBase
{
    public static string LUANAME = "xlsdata/ld_supple";

    public static List<int> getAllId()
    {
        string callFunc = "LuaData_supple.getIds";
        List<int> ids = DataManager.getIds(LUANAME, callFunc);
        return ids;
    }

    public enum GoodsType
    {
        E_Diamond = 1,
        E_Coin = 2,
    }

    public GoodsType GType;

    public int ItemId;

    public int ItemNum;

    public int Price;

    public DataSupply(int id)
    {
        Id = id;

        string callFunc = "LuaData_supple.getValue";
        string keyCallFunc = "LuaData_supple.getKeysInfo";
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
        // This GoodsType names only diamond and coin, and another value is stored without a check.
        GType = (GoodsType)int.Parse(objs[typeIndex].ToString());
        // Price is parsed as int, so a decimal price throws.
        Price = int.Parse(objs[momIndex].ToString());
    }

    public static List<DataSupply> initData()
    {
        //初始化补给数据
        List<DataSupply> dataList = new List<DataSupply>();
        List<int> ids = getAllId();
        for (int i = 0; i < ids.Count; i++)
        {
            DataSupply ds = new DataSupply(ids[i]);
            dataList.Add(ds);
        }
        return dataList;
    }
}
