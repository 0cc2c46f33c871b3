/*
 * Loads one package row from the Lua package table, finding each column's position by its header
 * name. getIds lists the drop ids of a reward.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class DataPackage : XlsDataBase
{
	public int PackageType;
	public int RewardId;
	public int ValueType;
	public int Value;
	public int Price;
	public int Payid;

    public static string LUANAME = "xlsdata/ld_package";
    public DataPackage(int id)
	{
		Id = id;
		string callFunc = "LuaData_package.getValue";
		string keyCallFunc = "LuaData_package.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction func = lua.getFunction(callFunc);
		LuaFunction keyFunc = lua.getFunction(keyCallFunc);
		var keys = keyFunc.Call();
		var values = func.Call(Id);
		Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);

		// Each lookup throws KeyNotFoundException if the header is missing.
		int typeIndex = keysInfo["Type"];
		int nameIndex = keysInfo["name"];
		int explainIndex = keysInfo["explain"];
		int rewardIndex = keysInfo["drop"];
		int valTypeIndex = keysInfo["valuetype"];
		int valueIndex = keysInfo["value"];
		int PriceIndex = keysInfo["price"];
		int PayIdIndex = keysInfo["payid"];

		PackageType = int.Parse(values[typeIndex].ToString());
		Name = values[nameIndex].ToString();
		// Description comes from the explain column.
		Description = values[explainIndex].ToString();
		RewardId = int.Parse(values[rewardIndex].ToString());
		ValueType = int.Parse(values[valTypeIndex].ToString());
		Value = int.Parse(values[valueIndex].ToString());
		Price = int.Parse(values[PriceIndex].ToString());
		Payid = int.Parse(values[PayIdIndex].ToString());
	}

	/// <summary>
	/// Returns the Id of each item in the DataDrops for rewardId, in index order.
	/// </summary>
	public static List<int> getIds(int rewardId)
	{
		var ret = new List<int>();
		DataDrops dd = new DataDrops(rewardId);
		for(int i = 0;i<dd.getItemCount();i++)
		{
			DataDrop drop = dd.getItemAtIndex(i);
			ret.Add(drop.Id);
		}
		return ret;
	}
}
