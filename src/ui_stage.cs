/*
 * Drives the scrolling stage map. Stages are grouped into cells of UIItemcount stages each and
 * displayed in a TableView, with each stage's state, stars and lock. Start loads the saved stage
 * progress from Lua (creating it if absent), builds the cell list with getCellData, sizes the
 * table and wires up its touch, drag and update callbacks. UpdateCellDelegate renders one cell
 * from m_cellInfo, and onTableViewClick maps a pressed button back to its StageInfo to decide
 * whether to open the stage info panel. Update scrolls the background with vertical mouse drags,
 * but only while Msg_UIChange notifications say this screen is the destination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using LuaInterface;
using SimpleFramework;

/// <summary>
/// One stage node on the map, filled in by getCellData. The constructor's Id of -1 is replaced for
/// every node that gets built.
/// </summary>
public class StageInfo
{
    public StageInfo()
    {
        Id = -1;
    }
    public int Id;
    public int Star;
    public int state;
    public int lockStar;
    public int IsBoss;
    public string name;
}
/// <summary>
/// Holds one cell's StageInfo entries in stage order. They are stored untyped in an ArrayList and
/// cast back when read.
/// </summary>
public class CellInfo
{
    public CellInfo()
    {
        info = new ArrayList();
    }
    public ArrayList info;
}
public class UIStage : UIBase
{
    public LuaTable data_stage;
    /// <summary>
    /// Stages per cell. This must match the StageNode0..StageNode10 children and the
    /// Button0..Button10 names that UpdateCellDelegate and onTableViewClick expect.
    /// </summary>
    public int UIItemcount = 11;
    public TableView script;
    /// <summary>
    /// After Start this holds the number of cells, not the number of stages.
    /// </summary>
    public int listcount;
    public Transform stagesign;
    protected List<CellInfo> m_cellInfo;

    /// <summary>
    /// Cleared while a table button is being dragged, so that Update does not also scroll the
    /// background.
    /// </summary>
    protected bool m_isDrag = true;

    /// <summary>
    /// True from a press higher than 40 pixels until the mouse button is released.
    /// </summary>
    protected bool dragged;
    protected float lastTouch;

    /// <summary>
    /// False while the last Msg_UIChange named another UI as its destination. Update does nothing
    /// in that state.
    /// </summary>
    protected bool m_isSelf = true;

    // 计算黑门触发次数
    protected int blackdoor1;
    /// <summary>
    /// Press counters used by onButtonClick. Both reset on the back press that triggers the action,
    /// and again in OnDestroy.
    /// </summary>
    protected int blackdoor2;

    void Start()
    {
        // data_stage must be loaded before getCellData runs, because getCellData reads its
        // m_stages.
        data_stage = getStageData();
        m_cellInfo = getCellData();

        stagesign = GameObject.Find("stagesign").transform;
        GameObject stageList= GameObject.Find("list_stage");
        script = stageList.GetComponent<TableView>();
        
        listcount = DataStage.getCountByType(DataStage.StageType.E_Stage);
        // Ceiling division. With 11 per cell, 23 stages give 23/11 = 2 with remainder 1, so 3
        // cells; 22 stages give exactly 2 cells.
        if (listcount % UIItemcount != 0)
        {
            listcount = listcount / UIItemcount + 1;
        }
        else
        {
            listcount = listcount / UIItemcount;
        }

        script.setCellNumber(listcount);
        // Scrolls toward the end of the table. That is where the earliest chapter sits, because
        // getCellData puts the highest stage ids first.
        script.ScrollAtIndex(listcount);
        script.OnTouch = onTableViewClick;
        script.OnDragStart = onButtonDragStart;
        script.OnDragEnd = onButtonDragEnd;
        // The callbacks are assigned before Reload, so the cells Reload builds are filled through
        // UpdateCellDelegate.
        script.UpdateCell = UpdateCellDelegate;
        
        script.Reload();
        script.registerButtonDrag();

        // 剩余星星
        Transform stars = GameObject.Find("ui_stage").transform.FindChild("Anchor_rightbottom/Sprite/text_count");
        stars.GetComponent<UILabel>().text = "获得星星数：" + getStars();

        // Paired with removeObserver in OnDestroy.
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_UIChange", MsgCallback);
    }

    public void MsgCallback(string msg, params System.Object[] param)
    {
        switch (msg)
        {
            case "Msg_UIChange":
                string sourceName = param[0].ToString();
                // param[1] is the destination UI name, and it alone decides m_isSelf.
                string destinationName = param[1].ToString();
                if(destinationName != "ui_stage")
                {
                    m_isSelf = false;
                }
                else
                {
                    m_isSelf = true;
                }

                break;
        }
    }

    void Update()
    {
        if(!m_isSelf)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            lastTouch = Input.mousePosition.y;
            // Presses at or below 40 pixels from the bottom of the screen never start a drag.
            if (lastTouch > 40)
            {
                dragged = true;
            }
        }
        
        if (Input.GetMouseButtonUp(0))
        {
            dragged = false;
        }
        
        if (dragged && m_isDrag)
        {
            
            float touchY = Input.mousePosition.y;
            // The frame's mouse delta divided by 2000 becomes the offset. For example, moving up
            // 100 px gives a roll of -0.05, and SetPosition subtracts that, moving the background
            // up by 0.05.
            float roll = (lastTouch - touchY) / 2000f;
            lastTouch = touchY;
            SetPosition(roll);
        }
    }

    void SetPosition(float y)
    {
        Transform sprite_bg = transform.FindChild("Sprite_bg");
        // The move is applied in world space; the clamp below then works on local y.
        sprite_bg.position -= new Vector3(0, y, 0);

        float boardHeight = sprite_bg.GetComponent<UISprite>().height / 2;
        float internalGameHeight = transform.GetComponent<UIRoot>().manualHeight / 2;
        float dis = 300;

        // Local y is kept within [-300, 300]. For example, 320 snaps to 300, and clamping also
        // resets local x and z to 0.
        if (sprite_bg.localPosition.y > dis)
        {

            sprite_bg.localPosition = new Vector3(0, dis, 0);
        }
        else if (sprite_bg.localPosition.y < -dis)
        {
            sprite_bg.localPosition = new Vector3(0, -dis, 0);
        }
    }

    public void onButtonDragStart(int cellIndex, string buttonName)
    {
        m_isDrag = false;
    }

    public void onButtonDragEnd(int cellIndex, string buttonName)
    {
        m_isDrag = true;
    }

    public void onTableViewClick(int cellIndex, string buttonName)
    {
        print(string.Format("cell button touch = {0},{1}", cellIndex, buttonName));

        // 通过按钮名称开与之对应的任务信息
        int cellindex = 0;
        // Maps Button0..Button10 to a slot inside the cell. Any other name falls back to slot 0.
        switch (buttonName)
        {
            case "Button0":
                cellindex = 0;
                break;
            case "Button1":
                cellindex = 1;
                break;
            case "Button2":
                cellindex = 2;
                break;
            case "Button3":
                cellindex = 3;
                break;
            case "Button4":
                cellindex = 4;
                break;
            case "Button5":
                cellindex = 5;
                break;
            case "Button6":
                cellindex = 6;
                break;
            case "Button7":
                cellindex = 7;
                break;
            case "Button8":
                cellindex = 8;
                break;
            case "Button9":
                cellindex = 9;
                break;
            case "Button10":
                cellindex = 10;
                break;
        }
        // The slot must be below the cell's node count; the last chapter's cell can hold fewer
        // than UIItemcount.
        StageInfo info = (StageInfo)m_cellInfo[cellIndex].info[cellindex];

        // The star lock is checked before the state. Only a stage with state 0 or 1 and enough
        // total stars opens the info panel with its id.
        if (info.lockStar > getStars())
        {
            UIMessagebox.Show("请完成累计星数以解锁当前关卡", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);
        }
        else if (info.state <= -1)
        {
            UIMessagebox.Show("请先通关前面的关卡", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);
        }
        else
        {
            UIController.pushUI("stage/ui_stageinfo", info.Id);
        }
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "Button_back")
        {
            // When both counters have reached 5, a back press calls BlackDoor_Stage in Lua, reruns
            // Start to reload the data and rebuild the table, and resets both counters instead of
            // leaving the screen.
            if (blackdoor1 >= 5 && blackdoor2 >= 5)
            {
                if (blackdoor2 >= 5)
                {
                    LuaManager.callFunction("localdata/localstagedata", "BlackDoor_Stage");
                    Start();
                }
                blackdoor1 = 0;
                blackdoor2 = 0;
            }
            else
            {
                UIController.runUI("homepage/ui_home");
            }
        }
        else if (button.name == "Button_blackdoor1")
        {

        }
        else if (button.name == "Button_blackdoor2")
        {
            // blackdoor2 counts presses only after blackdoor1 has reached 5.
            if (blackdoor1 >= 5)
                blackdoor2++;
        }
    }

    public void UpdateCellDelegate(int index)
    {
        Transform cell = script.getCellAtIndex(index);

        UISprite bg1 = cell.FindChild("bg1").GetComponent<UISprite>();
        UISprite bg2 = cell.FindChild("bg2").GetComponent<UISprite>();

        Transform name1 = cell.FindChild("bg1/Label_name");
        Transform name2 = cell.FindChild("bg2/Label_name");

        Transform mask1 = cell.FindChild("mask1");
        Transform mask2 = cell.FindChild("mask2");

        LuaTable stages = (LuaTable)data_stage["m_stages"];
        // The number of saved stage records, raised to at least 20. This count decides which
        // chapter masks are hidden below.
        int passStageNum = stages.Count;
        if (passStageNum <= 20)
        {
            passStageNum = 20;
        }

        // curLv counts chapters from the oldest, which is 0. Because of the descending sort, table
        // index 0 is the newest chapter.
        int curLv = m_cellInfo.Count - index - 1;

        // 刷新章节时根据已经通关的关卡数量确定解锁、未解锁状态
        if (passStageNum >= UIItemcount * curLv)
        {
            mask1.gameObject.SetActive(false);
        }

        if (passStageNum >= UIItemcount * curLv + 5)
        {
            mask2.gameObject.SetActive(false);
        }

        // The art cycles through state_star1..4 in pairs. Chapter 0 uses 1 and 2; chapter 1 uses 3
        // and 4, since (1*2+2)%4 = 0 maps to 4; chapter 2 repeats 1 and 2.
        int bgArt1 = ((m_cellInfo.Count - index - 1) * 2 + 1) % 4;
        int bgArt2 = ((m_cellInfo.Count - index - 1) * 2 + 2) % 4;
        if (bgArt1 == 0)
        {
            bgArt1 = 4;
        }

        if (bgArt2 == 0)
        {
            bgArt2 = 4;
        }

        bg1.spriteName = "state_star" + bgArt1;
        bg2.spriteName = "state_star" + bgArt2;

        List<Transform> nodeList = new List<Transform>();
        // The last chapter can hold fewer nodes than UIItemcount; the extra nodes are hidden after
        // this loop.
        int nodeCount = m_cellInfo[index].info.Count;
        for (int i = 0; i < nodeCount; i++)
        {
            nodeList.Add(cell.FindChild("StageNode" + i));

            StageInfo node = (StageInfo)m_cellInfo[index].info[i];

            Transform sprite_bg = nodeList[i].FindChild("Sprite_bg");

            UISprite curBg = sprite_bg.GetComponent<UISprite>();

            Transform star1bg = nodeList[i].FindChild("star1bg");
            Transform star2bg = nodeList[i].FindChild("star2bg");
            Transform star3bg = nodeList[i].FindChild("star3bg");

            Transform star1 = nodeList[i].FindChild("star1");
            Transform star2 = nodeList[i].FindChild("star2");
            Transform star3 = nodeList[i].FindChild("star3");

            Transform stagenum = nodeList[i].FindChild("stagenum");

            Transform lock_sprite = nodeList[i].FindChild("Sprite_lock");
            Transform lockStarLabel = lock_sprite.FindChild("Label_lockstar");

            // 三种状态 -1,0,1 -1 不存储任何数据，也不进行任何显示，0 表示是关卡未开启的状态，1 表示已经通关的状态
            if (node.state < 0)
            {
                star1bg.gameObject.SetActive(false);
                star2bg.gameObject.SetActive(false);
                star3bg.gameObject.SetActive(false);
            }
            else
            {
                string game = SimpleFramework.AppConst.AppName;
                if(game == "doulong")
                {
                    stagenum.GetComponent<UILabel>().color = new Color(1f,252/255f,0f);
                    stagenum.GetComponent<UILabel>().effectColor = new Color(89/255f,40/255f,7/255f);
                }
                // 根据是否是boss关卡刷新相应的sprite
                if (node.IsBoss >= 1)
                {
                    curBg.spriteName = "state_starstate1";
                }
                else
                {
                    curBg.spriteName = "state_starstate3";
                }

                if (node.state == 0)
                {
                    star1bg.gameObject.SetActive(false);
                    star2bg.gameObject.SetActive(false);
                    star3bg.gameObject.SetActive(false);


                    // 挂载目前关卡的小旗子
                    stagesign.parent = nodeList[i].transform;
                    stagesign.localPosition = new Vector3(0, 60, 0);

                    // With too few total stars, the node shows the lock sprite and the required
                    // star count in place of the stage number.
                    if (node.lockStar > getStars())
                    {
                        curBg.spriteName = "state_starstate2";

                        //显示lock
                        stagenum.gameObject.SetActive(false);
                        lock_sprite.gameObject.SetActive(true);
                        lockStarLabel.GetComponent<UILabel>().text = node.lockStar.ToString();
                    }
                }
                else if (node.state == 1)
                {
                    // 如果是最后一个关卡，则点亮的时候，需要隐藏小旗子
                    List<DataStage> stageDataAll = DataStage.initData();
                    int stageAllNum = stageDataAll.Count;
                    // passStageNum was raised to at least 20 above, so the flag hides once that
                    // value reaches the total number of stages.
                    if (passStageNum >= stageAllNum)
                    {
                        stagesign.gameObject.SetActive(false);
                    }
                }
            }

            // The star children are only switched on here. A Star value outside 1 to 3 leaves them
            // as the prefab has them.
            switch (node.Star)
            {
                case 1:
                    star1.gameObject.SetActive(true);
                    break;
                case 2:
                    star1.gameObject.SetActive(true);
                    star2.gameObject.SetActive(true);
                    break;
                case 3:
                    star1.gameObject.SetActive(true);
                    star2.gameObject.SetActive(true);
                    star3.gameObject.SetActive(true);
                    break;
            }
            // 显示关卡序号，注意根据章节确定前属性
            UILabel lb = stagenum.GetComponent<UILabel>();
            // Global stage number. For example, chapter 1 with i = 2 gives 1*11 + 2 + 1 = 14.
            int totalStagenum = (m_cellInfo.Count - index - 1) * UIItemcount + i + 1;
            lb.text = totalStagenum.ToString();
        }

        if (nodeCount < UIItemcount)
        {
            // Hides the unused nodes from StageNode10 down to StageNode(nodeCount). For example, a
            // cell with 7 nodes hides nodes 7 to 10.
            for (int i = 10; i >= nodeCount; i--)
            {
                Transform unusedNode = cell.FindChild("StageNode" + i);
                unusedNode.gameObject.SetActive(false);
            }
        }
    }

    public int getRemainingStars()
    {
        List<DataStage> data = DataStage.initData();
        // Starts at 3 stars per stage, then subtracts the stars stored in each saved record.
        int sum = data.Count * 3;

        if (data_stage != null)
        {
            for (int i = 0; i < ((LuaTable)data_stage["m_stages"]).Count; i++)
            {
                LuaTable info = (LuaTable)((LuaTable)data_stage["m_stages"])[i + 1];
                sum -= Util.Int(info["m_stageStar"]);
            }
        }
        return sum;
    }

    public int getStars()
    {
        int sum = 0;
        if (data_stage != null)
        {
            // Lua tables are 1-based, hence the i + 1 when indexing m_stages.
            for (int i = 0; i < ((LuaTable)data_stage["m_stages"]).Count; i++)
            {
                LuaTable info = (LuaTable)((LuaTable)data_stage["m_stages"])[i + 1];
                sum += Util.Int(info["m_stageStar"]);
            }
        }
        return sum;
    }

    // 检测是否存储了战斗数据
    static private LuaTable getStageData()
    {
        // If a save exists, it is read. Otherwise InitData creates the default table. Both
        // branches return LocalStageData.
        if (LocalDataManager.haveKey("LocalStageData"))
        {
            LuaManager.callFunction("localdata/localstagedata", "LocalStageData.readData");
            return LuaManager.Instance["localdata/localstagedata"].getTable("LocalStageData");
        }
        else
        {
            LuaManager.callFunction("localdata/localstagedata", "LocalStageData.InitData");
            return LuaManager.Instance["localdata/localstagedata"].getTable("LocalStageData");
        }
    }

    // 获得目前开启的关卡数量
    static public int getPassStageNum()
    {
        LuaTable localStageData = getStageData();
        LuaTable stages = (LuaTable)localStageData["m_stages"];
        // The count of saved stage records, which is what UpdateCellDelegate treats as the
        // passed-stage number.
        return stages.Count;
    }

    public List<CellInfo> getCellData()
    {
        List<CellInfo> cellData = new List<CellInfo>();

        // 获得剧情关卡数据
        List<DataStage> stageData = DataStage.initData();
        // 获得开启的关卡数据
        LuaTable stages = (LuaTable)data_stage["m_stages"];
        int passStageNum = stages.Count;
        // 如果玩家创建了角色，且进入ui_stage界面，则说明是在最开始的状态，需要将passstage对应的数量减为0
        if (Util.Int(((LuaTable)stages[1])["m_stageId"]) == -1)
        {
            passStageNum = 0;
        }


        for (int i = 0; i < stageData.Count; i++)
        {
            StageInfo node = new StageInfo();
            // Stages before passStageNum are passed and keep their saved stars. The stage at
            // passStageNum is the current one and carries its lock star. Every later stage gets
            // -1. For example, passStageNum = 3 gives indexes 0 to 2 state 1, index 3 state 0 and
            // index 4 onward state -1.
            if (i < passStageNum)
            {
                node.state = 1;
                node.Star = Util.Int(((LuaTable)stages[i + 1])["m_stageStar"]);
            }
            else if (i == passStageNum)
            {
                node.state = 0;
                node.Star = 0;
                node.lockStar = stageData[i].LockStar;
            }
            else
            {
                node.state = -1;
                node.Star = 0;
            }

            node.Id = stageData[i].Id;
            node.name = stageData[i].Name;
            node.IsBoss = stageData[i].BossSign;

            // For example, i = 12 with 11 per cell goes into cell 1 as its second node. Cells are
            // created in order as i grows.
            int index = i / UIItemcount;
            if (cellData.Count <= index)
            {
                cellData.Add(new CellInfo());
            }
            CellInfo info = cellData[index];
            info.info.Add(node);
        }


        // Orders the cells by their first stage id, descending, so the newest chapter comes first.
        // Every cell has at least one node, because a cell is only created when a node is added to
        // it.
        cellData.Sort(delegate(CellInfo cell1, CellInfo cell2) { return ((StageInfo)cell2.info[0]).Id - ((StageInfo)cell1.info[0]).Id; });

        return cellData;
    }

    void OnDestroy()
    {
        // Clears the counters and detaches the Msg_UIChange observer when the screen is destroyed.
        blackdoor1 = 0;
        blackdoor2 = 0;

        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_UIChange", MsgCallback);
    }
}
