using System.Collections.Generic;
using LuaInterface;

/// <summary>
/// One pet row. NextId links to the row for the next pet id, and upgradeCost is read from the
/// "upgrade" column.
/// </summary>
public class DataPet : XlsDataBase
{
	public int Quality;
	public int Level;
	public int LevelMax;
	public int Skill1;
	public int Skill2;
	public int upgradeCost;
	public int NextId;

    public static string LUANAME = "xlsdata/ld_pet";
    public DataPet(int id)
	{
		Id = id;
		string luaFunc1 = "LuaData_pet.getValue";
		string luaFunc2 = "LuaData_pet.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction f1 = lua.getFunction(luaFunc1);
		LuaFunction f2 = lua.getFunction(luaFunc2);
		var info = f2.Call();
		var d = f1.Call(Id);
		Dictionary<string, int> info2 = XlsDataBase.getKeysInfo(info);

		int nameIndex = info2["name"];
		int qualityIndex = info2["quality"];
		int levelIndex = info2["level"];
		int levelMaxIndex = info2["level_max"];
		int skill1Index = info2["skill_1"];
		int skill2Index = info2["skill_2"];
		int upgradeCostIndex = info2["upgrade"];
		// The image id comes from the "C2d_image" column.
		int imageIndex = info2["C2d_image"];
		int nextIdIndex = info2["next_id"];

		Name = d[nameIndex].ToString();
		Quality = int.Parse(d[qualityIndex].ToString());
		Level = int.Parse(d[levelIndex].ToString());
		LevelMax = int.Parse(d[levelMaxIndex].ToString());
		Skill1 = int.Parse(d[skill1Index].ToString());
		Skill2 = int.Parse(d[skill2Index].ToString());
		upgradeCost = int.Parse(d[upgradeCostIndex].ToString());
		ImageId = int.Parse(d[imageIndex].ToString());
		NextId = int.Parse(d[nextIdIndex].ToString());
	}
}
