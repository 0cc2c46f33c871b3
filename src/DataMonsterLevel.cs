/*
 * Reads the ten monster ids and the speed for one grade from the Lua monster-level table, using
 * only rows whose Type equals the given monster type.
 */
using System;
using UnityEngine;
using LuaInterface;
using SimpleFramework;

public class DataMonsterLevel : XlsDataBase
{
	public int Grade;
	public int[] Monster;
	public int Speed;

	public static string LUANAME = "xlsdata/ld_monsterlevel";
	public DataMonsterLevel(int id, int type = (int)DataMonster.MonsterType.E_Monster)
	{
		Grade = id;
		Monster = new int[10];
		string callFunc = "LuaData_monsterlevel.getValueIndexs";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction func = lua.getFunction(callFunc);
		var d = func.Call(Grade);
		LuaTable arr = (LuaTable)d[0];
		// Lua tables are 1-based, hence i + 1. If several rows match, the last one wins. If none
		// match, Speed and all Monster entries stay 0 and Grade stays id.
		for(int i = 0;i<arr.Count;i++)
		{
			int index = Util.Int(arr[i+1]);
			var d1 = LuaManager.callFunction(LUANAME, "LuaData_monsterlevel.getValueTableByIndex", index);
			LuaTable item = (LuaTable)d1[0];
			int rowType = Util.Int(item["Type"]);
			if(rowType == type)
			{
				Grade = Util.Int(item["grade"]);
				Speed = Util.Int(item["speed"]);
				for (int j = 1; j <= 10; j++)
				{
					// Columns manster1 to manster10 fill Monster[0] to Monster[9].
					Monster[j - 1] = Util.Int(item["manster" + j.ToString()]);
				}
			}
		}
	}
}
