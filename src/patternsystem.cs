/*
 * Builds and recycles an endless track of road pieces for a runner level, laying each piece on a
 * grid cell picked by a running heading. Each piece is a root object holding Floors, Buildings,
 * Obstacles and Items containers, filled from the level's random road, building and unit data.
 * Start creates seven pieces and subscribes to notifications; each Msg_Addroad appends a piece
 * and, past seven, moves the oldest piece's numbered elements into a hidden pool, then destroys
 * that piece. Pooled elements are named by image id and restored to the pose their prefab had when
 * first instantiated. Rocket messages hide parts of the pieces, and the RocketTime coroutine
 * fast-forwards five pieces, shifts the track back and re-anchors this object; Up_Index,
 * Right_Index, m_angle, m_isEnd and m_partEnd carry state from one call to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class patternsystem : ObjectBase
{
    /// <summary>
    /// Item slot positions indexed [lane][row], with lanes 0, 1 and 2 being left, middle and right;
    /// SettingVariableFirst fills it with references to the three item lane lists below.
    /// </summary>
    [HideInInspector]
    public List<List<Vector3>> defaultPosItem = new List<List<Vector3>>();
    /// <summary>
    /// Building slot positions indexed the same way, but with the outer lanes at the road's edges
    /// rather than near a third of its width.
    /// </summary>
    [HideInInspector]
    public List<List<Vector3>> defaultPosBuilding = new List<List<Vector3>>();
    [HideInInspector]
    public List<Vector3> defaultPosItem_Left = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> defaultPosItem_Middle = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> defaultPosItem_Right = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> defaultPosBuilding_Left = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> defaultPosBuilding_Middle = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> defaultPosBuilding_Right = new List<Vector3>();

    /// <summary>
    /// Live road pieces in creation order, oldest first; after each Msg_Addroad at most seven
    /// remain.
    /// </summary>
    [HideInInspector]
    public List<Objects> road_list = new List<Objects>();
    /// <summary>
    /// Count of pieces created so far, used in each piece's name and handed to movers and bosses as
    /// their RoadIndex; reset by SettingVariableFirst.
    /// </summary>
    public int road_index = 0;
    /// <summary>
    /// Rewritten by Level_DataLevels.randRoad on each CreateRoad: floor tiles in order along the
    /// piece, and the last entry decides whether the track turns after this piece.
    /// </summary>
    [HideInInspector]
    public List<DataRoad> roads_id = new List<DataRoad>();
    /// <summary>
    /// Also refilled by randRoad and read in triples, one triple (left, middle, right) per row.
    /// </summary>
    [HideInInspector]
    public List<DataBuilding> buildings = new List<DataBuilding>();
    [HideInInspector]
    public List<DataUnit> units = new List<DataUnit>();
    /// <summary>
    /// Grid cell counters along z and x, in units of DataBarriers.getUnitCount(); AdjustRoad places
    /// each piece at the current cell, then steps one cell along m_angle.
    /// </summary>
    [HideInInspector]
    public int Up_Index = 0;
    [HideInInspector]
    public int Right_Index = 0;
    /// <summary>
    /// Set by Msg_ObstacleBegin and handed to every prop with Id 30010 placed afterwards.
    /// </summary>
    [HideInInspector]
    public int part_distance = 0;
    /// <summary>
    /// Monster grade; starts from DataLevels.Grade and is only raised, never lowered, in CheckItem.
    /// </summary>
    protected int m_Grade = 1;
    /// <summary>
    /// Current heading in degrees; AdjustRoad's turn cases keep it at 0, 90, 180 or 270.
    /// </summary>
    protected int m_angle=0;
    /// <summary>
    /// True from Msg_RocketPrepare until Msg_RocketTimeEnd; while set, new pieces are built with
    /// floors and buildings hidden.
    /// </summary>
    protected bool m_RocketTime = false;
    /// <summary>
    /// Set by Msg_ObstacleEnd and consumed by the next CreateRoad, which copies it into that
    /// piece's isEnd.
    /// </summary>
    protected bool m_isEnd = false;
    /// <summary>
    /// Moves from 0 to 1 on Msg_ObstacleEnd during a rocket, to 2 on the next created piece, and
    /// back to 0 on Msg_RocketTimeEnd; in state 2 each new piece is built with its first three
    /// containers hidden.
    /// </summary>
    protected int m_partEnd = 0;  //1进入部分区块 ， 2离开部分区块

    /// <summary>
    /// Index into the monster-level table, cycling 0 to 9 across every monster this object places.
    /// </summary>
    protected int MonsterGradeCount;

    public DataLevels Level_DataLevels;
    /// <summary>
    /// Prop Id of the last boss-type prop placed; static, so shared by every instance.
    /// </summary>
    [HideInInspector]
    public static int BossId;

    /// <summary>
    /// Pool parent placed far above the track; pooled elements sit under it, deactivated and named
    /// by image id.
    /// </summary>
    private GameObject m_gameElementsCache = null;

    private static Dictionary<string, int> kg;

    /// <summary>
    /// Local position and Euler angles each image id's prefab had right after its first
    /// instantiation, restored whenever a copy is pooled or reused.
    /// </summary>
    private Dictionary<int,Vector3> m_gameElementPos = null;
    private Dictionary<int, Vector3> m_gameElementAngle = null;

    /// <summary>
    /// Resets the piece list and builds six lane lists with one point per row, at z 0 up to
    /// getUnitCount() - 1. Each list is filled only when empty, so a second call adds nothing. With
    /// road_width 6, item lanes sit at x -1.8, 0 and 1.8 and building lanes at -3, 0 and 3.
    /// </summary>
    private void SettingVariableFirst()
    {
        road_list.Clear();
        road_index = 0;
        float quad_width = float.Parse(DataConst.getConstValue("road_width"));

        // The outer lists hold references to the lane lists, so points added to those below are
        // visible through defaultPosItem and defaultPosBuilding.
        if (defaultPosItem.Count <= 0)
        {
            defaultPosItem.Add(defaultPosItem_Left);
            defaultPosItem.Add(defaultPosItem_Middle);
            defaultPosItem.Add(defaultPosItem_Right);

        }
        if (defaultPosItem_Left.Count <= 0)
        {
            Vector3 defaultPos_left_item = new Vector3(-quad_width / 3 + 0.2f, 0, 0);
            for (int i = 0; i < DataBarriers.getUnitCount(); i++)
            {
                defaultPosItem_Left.Add(new Vector3(defaultPos_left_item.x, defaultPos_left_item.y, defaultPos_left_item.z + i));
            }
        }

        if (defaultPosItem_Middle.Count <= 0)
        {
            Vector3 defaultPos_middle_item = new Vector3(0, 0, 0);
            for (int i = 0; i < DataBarriers.getUnitCount(); i++)
            {
                defaultPosItem_Middle.Add(new Vector3(defaultPos_middle_item.x, defaultPos_middle_item.y, defaultPos_middle_item.z + i));
            }
        }
        if (defaultPosItem_Right.Count <= 0)
        {
            Vector3 defaultPos_right_item = new Vector3(quad_width / 3 - 0.2f, 0, 0);
            for (int i = 0; i < DataBarriers.getUnitCount(); i++)
            {
                defaultPosItem_Right.Add(new Vector3(defaultPos_right_item.x, defaultPos_right_item.y, defaultPos_right_item.z + i));
            }
        }
        if (defaultPosBuilding.Count <= 0)
        {
            defaultPosBuilding.Add(defaultPosBuilding_Left);
            defaultPosBuilding.Add(defaultPosBuilding_Middle);
            defaultPosBuilding.Add(defaultPosBuilding_Right);
        }
        if (defaultPosBuilding_Left.Count <= 0)
        {
            Vector3 defaultPos_left_building = new Vector3(-quad_width / 2, 0, 0);
            for (int i = 0; i < DataBarriers.getUnitCount(); i++)
            {
                defaultPosBuilding_Left.Add(new Vector3(defaultPos_left_building.x, defaultPos_left_building.y, defaultPos_left_building.z + i));
            }
        }
        if (defaultPosBuilding_Middle.Count <= 0)
        {

            Vector3 defaultPos_middle_building = new Vector3(0, 0, 0);
            for (int i = 0; i < DataBarriers.getUnitCount(); i++)
            {
                defaultPosBuilding_Middle.Add(new Vector3(defaultPos_middle_building.x, defaultPos_middle_building.y, defaultPos_middle_building.z + i));
            }
        }
        if (defaultPosBuilding_Right.Count <= 0)
        {

            Vector3 defaultPos_right_building = new Vector3(quad_width / 2, 0, 0);
            for (int i = 0; i < DataBarriers.getUnitCount(); i++)
            {
                defaultPosBuilding_Right.Add(new Vector3(defaultPos_right_building.x, defaultPos_right_building.y, defaultPos_right_building.z + i));
            }
        }

    }

    /// <summary>
    /// Order matters: the pool object and pose dictionaries must exist before InitRoad, whose
    /// CreateRoad calls fetch elements, and the level data before randRoad is called.
    /// </summary>
    void Start()
    {

        m_gameElementsCache = GameObject.CreatePrimitive(PrimitiveType.Cube);
        m_gameElementsCache.name = "GameCache";
        m_gameElementsCache.transform.position = new Vector3(0, 10000, 0);
        m_gameElementsCache.transform.parent = null;

        m_gameElementPos = new Dictionary<int, Vector3>();
        m_gameElementAngle = new Dictionary<int, Vector3>();

        Level_DataLevels =  new DataLevels(GameAttribute.StageId);
        m_Grade = DataLevels.Grade;

        SettingVariableFirst();
        InitRoad();
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_Addroad", Msg_Addroad);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTime", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTimeEnd", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ObstacleBegin", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ObstacleEnd", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketPrepare", MsgCallback);
    }

    /// <summary>
    /// Returns an active element for the image id: a pooled child with that name if one exists,
    /// detached to world space and reset to the recorded pose, otherwise a fresh copy of
    /// UIGameLoading.GameObj[imageid].
    /// </summary>
    private GameObject getElementFromCache(int imageid)
    {
        Transform cache = m_gameElementsCache.transform.FindChild(imageid.ToString());
        if (cache != null) { 
            cache.parent = null;
            Vector3 pos = m_gameElementPos[imageid];
            Vector3 angle = m_gameElementAngle[imageid];
            cache.localPosition = pos;
            cache.localEulerAngles = angle;
            cache.gameObject.SetActive(true);
            return cache.gameObject;
        }
        // Nothing pooled for this id: instantiate it and record the prefab's pose before callers
        // move it; the pose is stored only for the first copy of each id.
        UnityEngine.Object obj = UIGameLoading.GameObj[imageid];
        GameObject cacheobj = (GameObject)UnityEngine.Object.Instantiate(obj);

        if (!m_gameElementPos.ContainsKey(imageid))
        {
            m_gameElementPos.Add(imageid, cacheobj.transform.localPosition);
            m_gameElementAngle.Add(imageid, cacheobj.transform.localEulerAngles);
        }
        return cacheobj;
    }

    /// <summary>
    /// Empties the four containers of a piece before it is destroyed, so reusable elements survive
    /// in the pool.
    /// </summary>
    private void moveElementToCache(GameObject road)
    {
        Transform floors = road.transform.FindChild("Floors");
        Transform buildings = road.transform.FindChild("Buildings");
        Transform items = road.transform.FindChild("Items");
        Transform obstacles = road.transform.FindChild("Obstacles");
        saveElement(floors);
        saveElement(buildings);
        saveElement(items);
        saveElement(obstacles);
    }

    /// <summary>
    /// Moves every child out of the container; child 0 is taken each time because moving or
    /// destroying a child shortens the list, and childCount is re-read afterwards.
    /// </summary>
    private void saveElement(Transform parent)
    {

        int childCount=parent.childCount;
        while (childCount > 0)
        {
            Transform child = parent.GetChild(0);
           
            // An Item with bReclaim false is not reused; it is detached before Destroy because
            // Destroy only takes effect at frame end, and the re-read childCount must already
            // exclude it.
            Item item = child.GetComponent<Item>();
            if(item != null)
            {
                 if(!item.bReclaim)
                 {
                     child.parent = null;
                     Destroy(child.gameObject);
                     childCount=parent.childCount;
                     continue;
                 }
            }
            // Pooled elements are found again by name, so only children whose names parse as an
            // int go to the pool and the rest are destroyed; the pose lookups expect the id to
            // have been instantiated through getElementFromCache.
            string imageId = child.name;
            int imgid=0;
            try
            {
                if (Int32.TryParse(imageId, out imgid))
                {
                    child.parent = m_gameElementsCache.transform;
                    Vector3 pos = m_gameElementPos[imgid];
                    Vector3 angle = m_gameElementAngle[imgid];
                    child.localPosition = pos;
                    child.localEulerAngles = angle;
                    child.gameObject.SetActive(false);
                } 
                else
                {
                    child.parent = null;
                    Destroy(child.gameObject);
                }

                childCount=parent.childCount;
            }
            catch (Exception) {
                print("111");
            }

         }
    }

    /// <summary>
    /// Appends one piece; once there are more than seven, the oldest is emptied into the pool and
    /// destroyed, so the count stays at seven after InitRoad. The debug ids come from road_list[1],
    /// the second-oldest piece.
    /// </summary>
    public void Msg_Addroad(string msg, params object[] param)
    {
        CreateRoad();
        if (road_list.Count > 7)
        {
            moveElementToCache(road_list[0].road);
            // Destroy runs after moveElementToCache, so only elements that were not pooled go with
            // the piece.
            Destroy(road_list[0].road);
            road_list.RemoveAt(0);
        }

        GameAttribute.gameAttribute.DebugRoadId = road_list[1].roadId;
        GameAttribute.gameAttribute.DebugBarriersId = road_list[1].barriersId;
        GameAttribute.gameAttribute.DebugBuildingId = road_list[1].buildingId;
    }

    private void MsgCallback(string msg, params object[] param)
    {
        switch (msg)
        {
            case "Msg_RocketTime":
            {
                // Floors and buildings of every piece are hidden; obstacles stay visible.
                RoadEnable(false, false, true);
                break;
            }
            case "Msg_RocketTimeEnd":
            {
                m_RocketTime = false;
                m_partEnd = 0;
                RoadEnable(true, true, true);
                break;
            }
            case "Msg_RocketPrepare":
            {
                // The flag is set before the coroutine starts, so the pieces it creates are built
                // with floors and buildings hidden.
                m_RocketTime = true;
                this.StartCoroutine("RocketTime");
                break;
            }
            case "Msg_ObstacleBegin":
            {
                part_distance = (int)param[0];
                break;
            }
            case "Msg_ObstacleEnd":
            {
                // During a rocket this starts the m_partEnd sequence that hides the pieces created
                // after the next one.
                if (m_RocketTime)
                {
                    m_partEnd = 1;
                }
                m_isEnd = true;
                break;
            }
            default:
            {
                break;
            }
        }

    }

    /// <summary>
    /// Fast-forwards the track during a rocket: over five frames it adds one piece and destroys the
    /// oldest per frame, keeping every container hidden, then slides the track back and re-anchors
    /// this object on road_list[1]. The trigger is detached first, so destroying pieces cannot
    /// destroy it along with a parent.
    /// </summary>
    IEnumerator RocketTime()
    {
        GameObject trigger = GameObject.Find("trag");
        trigger.transform.parent = null;
        // The heading the runner flies on; a turning piece among the five below changes m_angle.
        int angle = m_angle;
        int i = 0;
        while (i < 5)
        {
            CreateRoad();
            // Unlike Msg_Addroad, this destroys the oldest piece without moveElementToCache, so
            // its elements are not pooled.
            Destroy(road_list[0].road);
            road_list.RemoveAt(0);
            RoadEnable(false, false, false);
            // Yielding 0 resumes the loop on the next frame, one piece per frame.
            yield return 0;
            i++;
        }

        GameObject nextroad;

        Vector3 shift = Vector3.zero;
        int unitCount = DataBarriers.getUnitCount();
        // Shifts the track back against the flight's heading (angle) and rewinds the matching index by 5.
        // That way the next `AdjustRoad` call continues right after the shifted last piece. With
        // unitCount 10 and heading 0, every piece moves 50 back in z and Up_Index drops by 5.
        switch (angle)
        {
            case 0:
                shift = new Vector3(0, 0, unitCount * 5);
                Up_Index -= 5;
                break;
            case 90:
                shift = new Vector3(unitCount * 5, 0, 0);
                Right_Index -= 5;
                break;
            case 180:
                shift = new Vector3(0, 0, -unitCount * 5);
                Up_Index += 5;
                break;
            case 270:
                shift = new Vector3(-unitCount * 5, 0, 0);
                Right_Index += 5;
                break;
        }

        for (int j = 0; j < road_list.Count; j++)
        {
            road_list[j].road.transform.position -= shift;
        }
        trigger.GetComponent<BoxCollider>().enabled = true;
        trigger.GetComponent<tigger>().setRoadIndex(5);
        nextroad = road_list[1].road;
        // This object is parented to the second piece at local z getUnitCount() with no rotation,
        // so it follows the shifted track.
        this.transform.parent = nextroad.transform;
        this.transform.localPosition = new Vector3(0, 0, DataBarriers.getUnitCount());
        this.transform.localEulerAngles = Vector3.zero;
        // Stops coroutines started under this name on this object, so the final yield does not
        // resume it.
        this.StopCoroutine("RocketTime");
        yield return 0;
    }

    /// <summary>
    /// 火箭状态下所有下一区块物体消失
    /// </summary>
    public void RoadEnable(bool floorsActive = true, bool buildingsActive = true, bool obstaclesActive = true)
    {
        for (int i = 0; i < road_list.Count; i++)
        {
            road_list[i].road.transform.GetChild(0).gameObject.SetActive(floorsActive);
            road_list[i].road.transform.GetChild(1).gameObject.SetActive(buildingsActive);
            road_list[i].road.transform.GetChild(2).gameObject.SetActive(obstaclesActive);
        }
    }

    /// <summary>
    /// Bookkeeping for one live piece: its root, the buildings placed on it, the three ids randRoad
    /// returned for it, and whether it was the first piece after an obstacle-end message.
    /// </summary>
    public class Objects
    {
        public GameObject road;
        public List<GameObject> buildings;
        public int roadId;
        public int barriersId;
        public int buildingId;
        public bool isEnd;
    }
    /// <summary>
    /// Seven pieces, matching the count Msg_Addroad keeps.
    /// </summary>
    void InitRoad()
    {
        for (int i = 0; i < 7; i++)
        {
            CreateRoad();
        }

    }

    /// <summary>
    /// Builds one piece from freshly randomised data and appends it; the build order fixes the
    /// child indices that RoadEnable and the hiding below rely on.
    /// </summary>
    GameObject CreateRoad()
    {

        // randRoad refills the three lists by ref and returns the road, barriers and building ids,
        // in that order.
        List<int> ids = Level_DataLevels.randRoad(ref roads_id, ref buildings, ref units);

        GameObject road = new GameObject();
        road.name = "staterplatform[" + road_index + "]";

        Objects element = new Objects();
        RandomRoad(road);
        element.buildings = RandomRoadside(road);
        AddItem(road);
        element.road = road;
        element.roadId = ids[0];
        element.barriersId = ids[1];
        element.buildingId = ids[2];

        if (m_isEnd)
        {
            element.isEnd = m_isEnd;
            m_isEnd = false;
        }


        // Incremented after AddItem, so movers and bosses on this piece get the same index as in
        // its name.
        road_index++;

        GameObject preroad = null;

        if (road_list.Count > 0)
        {
            preroad = road_list[road_list.Count - 1].road;
        }

        AdjustRoad(preroad, road);

        road_list.Add(element);

        // State 1 moves to 2 on the first piece after the obstacle-end message, and that piece
        // stays visible; each later piece in state 2 is built hidden until Msg_RocketTimeEnd
        // resets it.
        switch (m_partEnd)
        {
            case 1:
                m_partEnd = 2;
                break;
            case 2:
                road.transform.GetChild(0).gameObject.SetActive(false);
                road.transform.GetChild(1).gameObject.SetActive(false);
                road.transform.GetChild(2).gameObject.SetActive(false);
                break;
            default:
                break;
        }

        if (m_RocketTime)
        {
            // During a rocket, obstacles on new pieces stay visible while floors and buildings are
            // hidden.
            road.transform.GetChild(0).gameObject.SetActive(false);
            road.transform.GetChild(1).gameObject.SetActive(false);
        }

        return road;


    }

    /// <summary>
    /// 调整下一个区块的位置和角度；
    /// </summary>
    /// <param name="preRoad">上一个区块</param>
    /// <param name="road">下一个区块</param>
    void AdjustRoad(GameObject preRoad, GameObject road)
    {
        int unitCount = DataBarriers.getUnitCount();
        // Placed at the current grid cell, shifted one unit back in z: with unitCount 10, Up_Index
        // 2 and Right_Index 0 the piece goes to (0, 0, 10).
        road.transform.position = new Vector3(0, 0, -unitCount) + Vector3.right * unitCount * Right_Index + Vector3.forward * unitCount * Up_Index;

        Vector3 eulerAngle = new Vector3(0, m_angle, 0);
        road.transform.eulerAngles = eulerAngle;

        // Steps one cell along the heading this piece was built with, so the next piece starts
        // where this one ends.
        switch (m_angle)
        {
            case 0:
                Up_Index++;
                break;
            case 90:
                Right_Index++;
                break;
            case 180:
                Up_Index--;
                break;
            case 270:
                Right_Index--;
                break;
        }


        // The last floor entry sets the heading of the next piece, not this one: 110011 turns +90
        // and 110012 turns -90, with 360 added first so 0 becomes 270 rather than -90.
        switch (roads_id[roads_id.Count - 1].Id)
        {
            case 110011:
                m_angle = m_angle + 90;
                m_angle = m_angle % 360;
                break;
            case 110012:
                m_angle = m_angle + 360;
                m_angle = m_angle - 90;
                m_angle = m_angle % 360;
                break;
            default:
                break;
        }

        if (preRoad == null)
        {
            return;
        }

        // The turn is this piece's heading minus the previous one's, wrapped to 0-359: previous
        // 270 and current 0 give (0 - 270 + 360) % 360 = 90.
        float preAngle = preRoad.transform.eulerAngles.y;
        int turn = ((int)eulerAngle.y - (int)preAngle + 360) % 360;

        // The piece right after a left or right turn has its first floor tile halved in z.
        switch (turn)
        {
            case 0:
                break;
            case 90:
                //assicate问题,联动变scale
                road.transform.FindChild("Floors").GetChild(0).localScale = new Vector3(1, 1, 0.5f);
                break;
            case 270:
                road.transform.FindChild("Floors").GetChild(0).localScale = new Vector3(1, 1, 0.5f);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// 创建赛道
    /// </summary>
    /// <param name="road">赛道游戏物体</param>
    void RandomRoad(GameObject road)
    {
        GameObject obj = new GameObject();
        obj.name = "Floors";
        obj.transform.parent = road.transform;
        for (int i = 0; i < roads_id.Count; i++)
        {
            if (roads_id[i].ImageId == 0)
            {
                continue;
            }

            GameObject element = getElementFromCache(roads_id[i].ImageId);
            element.name = roads_id[i].ImageId.ToString();
            // World-space bounds are read while the element is still unparented, so they match its
            // position. x is recentred: a tile at x 0.5 with bounds 0 to 1 gets local x 0.5 - 0.5
            // = 0; z is shifted by the sum of the z limits, then by length times i.
            float fMinX = element.renderer.bounds.min.x;
            float fMaxX = element.renderer.bounds.max.x;
            float fminZ = element.renderer.bounds.min.z;
            float fmaxZ = element.renderer.bounds.max.z;
            float length = element.renderer.bounds.size.z;
            element.transform.parent = obj.transform;
            element.transform.localPosition = element.transform.position + new Vector3(-(fMinX + fMaxX) / 2, 0, -(fminZ + fmaxZ)) + Vector3.forward * length * i;

        }
    }

    /// <summary>
    /// Reads buildings in triples, one row per triple; integer division drops a trailing incomplete
    /// triple, and only filled slots are returned.
    /// </summary>
    List<GameObject> RandomRoadside(GameObject road)
    {
        GameObject obj = new GameObject();
        obj.name = "Buildings";
        obj.transform.parent = road.transform;

        List<GameObject> placed = new List<GameObject>();

        for (int i = 0; i < buildings.Count / 3; i++)
        {
            //左边
            GameObject left = CheckBuilding(obj, buildings[i * 3], i, 0);
            //中间
            GameObject middle = CheckBuilding(obj, buildings[i * 3 + 1], i, 1);
            //右边
            GameObject right = CheckBuilding(obj, buildings[i * 3 + 2], i, 2);
            if (left != null)
            {
                placed.Add(left);
            }
            if (middle != null)
            {
                placed.Add(middle);
            }
            if (right != null)
            {
                placed.Add(right);
            }
        }

        return placed;
    }

    /// <summary>
    /// Places one roadside building in `lane` at row `i`. An Id of 0 means an empty
    /// slot, and null is returned. The prefab's own z offset is dropped and its x and y are kept,
    /// so the row position alone sets its depth.
    /// </summary>
    GameObject CheckBuilding(GameObject Buildings, DataBuilding building_data, int i, int lane)
    {
        GameObject building = null;
        if (building_data.Id != 0)
        {
            building = getElementFromCache(building_data.ImageId);
            building.name = building_data.ImageId.ToString();
            building.transform.parent = Buildings.transform;
            building.transform.localPosition = new Vector3(building.transform.localPosition.x, building.transform.localPosition.y, 0);
            // Row i indexes a lane list of getUnitCount() points, so rows must stay below that
            // count; with road_width 6, lane 2 row 3 gives (3, 0, 3) plus the prefab's x and y.
            building.transform.localPosition = defaultPosBuilding[lane][i] + building.transform.localPosition;

        }
        return building;
    }

    /// <summary>
    /// Same triple-per-row layout as the buildings, with one CheckItem call per lane.
    /// </summary>
    void AddItem(GameObject road)
    {
        for (int i = 0; i < units.Count / 3; i++)
        {
            CheckItem(road, units[i * 3], i, 0);
            CheckItem(road, units[i * 3 + 1], i, 1);
            CheckItem(road, units[i * 3 + 2], i, 2);

        }

    }

    /// <summary>
    /// Places every prop of one unit slot on the piece; the first call for a piece creates the
    /// Obstacles and then the Items container, even when the unit has no props.
    /// </summary>
    void CheckItem(GameObject road, DataUnit unit, int i, int lane)
    {
        Transform trsObstacles = road.transform.FindChild("Obstacles");
        if (trsObstacles == null)
        {
            GameObject container = new GameObject();
            container.name = "Obstacles";
            trsObstacles = container.transform;
            trsObstacles.parent = road.transform;

        }

        Transform trsItem = road.transform.FindChild("Items");
        if (trsItem == null)
        {
            GameObject container = new GameObject();
            container.name = "Items";
            trsItem = container.transform;
            trsItem.parent = road.transform;

        }

        int length = unit.Props.Count;
        for (int j = 0; j < length; j++)
        {
            DataProp prop = unit.Props[j];
            int propId = prop.Id;
            Vector3 pos = prop.PosOffset;
            // Props with Id 0 or below are empty and skipped; an ImageId of 0 or below ends the
            // method, so later props of this unit are not placed.
            if (propId > 0)
            {
                int imageId = prop.ImageId;
                if(imageId <= 0)
                {
                     return ;
                }
                GameObject element = getElementFromCache(imageId);
                element.name = imageId.ToString();
                // Bosses are not put in a container here; their Id is recorded in the static
                // BossId.
                if(prop.Type!= XlsDataBase.ObjectType.E_Boss)
                {
                    if(prop.Type == XlsDataBase.ObjectType.E_Item)
                    {
                        element.transform.parent = trsItem;
                    }
                    else
                    {
                        element.transform.parent = trsObstacles;
                    }
                    // Prop 30010 takes the part_distance from the latest Msg_ObstacleBegin.
                    if (prop.Id == 30010)
                    {
                        MonsterBehave mon = element.GetComponent<MonsterBehave>();
                        mon.part_distance = part_distance;
                    }
                }else
                {
                    BossId = propId;
                }

                // The prefab's z is dropped and its x and y kept, then the lane slot and the
                // prop's own offset are added.
                Vector3 tmpPos = new Vector3(element.transform.localPosition.x, element.transform.localPosition.y, 0);
                element.transform.localPosition = defaultPosItem[lane][i] + tmpPos + pos;

                MonsterControl monster = element.GetComponent<MonsterControl>();
                // The grade only rises to DataLevels.Grade; the monster-level row needs at least
                // ten entries, since MonsterGradeCount runs 0 to 9 across all monsters and then
                // wraps.
                if(monster!=null)
                {
                    monster.MonsterId = propId;
                    if (DataLevels.Grade > m_Grade)
                    {
                        m_Grade = DataLevels.Grade;
                    }

                    DataStage stage = new DataStage(GameAttribute.StageId);
                    DataMonsterLevel monstersLevel = new DataMonsterLevel(m_Grade,(int)stage.SType);

                    monster.Grade = monstersLevel.Monster[MonsterGradeCount];
                    MonsterGradeCount++;
                    if(MonsterGradeCount>=10)
                    {
                        MonsterGradeCount = 0;
                    }

                }
                MonsterMove monsterMove = element.GetComponent<MonsterMove>();
                
                if (monsterMove != null)
                {
                    monsterMove.Id = propId;
                    monsterMove.RoadIndex = road_index;
                    monsterMove.setMovement(prop.MoveSpeed, prop.RotationSpeed);
                    // Move type 1 hides child 0, and also child 1 when a MonsterControl is
                    // present.
                    if (monsterMove.m_MoveType == 1)
                    {
                        element.transform.GetChild(0).gameObject.SetActive(false);
                        if (monster != null)
                        {
                            element.transform.GetChild(1).gameObject.SetActive(false);
                        }
                    }
                }

                BossControl boss = element.GetComponent<BossControl>();
                // A boss goes straight under the piece root at its origin, outside the four
                // containers, so moveElementToCache never pools it and it is destroyed with the
                // piece.
                if(boss!=null)
                {
                    if (DataLevels.Grade > m_Grade)
                    {
                        m_Grade = DataLevels.Grade;
                    }
                    boss.RoadIndex = road_index;
                    boss.Grade = m_Grade;
                    element.transform.parent = road.transform;
                    element.transform.localPosition = Vector3.zero;
                }
                   
                
            }
        }
    }

    /// <summary>
    /// Removes the same six observers Start added, so notifications stop reaching a destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_Addroad", Msg_Addroad);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTime", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTimeEnd", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ObstacleBegin", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ObstacleEnd", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketPrepare", MsgCallback);

    }

}
