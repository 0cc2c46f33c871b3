/*
 * Keeps the state of one run: static stage, role, distance and boss fields that outlive the
 * instance, plus public counters, HP, flags and debug ids. Start registers the instance as the
 * static gameAttribute and reads the current role's HP and the held count of item 70033 through
 * LuaManager to set max HP. It then sets the teaching flag and the remaining role list and zeroes
 * the counters; Reset repeats the HP and counter part. OnDestroy clears the static reference and
 * some statics, and OnGUI draws the three debug ids.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;

public class GameAttribute : ObjectBase
{
	public enum TurnDir
	{
		E_Forward,
		E_Left,
		E_Right
	}
	
	public class BossInfo
	{
		public int id;
		public int dropid;
		public int distance;
	}
	
	/// <summary>
	/// Start reads it for the stage's star count; OnDestroy resets RoleId, Distance and Boss but
	/// leaves this one set.
	/// </summary>
	public static int StageId;
	public static int RoleId;
	public static int Distance;
	public static List<BossInfo> Boss;
	/// <summary>
	/// Set by Start and Reset and cleared by OnDestroy; CameraFollow reaches the run through it,
	/// for example to zero moveSpeed.
	/// </summary>
	public static GameAttribute gameAttribute;
	
	public int RunScore;
	public int OtherScore;
	public int Coin;
	public int MonsterNum;
	public int BossNum;
	public int GetItemNum;
	public int ComboNum;
	public float HurtTime;
	public float SurviveTime;
	public int ItemUseCount;
	public int ReliveCount;
	public int SprintCount;
	public int BombCount;
	public int AirshipCount;//获得的飞机数量
	public int HPDamageValue;//自身血量减值
	public int SkillKill;
	public int HitMonsterNum;
	public int ImpactSpecificMonsterNum;
	public int KillSpecificMonsterNum;

	public bool isIntact;
	public bool isStageWin;
	public bool isChangePlayer;
    public float CurRoleHP;  	//当前角色的血量
    public float MaxRoleHp;		//历史最高的血量
    public int RoleMp;			//当前觉醒值
    public float multiplyValue; // 连击倍数
	public int CurBossId;  //当前大boss的id
	public int BossDrop;  //boss的掉落id
	private int m_Rank;
    public int Rank
	{
		get{return m_Rank;}
		set{m_Rank = value;}
	}
	
	public TurnDir Dir;
	public Vector3 RoadPos;
    public playerControl.WorldDirection direction;
    public Vector3 position;
    public bool isTeachMode = true;             //是否是教学模式
	public int moveSpeed = 15;
    public int RocketState;                     //是否是火箭时间
	public int StageStarNum;
    public int TeachRoleId;
    // debug
    public int DebugRoadId;
    public int DebugBarriersId;
    public int DebugBuildingId;
    private GUIStyle m_guistyle;

    public List<int> leftRoleId;                    //剩余角色的id
	
	// Use this for initialization
	void Start ()
	{
		gameAttribute = this;
		// Reads the current role id from the Lua player table, then that role's HP row; each
		// callFunction result is taken at index 0.
		LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
		int roleId = Util.Int(playerInfo["m_CurRoleId"]);			
		LuaTable role_data = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
		MaxRoleHp = Util.Int(role_data["HP"]);
		int itemnum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70033)[0]);
		if(itemnum > 0)
		{
			LuaTable item_data = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70033)[0];
			int value = Util.Int(item_data["value"]);
			// Each held item adds value percent of base HP, and dividing by 100f keeps small
			// values from becoming 0; the cast then truncates, so HP 100, value 10 and two items
			// give 120, and HP 101, value 5 and one item give 106.
			MaxRoleHp = (int)(MaxRoleHp * (1+value/100f*itemnum));
		}
		CurRoleHP = MaxRoleHp;
		initGuide();
		initLeftRoleId();
		// Uses the static StageId, so it must be set before this Start runs.
		StageStarNum = Util.Int(LuaManager.callFunction("localdata/localstagedata","LocalStageData.getStarByStageid",StageId)[0]);
		RunScore = 0;
		Coin = 0;
		MonsterNum = 0;
		BossNum = 0;
		Distance = 0;
		ItemUseCount = 0;
		ReliveCount = 0;
		SprintCount = 0;
		BombCount = 0;
		AirshipCount = 0;
		HPDamageValue = 0;
		HurtTime = 0;
		SurviveTime = 0;
		isIntact = true;
		Dir = TurnDir.E_Forward;
		RoadPos = Vector3.zero;
        DebugRoadId = 0;
        DebugBarriersId = 0;
        DebugBuildingId = 0;
        RocketState = 0;
        TeachRoleId = 0;
	}

    void initGuide()
    {
        int guideIndex = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]);
        LuaTable guideTable = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
        // Teaching stays on while the stored guide index is at most the table's jiaocheng value:
        // with jiaocheng 3, index 3 keeps it on and index 4 turns it off.
        if (guideIndex > Util.Int(guideTable["jiaocheng"].ToString()))
        {
            isTeachMode = false;
        }
        else
        {
            isTeachMode = true;
        }
    }

    void initLeftRoleId()
    {
        leftRoleId = new List<int>();
        int count = Util.Int(LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCount")[0]);
        // Indices run from 1 to count inclusive; a count of 0 leaves the list empty.
        for (int i = 1; i <= count; i++)
        {
            int id = Util.Int(LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getRoleIdByIndex",i)[0]);
            leftRoleId.Add(id);
        }
    }
    public void RemoveLeftRoleId(int id)
    {
        // Removes only the first matching id; an absent id changes nothing.
        leftRoleId.Remove(id);
    }

    void OnDestroy()
    {
        RoleId = 0;
        Distance = 0;
        Boss = null;
        gameAttribute = null;
    }
	
	void Update ()
	{   
	}

    /// <summary>
    /// Recomputes and refills HP and zeroes most counters as Start does, but leaves HurtTime,
    /// SurviveTime, turn and road state, RocketState, the role list, the teaching flag and
    /// StageStarNum as they were.
    /// </summary>
    public void Reset()
    {
        LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleId = Util.Int(playerInfo["m_CurRoleId"]);
        LuaTable role_data = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
        gameAttribute = this;
        MaxRoleHp = Util.Int(role_data["HP"]);
        int itemnum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70033)[0]);
        if (itemnum > 0)
        {
            LuaTable item_data = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70033)[0];
            int value = Util.Int(item_data["value"]);
            MaxRoleHp = (int)(MaxRoleHp * (1 + value / 100f * itemnum));
        }
        CurRoleHP = MaxRoleHp;
        RunScore = 0;
        Coin = 0;
        MonsterNum = 0;
        BossNum = 0;
        Distance = 0;
        ItemUseCount = 0;
        ReliveCount = 0;
        SprintCount = 0;
        BombCount = 0;
        AirshipCount = 0;
        HPDamageValue = 0;
        isIntact = true;
    }

    private void OnGUI()
    {
        // Desktop and the editor always draw; mobile draws only when AppConst.ShowFps is set.
        if (Application.isMobilePlatform && !AppConst.ShowFps)
        {
            return;
        }

        // The style is built on first use and then reused, since OnGUI can run several times per
        // frame.
        if (m_guistyle==null)
        {
            m_guistyle = new GUIStyle();
            m_guistyle.alignment = TextAnchor.LowerRight;
            m_guistyle.normal.textColor = new Color(1, 0, 0);
            m_guistyle.fontSize = 12;
        }
        
        // Three 100 by 100 boxes start 200 px from the right edge, aligned lower right and stacked
        // 15 px apart for the building, barrier and road ids; on a 1920 by 1080 screen, the first
        // box starts at (1720, 980).
        GUI.Label(new Rect(Screen.width - 200, Screen.height  - 100, 100, 100), 
            string.Format("b:{0}", DebugBuildingId), m_guistyle);
        GUI.Label(new Rect(Screen.width - 200, Screen.height  - 115, 100, 100), 
            string.Format("o:{0}", DebugBarriersId), m_guistyle);
        GUI.Label(new Rect(Screen.width - 200, Screen.height  - 130, 100, 100), 
            string.Format("r:{0}", DebugRoadId), m_guistyle);
    }
}
