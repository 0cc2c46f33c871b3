using System;
using System.Collections.Generic;
using LuaInterface;

/// <summary>
/// One package row read by column name. Every numeric column must parse as an int, or the
/// constructor throws FormatException.
/// </summary>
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
		string luaFunc1 = "LuaData_package.getValue";
		string luaFunc2 = "LuaData_package.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction f1 = lua.getFunction(luaFunc1);
		LuaFunction f2 = lua.getFunction(luaFunc2);
		var info = f2.Call();
		var d = f1.Call(Id);
		Dictionary<string, int> info2 = XlsDataBase.getKeysInfo(info);

		int typeIndex = info2["Type"];
		int nameIndex = info2["name"];
		int explainIndex = info2["explain"];
		int rewardIndex = info2["drop"];
		int valTypeIndex = info2["valuetype"];
		int valueIndex = info2["value"];
		int PriceIndex = info2["price"];
		int PayIdIndex = info2["payid"];

		PackageType = int.Parse(d[typeIndex].ToString());
		Name = d[nameIndex].ToString();
		Description = d[explainIndex].ToString();
		RewardId = int.Parse(d[rewardIndex].ToString());
		ValueType = int.Parse(d[valTypeIndex].ToString());
		Value = int.Parse(d[valueIndex].ToString());
		Price = int.Parse(d[PriceIndex].ToString());
		Payid = int.Parse(d[PayIdIndex].ToString());
	}

	/// <summary>
	/// Returns the ids of the drop entries under rewardId, in drop-table order.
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
