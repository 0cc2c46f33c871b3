/*
 * Collects the road combinations of one level frame in a dictionary keyed by road id, and chooses
 * which road comes next. Each row is added through addRoadData. The first row carrying a boss
 * obstacle, a home obstacle or rocket ids sets those values for the whole frame. getRandRoad
 * follows the current road's next-road list when it can. Otherwise it rolls a number and picks the
 * road whose random range contains it.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using SimpleFramework;

public class DataRoadsFrame : XlsDataBase
{
    public int BeginRoadId;
    public int EndRoadId;
    public int BossRoadId;
    public int BossObstacleId;
    public int BossFrameCount;
    public List<int> RocketObstacleId;
    public int HomeRoadId;
    public int HomeObstacleId;
    public int HomeFrameCount;
    /// <summary>
    /// 组合块集合(用字典存储，方便nextid查找)
    /// </summary>
	protected Dictionary<int, DataRoads> m_roadList;

    /// <summary>
    /// The constructor adds the first row; further rows come in through addRoadData.
    /// </summary>
    public DataRoadsFrame(LuaTable data)
    {
        BeginRoadId = Util.Int(data["start_road_id"]);
        EndRoadId = Util.Int(data["end_road_id"]);

        BossRoadId = 0;
        BossObstacleId = 0;
        BossFrameCount = 0;

        HomeRoadId = 0;
        HomeObstacleId = 0;
        HomeFrameCount = 0;

        RocketObstacleId = new List<int>();

        m_roadList = new Dictionary<int, DataRoads>();

        addRoadData(data);
    }

    /// <summary>
    /// 解析数据
    /// </summary>
    /// <param name="data"></param>
    public void addRoadData(LuaTable data)
    {
        DataRoads dr = new DataRoads(data);
        // Dictionary.Add throws if a second row has the same road id.
        m_roadList.Add(dr.Id, dr);

        // Only the first road with a positive boss obstacle sets the boss fields; later roads are
        // ignored. The home fields below follow the same rule.
        if (BossObstacleId <= 0 && dr.BossObstacleId > 0)
        {
            BossObstacleId = dr.BossObstacleId;
            BossRoadId = dr.Id;
            BossFrameCount = dr.BossFrameCount;
        }

        if (HomeObstacleId <= 0 && dr.HomeObstacleId > 0)
        {
            HomeObstacleId = dr.HomeObstacleId;
            HomeRoadId = dr.Id;
            HomeFrameCount = dr.HomeFrameCount;
        }

        if (RocketObstacleId.Count <= 0 && dr.RocketObstacleId.Count > 0)
        {
            // The frame shares the road's own list object instead of copying it, so a change to
            // either shows in both.
            RocketObstacleId = dr.RocketObstacleId;
        }
    }

    public int randRocket()
    {
        int count =  RocketObstacleId.Count;
        // With no rocket ids, the method logs an error and returns -1 instead of an id.
        if (count <= 0)
        {
            Debug.LogError(string.Format("DataRoadsFrame id {0} rocket data error!", Id));
            return -1;
        }
        int index = GamePlugin.Random(0, count);
        return RocketObstacleId[index];
    }

    /// <summary>
    /// 通过roadId直接获取roadData直接使用，但是后续的nextroadid不知道了这个需要注意！
    /// </summary>
    /// <param name="roadId"></param>
    /// <returns></returns>
    public DataRoads getRoad(int roadId)
    {
        if (m_roadList.ContainsKey(roadId))
        {
            return m_roadList[roadId];
        }
        return null;
    }

    /// <summary>
    /// 获取所有的路面实例id数据，通过id可以直接创建
    /// </summary>
    /// <returns></returns>
    public int[] getRoadListIds()
    {
        // The returned ids follow the dictionary's enumeration order and are not sorted.
        Dictionary<int, DataRoads>.KeyCollection keyCol = m_roadList.Keys;

        int count = keyCol.Count;
        int[] ids = new int[count];
        keyCol.CopyTo(ids, 0);

        return ids;
    }

    /// <summary>
    /// 随机获取下一条路
    /// </summary>
    /// <param name="curRoadId">当前路的id，0表示初始</param>
    /// <returns></returns>
    public DataRoads getRandRoad(int curRoadId)
    {
        DataRoads road = null;

        //指定下一条路信息获取
        if (curRoadId > 0)
        {
            DataRoads curRd = getRoad(curRoadId);
            if (curRd != null && curRd.NextRoadList.Count > 0)
            {
                // A single next road is taken as it is, and the history is not updated.
                if (curRd.NextRoadList.Count <= 1)      //当路只有唯一个下一个指向的时候
                {
                    int nextRoadId = curRd.NextRoadList[0];
                    if (nextRoadId > 0)
                    {
                        road = getRoad(nextRoadId);
                    }
                }
                else
                {
                    //随机时需要排除最近已经用过的路
                    int count = curRd.NextRoadList.Count;
                    List<int> canUseArr = new List<int>();
                    for (int i = 0; i < count; ++i)
                    {
                        if (false == curRd.RoadIndexHistory.Contains(i))
                        {
                            canUseArr.Add(i);
                        }
                    }

                    int index = GamePlugin.Random(0, canUseArr.Count);
                    
                    int realIndex = canUseArr[index];

                    int nextRoadId = curRd.NextRoadList[realIndex];

                    road = getRoad(nextRoadId);

                    //更新路历史index
                    curRd.RoadIndexHistory.Enqueue(realIndex);
                    if (curRd.RoadIndexHistory.Count > curRd.RoadIndexHistoryCount)
                    {
                        curRd.RoadIndexHistory.Dequeue();
                    }
                }
            }
        }

        int ran = 0;
        // This branch is reached for a current id of 0, an id not in the frame, a road with no
        // next roads, or a chosen next id missing from the frame.
        if (road == null)
        {
            ran = GamePlugin.Random(1, 10000);
            //路的下一个随机，只有刚开始的路会用到这种判断分支
            foreach(KeyValuePair<int, DataRoads> item in m_roadList)
            {
                DataRoads drTemp = item.Value;
                int roadRandMin = drTemp.Rand_min;
				int roadRandMax = drTemp.Rand_max;
				if (ran >= roadRandMin && ran <= roadRandMax) 
                {
					road = drTemp;
					break;
				}
            }
        }

        if (road == null)
        {
            // After the error is logged, null is returned to the caller.
            Debug.LogError(string.Format("DataRoadsFrame.getRandRoad rand error:{0},{1},{2}", Id, curRoadId, ran));
        }

        return road;
    }
}
