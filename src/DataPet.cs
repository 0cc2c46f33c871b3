/*
 * Loads one pet row from the Lua pet table. It finds each column's position by its header name and
 * parses name, quality, level limits, two skill ids, upgrade cost, image and next id into fields.
 */
using System.Collections.Generic;
using LuaInterface;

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
		string callFunc = "LuaData_pet.getValue";
		string keyCallFunc = "LuaData_pet.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction func = lua.getFunction(callFunc);
		LuaFunction keyFunc = lua.getFunction(keyCallFunc);
		var keys = keyFunc.Call();
		var values = func.Call(Id);
		Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);

		int nameIndex = keysInfo["name"];
		int qualityIndex = keysInfo["quality"];
		int levelIndex = keysInfo["level"];
		int levelMaxIndex = keysInfo["level_max"];
		int skill1Index = keysInfo["skill_1"];
		int skill2Index = keysInfo["skill_2"];
		int upgradeCostIndex = keysInfo["upgrade"];
		// The image id comes from the column named C2d_image.
		int imageIndex = keysInfo["C2d_image"];
		int nextIdIndex = keysInfo["next_id"];

		Name = values[nameIndex].ToString();
		Quality = int.Parse(values[qualityIndex].ToString());
		Level = int.Parse(values[levelIndex].ToString());
		LevelMax = int.Parse(values[levelMaxIndex].ToString());
		Skill1 = int.Parse(values[skill1Index].ToString());
		Skill2 = int.Parse(values[skill2Index].ToString());
		upgradeCost = int.Parse(values[upgradeCostIndex].ToString());
		ImageId = int.Parse(values[imageIndex].ToString());
		// NextId is read as it stands from the next_id column.
		NextId = int.Parse(values[nextIdIndex].ToString());
	}
}
