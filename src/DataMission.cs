/*
 * Loads mission rows from the Lua mission table. The constructor finds each column's position by
 * its header name and parses the row for one id. Arrange groups all mission ids by their Stage
 * column into a static cache, and randomMission draws three distinct missions of a stage from that
 * cache. initData turns the drawn ids into DataMission objects.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class DataMission : XlsDataBase
{
	public enum MissionType
	{
		E_EndlessScore = 1,
		E_Coin = 2,
		E_MonsterNum = 3,
		E_BossNum = 4,
		E_EndlessNum = 5,
		E_StageNum = 6,
		E_RoleUpCount = 7,
		E_ItemBuyCount = 8,
		E_EndlessDistance = 9,
		E_ItemUseCount = 10,
		E_ReliveCount = 11,
		E_SprintCount = 12,
		E_BombCount = 13,
		E_AirshipCount = 14,
		E_NoharmStageNum = 15,
	};
	public MissionType MType;
	public int Value = 0;
	public int RewardId = 0;
	public int Stage = 0;

	public static string LUANAME = "xlsdata/ld_mission";
	/// <summary>
	/// Sorted mission ids keyed by Stage value. Arrange fills it on its first call, and later calls
	/// reuse it.
	/// </summary>
	protected static Dictionary<int, List<int>> m_MissionInfo = null;

	public DataMission(int id)
	{
		Id = id;
		string callFunc = "LuaData_mission.getValue";
		string keyCallFunc = "LuaData_mission.getKeysInfo";
		LuaData lua = LuaManager.Instance[LUANAME];
		LuaFunction func = lua.getFunction(callFunc);
		LuaFunction keyFunc = lua.getFunction(keyCallFunc);
		var keys = keyFunc.Call();
		var values = func.Call(Id);
		Dictionary<string, int> keysInfo = XlsDataBase.getKeysInfo(keys);
		// getKeysInfo maps header names to positions in the row returned for Id, so columns can be
		// read in any order.
		int typeIndex = keysInfo["Type"];
		int taskIndex = keysInfo["task"];
		int valueIndex = keysInfo["data"];
		int RewardIdIndex = keysInfo["reward"];
		int StageIndex = keysInfo["Stage"];

		MType = (MissionType)int.Parse(values[typeIndex].ToString());
		Name = values[taskIndex].ToString();
		Value = int.Parse(values[valueIndex].ToString());
		Stage = int.Parse(values[StageIndex].ToString());
		RewardId = int.Parse(values[RewardIdIndex].ToString());
	}

	public static List<int> getAllId()
	{
		string callFunc = "LuaData_mission.getIds";
		List<int> ids = DataManager.getIds(LUANAME, callFunc);
		return ids;
	}

	/// <summary>
	/// Returns at once once the cache exists, so a later change to the Lua data does not show here.
	/// </summary>
	public static void Arrange()
	{
		if (m_MissionInfo != null)
		{
			return;
		}
		m_MissionInfo = new Dictionary<int, List<int>>();
		List<int> ids = getAllId();
		int count = ids.Count;
		for (int i = 0; i < count; i++)
		{
			int id = ids[i];
			string callFunc = "LuaData_mission.seekValue";
			List<string> value = DataManager.getLuaValue(LUANAME, callFunc, id, "Stage");
			int st = int.Parse(value[0]);

			List<int> stageIds = null;
			if (!m_MissionInfo.ContainsKey(st))
			{
				m_MissionInfo.Add(st, new List<int>());
			}

			stageIds = m_MissionInfo[st];
			stageIds.Add(id);
		}

		foreach (var kvp in m_MissionInfo)
		{
			// Sorting each stage's list makes the cached order depend on the ids, not on the order
			// returned by getIds.
			kvp.Value.Sort();
		}
	}

	/// <summary>
	/// Throws when the stage has no missions. A stage with fewer than three gives all of its
	/// missions, because three distinct indices are needed.
	/// </summary>
	public static List<int> randomMission(int stage)
	{
		// m_MissionInfo[stage] throws KeyNotFoundException when no mission has this Stage value.
		Arrange();
		List<int> vec = new List<int>();
		int count = m_MissionInfo[stage].Count;
		if (count < 3)
		{
			vec.AddRange(m_MissionInfo[stage]);
			return vec;
		}
		int index1 = 0;
		int index2 = 0;
		int index3 = 0;
		// Redraws all three indices until they differ from each other.
		do
		{
			index1 = GamePlugin.Random(0, count);
			index2 = GamePlugin.Random(0, count);
			index3 = GamePlugin.Random(0, count);
		} while (index1 == index2 || index1 == index3 || index2 == index3);

		vec.Add(m_MissionInfo[stage][index1]);
		vec.Add(m_MissionInfo[stage][index2]);
		vec.Add(m_MissionInfo[stage][index3]);
		// Sorting returns the missions in ascending id order, not in the order they were drawn.
		vec.Sort();
		return vec;
	}

	/// <summary>
	/// Returns the number of distinct Stage values across all mission ids.
	/// </summary>
	public static int getStageCount()
	{
		List<int> ids = getAllId();
		Dictionary<MissionType, int> stageFirstIds = new Dictionary<MissionType, int>();
		for (int i = 0; i < ids.Count; i++)
		{
			int id = ids[i];
			string callFunc = "LuaData_mission.seekValue";
			List<string> value = DataManager.getLuaValue(LUANAME, callFunc, id, "Stage");
			MissionType type = (MissionType)int.Parse(value[0]);
			if (stageFirstIds.ContainsKey(type))
			{
				if (stageFirstIds[type] > id)
				{
					stageFirstIds[type] = id;
				}
			}
			else
			{
				stageFirstIds.Add(type, id);
			}
		}
		return stageFirstIds.Count;
	}

	/// <summary>
	/// Returns the largest Stage value, or 0 when there are no ids or every value is negative.
	/// </summary>
	public static int getMaxStage()
	{
		List<int> ids = getAllId();
		int stage = 0;
		for (int i = 0; i < ids.Count; i++)
		{
			int id = ids[i];
			string callFunc = "LuaData_mission.seekValue";
			List<string> value = DataManager.getLuaValue(LUANAME, callFunc, id, "Stage");
			int _stage = int.Parse(value[0]);
			if (_stage >= stage)
			{
				stage = _stage;
			}
		}
		return stage;
	}

	/// <summary>
	/// Builds one DataMission per id chosen by randomMission.
	/// </summary>
	public static List<DataMission> initData(int stage)
	{
		List<DataMission> ret = new List<DataMission>();
		List<int> ids = randomMission(stage);
		for (int i = 0; i < ids.Count; i++)
		{
			ret.Add(new DataMission(ids[i]));
		}
		return ret;
	}

	public static void ReceiveData(int stageId, MissionType mType, int value)
	{
		switch (mType)
		{
			case MissionType.E_Coin:
				break;
			default:
				break;
		}
	}
}
