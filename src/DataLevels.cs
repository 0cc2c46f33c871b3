/*
 * Builds the road frames for one stage from the Lua scene tables and, on each randRoad call,
 * chooses the next road, building set and slice of barrier units. The frames are grouped by grade,
 * and the static Grade selects the frame in use. setRoad decides which road to use, setBuildings
 * picks buildings from that road, and setBarriers hands out the next part of the pending barrier
 * set. setBarriers also moves Grade between 0 and the higher grades. Boss, rocket and stage-finish
 * notifications change the shared counters and flags between calls, and this steers the next
 * choices.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using System.Reflection.Emit;
using UnityEngine;

public class DataLevels : XlsDataBase
{
	protected bool m_bossRoadState = false;
	protected bool m_bossState = false;
	/// <summary>
	/// Barrier units of the current barrier set that have not been handed out yet. An empty list
	/// makes setBarriers draw a new set, and it also lets setRoad pick a new road.
	/// </summary>
	List<DataUnit> m_dataUnit;
	/// <summary>
	/// Road frames keyed by the scene rows' grade column. Grade 0 is the base grade that play
	/// returns to between higher grades.
	/// </summary>
	protected Dictionary<int, DataRoadsFrame> m_frameList;
	protected int m_curRoadId = -1;
	protected int m_curBarriersId = -1;
	protected int m_curBuildingsId = -1;
	protected int m_totalFrameCount = 0;
	protected int m_frameCount = 0;
	protected int m_invalidFrameCount = 0;

	/// <summary>
	/// Static, so it is shared by every instance. It is the key into m_frameList for the frame in
	/// use.
	/// </summary>
	public static int Grade = 0;
	/// <summary>
	/// Holds the higher grade most recently entered, or -1 before the first switch. setBarriers
	/// uses it to find the next grade in key order.
	/// </summary>
	protected int m_gradeChange = -1;
	protected int m_bossFrameIndex = 0;
	protected int m_bossFrameCount = 8;
	/// <summary>
	/// -1 means home roads are not being counted, 0 or more counts home roads passed at a higher
	/// grade, and -2 means the frame's end road is due next.
	/// </summary>
	protected int m_homeFrameIndex = -1;
	protected int m_homeFrameCount = 10;
	protected int m_diamondIndex = 0;
	protected int m_diamondCount = 10;
	protected int m_rocketFrameIndex = 0;
	protected int m_rocketFrameCount = 10;
	/// <summary>
	/// 0 means no rocket, 1 means a rocket barrier set was requested, and 2 means that set was
	/// drawn or the rocket time ended.
	/// </summary>
	protected int m_rocketState = 0;

	public static string LUANAME = "xlsdata/ld_stage";
	// The level of the stage last started, whose observers are removed when the next one starts.
	protected static DataLevels s_current = null;
	public DataLevels(int levelId)
	{
		// Looks up the scene id in the stage table row for levelId. All road data below comes from
		// that scene.
		int scene_id = Util.Int(LuaManager.callFunction("xlsdata/ld_stage", "LuaData_stage.quickseekValue", levelId, "scene_id")[0]);
		Debug.Log(string.Format("-----------------------DataLevels level info:{0},{1}", levelId, scene_id));
		LuaTable valueIndexs = (LuaTable)LuaManager.callFunction("xlsdata/ld_scene", "LuaData_scene.getValueIndexs", scene_id)[0];
		int count = valueIndexs.Count;
		m_frameList = new Dictionary<int, DataRoadsFrame>();
		// Lua tables are 1-based, so i runs from 1 to Count.
		for (int i = 1; i <= count; i++)
		{
			int index = Util.Int(valueIndexs[i]);
			LuaTable lt = (LuaTable)LuaManager.callFunction("xlsdata/ld_scene", "LuaData_scene.getValueTableByIndex", index)[0];
			int grade = Util.Int(lt["grade"]);
			// The first row of a grade creates its frame, and later rows with the same grade add
			// their roads to that frame.
			if (!m_frameList.ContainsKey(grade))
			{
				DataRoadsFrame dataFrame = new DataRoadsFrame(lt);
				m_frameList.Add(grade, dataFrame);
			}
			else
			{
				DataRoadsFrame dataFrame = m_frameList[grade];
				dataFrame.addRoadData(lt);
			}
		}
		// Rebuilds the dictionary with keys added in ascending grade order. setBarriers copies the
		// keys in enumeration order to step to the next grade.
		m_frameList = dictionarySort(m_frameList);
		m_curRoadId = -1;
		m_curBarriersId = -1;
		m_curBuildingsId = -1;
		m_totalFrameCount = 0;
		m_frameCount = 0;
		m_invalidFrameCount = 0;
		// Grade is static, so without this reset a new level would start in the grade where the
		// previous level ended.
		Grade = 0;
		m_gradeChange = -1;
		m_homeFrameIndex = -1;
		m_homeFrameCount = 10;
		m_bossFrameIndex = 0;
		m_bossFrameCount = GamePlugin.Random(5, 8);
		m_diamondIndex = 0;
		m_diamondCount = 10;
		m_rocketFrameIndex = 0;
		m_rocketFrameCount = 10;
		m_rocketState = 0;
		m_bossState = false;
		m_bossRoadState = false;
		m_dataUnit = new List<DataUnit>();
		if (s_current != null)
		{
			UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossDead", s_current.MsgCallback);
			UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketPrepare", s_current.MsgCallback);
			UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTimeEnd", s_current.MsgCallback);
			UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_StageFinish", s_current.MsgCallback);
			// Nothing is left for its finalizer to remove.
			GC.SuppressFinalize(s_current);
		}
		s_current = this;
		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BossDead", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketPrepare", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTimeEnd", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().addObserver("Msg_StageFinish", MsgCallback);
		// Announces home progress as 0 of 10 at the start of the level.
		UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ZhaiHomeIndexAdd", 0, 10);

		LuaManager.Instance.getMgr().LuaGC();
	}
	/// <summary>
	/// The notification center's delegates keep a level reachable while it is registered, so this
	/// cannot run before its observers are gone: they are removed when the next level is created
	/// (see s_current), which also suppresses this finalizer.
	/// </summary>
	~DataLevels()
	{
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossDead", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketPrepare", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTimeEnd", MsgCallback);
		UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_StageFinish", MsgCallback);
	}

	/// <summary>
	/// Reacts to the four messages registered in the constructor by resetting or setting the state
	/// that the next setRoad and setBarriers calls read.
	/// </summary>
	private void MsgCallback(string msg, params object[] param)
	{
		switch (msg)
		{
			case "Msg_BossDead":
				{
					m_bossRoadState = false;
					m_bossState = false;
					m_bossFrameIndex = 0;
					m_bossFrameCount = GamePlugin.Random(5, 8);
					break;
				}
			case "Msg_RocketPrepare":
				{
					// Clearing the pending units makes the next setBarriers draw a new set, and
					// with state 1 that set is a rocket set.
					m_rocketState = 1;
					m_dataUnit.Clear();
					break;
				}
			case "Msg_RocketTimeEnd":
				{
					m_rocketState = 2;
					m_dataUnit.Clear();
					break;
				}
			case "Msg_StageFinish":
				{
					// Sets the counter one short of the frame's home count. The next home road at
					// a grade above 0 brings it to the count, setRoad then marks -2, and the end
					// road follows.
					if (m_homeFrameCount > 0)
					{
						m_homeFrameIndex = m_homeFrameCount - 1;
					}
					break;
				}
		}
	}

	/// <summary>
	/// The order matters: setRoad chooses the road and frame that setBuildings and setBarriers
	/// read. The returned list holds the road id, barriers id and buildings id, in that order.
	/// </summary>
	public List<int> randRoad(ref List<DataRoad> roads, ref List<DataBuilding> buildings, ref List<DataUnit> barriers)
	{
		roads.Clear();
		buildings.Clear();
		barriers.Clear();

		DataRoadsFrame roadsframe = null;
		DataRoads road = setRoad(ref roads, out roadsframe);
		setBuildings(ref buildings, road);
		setBarriers(ref barriers, road, roadsframe);
		List<int> vec = new List<int>();
		vec.Add(m_curRoadId);
		vec.Add(m_curBarriersId);
		vec.Add(m_curBuildingsId);
		return vec;
	}

	private DataRoads setRoad(ref List<DataRoad> roads, out DataRoadsFrame roadsframe)
	{
		Debug.Log(string.Format("------------------------DataLevels.randRoad get frame info------------------------ = {0},{1}", m_frameCount, m_totalFrameCount));
		DataRoads road = null;
		// A positive GamePlugin.RoadsId forces a fixed road. In that case road and roadsframe stay
		// null, and the other two setters use their own fallbacks.
		if (GamePlugin.RoadsId <= 0)
		{
			Debug.Log("cur grade = " + Grade);
			DataRoadsFrame dataframe = m_frameList[Grade];
			roadsframe = dataframe;
			// A frame's begin road is used once, because its id is set to 0 right after.
			if (dataframe.BeginRoadId > 0)
			{
				Debug.Log(string.Format("DataLevels.randRoad = begin road = {0},{1},{2}", dataframe.Id, dataframe.BeginRoadId, Grade));
				road = dataframe.getRoad(dataframe.BeginRoadId);
				dataframe.BeginRoadId = 0;
				m_curRoadId = road.Id;
				List<DataRoad> vec = road.getRoads();
				roads.AddRange(vec);
			}
			else
			{
				// The current road is kept while the boss road is active or a rocket is requested.
				if (m_bossRoadState)
				{
					road = dataframe.getRoad(m_curRoadId);
				}
				else if (m_rocketState == 1)
				{
					road = dataframe.getRoad(m_curRoadId);
				}
				else if (m_dataUnit.Count <= 0)
				{
					// The end road is shown once and then cleared on the frame. The home counter
					// goes back to -1, so setBarriers can switch the grade.
					if (m_homeFrameIndex == -2)
					{
						road = dataframe.getRoad(dataframe.EndRoadId);
						m_homeFrameIndex = -1;
						dataframe.EndRoadId = 0;
					}
					else
					{
						road = dataframe.getRandRoad(m_curRoadId);
						// Each random pick of the frame's boss road at a grade above 0 counts
						// toward BossFrameCount. When the count is reached, m_bossRoadState turns
						// on and setRoad keeps that road.
						if (road.Id == dataframe.BossRoadId && Grade > 0)
						{
							m_bossFrameIndex++;
						}
						m_homeFrameCount = dataframe.HomeFrameCount;
						// Home roads are counted only at a grade above 0 and only while the
						// counter is 0 or more. Example: with HomeFrameCount 10, the tenth home
						// road sets the counter to 10, and the branch below then sets -2.
						if (road.Id == dataframe.HomeRoadId && m_homeFrameIndex >= 0 && m_homeFrameCount > 0 && Grade > 0)
						{
							m_homeFrameIndex++;
							UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ZhaiHomeIndexAdd", m_homeFrameIndex, m_homeFrameCount);
						}
						if (dataframe.BossFrameCount > 0 && m_bossFrameIndex >= dataframe.BossFrameCount)
						{
							m_bossFrameIndex = 0;
							m_bossRoadState = true;
						}
						else if (m_homeFrameCount > 0 && m_homeFrameIndex >= m_homeFrameCount && road.Id == dataframe.HomeRoadId)
						{
							m_homeFrameIndex = -2;
						}
					}
				}
				else
				{
					// While barrier units are still pending, grade 0 changes road on every call,
					// but higher grades keep the same road.
					if (Grade == 0)
					{
						road = dataframe.getRandRoad(m_curRoadId);
					}
					else
					{
						road = dataframe.getRoad(m_curRoadId);
					}
				}
				m_curRoadId = road.Id;
				List<DataRoad> vec = road.getRoads();
				roads.AddRange(vec);
			}

			// m_frameCount leaves out calls made while the boss road is active, and
			// m_totalFrameCount counts every call.
			bool b = true;
			if (m_bossRoadState)
			{
				b = false;
			}
			if (b)
			{
				m_frameCount++;
			}
		}
		else
		{
			List<DataRoad> vec = DataRoads.getDebugRoads(GamePlugin.RoadsId);
			m_curRoadId = GamePlugin.RoadsId;
			roads.AddRange(vec);
			roadsframe = null;
		}
		m_totalFrameCount++;
		return road;
	}

	private void setBuildings(ref List<DataBuilding> buildings, DataRoads road)
	{
		// Positive GamePlugin.BuildingsId forces a fixed building set. Without a road object, the
		// last building set id is reused.
		if (GamePlugin.BuildingsId <= 0)
		{
			if (road == null)
			{
				List<DataBuilding> vec = DataBuildings.getDebugBuildings(m_curBuildingsId);
				buildings.AddRange(vec);
			}
			else
			{
				DataBuildings randBuildings = road.getRandBuildings();
				Debug.Log(string.Format("DataLevels.randRoad randBuildings = {0}", randBuildings.Id));
				List<DataBuilding> vec = randBuildings.getBuildings();
				buildings.AddRange(vec);
				m_curBuildingsId = randBuildings.Id;
			}
		}
		else
		{
			List<DataBuilding> vec = DataBuildings.getDebugBuildings(GamePlugin.BuildingsId);
			buildings.AddRange(vec);
			m_curBuildingsId = GamePlugin.BuildingsId;
		}
	}

	/// <summary>
	/// Draws a new barrier set only when the pending units are used up, then hands out one
	/// fixed-size slice of them. After that it may switch Grade between 0 and a higher grade.
	/// </summary>
	private void setBarriers(ref List<DataUnit> barriers, DataRoads road, DataRoadsFrame roadsframe)
	{
		int rowCount = 3;
		// Each call hands out lineCnt rows of 3 units. Example: lineCnt 10 gives 30 units, so a
		// set of 90 units lasts three calls.
		int lineCnt = DataBarriers.getUnitCount();
		if (GamePlugin.BarriersId <= 0)
		{
			if (m_dataUnit.Count <= 0)
			{
				if (road == null)
				{
					m_dataUnit = DataBarriers.getDebugUnits(m_curBarriersId, false);
				}
				else
				{
					DataBarriers randBarriers = null;
					bool isBoss = false;
					// The checks run in this order: boss state, rocket request, boss road, then a
					// normal random draw.
					if (m_bossState)
					{
						randBarriers = road.getBarriers(m_curBarriersId);
						isBoss = true;
					}
					else if (m_rocketState == 1)
					{
						// A rocket set comes from the frame's rocket list, and the state moves to
						// 2 so that only one rocket set is drawn per request.
						int rocketId = roadsframe.randRocket();
						randBarriers = new DataBarriers(rocketId, 0);
						m_rocketState = 2;
					}
					else if (m_bossRoadState)
					{
						randBarriers = road.getBarriers(road.BossObstacleId);
						m_bossState = true;
					}
					else
					{
						int bossObstacleId = roadsframe.BossObstacleId;
						randBarriers = road.getRandBarriers();
						// Normal draws redraw until they get a set other than the frame's boss
						// obstacle. The road needs at least one such set, or this loop does not
						// end.
						while (randBarriers.Id == bossObstacleId)
						{
							randBarriers = road.getRandBarriers();
						}
						// Ids 190000 to 190010 count as diamond sets. Only every m_diamondCount-th
						// diamond draw is kept, and the others are redrawn as sets that are
						// neither diamond nor boss. Example: with a count of 10, diamond draws 1
						// to 9 are replaced and draw 10 is kept.
						if (checkDiamond(randBarriers.Id))
						{
							m_diamondIndex += 1;
							if (m_diamondIndex >= m_diamondCount)
							{
								m_diamondIndex = 0;
								Debug.Log("出钻石了");
							}
							else
							{
								while (true)
								{
									randBarriers = road.getRandBarriers();
									if (!checkDiamond(randBarriers.Id) && randBarriers.Id != bossObstacleId)
									{
										break;
									}
								}
							}
						}

						// Rocket sets, ids 190020 to 190030, are rationed the same way. Their
						// redraw also leaves out diamond and boss sets.
						if (checkRocket(randBarriers.Id))
						{
							m_rocketFrameIndex += 1;
							if (m_rocketFrameIndex >= m_rocketFrameCount)
							{
								m_rocketFrameIndex = 0;
								Debug.Log("出火箭了!");
							}
							else
							{
								while (true)
								{
									randBarriers = road.getRandBarriers();
									if (!checkRocket(randBarriers.Id) && !checkDiamond(randBarriers.Id) && randBarriers.Id != bossObstacleId)
									{
										break;
									}
								}
							}
						}
					}

					// If getUnits throws, the error is logged and m_dataUnit keeps its previous
					// list.
					try
					{
						m_dataUnit = randBarriers.getUnits(isBoss);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					// Reports the new set's size in rows. Example: 90 units give 30.
					UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ObstacleBegin", m_dataUnit.Count / rowCount);

					m_curBarriersId = randBarriers.Id;
					Debug.Log(string.Format("DataLevels.randRoad randBarriers = {0}", randBarriers.Id));
				}
			}
		}
		else
		{
			if (m_dataUnit.Count <= 0)
			{
				m_dataUnit = DataBarriers.getDebugUnits(GamePlugin.BarriersId, false);
				m_curBarriersId = GamePlugin.BarriersId;
			}
		}

		// GetRange throws if fewer than lineCnt × 3 units remain, so each set must hold a multiple
		// of that many units.
		barriers.AddRange(m_dataUnit.GetRange(0, lineCnt * rowCount));
		m_dataUnit.RemoveRange(0, lineCnt * rowCount);
		if (m_dataUnit.Count <= 0)
		{
			UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ObstacleEnd");
		}

		// Grades do not change while the boss road is active.
		if (!m_bossRoadState)
		{
			#region  道路动态变更
			// With no end road left on the frame, the pending -2 drops to -1, so the grade can
			// still switch.
			if (m_homeFrameIndex == -2 && roadsframe.EndRoadId <= 0)
			{
				m_homeFrameIndex = -1;
			}
			if (m_homeFrameIndex == -1)
			{
				Dictionary<int, DataRoadsFrame>.KeyCollection keyset = m_frameList.Keys;
				int count = keyset.Count;
				int[] keys = new int[count];
				keyset.CopyTo(keys, 0);
				if (m_dataUnit.Count <= 0)
				{
					// Leaving grade 0 starts the home and boss counters and moves to the key after
					// the last higher grade. Example: keys {0,1,2,3} give 1 the first time, then
					// 2, then 3, and 3 again after that. If the previous grade is not found, the
					// last key is used.
					if (Grade == 0)
					{
						m_homeFrameIndex = 0;
						m_bossFrameIndex = 0;
						int index = count - 1;
						if (m_gradeChange == -1)
						{
							index = 1;
						}
						else
						{
							for (int i = 0; i < count; i++)
							{
								if (m_gradeChange == keys[i])
								{
									index = i + 1;
									break;
								}
							}
						}

						if (index < count)
						{
							m_gradeChange = keys[index];
						}
						else
						{
							m_gradeChange = keys[count - 1];
						}
						Grade = m_gradeChange;
					}
					else
					{
						// Leaving a higher grade saves it so the next switch from 0 can continue
						// after it.
						m_gradeChange = Grade;
						Grade = 0;
					}
				}
			}
			#endregion
		}
	}

	/// <summary>
	/// Sorts "x_y" keys by the sum of their two numbers. Example: "2_3" (5) comes before "1_5" (6).
	/// Convert.ToInt32 throws on a part that is not a number.
	/// </summary>
	protected Dictionary<string, DataRoadsFrame> dictionarySort(Dictionary<string, DataRoadsFrame> dic)
	{
		Dictionary<string, DataRoadsFrame> ret = new Dictionary<string, DataRoadsFrame>();
		List<string> list = new List<string>();

		foreach (KeyValuePair<string, DataRoadsFrame> kvp in dic)
		{
			list.Add(kvp.Key);
		}

		list.Sort(delegate (string a, string b)
		{
			string[] sa = a.Split('_');
			int a1 = Convert.ToInt32(sa[0]);
			int a2 = Convert.ToInt32(sa[1]);
			sa = b.Split('_');
			int b1 = Convert.ToInt32(sa[0]);
			int b2 = Convert.ToInt32(sa[1]);
			return (a1 + a2) - (b1 + b2);
		}
		);

		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			string key = list[i];
			ret.Add(key, dic[key]);
		}

		return ret;
	}

	/// <summary>
	/// Rebuilds the dictionary with its keys added in ascending order.
	/// </summary>
	protected Dictionary<int, DataRoadsFrame> dictionarySort(Dictionary<int, DataRoadsFrame> dic)
	{
		Dictionary<int, DataRoadsFrame> ret = new Dictionary<int, DataRoadsFrame>();
		List<int> list = new List<int>();

		foreach (KeyValuePair<int, DataRoadsFrame> kvp in dic)
		{
			list.Add(kvp.Key);
		}

		list.Sort(delegate (int a, int b)
		{
			return a - b;
		}
		);

		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			int key = list[i];
			ret.Add(key, dic[key]);
		}

		return ret;
	}

	/// <summary>
	/// Both bounds are inclusive.
	/// </summary>
	protected bool checkRange(int id, int min, int max)
	{
		if (id >= min && id <= max)
		{
			return true;
		}
		return false;
	}

	protected bool checkDiamond(int id)
	{
		return checkRange(id, 190000, 190010);
	}
	protected bool checkRocket(int id)
	{
		return checkRange(id, 190020, 190030);
	}
}
