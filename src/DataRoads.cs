/*
 * Holds one road-combination row. The row carries a random-pick range, boss, home and rocket
 * obstacle settings, the roads allowed to follow this one, and the barrier and building variants
 * it can spawn. The constructor reads each field from the Lua row, then parses the pipe-separated
 * next-road, obstacle and building fields. Two short queues stored in the instance hold recently
 * used indices: getRandBarriers and the frame's road picker use them so that consecutive picks
 * avoid repeating an entry. That history lasts as long as the object.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using SimpleFramework;

/// <summary>
/// 这里有一个坑，要把地图全部配置完了再进行路面组合配置，因为组合配置中可能含有地图中没有配置的组段，会导致报错
/// </summary>
public class DataRoads : XlsDataBase
{
	//生成随机值用的区间
	public int Rand_min;
	/// <summary>
	/// Rand_min and Rand_max bound an inclusive range that getRandRoad tests against a roll from
	/// GamePlugin.Random(1, 10000).
	/// </summary>
	public int Rand_max;

    /// <summary>
    /// A value above zero makes the owning frame treat this road as its boss road, if no earlier
    /// road set one.
    /// </summary>
    public int BossObstacleId;

    public int HomeObstacleId;

    public int BossFrameCount;
    public int HomeFrameCount;

    /// <summary>
    /// Holds the positive rocket ids from the pipe-separated field; entries of zero or less are
    /// dropped.
    /// </summary>
    public List<int> RocketObstacleId;

    public List<int> NextRoadList;

    /// <summary>
    /// Holds indices into NextRoadList picked recently; DataRoadsFrame.getRandRoad enqueues new
    /// picks and trims the queue to RoadIndexHistoryCount.
    /// </summary>
    public Queue<int> RoadIndexHistory;
    public int RoadIndexHistoryCount;

    /// <summary>
    /// Same scheme for m_barriersList indices, used only by getRandBarriers.
    /// </summary>
    protected Queue<int> m_barriersIndexHistory;
    protected int m_barriersIndexHistoryCount;

    /// <summary>
    /// 关卡障碍物列表，注意里面只有障碍物位置没有障碍物的编号
    /// </summary>
    protected List<DataBarriers> m_barriersList;

    protected List<DataBuildings> m_buildingsList;

    public DataRoads(LuaTable data)
    {
        Id = Util.Int(data["road_part_id"]);
		Rand_min = Util.Int(data ["road_part_rangemin"]);
		Rand_max = Util.Int(data ["road_part_rangemax"]);

        BossObstacleId = Util.Int(data["boss_obstacle_id"]);
        HomeObstacleId = Util.Int(data["home_obstacle_id"]);

        BossFrameCount = Util.Int(data["boss_obstacle_count"]);
        HomeFrameCount = Util.Int(data["home_obstacle_count"]);

        RocketObstacleId = new List<int>();
        // Every piece must be an integer. An empty piece makes int.Parse throw, which aborts
        // construction.
        string rocketInfo = data["rocket_obstacle_id"].ToString();
        string[] arr = rocketInfo.Split('|');
        foreach (string str in arr)
        {
            int rocketId = int.Parse(str);
            if (rocketId > 0)
            {
                RocketObstacleId.Add(rocketId);
            }
        }

        parseNextRoad(data["next_road_id"].ToString());
        parseBarriers(data);
        parseBuildings(data);
    }

    /// <summary>
    /// Caches the total road count for every instance; zero means it has not been read yet.
    /// </summary>
    protected static int RoadCount = 0;
    protected void parseNextRoad(string nextRoadInfo)
    {
        // The list and queue are created only once, so a second call appends to the entries
        // already there.
        if (NextRoadList == null)
        {
            NextRoadList = new List<int>();
            RoadIndexHistory = new Queue<int>();
        }
        string[] strs = nextRoadInfo.Split('|');
        int count = strs.Length;
        for (int i = 0; i < count; i++)
        {
            int roadId = System.Convert.ToInt32(strs[i]);
            if (roadId > 0)
            {
                NextRoadList.Add(roadId);
            }
        }
        // History length is one less than the number of roads in the list, capped at 5, so at least
        // one branch always stays unused. Example: 3 roads keep 2 in history, 8 roads keep 5.
        // Entries of zero or less were not added to the list and are not counted.
        RoadIndexHistoryCount = NextRoadList.Count - 1;
        if (RoadIndexHistoryCount > 5)
        {
            RoadIndexHistoryCount = 5;
        }
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    /// <param name="data"></param>
    protected void parseBarriers(LuaTable data)
    {
        if (m_barriersList == null)
        {
            m_barriersList = new List<DataBarriers>();
            m_barriersIndexHistory = new Queue<int>();
        }
        string[] strs = data["obstacle_part_id"].ToString().Split('|');
        int count = strs.Length;
        for (int i = 0; i < count; i++)
        {
            // Unlike next roads, every id is kept here, zero included, and each barrier is built
            // with type 0. An empty piece makes Convert.ToInt32 throw.
            int id = System.Convert.ToInt32(strs[i]);
            int type = 0;
            DataBarriers db = new DataBarriers(id, type);
            m_barriersList.Add(db);
        }
        // History length is one less than the id count, capped at 5: 3 ids keep 2, 7 ids keep 5,
        // and a single id keeps 0.
        m_barriersIndexHistoryCount = count - 1;
        if (count  > 5)
        {
            m_barriersIndexHistoryCount = 5;
        }
    }

    protected void parseBuildings(LuaTable data)
    {
        // This list is recreated on every call, unlike the barrier list.
        m_buildingsList = new List<DataBuildings>();
        string[] strs = data["buliding_part_id"].ToString().Split('|');
        int count = strs.Length;
        for (int i = 0; i < count; i++)
        {
            int id = System.Convert.ToInt32(strs[i]);
            int type = 0;
            DataBuildings db = new DataBuildings(id, type);
            m_buildingsList.Add(db);
        }
    }

    /// <summary>
    /// 路面总数量
    /// </summary>
    public static int getRoadCount()
    {
        // The road_count constant is read on the first call only. If it does not parse, an error
        // is logged and 8 is cached instead. A configured value of 0 makes every call read the
        // constant again.
        if (RoadCount == 0)
        {
            if (!int.TryParse(DataConst.getConstValue("road_count"), out RoadCount))
            {
                Debug.LogError("DataRoads.getRoadCount error!");
                RoadCount = 8;
            }
        }
        return RoadCount;
    }

    /// <summary>
    /// 获取路面段实例
    /// </summary>
    /// <returns></returns>
    public List<DataRoad> getRoads()
    {
        // Reads the road-part row that has this instance's own Id.
        return getDebugRoads(Id);
    }

    /// <summary>
    /// Always returns exactly four roads, one per road_id column. A column of zero or less still
    /// yields a DataRoad, but with no name or image loaded.
    /// </summary>
    public static List<DataRoad> getDebugRoads(int id)
    {
        List<DataRoad> roadList = new List<DataRoad>();
        LuaTable data = (LuaTable)LuaManager.callFunction("xlsdata/ld_road_part", "LuaData_road_part.getValueTable", id)[0];
        //四条道路解析实例化
        int roadId = Util.Int(data["road_id1"]);
        int roadId2 = Util.Int(data["road_id2"]);
        int roadId3 = Util.Int(data["road_id3"]);
        int roadId4 = Util.Int(data["road_id4"]);

        roadList.Add(new DataRoad(roadId));
        roadList.Add(new DataRoad(roadId2));
        roadList.Add(new DataRoad(roadId3));
        roadList.Add(new DataRoad(roadId4));
        return roadList;
    }

    /// <summary>
    /// Searches the list in order and returns the first barrier whose Id matches, or null.
    /// </summary>
    public DataBarriers getBarriers(int barriersId)
    {
        DataBarriers db = null;
        int count = m_barriersList.Count;
        for (int i = 0;i < count; i++)
        {
            if (m_barriersList[i].Id == barriersId)
            {
                db = m_barriersList[i];
                break;
            }
        }
        return db;
    }

    public DataBarriers getRandBarriers()
    {
        DataBarriers db = null;
        int count = m_barriersList.Count;

        // Only indices missing from the recent history are candidates. Example: with 4 barriers, a
        // history length of 3 and history {0,2,3}, only index 1 can be picked.
        List<int> canUseList = new List<int>();
        for (int i = 0; i < count; ++i)
        {
            if (false == m_barriersIndexHistory.Contains(i))
            {
                canUseList.Add(i);
            }
        }

        int index = GamePlugin.Random(0, canUseList.Count);
        int realIndex = canUseList[index];
        // After the pick is enqueued, the oldest entry is dropped once the queue is longer than
        // its limit. An index can therefore be picked again after that many other picks.
        m_barriersIndexHistory.Enqueue(realIndex);
        if (m_barriersIndexHistory.Count > m_barriersIndexHistoryCount)
        {
            m_barriersIndexHistory.Dequeue();
        }

        db = m_barriersList[realIndex];

        if (db == null)
        {
            Debug.LogError(string.Format("DataBarriers.getRandBarriers rand error:{0},{1}", Id, realIndex));
        }
        return db;
    }

    public DataBuildings getRandBuildings()
    {
        DataBuildings db = null;
        int count = m_buildingsList.Count;
        int index = GamePlugin.Random(0, count);

        // Keeps the list access in range if the random call returns count itself.
        if (index >= count)
        {
            index = count - 1; //为避免极端状况，需加此判断
        }

        db = m_buildingsList[index];

        if (db == null)
        {
            Debug.LogError(string.Format("DataBarriers.getRandBarriers rand error:{0},{1}", Id, index));
        }
        return db;
    }
}
