/*
 * Runs the in-run battle HUD: score, distance, coins, the HP slider, skill and item cooldown
 * covers, timed buff icons, stage missions, combo bonus, the resume countdown, boss timers and a
 * scripted tutorial. Start subscribes to notification-center messages, caches HUD objects and
 * loads the stage, role and item rows from Lua tables. Update then ticks buffs, cooldowns and
 * score every frame, plus the tutorial in teach mode, missions in stage type 1 and the countdown
 * while paused. Game events all enter GameEventCallback, which branches on m_stage["Type"] (1
 * stage missions, 2 endless, 3 timed boss challenge) and starts coroutines, Invoke chains and
 * iTween chains. Run-wide state lives in the static GameAttribute.gameAttribute and the Lua
 * local-data tables, and other code reaches this HUD through the static m_instance.
 */
using UnityEngine;
using LuaInterface;
using SimpleFramework;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// HUD controller for one run; UIBase delivers button presses to onButtonClick, where the pressed
/// object's name picks the action.
/// </summary>
public class FightUIControll : UIBase {

    public UISlider hpSlider;
    public UISlider stageDistanceSlider;

	/// <summary>
	/// The inspector default is replaced by the role's DataSkill.CDTime in initSkills and
	/// ResetSkill; CheckCD divides by it to size the skill-1 cover.
	/// </summary>
	public float m_skill1CDTime = 10;
	/// <summary>
	/// Only the Skill2 button copies this into m_skill2LeftCD; the automatic second-skill cooldown
	/// in SecondSkillCD uses the DataSkill cooldown instead.
	/// </summary>
	public float m_skill2CDTime = 6;
	/// <summary>
	/// Seconds left on each skill cooldown: CheckCD counts skill 1 down, and the SecondSkillCD
	/// coroutine counts skill 2 down.
	/// </summary>
	private float m_skill1LeftCD;
	private float m_skill2LeftCD;

	private bool m_skill1IsReady = true;
	private bool m_skill2IsReady = true;

    /// <summary>
    /// Seconds between basic attacks, from the role's "atkrate" and reduced by item 70032 in
    /// InitAttackCDTime; SetAttackEnable(false) parks it at 100000.
    /// </summary>
    private float m_attackCDTime;
    /// <summary>
    /// An item's flag goes false when the item is used and goes back to true in CheckCD once that
    /// item's remaining cooldown reaches zero.
    /// </summary>
    private bool m_ItemHPIsReady = true;
    private bool m_ItemSprintIsReady = true;
    private bool m_ItemShieldIsReady = true;
    private bool m_ItemSuperBombIsReady = true;
    /// <summary>
    /// Cooldown lengths from the item table's "cd" column, loaded in initGrid; CheckCD divides the
    /// remaining time by these to size each cover.
    /// </summary>
    public float m_ItemHPCDTime;
    public float m_ItemSprintCDTime;
    public float m_ItemShieldCDTime;
    public float m_ItemSuperBombCDTime;
    private float m_ItemHPLeftCD;
    private float m_ItemSprintLeftCD;
    private float m_ItemShieldLeftCD;
    private float m_ItemSuperBombLeftCD;
    private float m_ItemShieldDurationTime;

    /// <summary>
    /// Fill sprites over the skill and item buttons: fillAmount 1 right after use, shrinking to 0
    /// when the button is ready.
    /// </summary>
    private UISprite m_cover1;
    private UISprite m_cover2Sprite;
    private UISprite m_ItemHPCover;
    private UISprite m_ItemSprintCover;
    private UISprite m_ItemShieldCover;
    private UISprite m_ItemSuperBombCover;
    private UISprite m_missionNodeSprite;

	private UILabel m_integral;
    private UILabel m_coinLabel;
    private UILabel m_integralMultiple;
    /// <summary>
    /// Lua row of the current stage, loaded in initUI; read for "Type", "length", "Pattern", "time"
    /// and "stagemission_id1..3" throughout.
    /// </summary>
    public LuaTable m_stage;

    private GameObject m_player;
    private GameObject m_scoreComplete;
    private GameObject m_killComplete; 
    private GameObject m_bossAppear;
    private GameObject m_DistanceTip;
    private GameObject m_stageDistance;
    private GameObject m_pauseTimeNode;
    private GameObject m_comboNumLabel;
    private GameObject m_scoreAddLabel;
    private GameObject m_achievement;

    private GameObject m_trophyBox;
    private GameObject m_saveTrophyNode;
    private GameObject m_distanceBox;
    private GameObject m_missionNode;
    private GameObject m_CoinIcon;

    private GameObject m_TeachNode;
    private GameObject m_TeachAttackNode;
    private GameObject m_TeachTipNode;

    private GameObject m_Cover2;
    private GameObject m_TimeCount;

    public GameObject m_bianshenEffect;

    private int m_coin;
    private int m_diamond;

    public UIGrid m_grid;
    

    public Transform m_gridItem;
    /// <summary>
    /// Active timed buffs: item id mapped to seconds left; each has a grid child named
    /// id.ToString(), which CheckBuffState looks up.
    /// </summary>
    public Dictionary<int, float> m_gridData;

    /// <summary>
    /// Original local positions saved at init so ResetDistance, HideTrophyNode and
    /// ShowMissionComplete can put these nodes back.
    /// </summary>
    private Vector3 m_distanceBoxPos;
    private Vector3 m_missionNodePos;

    private Vector3 m_newPlayerPos;

    /// <summary>
    /// Last seen DataLevels.Grade; ShowChangeHardTip compares against it to show the difficulty tip
    /// only when the grade rose.
    /// </summary>
    private int m_grade;

    private int m_missionIndex = 1;

    private UILabel m_missionProgress;

    private UISlider m_missionSlider;
    /// <summary>
    /// Seconds the saved-trophy panel stays visible; CancelTrophy counts it down and restores it to
    /// 1 for the next use.
    /// </summary>
    private float m_trophyTime = 1;

    /// <summary>
    /// Tell which coin-pop coroutine is running so AddCoin can stop that one before restarting the
    /// grow phase.
    /// </summary>
    private bool m_isCoinIconBig;
    private bool m_isCoinIconSmall;

    public bool isSurvive = true;

    /// <summary>
    /// m_missionCount bounds the per-frame mission loop, m_missionComplete counts finished
    /// missions, and m_missionCoin totals the coins picked up this run.
    /// </summary>
    private int m_missionCount;
    private int m_missionComplete;
    private int m_missionCoin;

    private DataStageMission m_missionData;

    /// <summary>
    /// Per-slot mission data; ShowMissionComplete shows the Name of slot 1, 2 or 3 for mission
    /// index 0, 1 or 2.
    /// </summary>
    private DataStageMission m_missionData1;
    private DataStageMission m_missionData2;
    private DataStageMission m_missionData3;

    /// <summary>
    /// Set on Msg_GameOver and cleared by ReLive; while true, UpdateScore stops adding run time and
    /// Attack does nothing.
    /// </summary>
    private bool m_isOver;
    private bool m_isLost;

    /// <summary>
    /// Tutorial button-press counters; Step2 only counts once Step1 has reached 5, and both stop at
    /// 5.
    /// </summary>
    protected int Step1Num;
    protected int Step2Num;
    /// <summary>
    /// True while a distance-milestone tip is up, so UpdateScore does not retrigger it inside the
    /// same 5-meter window.
    /// </summary>
    private bool m_isShow;

    private bool m_isPause;
    /// <summary>
    /// PlayCountDown decrements it and calls PauseTimeOver on reaching 0, which sets it back to 3
    /// for the next pause.
    /// </summary>
    private int m_state = 3;          //3,2,1 ,start game
    private float m_bossTipTime;
    private float m_distanceTipTime;

    /// <summary>
    /// Seconds left before the current combo lapses; KillMonster resets it to 3 on every kill.
    /// </summary>
    private float m_comboTime = 3;
    private float m_startPos;
    /// <summary>
    /// Meters run, integrated from moveSpeed each frame in UpdateScore; it is also the run score.
    /// </summary>
    public float m_distance;

    public static float totalTimescale; //游戏暂停前时间流速，用于暂停和返回按键

    //挑战boss的时间
    private float m_ChallengeBossTime;
    /// <summary>
    /// Seconds elapsed since the stage boss appeared, written by StartKillBossTimeCount and
    /// compared with the mission limit on Msg_BossDead.
    /// </summary>
    public float m_StageKillBossTime;

    /// <summary>
    /// Flags that coroutines and events set; UpdateMissionByIndex reads them to complete the
    /// time-limited boss mission and the run-distance mission.
    /// </summary>
    bool m_isStageKillBossComplete;
    bool m_isStageRunXXMeterComplete;

    public bool m_enableattack;
    public bool m_enableCastSkill;
    /// <summary>
    /// Set on Msg_SubHp; while true, CheckHurtTime holds the no-damage timer at 0. Within this
    /// class it is only ever set to true.
    /// </summary>
    public bool isGetHurt;
    public bool isChangePlayer;
    /// <summary>
    /// Set by Msg_StagePass; CheckArrivedHome turns it into a completed mission and a stage win.
    /// </summary>
    public bool m_isArriveHome;

    /// <summary>
    /// Run time in seconds, frozen while m_isLost is set.
    /// </summary>
    private float m_runTime;
    private int m_comboNum;
    private bool m_isCombo;
    private float m_scoreAdd;
    /// <summary>
    /// Best combo reached this run, starting at 1; the combo-count mission compares against it, not
    /// the current streak.
    /// </summary>
    private int m_MaxComboNum = 1;

    /// <summary>
    /// Owned counts shown on the item buttons, decremented locally on each use alongside the Lua
    /// inventory.
    /// </summary>
    private int m_HPNum;
    private int m_SprintNum;
    private int m_ShieldNum;
    private int m_SuperBombNum;

    /// <summary>
    /// Bosses killed in endless mode (id and level), handed out through GetBossList and cleared by
    /// CleanBossList.
    /// </summary>
    public List<BossData> m_KillBossId;
    /// <summary>
    /// Parallel lists with one entry per non-zero stage mission id, in slot order; they exist only
    /// for stage type 1.
    /// </summary>
    private List<DataStageMission.StageMissionType> m_missionType;
    private List<int> m_missionValue;
    /// <summary>
    /// Mission indexes already completed; UpdateMissionByIndex checks it first so a mission counts
    /// once.
    /// </summary>
    public List<int> m_completeIndex;
    /// <summary>
    /// itemPos holds the four button slots in fixed order, item holds only the owned item buttons;
    /// initItemPos pairs them by index.
    /// </summary>
    private List<Vector3> itemPos;
    private List<GameObject> item;

    private LuaTable m_role;
    /// <summary>
    /// Set in Start; the last started instance is returned by getInstance.
    /// </summary>
    public static FightUIControll m_instance;
    public playerControl player;

    /// <summary>
    /// PlayChangeScene skips the effect on its first call and only sets this flag.
    /// </summary>
    private bool changeScene;
    /// <summary>
    /// Latch for Teach(): set when a tutorial window fires so it fires once, and cleared on the
    /// first frame outside every window.
    /// </summary>
    private bool isStartCor;
    /// <summary>
    /// Set by the Skill1 button in teach mode and consumed by the TeachSkill coroutine to end the
    /// skill prompt.
    /// </summary>
    private bool teachCastSkill;
    /// <summary>
    /// Set before the last tutorial jump so the Jump coroutine calls JumpSecond instead of Jump.
    /// </summary>
    private bool doubleJump;
    /// <summary>
    /// One-shot gate for the transformation tutorial; unlike isStartCor it is never set back, so
    /// that step runs once per run.
    /// </summary>
    private bool teachChangePending = true;

    private TouchDirection touchDirection = TouchDirection.NULL;

    /// <summary>
    /// Static pause flag; PauseTimeOver clears it, and while it is set Msg_BackButtonCannel
    /// restores the saved time scale.
    /// </summary>
    public static bool m_isGamePaused = false;
    
    /// <summary>
    /// get the total coins
    /// </summary>
    public int Coin
    {
        // Coins collected since the last trophy save; SetTrophy banks them and sets this back to
        // 0.
        get { return m_coin; }
    }

    void Start()
    {
        // Set first so code reached through getInstance during setup already sees this HUD.
        m_instance = this;
        m_isOver = false;
        m_isShow = false;

        m_enableCastSkill = false;
        m_enableattack = false;
        m_grade = DataLevels.Grade;

        // Forward speed stays 0 until SetMoveSpeed is called from elsewhere, so the run does not
        // start during setup.
        GameAttribute.gameAttribute.moveSpeed = 0;
        m_KillBossId = new List<BossData>();
        RegisterNotification();
        GetPlayer();
        // Order matters: initUI loads m_stage and m_missionNode, which initStageMissionData reads;
        // initGrid must run before any AddBuff uses the grid.
        initGrid();
        initUI();
        initStageMissionData();
        InitAttackCDTime();

        PlayOpenSound();

        SoundManager.Instance.PlayBGMusic(SoundManager.E_BgMusic.E_Stage);
    }

    private void RegisterNotification()
    {
        // Every message added here has a matching removeObserver in OnDestroy; keep the two lists
        // in step when adding or removing one.
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_AddCoin",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_GameOver",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_AddHp",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_AddMp",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_SubHp",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_SubMp",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ReLive", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BossAppear", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BossDead", this.GameEventCallback);

        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_KillMonster", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_SaveTrophy", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_StagePass", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ZhaiHomeIndexAdd", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_Settlement",this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ChangeHard", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RebronEnd", this.GameEventCallback);

        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BackButtonClicked", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BackButtonCannel", this.GameEventCallback);

    }

    private void PlayOpenSound()
    {
        // For one AppName value nothing plays; for the other, the current role's image id picks
        // the opening voice clip.
        string gameName = SimpleFramework.AppConst.AppName;

        if (gameName == "happyrun")
        {

        }
        else if (gameName == "doulong")
        {
            LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int curRoleId = Util.Int(localInfo["m_CurRoleId"]);
            // Also fills m_role, which initUI loads again with the same lookup.
            m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", curRoleId)[0];
            int roleImageId = Util.Int(m_role["image"]);
            PlayRoleSound(roleImageId);
        }

    }
    private void PlayRoleSound(int imageId)
    {
        // For example, image id 3 plays the effect "role_3".
        string soundId = "role_" + imageId.ToString();
        SoundManager.Instance.PlayEffect(soundId);
    }

    /// <summary>
    /// find the player gameobject
    /// </summary>
    private void GetPlayer()
    {
        // Relies on an object named exactly "Player"; Change names its replacement the same way,
        // so this lookup stays valid after a role swap.
        GameObject playerObject = GameObject.Find("Player");
        player = playerObject.GetComponent<playerControl>();
    }

    private void initItemPos()
    {
        // item holds owned buttons in HP, sprint, shield, super-bomb order, while itemPos holds
        // the slots super bomb, shield, sprint, HP. Owned buttons are therefore packed into the
        // first slots: with only HP and shield owned, HP moves to the super-bomb slot and shield
        // keeps the shield slot.
        for (int i = 0; i < item.Count; i++)
        {
            item[i].transform.position = itemPos[i];
        }
    }

    private void initItemNum()
    {
        // All four buttons are found before any is hidden, because GetGameObjectByName cannot see
        // inactive objects.
        GameObject m_itemHp = GetGameObjectByName("ItemHp");
        GameObject m_itemSprint = GetGameObjectByName("ItemSprint");
        GameObject m_itemShield = GetGameObjectByName("ItemShield");
        GameObject m_itemSuperBomb = GetGameObjectByName("ItemSuperBomb");
        item = new List<GameObject>();
        itemPos = new List<Vector3>();
        itemPos.Add(m_itemSuperBomb.transform.position);
        itemPos.Add(m_itemShield.transform.position);
        itemPos.Add(m_itemSprint.transform.position);
        itemPos.Add(m_itemHp.transform.position);

        //HP药剂
        m_HPNum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70006)[0]);
        // Items with a count of 0 are hidden and left out of item, so they take no slot.
        if (m_HPNum > 0)
        {
            item.Add(m_itemHp);
            SetItemNum(1);
        }
        else
        {
            m_itemHp.SetActive(false);
        }

        //冲刺
        m_SprintNum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70010)[0]);
        if (m_SprintNum > 0)
        {
            item.Add(m_itemSprint);
            SetItemNum(2);
        }
        else
        {
            m_itemSprint.SetActive(false);
        }

        //护盾
        m_ShieldNum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70022)[0]);
        if (m_ShieldNum > 0)
        {
            item.Add(m_itemShield);
            SetItemNum(3);
        }
        else
        {
            m_itemShield.SetActive(false);
        }

        //超人炸弹
        m_SuperBombNum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70011)[0]);
        if (m_SuperBombNum > 0)
        {
            item.Add(m_itemSuperBomb);
            SetItemNum(4);
        }
        else
        {
            m_itemSuperBomb.SetActive(false);
        }

        // Runs last, once item lists only the owned buttons.
        initItemPos();
        
    }

   
	void Update () {
        // Per-frame order: buff timers, then cooldown covers, then distance and score, so the
        // mission checks below see this frame's score.
        CheckBuffState();
        CheckCD();
		UpdateScore();

        if (GameAttribute.gameAttribute.isTeachMode)
        {
            Teach();
        }
        // Only stage type 1 has a progress bar by length and missions; other types move the slider
        // through the UpdateDistance coroutine instead.
        int stageType = Util.Int(m_stage["Type"]);
		if(stageType == 1){
        	UpdateDistance();
            CheckStageMissionComplete();
		}
       
        // While m_isPause is set, each Update call advances the resume countdown one step.
        if (m_isPause)
        {
            PlayCountDown();
        }
    }

    private void initGrid()
    {
        // The template under "Anchor_Bottom/Node" is cloned for each buff icon by CreateNewItem.
        m_grid = transform.FindChild("Anchor_Bottom/Grid").GetComponent<UIGrid>();
        m_gridItem = transform.FindChild("Anchor_Bottom/Node");
        m_gridData = new Dictionary<int, float>();
        // Cooldown lengths for the four usable items come from the item table's "cd" column.
        m_ItemHPCDTime = Util.Float(LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.quickseekValue", 70006, "cd")[0]);
        m_ItemSprintCDTime = Util.Float(LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.quickseekValue", 70010, "cd")[0]);
        m_ItemShieldCDTime = Util.Float(LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.quickseekValue", 70022, "cd")[0]);
        m_ItemSuperBombCDTime = Util.Float(LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.quickseekValue", 70011, "cd")[0]);
    }

    public void AddBuff(int id,float time = 0)
    {
        // The buff's full duration defaults to the item's "value"; a positive time argument
        // overrides it.
        LuaTable buff = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", id)[0];
        float bufftime = 0;
        if (time > 0)
        {
            bufftime = time;
        }
        else
        {
            bufftime = Util.Float(buff["value"]);
        }
        

        // With no active buffs a new icon is created right away.
        int count = m_gridData.Count;
        if (count <= 0)
        {
            CreateNewItem(id, bufftime);
            return;
        }
        // The key check gives the same answer on every pass, so the loop ends in one of two ways:
        // an existing buff has its time reset to the full duration (for example a shield with 3 s
        // left goes back to the table value), or on the last pass a new icon is made.
        for (int i = 0; i < count; i++)
        {
            if (m_gridData.ContainsKey(id))
            {           
                m_gridData[id] = bufftime;
                return;
            }
            if (i == count - 1)
            {
                CreateNewItem(id, bufftime);             
            }            
        }
    }

    private void CreateNewItem(int id,float value)
    {
        // Clones the hidden template and turns the clone on.
        GameObject item = (GameObject)Instantiate(m_gridItem.gameObject);
        item.gameObject.SetActive(true);
        // The clone is named by item id so CheckBuffState can find it with
        // FindChild(id.ToString()).
        item.name = id.ToString();
        item.transform.parent = m_grid.transform;
        item.transform.localPosition = m_gridItem.localPosition;
        Transform icon = item.transform.FindChild("Icon");

        CardHead.setHead(icon.gameObject, id, true);
        m_grid.AddChild(item.transform);
        m_gridData.Add(id,value);

        // The template's scale is copied again after parenting and AddChild, so the icon keeps its
        // template size.
        item.transform.localScale = m_gridItem.localScale;
    }

    private void CheckBuffState()
    {
        // With no buffs left, any leftover icons are destroyed and the grid is hidden.
        int count = m_gridData.Count;
        if (count <= 0)
        {
            for (int i = 0; i < m_grid.GetChildList().Count;i++ )
            {
                DestroyImmediate(m_grid.GetChild(i).gameObject);
            }
            m_grid.gameObject.SetActive(false);
            return;
        }
        m_grid.gameObject.SetActive(true);
        // Iterates a copy because entries are removed or changed inside the loop, and changing a
        // Dictionary during foreach throws.
        Dictionary<int, float> buffsCopy = new Dictionary<int, float>(m_gridData);
        foreach(KeyValuePair<int,float> data in buffsCopy)
        {
            int id = data.Key;
            float value = data.Value;
            Transform item = m_grid.transform.FindChild(id.ToString());

            switch(id)
            {
                case 70022:
                    // If the shield was lost elsewhere, its timer is forced to zero so the icon
                    // ends this frame.
                    if (!player.hasShield)
                    {
                        value = 0;
                    }
                    break;
            }

            // The full duration from the table is needed to turn the time left into a cover fill.
            LuaTable buffData = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", id)[0];
            float bufftime = Util.Float(buffData["value"]);

            // Counts down in scaled time, so buffs freeze while Time.timeScale is 0.
            value -= Time.deltaTime;
            if (value <= 0)
            {
                switch (id)
                {
                    // At expiry the shield effect is replaced by a short "shield" effect and the
                    // player loses the shield.
                    case 70022:
                        if (player.hasShield)
                        {
                            player.DestroyEffect("Shield skills");
                            player.PlayEffect("shield", 1);
                            player.hasShield = false;
                        }
                        break;
                }
                // The buff is removed from both the data map and the grid before its icon is
                // destroyed.
                m_gridData.Remove(id);
                m_grid.RemoveChild(item);

                DestroyImmediate(item.gameObject);
            }
            else
            {
                if (item != null)
                {
                    Transform secondsNode = m_grid.transform.FindChild(id.ToString()).FindChild("Seconds");

                    UILabel timeLabel = secondsNode.GetComponent<UILabel>();

                    // Whole seconds, truncated: 4.7 s left reads "4s".
                    timeLabel.text = ((int)value) + "s";

                    //caculate the the remaining time of the item
                    Transform cover = item.FindChild("Cover");
                    // The cover grows as time runs out: a 10 s buff with 4 s left gives (10-4)/10
                    // = 0.6.
                    cover.GetComponent<UISprite>().fillAmount = (bufftime - value) / bufftime;

                    m_gridData[id] = value;
                }
            }
          
        }        
    }

    private void UpdateDistance()
    {
        // Progress is meters run over the stage length: 1500 of 3000 puts the slider at 0.5.
        int stageLength = Util.Int(m_stage["length"]);

        stageDistanceSlider.value = m_distance / stageLength;
    }

    private void CheckStageMissionComplete()
    {
        // Runs every frame in stage mode; completed missions are skipped inside
        // UpdateMissionByIndex.
        for (int i = 0; i < m_missionCount; i++)
        {
            UpdateMissionByIndex(i);
        }

    }

    private void UpdateMissionByIndex(int index)
    {
        // A mission already in m_completeIndex is never re-evaluated, so it cannot be counted
        // twice.
        int completeCount = m_completeIndex.Count;
        for (int i = 0; i < completeCount; i++)
        {
            if (m_completeIndex[i] == index)
            {
                return;
            }
        }
        // Counter missions compare a running total with the target through CheckMission; the two
        // timed ones rely on flags that coroutines and Msg_BossDead set.
        switch (m_missionType[index])
        {
            //积分达到XXXXX
            case DataStageMission.StageMissionType.E_Score:
                CheckMission(GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore, m_missionValue[index], index);
                break;

            //关卡任务获得XXXXX金币
            case DataStageMission.StageMissionType.E_Coin:
                CheckMission(m_missionCoin, m_missionValue[index], index);
                break;
            //关卡任务累计击毁怪物数量达到XX个
            case DataStageMission.StageMissionType.E_MonsterNum:
                CheckMission(GameAttribute.gameAttribute.MonsterNum, m_missionValue[index], index);
                break;
            //关卡任务击败首领XX个
            case DataStageMission.StageMissionType.E_BossNum:
                CheckMission(GameAttribute.gameAttribute.BossNum, m_missionValue[index], index);
                break;
            //关卡任务累计拾取道具达到XX个
            case DataStageMission.StageMissionType.E_ItemCollect:
                CheckMission(GameAttribute.gameAttribute.GetItemNum, m_missionValue[index], index);
                break;
            //关卡任务连续发动技能击毁怪物XX个
            case DataStageMission.StageMissionType.E_SkillKill:
                CheckMission(GameAttribute.gameAttribute.SkillKill, m_missionValue[index], index);
                break;
            //关卡任务连续击毁怪物XX个
            case DataStageMission.StageMissionType.E_ComboCount:
                CheckMission(m_MaxComboNum, m_missionValue[index], index);
                break;
            //关卡任务在不受伤害的前提下，前进XXXXX米
            case DataStageMission.StageMissionType.E_HurtTime:
                // The no-damage timer only accumulates while this mission exists and is
                // unfinished, because it is advanced from here.
                CheckHurtTime();
                CheckMission((int)GameAttribute.gameAttribute.HurtTime, m_missionValue[index], index);
                break;
            //关卡任务到达星之家首领宅博士家
            case DataStageMission.StageMissionType.E_ArrivedHome:
                // Arriving home both completes this mission and marks the stage won.
                CheckArrivedHome(index);
                break;

            case DataStageMission.StageMissionType.E_RunXXMeters:
                // m_isStageRunXXMeterComplete is set by RunXXMetersIntTime once the distance
                // target is passed within its time window.
                if (m_isStageRunXXMeterComplete)
                {
                    m_completeIndex.Add(index);
                    ShowMissionComplete(index);
                    m_missionComplete++;
                }
                break;

            //关卡任务击毁XXX个积分障碍物
            case DataStageMission.StageMissionType.E_ImpactMonster:
                CheckMission(GameAttribute.gameAttribute.HitMonsterNum, m_missionValue[index], index);
                break;
            //关卡任务撞击XX个指定的怪物
            case DataStageMission.StageMissionType.E_ImpactSpecificMonster:
                CheckMission(GameAttribute.gameAttribute.ImpactSpecificMonsterNum, m_missionValue[index], index);
                break;
            //关卡任务追逐难逃的显示XX个，成功追上1次都算通过
            case DataStageMission.StageMissionType.E_RunAfterSpecificMonster:
                // No check runs for this type here, so it never completes through this switch.
                break;
            //关卡任务不受伤生存XXX秒
            case DataStageMission.StageMissionType.E_SurviveInTime:
                 // Like the no-damage timer, the survival timer only advances while this mission
                 // is being checked.
                 CheckSurviveTime();
                CheckMission((int)GameAttribute.gameAttribute.SurviveTime, m_missionValue[index], index);
                break;
            //关卡任务击毁XX个特定类型的怪物
            case DataStageMission.StageMissionType.E_KillSpecificMonster:
                CheckMission(GameAttribute.gameAttribute.KillSpecificMonsterNum, m_missionValue[index], index);
                break;
            //关卡任务XX秒极速通关
            case DataStageMission.StageMissionType.E_KillBossInTime:
                // Completes only if Msg_BossDead found the boss killed within the time limit.
                if (m_isStageKillBossComplete)
                {
                    m_completeIndex.Add(index);
                    ShowMissionComplete(index);
                    m_missionComplete++;
                }
                break;
            default:
                break;
        }
    }

	private void CheckMission(int value, int missionValue, int missionIndex)
	{
        // Completes on reaching the target: with a target of 5000, a score of 4990 waits and 5003
        // completes; the mission is then recorded, announced and counted.
        if (value >= missionValue)
        {
            m_completeIndex.Add(missionIndex);
            ShowMissionComplete(missionIndex);
            m_missionComplete++;
        }       
	}

    private void CheckArrivedHome(int missionIndex)
    {
        // Completes once Msg_StagePass has set m_isArriveHome.
        if (m_isArriveHome)
        {
            m_completeIndex.Add(missionIndex);
            ShowMissionComplete(missionIndex);
            m_missionComplete++;

            //到达宅博士家就算任务完成
            GameAttribute.gameAttribute.isStageWin = true;
        }
    }

    private void ShowMissionComplete(int missionIndex)
    {
        // The node is activated before "MissionName" is searched for, since GetGameObjectByName
        // does not find inactive objects; it also jumps back to its saved position.
        m_missionNode.SetActive(true);
        m_missionNode.transform.localPosition = m_missionNodePos;

        GameObject missionObj=GetGameObjectByName("MissionName");
        UILabel missionLabel = missionObj.GetComponent<UILabel>();
        // Index 0 to 2 maps to mission slot 1 to 3; any other index leaves the previous text.
        switch(missionIndex)
        {
            case 0:
                missionLabel.text = m_missionData1.Name;
                break;
            case 1:
                missionLabel.text = m_missionData2.Name;
                break;
            case 2:
                missionLabel.text = m_missionData3.Name;
                break;
            default:
                break;
        }

        // The banner hides itself when the slide ends.
        StartCoroutine(MoveMissionNodeRight());

    }

    /// <summary>
    /// Slides the banner toward x = −180 with a fixed share of the gap per frame, then hides it.
    /// Lerp only comes near the target without reaching it, so the node is hidden once it is
    /// within one unit of it, about 3 s after it starts.
    /// </summary>
    private IEnumerator MoveMissionNodeRight()
    {
        
        while (m_missionNode.transform.localPosition.x < -181)
        {
            m_missionNode.transform.localPosition = Vector3.Lerp(m_missionNode.transform.localPosition, new Vector3(-180, 325, 0), 2 * Time.deltaTime);
            yield return 0;
        }

        m_missionNode.SetActive(false);
        yield return 0;
    }

    private void initMissionData()
    {
        // Fresh lists per stage; a zero mission id means the slot is empty.
        m_missionType = new List<DataStageMission.StageMissionType>();
        m_missionValue = new List<int>();
        m_completeIndex = new List<int>();

        // Each non-zero slot appends one entry to the type and value lists.
        int missionId1=Util.Int(m_stage["stagemission_id1"]);
        if (missionId1 != 0)
        {
            m_missionData1 = new DataStageMission(missionId1);
            m_missionType.Add(m_missionData1.MType);
            m_missionValue.Add(m_missionData1.Value);
            // m_missionCount is set to the number of the last non-empty slot.
            m_missionCount = 1;
        }

        int missionId2 = Util.Int(m_stage["stagemission_id2"]);
        if (missionId2 != 0)
        {
            m_missionData2 = new DataStageMission(missionId2);
            m_missionType.Add(m_missionData2.MType);
            m_missionValue.Add(m_missionData2.Value);
            m_missionCount = 2;
        }

        int missionId3 = Util.Int(m_stage["stagemission_id3"]);
        if (missionId3 != 0)
        {
            m_missionData3 = new DataStageMission(missionId3);
            m_missionType.Add(m_missionData3.MType);
            m_missionValue.Add(m_missionData3.Value);
            m_missionCount = 3;
        }
        
    }

    private void CheckHurtTime()
    {
        // Adds frame time while unhurt and resets to 0 while isGetHurt is set.
        if (!isGetHurt)
        {
            GameAttribute.gameAttribute.HurtTime += Time.deltaTime;
        }
        else
        {
            GameAttribute.gameAttribute.HurtTime = 0;
        }
    }
    private void CheckSurviveTime()
    {
        // isSurvive goes false on Msg_GameOver, which holds the survival timer at 0.
        if (isSurvive)
        {
            GameAttribute.gameAttribute.SurviveTime += Time.deltaTime;
        }
        else
        {
            GameAttribute.gameAttribute.SurviveTime = 0;
        }
    }

    public static FightUIControll getInstance()
    {
        // Returns whichever instance ran Start last, or null before any has.
        return m_instance;
    }

    void OnDestroy()
    {
        print("UIGameUI Script was destroyed");
        // Mirrors RegisterNotification so the notification center drops its references to this
        // component's callback.
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_AddCoin",GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_GameOver",GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_AddHp",GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_AddMp", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_SubHp", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_SubMp", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ReLive", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossAppear", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossDead", GameEventCallback);

        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_KillMonster", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_SaveTrophy", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_StagePass", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ZhaiHomeIndexAdd", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_Settlement", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ChangeHard", GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RebronEnd", GameEventCallback);

        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BackButtonClicked", this.GameEventCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BackButtonCannel", this.GameEventCallback);

    }

    public void GameEventCallback(string msg, params object[] param)
    {
        // Single handler for every subscribed message; the parameters depend on the message, and
        // several cases branch on the stage type.
        switch (msg)
        {
            case "Msg_AddCoin":
                // The first parameter is the coin amount.
                int coin = Convert.ToInt32(param[0]);
                AddCoin(coin);

                break;
            case "Msg_GameOver":
                // Stops the run and hands control to the revive screen; a later Msg_ReLive undoes
                // the lost state.
                player.StopMove();
                m_isLost = true;
                m_enableattack = false;
                isSurvive = false;
                // Zeroing SurviveTime also restarts the survival-mission timer.
                GameAttribute.gameAttribute.SurviveTime = 0;
                // Adds this run's distance and score to the saved player totals.
                SetData();
                UIController.pushUI("fightScene/ui_Revive");
                
                PluginUmeng.Event("WJdiedNum");
                break;
            case "Msg_AddHp":
                UpdateHp();
                break;
            case "Msg_SubHp":
                // Marks the hit for the no-damage mission before refreshing the slider.
                isGetHurt = true;
                UpdateHp();
                break;
            case "Msg_ReLive":
                ReLive();
                break;
            case "Msg_BossAppear":
                // Stage type 3 starts the challenge countdown, type 1 times the boss only when a
                // time-limited boss mission exists, and other types show the boss banner.
                int type = Util.Int(m_stage["Type"]);
                if (type == 3)
                {
                    //挑战boss模式
                    SoundManager.Instance.PlayBGMusic(SoundManager.E_BgMusic.E_Boss);
                    // Started by name so Msg_BossDead can stop it with
                    // StopCoroutine("CheckChallengeBossTime").
                    StartCoroutine("CheckChallengeBossTime");
                }
                else if (type == 1)
                {
                    //关卡模式
                    if (CheckHasBossMission())
                    {
                        // Starts the elapsed timer that Msg_BossDead compares with the mission
                        // limit.
                        StartToCount();
                    }
                }
                else
                {
                    // In the remaining stage types the banner shows for 2 s.
                    BossAppear();
                }
                break;
            case "Msg_BossDead":
                int mapType = Util.Int(m_stage["Type"]);
                if (mapType == 3)
                {
                    //挑战boss模式
                    StopCoroutine("CheckChallengeBossTime");
                    // A kill before the countdown ends wins the challenge, and the stopped
                    // countdown keeps the remaining seconds for ChallengeBossWin.
                    ChallengeBossResult(true);
                }
                else if (mapType == 1)
                {
                    //关卡模式
                    SoundManager.Instance.PlayBGMusic(SoundManager.E_BgMusic.E_Stage);

                    // Compares elapsed kill time with the limit: a 60 s limit and a kill at 42.5 s
                    // completes the mission. With no such mission the limit is -1 and the elapsed
                    // time stays 0, so the flag ends up false.
                    float killBossTime = GetKillBossMissionTime();
                    if (m_StageKillBossTime <= killBossTime)
                    {
                        m_isStageKillBossComplete = true;
                    }
                    else
                    {
                        m_isStageKillBossComplete = false;
                    }
                    
                    // In stage mode the third parameter is taken as a level and added to
                    // OtherScore with the combo factor: 500 at +20% adds 600.
                    int level = Convert.ToInt32(param[2]);
                    GameAttribute.gameAttribute.BossNum += 1;
                    GameAttribute.gameAttribute.OtherScore += (int)(level * (1 + m_scoreAdd));
                   
                }
                else if (mapType == 2)
                {
                    //无尽模式
                    SoundManager.Instance.PlayBGMusic(SoundManager.E_BgMusic.E_Endless);
                    // In endless mode the parameters are boss id, level and score, in that order.
                    int id = Convert.ToInt32(param[0]);
                    int level = Convert.ToInt32(param[1]);
                    int score = Convert.ToInt32(param[2]);
                    BossDie(id, level, score);
                }
                break;

            case "Msg_KillMonster":
                int monsterScore = Convert.ToInt32(param[0]);
                KillMonster(monsterScore);
                break;
            case "Msg_SaveTrophy":
                // Animates the distance slider up to full at 0.004 per frame.
                StartCoroutine(UpdateDistance(1.0f));
                break;
            case "Msg_StagePass":
                // The flag is set for every stage type, but only stage type 1 wins here.
                m_isArriveHome = true;//到了宅博士家
                 int stageType = Util.Int(m_stage["Type"]);
                 if (stageType == 1)
                 {
                     GameAttribute.gameAttribute.isStageWin = true;
                     StageWin();
                 }
                break;
            case "Msg_ZhaiHomeIndexAdd":
                // The index and count feed UpdateStage, which is only used in stage type 2.
                int index = Convert.ToInt32(param[0]);
                int count = Convert.ToInt32(param[1]);
                int stageType1 = Util.Int(m_stage["Type"]);
                if (stageType1 == 2)
                {
                    UpdateStage(index, count);
                }
                break;
            case "Msg_Settlement":
                // Starts the trophy sequence: MoveDistanceBox, then OpenTrophyBox, SetTrophy and
                // CancelTrophy, ending in ResetDistance.
                SoundManager.Instance.PlayEffect("home");
                MoveDistanceBox();
                break;
            case "Msg_ChangeHard":
                int type2 = Util.Int(m_stage["Type"]);
                if (type2 == 2)
                {
                    // In stage type 2 the tip waits 0.2 s, and speed is reset for the new grade.
                    Invoke("ShowChangeHardTip", 0.2f);
                    HideTrophyNode();
                    SetMoveSpeed();
                }
                break;
            case "Msg_RebronEnd":
                // Restores the grade speed.
                SetMoveSpeed();
                break;

            case "Msg_BackButtonClicked":
                // Saves the time scale that was in effect before the back button, passed in as the
                // first parameter.
                totalTimescale = float.Parse(param[0].ToString());
                break;

            case "Msg_BackButtonCannel":
                // The saved scale is restored only in teach mode or while paused.
                if (GameAttribute.gameAttribute.isTeachMode || m_isGamePaused)
                {
                    Time.timeScale = totalTimescale;
                }
                
                break;
            default:
                break;
        }
    }

    private void PlayChangeScene()
    {
        // The first call only sets changeScene; later calls spawn the effect under Anchor_Center
        // and remove it after 4 s.
        if (changeScene)
        {
            string path = "Prefabs/effect/zhuanchuang";
            UnityEngine.Object prefab = AssetsManager.Load(path);
            GameObject m_zhuanchuang = Instantiate(prefab) as GameObject;
            m_zhuanchuang.transform.parent = transform.FindChild("Anchor_Center");
            m_zhuanchuang.transform.localPosition = new Vector3(0, 0, -100);

            Invoke("HideChangeSceneEffect", 4.0f);
        }
        changeScene = true;
    }

    void HideChangeSceneEffect()
    {
        // Found by the "(Clone)" suffix Unity gives instantiated objects, since PlayChangeScene
        // does not rename it.
        Transform effect = transform.FindChild("Anchor_Center/zhuanchuang(Clone)");
        Destroy(effect.gameObject);
    }

    private bool CheckHasBossMission()
    {
        // True if any stage mission is of the time-limited boss type; the mission lists must
        // exist, which holds only for stage type 1.
        for (int i = 0; i < m_missionType.Count; i++)
        {
            if (m_missionType[i] == DataStageMission.StageMissionType.E_KillBossInTime)
            {
                return true;
            }
        }

        return false;
    }
    private void HideTrophyNode()
    {
        // Hides the trophy panels and puts the distance box back at its saved position.
        m_trophyBox.SetActive(false);
        m_saveTrophyNode.SetActive(false);

        m_distanceBox.transform.localPosition = m_distanceBoxPos;
    }

    public void SetMoveSpeed()
    {
        // Sprint sets its own speed, so this returns without touching it while sprinting.
        if (player.isSprint)
        {
            return;
        }
        int grade = DataLevels.Grade;
        // Grade 0 or below is read as 1 before looking up the speed row.
        if (grade <= 0)
        {
            grade = 1;
        }
        DataMonsterLevel monsterLevel = new DataMonsterLevel(grade,1);

        GameAttribute.gameAttribute.moveSpeed = monsterLevel.Speed;
    }

    private void ShowChangeHardTip()
    {
        
        // Shows the "harder" tip only when the grade has risen since the last call, then records
        // the new grade.
        if (DataLevels.Grade > m_grade)
        {
            m_TeachTipNode.SetActive(true);
            SetTeachTipNode(11);
            Invoke("HideTipNode", 1.0f);
        }
        m_grade = DataLevels.Grade;
    }

    /// <summary>
    /// Add the player's coin
    /// </summary>
    /// <param name="coin"></param>
    private void AddCoin(int coin)
    {
       
        // m_coin is banked and reset by SetTrophy, while m_missionCoin keeps the whole run's total
        // for the coin mission.
        m_coin += coin;
        m_missionCoin += coin;

        m_coinLabel.text = m_coin.ToString();

        // Stops whichever pop phase is running so repeated pickups restart the grow phase from the
        // current scale.
        if (m_isCoinIconBig)
        {
            StopCoroutine("ScaleCoinForBig");
        }
        else
        {
            StopCoroutine("ResetCoinScale");
        }
        StartCoroutine("ScaleCoinForBig");
        
    }

	private void initUI()
    {
        // The HP slider starts full.
        hpSlider.value = 1; 

		m_integral = GetGameObjectByName("ScoreLabel").GetComponent<UILabel>();
		m_integral.text = "0";
		m_coinLabel = GetGameObjectByName("CoinLabel").GetComponent<UILabel>();
        m_coinLabel.text = "0";
        // "ScoreAdd" is found twice: once as this label and once as m_scoreAddLabel below.
        m_integralMultiple = GetGameObjectByName("ScoreAdd").GetComponent<UILabel>();
        
      	m_bossAppear = GetGameObjectByName("BossAppear");
        m_bossAppear.SetActive(false);
        m_DistanceTip = GetGameObjectByName("Distance");
        m_stageDistance = GetGameObjectByName("Stage_Slider");
        stageDistanceSlider = m_stageDistance.GetComponent<UISlider>();

        // Loads the stage row; every later read of m_stage depends on this line having run.
        m_stage = (LuaTable)LuaManager.callFunction("xlsdata/ld_stage", "LuaData_stage.getValueTable", GameAttribute.StageId)[0];

        m_pauseTimeNode = GetGameObjectByName("PauseTime");
        m_pauseTimeNode.SetActive(false);

        m_comboNumLabel = GetGameObjectByName("ComboNum");
        m_comboNumLabel.SetActive(false);

        m_scoreAddLabel = GetGameObjectByName("ScoreAdd");
        m_scoreAddLabel.SetActive(false);
        // With m_scoreAdd still 0 this hides the bonus label.
        SetScoreAdd();

        m_achievement = GetGameObjectByName("Achievement");
        m_achievement.SetActive(false);

        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int curRoleId = Util.Int(localInfo["m_CurRoleId"]);
        // The current profile role drives the skill icons and second-skill setup below.
        m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", curRoleId)[0];

        m_missionNode = GetGameObjectByName("MissionNode");
        m_missionNodeSprite = m_missionNode.GetComponent<UISprite>();

        m_TeachNode = GetGameObjectByName("TeachNode");
        m_TeachNode.SetActive(false);

        m_TeachAttackNode = GetGameObjectByName("TeachAttackNode");
        m_TeachAttackNode.SetActive(false);

        m_TeachTipNode = GetGameObjectByName("TeachTipNode");
        m_TeachTipNode.SetActive(false);

        m_CoinIcon = GetGameObjectByName("CoinIcon");

        m_TimeCount = GetGameObjectByName("ChallengeBossTime");
        m_TimeCount.SetActive(false);
		// initSkills must precede initSecondSkill, which uses m_Cover2 and m_cover2Sprite found
		// there.
		initSkills();
        initItem();
		InitTrophyNode();
		initSecondSkill();

        initChallengeBoss();
	}

    private void initChallengeBoss()
    {
        // Only stage type 3 has a challenge time limit, taken from the stage's "time" column.
        int type = Util.Int(m_stage["Type"]);
        if (type == 3)
        {
            m_ChallengeBossTime = Util.Int(m_stage["time"]) ;
        }
    }

    /// <summary>
    /// 开始计时
    /// </summary>
    private void StartToCount()
    {
        // Started by name, so it can be stopped by name.
        StartCoroutine("StartKillBossTimeCount");
    }

    IEnumerator StartKillBossTimeCount()
    {
        // Shows the time left before the kill limit while writing the elapsed time to
        // m_StageKillBossTime.
        GameObject challengeTime = GetGameObjectByName("ChallengeTimeLabel");
        UILabel timeLabel = challengeTime.GetComponent<UILabel>();
        float beginTime = Time.time;
        float totalTime = GetKillBossMissionTime();
        // With no time-limited boss mission the limit is -1, so the loop never runs and elapsed
        // stays 0.
        m_StageKillBossTime = 0;
        while (m_StageKillBossTime < totalTime)
        {
            m_StageKillBossTime = (Time.time - beginTime);
            // Uses scaled Time.time: a 90 s limit after 30.4 s shows 59.6 s, which UpdateTimeCount
            // renders as "00:59".
            float time = (totalTime - m_StageKillBossTime);
            UpdateTimeCount(timeLabel, time);
            yield return 0;
        }

        yield return 0;
    }

    /// <summary>
    /// 获取关卡的Boss限时击杀的时间
    /// </summary>
    private float GetKillBossMissionTime()
    {
        // First time-limited boss mission's target, in seconds; -1 when there is none.
        for (int i = 0; i < m_missionType.Count; i++)
        {
            if (m_missionType[i] == DataStageMission.StageMissionType.E_KillBossInTime)
            {
                return m_missionValue[i];
            }
        }

        return -1;
    }

    /// <summary>
    /// 获取跑多少米任务的时间
    /// </summary>
    /// <returns></returns>
    private float GetStageRunXXMeters()
    {
        // First run-distance mission's target, in meters; -1 when there is none.
        for (int i = 0; i < m_missionType.Count; i++)
        {
            if (m_missionType[i] == DataStageMission.StageMissionType.E_RunXXMeters)
            {
                return m_missionValue[i];
            }
        }

        return -1;
    }

	IEnumerator CheckChallengeBossTime()
	{
		// Activated before "ChallengeTimeLabel" is searched for, since inactive objects are not
		// found.
		m_TimeCount.SetActive(true);
		GameObject challengeTime = GetGameObjectByName("ChallengeTimeLabel");
		UILabel timeLabel = challengeTime.GetComponent<UILabel>();


        float beginTime = Time.time;
        float totalTime = m_ChallengeBossTime;
		while (m_ChallengeBossTime > 0)
		{
            // Remaining time is recomputed from the start time each frame; reaching 0 ends the
            // loop as a loss.
            m_ChallengeBossTime = totalTime - (Time.time -beginTime);
			UpdateTimeCount(timeLabel, m_ChallengeBossTime);
			yield return 0;
		}
        
		// Reached only when time runs out; a boss kill stops this coroutine first.
		ChallengeBossResult(false);
		yield return 0;
	}

    /// <summary>
    /// 检查关卡任务有没有跑多少米任务，
    /// 有的话进行计时
    /// </summary>
    public void CheckAndOpenRunXXMeters()
    {
        // Type 1 is tested first, so GetStageRunXXMeters, which reads the mission lists, only runs
        // when those lists exist.
        int type = Util.Int(m_stage["Type"]);
        //如果是关卡，则需要检查有没有跑多少米任务
        if (type == 1 && GetStageRunXXMeters() > 0)
        {
            
            StartRunXXMeters();
            
        }
    }

    /// <summary>
    /// 从开始进入关卡场景开始计时
    /// </summary>
    private void StartRunXXMeters()
    {
        // Shows the timer panel before the coroutine looks up its label.
        m_TimeCount.SetActive(true);
        StartCoroutine("RunXXMetersIntTime");
    }

    IEnumerator RunXXMetersIntTime()
    {
        GameObject challengeTime = GetGameObjectByName("ChallengeTimeLabel");
        UILabel timeLabel = challengeTime.GetComponent<UILabel>();
        // Counts up from entry for at most 120 s; if the distance target is passed first, the
        // mission flag is set.
        float startTime = Time.time;
        float costTime = 0;
        while (costTime <= 120)
        {
            costTime = Time.time - startTime;
            UpdateTimeCount(timeLabel, costTime);
            // Must strictly exceed the target, and the check only happens inside the 120 s window.
            if (m_distance > GetStageRunXXMeters())
            {
                //跑多少米任务完成
                m_isStageRunXXMeterComplete = true;

                // Stops this coroutine by the name it was started with; the flag is read by the
                // next stage-mode Update.
                StopCoroutine("RunXXMetersIntTime");
            }
            yield return 0;
        }

        yield return 0;
    }

    void UpdateTimeCount(UILabel timeLabel, float time)
    {
        // Formats as mm:ss with both fields zero-padded below 10: 125.7 s gives "02:05" and 600 s
        // gives "10:00".
        int minute = (int)(time / 60.0f);
        string minuteStr = string.Empty;
        if (minute < 10)
        {
            minuteStr = "0" + minute;
        }
        else
        {
            minuteStr = minute.ToString();
        }

        // Both casts truncate toward zero, so a slightly negative last value such as -0.3 still
        // shows "00:00".
        int second = (int)(time % 60);
        string secondStr = string.Empty;
        if (second < 10)
        {
            secondStr = "0" + second;
        }
        else
        {
            secondStr = second.ToString();
        }
        timeLabel.text = minuteStr + ":" + secondStr;
    }

    /// <summary>
    /// boss挑战结果
    /// </summary>
    /// <param name="win"></param>
    void ChallengeBossResult(bool win)
    {
        // Either result freezes movement, touch and attacks first.
        player.StopMove();
        player.SetTouchEnabled(false);
        SetAttackEnable(false);
        GameAttribute.gameAttribute.moveSpeed = 0;
        if (win)
        {
            // A win turns the player around and opens the settlement 3 s later.
            player.TurnBack();
            Invoke("ChallengeBossWin", 3.0f);
        }
        else
        {
            ChallengeBossLost();
        }
    }

    void ChallengeBossWin()
    {
        // Seconds used to win: a 120 s limit with 37.8 s left gives (int)82.2 = 82.
        int totalTime = Util.Int(m_stage["time"]);
        int costTime = (int)(totalTime - m_ChallengeBossTime);
        UIController.pushUI("settlement/ui_BossFightWin",costTime);
    }

    void ChallengeBossLost()
    {
        // A loss shows the idle pose and the failure screen at once.
        player.PlayIdle();
        UIController.pushUI("settlement/ui_BossFightLost");
    }

	private void initStageMissionData()
	{
        // Only stage type 1 has missions; other types hide the mission banner and leave the
        // mission lists null.
        int stageType = Util.Int(m_stage["Type"]);
        if (stageType == 1)
        {
            // Saves the banner's start position for ShowMissionComplete.
            m_missionNodePos = m_missionNode.transform.localPosition;
            initMissionData();
        }
        else
        {
            m_missionNode.SetActive(false);
        }
		
	}

    private void initSecondSkill()
    {
        // The role Type decides whether the second skill has an automatic cooldown: types 2, 4, 5
        // and 7 show a full cover and start SecondSkillCD, while 1, 3, 6 and 8 hide the cover;
        // other values change nothing.
        int charactertype = Util.Int(m_role["Type"]);
        switch(charactertype)
        {
            case 1:
                m_Cover2.SetActive(false);
                break;
            case 2:
                m_Cover2.SetActive(true);
                m_cover2Sprite.fillAmount = 1;
                StartCoroutine("SecondSkillCD");
                break;
            case 3:
                m_Cover2.SetActive(false);
                break;
            case 4:
                m_Cover2.SetActive(true);
                m_cover2Sprite.fillAmount = 1;
                StartCoroutine("SecondSkillCD");
                break;
            case 5:
                m_Cover2.SetActive(true);
                m_cover2Sprite.fillAmount = 1;
                StartCoroutine("SecondSkillCD");
                break;
            case 6:
                m_Cover2.SetActive(false);
                break;
			case 7:
				m_Cover2.SetActive(true);
				m_cover2Sprite.fillAmount = 1;
				StartCoroutine("SecondSkillCD");
				break;
            case 8:
                m_Cover2.SetActive(false);
                break;
            default:
                break;
        }
    }

    IEnumerator SecondSkillCD()
    {
        // The cooldown length comes from the current role's m_Skill2 skill.
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int curRoleId = Util.Int(playerinfo["m_CurRoleId"]);
        LuaTable role = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
        int skill2Id = Util.Int(role["m_Skill2"]);
        int roleId = Util.Int(role["m_ObjectId"]);
        DataSkill skill = new DataSkill(skill2Id);
        // The cooldown starts at its full length, with the cover full.
        m_skill2LeftCD = skill.CDTime;
        while (m_skill2LeftCD > 0)
        {
            m_skill2LeftCD -= Time.deltaTime;
            // The cover drains with time left: a 20 s cooldown after 5 s shows 0.75.
            m_cover2Sprite.fillAmount = m_skill2LeftCD / skill.CDTime;
            yield return 0;
        }
        // When the cooldown ends the skill fires on its own, with no button press.
        CastSkill2(roleId);

        yield return 0;
        

    }

    void CastSkill2(int roleId)
    {
        // The effect depends on the role's Type, looked up by role id.
        LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
        int charactertype = Util.Int(role["Type"]);

        switch(charactertype)
        {
            case 2:
            case 7:
                // Types 2 and 7 turn on an effect and hasTianxin; nothing here restarts their
                // cooldown.
                player.PlayEffect("The red cover", 0);
                player.hasTianxin = true;
                break;
            case 4:
                //按百分比恢复生命值
                player.PlayEffect("HP",1.5f);
                LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int curRoleId = Util.Int(localInfo["m_CurRoleId"]);
                LuaTable curRole = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole", curRoleId)[0];
                int skill2Id = Util.Int(curRole["m_Skill2"]);
                LuaTable skill = (LuaTable)LuaManager.callFunction("xlsdata/ld_skill", "LuaData_skill.getValueTable", skill2Id)[0];
                float value = Util.Float(skill["value"]);
                // Heals a share of max HP: value 0.2 with max 500 adds 100, and UpdateHp then
                // clamps at max.
                GameAttribute.gameAttribute.CurRoleHP += (int)(GameAttribute.gameAttribute.MaxRoleHp * value);

                UpdateHp();

                // For this type the cooldown restarts right after healing.
                StartCoroutine("SecondSkillCD");
                break;
            case 5:
                LuaTable localInfo1 = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int curRoleId1 = Util.Int(localInfo1["m_CurRoleId"]);
                LuaTable curRole1 = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole", curRoleId1)[0];
                int skill2Id1 = Util.Int(curRole1["m_Skill2"]);
                LuaTable skill1 = (LuaTable)LuaManager.callFunction("xlsdata/ld_skill", "LuaData_skill.getValueTable", skill2Id1)[0];
                // The skill's "value" is passed to Magnet and PlayEffect and is also the delay
                // before the cooldown restarts.
                int range = Util.Int(skill1["value"]);
                player.Magnet(range);
                player.PlayEffect("magnet",range);
                // The cooldown restarts range seconds later: a value of 8 restarts it after 8 s.
                Invoke("StartSecondCD", range);
                break;
            default:
                break;
        }
       
    }

    public void StartSecondCD()
    {
        // Public and parameterless so it can be triggered by Invoke.
        StartCoroutine("SecondSkillCD");
    }
    private void initItem()
    {
        m_ItemHPCover = GetGameObjectByName("ItemHPCover").GetComponent<UISprite>();
        m_ItemSprintCover = GetGameObjectByName("ItemSprintCover").GetComponent<UISprite>();
        m_ItemShieldCover = GetGameObjectByName("ItemShieldCover").GetComponent<UISprite>();
        m_ItemSuperBombCover = GetGameObjectByName("ItemSuperBombCover").GetComponent<UISprite>();
        // Item covers start empty, so every owned item is ready at the start.
        m_ItemHPCover.fillAmount = 0;
        m_ItemSprintCover.fillAmount = 0;
        m_ItemShieldCover.fillAmount = 0;
        m_ItemSuperBombCover.fillAmount = 0;

        initItemNum();
    }

	private void initSkills()
	{
		// m_Cover2 and m_cover2Sprite are cached here for initSecondSkill and SecondSkillCD.
		m_cover1 = GetGameObjectByName("Cover1").GetComponent<UISprite>();
		m_Cover2 = GetGameObjectByName("Cover2");
		m_cover2Sprite = m_Cover2.GetComponent<UISprite>();

        GameObject skill1= GetGameObjectByName("Skill1Icon");
        int skill1Id = Util.Int(m_role["skill_1"]);
        CardHead.setHead(skill1, skill1Id, false);
        GameObject skill2 = GetGameObjectByName("Skill2Icon");
        int skill2Id = Util.Int(m_role["skill_2"]);
        CardHead.setHead(skill2, skill2Id, false);
		// Skill 1 cooldown comes from the skill table, not the inspector value.
		DataSkill skill = new DataSkill(skill1Id);
		m_skill1CDTime = skill.CDTime;
		if (m_skill1IsReady)
		{
			m_cover1.fillAmount = 0;
		}

	}

    public void ResetSkill()
    {

        // Teach mode takes the tutorial's swapped-in role; otherwise the profile's current role.
        if (GameAttribute.gameAttribute.isTeachMode)
        {
            m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", GameAttribute.gameAttribute.TeachRoleId)[0];
        }
        else
        {
            LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int curRoleId = Util.Int(localInfo["m_CurRoleId"]);
            m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", curRoleId)[0];
        }

        GameObject skill1 = GetGameObjectByName("Skill1Icon");
        int skill1Id = Util.Int(m_role["skill_1"]);
        CardHead.setHead(skill1, skill1Id, false);
        GameObject skill2 = GetGameObjectByName("Skill2Icon");
        int skill2Id = Util.Int(m_role["skill_2"]);
        CardHead.setHead(skill2, skill2Id, false);
        DataSkill skill = new DataSkill(skill1Id);
        m_skill1CDTime = skill.CDTime;

        m_skill1IsReady = true;
        m_cover1.fillAmount = 0;
        // Stops the old second-skill cooldown and any pending restart before initSecondSkill, so
        // only the new role's cooldown runs.
        StopCoroutine("SecondSkillCD");
        CancelInvoke("StartSecondCD");
        initSecondSkill();
    }
	private void CheckCD()
	{
		// Each cooldown counts down in scaled time and sizes its cover as time left over full
		// time; at zero the button is ready and the cover clears. Skill 2 is not handled here.
		if (!m_skill1IsReady)
		{
			if (m_skill1LeftCD > 0)
			{
				m_skill1LeftCD -= Time.deltaTime;
				m_cover1.fillAmount = m_skill1LeftCD / m_skill1CDTime;
			}
			else
			{
                
				m_skill1IsReady = true;
				m_cover1.fillAmount = 0;
			}
		}

        if (!m_ItemHPIsReady)
        {
            if (m_ItemHPLeftCD > 0)
            {
                m_ItemHPLeftCD -= Time.deltaTime;
                // For example, an HP cooldown of 30 s with 12 s left covers 0.4 of the button.
                m_ItemHPCover.fillAmount = m_ItemHPLeftCD / m_ItemHPCDTime;
            }
            else
            {
                m_ItemHPIsReady = true;
                m_ItemHPCover.fillAmount = 0;
            }
        }

        if (!m_ItemSprintIsReady)
        {
            if (m_ItemSprintLeftCD > 0)
            {
                m_ItemSprintLeftCD -= Time.deltaTime;
                m_ItemSprintCover.fillAmount = m_ItemSprintLeftCD / m_ItemSprintCDTime;
            }
            else
            {
                m_ItemSprintIsReady = true;
                m_ItemSprintCover.fillAmount = 0;
            }
        }
        if (!m_ItemShieldIsReady)
        {
            if (m_ItemShieldLeftCD > 0)
            {
                m_ItemShieldLeftCD -= Time.deltaTime;
                m_ItemShieldCover.fillAmount = m_ItemShieldLeftCD / m_ItemShieldCDTime;
            }
            else
            {
                m_ItemShieldIsReady = true;
                m_ItemShieldCover.fillAmount = 0;
            }
        }
        if (!m_ItemSuperBombIsReady)
        {
            if (m_ItemSuperBombLeftCD > 0)
            {
                m_ItemSuperBombLeftCD -= Time.deltaTime;
                m_ItemSuperBombCover.fillAmount = m_ItemSuperBombLeftCD / m_ItemSuperBombCDTime;
            }
            else
            {
                m_ItemSuperBombIsReady = true;
                m_ItemSuperBombCover.fillAmount = 0;
            }
        }
	}


    private GameObject GetGameObjectByName(string name)
    {
        // Searches every active Transform under this HUD, including the HUD itself, and returns
        // the first name match or null. Inactive objects are skipped, so callers activate a parent
        // before looking up a child.
        Transform[] trans = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in trans)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
        }
        return null;
    }

	private void CastSkill()
	{
        // Invoked by name 0.4 s after the casting animation in one app branch of the Skill1
        // button.
        int charactertype = Util.Int(m_role["Type"]);
        int skill1Id = Util.Int(m_role["skill_1"]);
        player.CastSkill(charactertype, skill1Id, false);
        
	}

    public override void onButtonClick(GameObject button)
    {
        // Pause is refused during the resume countdown and in teach mode.
        if (button.name == "PauseButton")
        {
            //暂停游戏
            
            if (m_isPause || GameAttribute.gameAttribute.isTeachMode)
            {
                return;
            }
			PluginUmeng.Event("GKClickLayerNum", "游戏暂停界面");
            UIController.pushUI("fightScene/ui_PauseGame");
        }
		else if (button.name == "Skill1")
		{
			// A ready skill that casting is not yet enabled for returns without using the
			// cooldown.
			if (m_skill1IsReady)
			{
                
                if (!m_enableCastSkill)
                {
                    return;
                }
				// The cooldown starts before the cast.
				m_skill1IsReady = false;
				m_skill1LeftCD = m_skill1CDTime;
                int charactertype = Util.Int(m_role["Type"]);
                int skill1Id = Util.Int(m_role["skill_1"]);
                // One AppName value casts at once with a sound; the other plays a casting pose and
                // casts through Invoke 0.4 s later.
                string gameName = SimpleFramework.AppConst.AppName;
                if (gameName == "happyrun")
                {
                    PlaySound(skill1Id);
                    player.CastSkill(charactertype, skill1Id, false);
                }
                else if (gameName == "doulong")
                {
                    int imageId = Util.Int(m_role["image"]);
                    player.PlayCombatCasting(imageId);
                    Invoke("CastSkill", 0.4f);

                }

                if (GameAttribute.gameAttribute.isTeachMode)
                {
                    // Releases the TeachSkill coroutine that is waiting on this press.
                    teachCastSkill = true;
                }
			}
			else
			{
				Debug.Log("技能CD中");
			}
			
		}
		else if (button.name == "Skill2")
		{
			if (m_skill2IsReady)
			{
				// Only starts the skill-2 ready state and timer; no cast happens here.
				m_skill2IsReady = false;
				m_skill2LeftCD = m_skill2CDTime;

			}
			else
			{
				Debug.Log("技能CD中");
			}
		}
        else if (button.name == "ItemHp")
        {
            // Items are disabled during the tutorial.
            if (GameAttribute.gameAttribute.isTeachMode)
            {
                return;
            }
            // Drinking is refused when the HP slider is already full.
            if (CheckRoleHpFull())
            {
                return;
            }
            // The live count is read from the Lua inventory rather than the cached m_HPNum.
            int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70006)[0]);
            if (itemCount > 0)
            {
                if (m_ItemHPIsReady)
                {
                    // The cooldown starts before the item takes effect.
                    m_ItemHPIsReady = false;
                    m_ItemHPLeftCD = m_ItemHPCDTime;

                    UseHp();

                }
            }
     
        }
        else if(button.name == "ItemSprint")
        {
            if (GameAttribute.gameAttribute.isTeachMode)
            {
                return;
            }
            // A second sprint is refused while one is running.
            if (player.isSprint)
            {
                return;
            }
            int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70010)[0]);
            if (itemCount > 0)
            {
                if (m_ItemSprintIsReady)
                {
                    m_ItemSprintIsReady = false;
                    m_ItemSprintLeftCD = m_ItemSprintCDTime;
                    UseSprint();
                }
            }
        }
        else if(button.name == "ItemShield")
        {
            if (GameAttribute.gameAttribute.isTeachMode)
            {
                return;
            }
            // A second shield is refused while one is active.
            if (player.hasShield)
            {
                return;
            }
            int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70022)[0]);
            if (itemCount > 0)
            {
                if (m_ItemShieldIsReady)
                {
                    m_ItemShieldIsReady = false;
                    m_ItemShieldLeftCD = m_ItemShieldCDTime;
                    UseShield();
                }
            }
        }
        else if(button.name == "ItemSuperBomb")
        {
            if (GameAttribute.gameAttribute.isTeachMode)
            {
                return;
            }
            int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70011)[0]);
            if (itemCount > 0)
            {
                if (m_ItemSuperBombIsReady)
                {
                    m_ItemSuperBombIsReady = false;
                    m_ItemSuperBombLeftCD = m_ItemSuperBombCDTime;
                    UseSuperBomb();
                }
            }
        }
        else if (button.name == "Button_Step1")
        {
            // A guide value of -1 means the guide was skipped or finished; Step1 only counts while
            // it is 0, up to 5.
            int isGuide = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getIsGuide")[0]);
            if (isGuide == -1 || Step1Num >= 5)
            {
                return;
            }
            else if (isGuide == 0)
            {
                Step1Num++;
            }
        }
        else if (button.name == "Button_Step2")
        {
            // At 5 presses the skip button appears; Step2 only counts once Step1 has reached 5.
            if (Step2Num >= 5)
            {
                transform.FindChild("Anchor_TopRight/SkipGuide/Button_Skip").gameObject.SetActive(true);
                return;
            }

            if (Step1Num < 5)
            {
                return;
            }
            Step2Num++;
        }
        else if (button.name == "Button_Skip")
        {
            // Undoes any tutorial slow-down before leaving the scene.
            Time.timeScale = 1;

            LuaTable localGuide = LuaManager.Instance["localdata/localguideinfo"].getTable("LocalGuideInfo");
            // Marks the guide as done in the saved guide data, then saves it.
            localGuide["m_isGuide"] = "-1";
            LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.Save");
            LuaTable guideTable = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
            // Moves the guide pointer to the table's "qiandao" entry before reloading the game
            // scene.
            LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideIndex", Util.Int(guideTable["qiandao"].ToString()));

            SceneController.replaceScene(SceneController.SceneType.E_Game);
        }
    }

    /// <summary>
    /// 使用HP药剂
    /// </summary>
    private void UseHp()
    {
        // Adds the item's flat "value" to HP; UpdateHp clamps at max.
        LuaTable hpData = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70006)[0];
        int value = Util.Int(hpData["value"]);
        GameAttribute.gameAttribute.CurRoleHP += value;

        player.PlayEffect("HP", 0.5f);
        SoundManager.Instance.PlayEffect("gethp");

        UpdateHp();

        // Removes one from the saved inventory and from the local count and label.
        LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70006, -1);
        m_HPNum--;
        SetItemNum(1);

        int stage_type = Util.Int(m_stage["Type"]);
        // The daily item-use count only advances in stage type 2.
        if (stage_type == 2)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_itemUseCount",1);
        }

        //记录每日任务
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_hpCount", 1);

        //记录成就
        int achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_UseItemCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_HpUseCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        // Analytics events for the use.
        PluginUmeng.Use("HP药剂", 1);
		PluginUmeng.Event("DJuseNum", "HP药剂");
    }

    private void UseSprint()
    {
        // Sprint runs 10 faster than the current speed (15 becomes 25), with the item's "value" as
        // the second argument.
        LuaTable smallSpeedUp = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70010)[0];
        int value = Util.Int(smallSpeedUp["value"]);
        player.Sprint(GameAttribute.gameAttribute.moveSpeed+10,value);
        LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70010, -1);
        m_SprintNum--;
        SetItemNum(2);

        int stage_type = Util.Int(m_stage["Type"]);
        if (stage_type == 2)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_itemUseCount", 1);
        }

        //记录每日任务
        LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_sprintCount", 1);

        //记录成就
        int achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_UseItemCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_SprintCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        PluginUmeng.Use("全力冲刺", 1);
		PluginUmeng.Event("DJuseNum", "全力冲刺");
    }

    private void UseShield()
    {
        // Turns the shield on and starts its buff timer; CheckBuffState ends the shield when the
        // timer runs out.
        player.PlayEffect("Shield skills",0);
        player.hasShield = true;
        // Uses the table duration for the shield buff.
        m_instance.AddBuff(70022);
        LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70022, -1);
        m_ShieldNum--;
        SetItemNum(3);

        int stage_type = Util.Int(m_stage["Type"]);
        if (stage_type == 2)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_itemUseCount", 1);
        }
        //记录成就
        int achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_UseItemCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_ShieldCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        PluginUmeng.Use("护盾", 1);
		PluginUmeng.Event("DJuseNum", "护盾");
    }

    private void UseSuperBomb()
    {
        // Passes the item's "value" to the bomb and shows a buff icon for its duration.
        LuaTable superbomb = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70011)[0];
        int value = Util.Int(superbomb["value"]);
        player.SuperBomb(value);
        m_instance.AddBuff(70011);
        LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70011, -1);
        m_SuperBombNum--;
        SetItemNum(4);

        int stage_type = Util.Int(m_stage["Type"]);
        if (stage_type == 2)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_itemUseCount", 1);
        }

        //记录成就
        int achieveType = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_UseItemCount")[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", achieveType, 1);

        PluginUmeng.Use("超人炸弹", 1);
		PluginUmeng.Event("DJuseNum", "超人炸弹");
    }
	

    /// <summary>
    /// 检查角色hp是否已经满了
    /// </summary>
    /// <returns></returns>
    private bool CheckRoleHpFull()
    {
        // Reads fullness from the slider, which UpdateHp keeps in step with CurRoleHP.
        if (hpSlider.value >= 1)
        {
            return true;
        }
        return false;
    }

    private void UpdateScore()
    {
        // Run time is held while the game-over screen is up.
        if (m_isLost)
        {
            m_runTime = m_runTime;
        }
        else
        {
            m_runTime += Time.deltaTime;
        }
        
        // Distance integrates speed over scaled time, so it stops while paused or while speed is
        // 0.
        m_distance += Time.deltaTime * GameAttribute.gameAttribute.moveSpeed;
        
        GameAttribute.Distance = (int)m_distance;
        // The run score is the whole meters run; kill and boss points go into OtherScore.
        GameAttribute.gameAttribute.RunScore = (int)m_distance;

        // The tip fires on entering the first 5 meters past each 1000: at speed 15 and 60 fps each
        // frame adds 0.25 m, so the window lasts about 20 frames, and m_isShow stays set for 2 s,
        // so it fires once.
        if ((int)m_distance >= 1000 &&(int)m_distance % 1000 < 5)
        {
            if (!m_isShow)
            {
                ShowDistance((int)m_distance);
            }
        }
        // Displayed score is run score plus other score.
        m_integral.text = (GameAttribute.gameAttribute.RunScore + GameAttribute.gameAttribute.OtherScore).ToString();
    }

    public void UpdateHp()
    {
		// At or above max, the slider is set to 1 and HP is written back to max, which is how
		// overheal is clamped.
		float value = GameAttribute.gameAttribute.CurRoleHP / GameAttribute.gameAttribute.MaxRoleHp;
		if (value >= 1)
		{
			value = 1;
			GameAttribute.gameAttribute.CurRoleHP = GameAttribute.gameAttribute.MaxRoleHp;
		}
		hpSlider.value = value;
    }

    private void ReLive()
    {
        // Revival re-enables attacks; the position resets only if no role swap happened.
        PlayerSmoke();
        m_isLost = false;
        SetAttackEnable(true);
        if (!isChangePlayer)
        {
            player.ResetPlayerPosition();
        }
        UpdateHp();

    }

    private void SetData()
    {
        // Adds this run's distance and total score to the saved player totals.
        LuaManager.callFunction("localdata/localplayerinfo","LocalPlayerInfo.AddTotalDistance",(int)m_distance);
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.AddTotalScore", GameAttribute.gameAttribute.RunScore+GameAttribute.gameAttribute.OtherScore);
    }

    private void RemoveBossTip()
    {
        m_bossAppear.SetActive(false);
    }
	
    private void BossAppear()
    {
        // Switches to boss music and shows the banner.
        SoundManager.Instance.PlayBGMusic(SoundManager.E_BgMusic.E_Boss);
        StopCoroutine("CancelBossAppear");
        // The banner countdown reads this field each frame, so calling again keeps the banner up
        // for 2 s from the latest call.
        m_bossTipTime = 2;
        m_bossAppear.SetActive(true);
        StartCoroutine(CancelBossAppear());
    }

    IEnumerator CancelBossAppear()
    {
        // Counts down in scaled time, then hides the banner.
        while (m_bossTipTime > 0)
        {
            m_bossTipTime -= Time.deltaTime;
            yield return 0;
        }
        m_bossAppear.SetActive(false);
    }

    private void ShowDistance(int distance)
    {
        // Shows "reached N meters" with N the milestone, for example 2000, slid in by a 1 s tween
        // whose offsets depend on AppName.
        StopCoroutine("CancelShowDistance");
        m_isShow = true;
        m_distanceTipTime = 2;

        GameObject number = GetGameObjectByName("DistanceLabel");
        UILabel distanceLabel = number.GetComponent<UILabel>();
        distanceLabel.text = "到达{0}米！";
		distanceLabel.text = string.Format(distanceLabel.text, distance);
        TweenPosition tp = m_DistanceTip.GetComponent<TweenPosition>();
        tp.duration = 1;
        
        string gameName = SimpleFramework.AppConst.AppName;
        if (gameName == "happyrun")
        {
            tp.from = new Vector3(0, 60, 0);
            tp.to = new Vector3(0, -60, 0);
        }
        else if (gameName == "doulong")
        {
            tp.from = new Vector3(0, 90, 0);
            tp.to = new Vector3(0, -90, 0);
        }
        
        tp.enabled = true;
        // Started by name, so the StopCoroutine call above can cancel an earlier one.
        StartCoroutine("CancelShowDistance");
    }

    IEnumerator CancelShowDistance()
    {
        // After 2 s the tip slides out.
        while (m_distanceTipTime > 0)
        {
            m_distanceTipTime -= Time.deltaTime;
            yield return 0;
        }
        HideDistanceTip();
    }

    void HideDistanceTip()
    {
        // Clearing m_isShow lets the next milestone show; the tween runs the slide-in in reverse.
        m_isShow = false;
        TweenPosition tp = m_DistanceTip.GetComponent<TweenPosition>();
        tp.duration = 1;
        string gameName = SimpleFramework.AppConst.AppName;
        if (gameName == "happyrun")
        {
            tp.from = new Vector3(0, -60, 0);
            tp.to = new Vector3(0, 60, 0);
        }
        else if (gameName == "doulong")
        {
            tp.from = new Vector3(0, -90, 0);
            tp.to = new Vector3(0, 90, 0);
        }

        tp.enabled = true;
    }

    IEnumerator CheckWinTime()
    {
        // Waits 3 s of scaled time for the turn-around, then locks touch and opens the win screen.
        float time = 3.0f;
        while (time > 0)
        {
            time -= Time.deltaTime;
           
            yield return 0;
        }
        player.SetTouchEnabled(false);
        UIController.pushUI("settlement/ui_SettlementWin");
        yield return 0;
    }

    private void BossDie(int id, int level, int score)
    {
        // Records the kill for the boss list and counts it toward the boss-count mission.
        GameAttribute.gameAttribute.BossNum += 1;
        BossData data;
        data.id = id;
        data.level = level;

        m_KillBossId.Add(data);


        // Boss score gets the combo bonus: 400 at +40% adds 560.
        GameAttribute.gameAttribute.OtherScore += (int)(score * (1 + m_scoreAdd));
    }

    public void PauseTime()
    {
        // Each step scales the digit 1.3× over 1 s and names the next step as its oncomplete,
        // ending in PauseTimeOver.
        m_pauseTimeNode.SetActive(true);
        Vector3 scale = new Vector3(1.3f, 1.3f, 0);
        iTween.ScaleBy(m_pauseTimeNode, iTween.Hash("scale", scale, "time", 1, "oncomplete", "PauseTime2"));
    }

    private void PauseTime2()
    {
        UISprite picture = m_pauseTimeNode.GetComponent<UISprite>();
        picture.spriteName = "battle_num2";
        Vector3 scale = new Vector3(1.3f, 1.3f, 0);
        iTween.ScaleBy(m_pauseTimeNode, iTween.Hash("scale", scale, "time", 1, "oncomplete", "PauseTime1"));
    }

    private void PauseTime1()
    {
        UISprite picture = m_pauseTimeNode.GetComponent<UISprite>();
        picture.spriteName = "battle_num1";
        Vector3 scale = new Vector3(1.3f, 1.3f, 0);
        iTween.ScaleBy(m_pauseTimeNode, iTween.Hash("scale", scale, "time", 1, "oncomplete", "PauseTimeOver"));
    }

    private void PauseTimeOver()
    {
        // Ends the pause: camera fly-off, grade speed, running, normal time, and touch, attacks
        // and skills re-enabled.
        CameraFollow.instance.isFly = false;
        SetMoveSpeed();
        player.Run();
        m_pauseTimeNode.SetActive(false);
        Time.timeScale = 1;
        m_isGamePaused = false;
        m_isPause = false;
        // Puts the digit back to 3 for the next pause.
        m_state = 3;
        SetPauseNum(m_state);
        player.SetTouchEnabled(true);
        SetAttackEnable(true);
        SetCastSkillEnable(true);
    }

    private float m_CountDownCD = 0;
    private void PlayCountDown()
    {
        // Steps by a fixed 0.04 per Update call instead of Time.deltaTime, which is 0 when
        // Time.timeScale is 0, so the countdown still advances while time is frozen. Each digit
        // lasts about 26 calls.
        if (m_CountDownCD < 1.0f)
        {
            m_CountDownCD += 0.04f;
        }
        else
        {
            m_CountDownCD = 0;
            m_state--;

        }
        // The digit shown follows m_state, and reaching 0 resumes play.
        if (m_state == 2)
        {
            SetPauseNum(2);

        }
        else if (m_state == 1)
        {
            SetPauseNum(1);

        }
        else if (m_state == 0)
        {
            PauseTimeOver();

        }
    }

    private void SetPauseNum(int num)
    {
        // The sprite name prefix depends on AppName: digit 2 becomes "battle_num2" or "battle_2".
        string gameName = SimpleFramework.AppConst.AppName;
        UISprite picture = m_pauseTimeNode.GetComponent<UISprite>();
        if (gameName == "happyrun")
        {
            string path = "battle_num" + num;
            picture.spriteName = path;
        }
        else if (gameName == "doulong")
        {
            string path = "battle_" + num;
            picture.spriteName = path;
        }
        
    }

    public void SetIsPause(bool pause)
    {
        // Entry point for the resume countdown: shows the digit, blocks touch, and lets Update
        // drive PlayCountDown.
        m_isPause = pause;
        m_pauseTimeNode.SetActive(true);
        player.SetTouchEnabled(false);
    }

    public void CleanBossList()
    {
        // Empties the shared boss list in place.
        m_KillBossId.Clear();
    }

    public List<BossData> GetBossList()
    {
        // Returns the list itself, so callers see later additions and their own changes.
        return m_KillBossId;
    }

    private void UpdateStage(int index, int count)
    {
        // Progress is index over count + 2: index 3 of 4 gives 3/6 = 0.5.
        float progress = (float)index / (count+2);

        StartCoroutine(UpdateDistance(progress));
    }

    IEnumerator UpdateDistance(float num)
    {
        // The slider only ever rises here; a target below its current value does nothing.
        while (stageDistanceSlider.value < num)
        {
            // Full-bar targets fill at 0.004 per frame and others at 0.002; going from 0.2 to 0.5
            // takes about 150 frames.
            if (num == 1)
            {
                stageDistanceSlider.value += 0.004f;
            }
            else
            {
                stageDistanceSlider.value += 0.002f;
            }
            yield return 0;
        }
        yield return 0;
    }

    /// <summary>
    /// 获得奖杯，计算距离
    /// </summary>
    private void MoveDistanceBox()
    {
        // The distance box slides to the center and grows to full scale over 0.4 s.
        iTween.MoveTo(m_distanceBox,iTween.Hash("x",0,"y",0,"easetype",iTween.EaseType.linear,"time",0.4f));
        iTween.ScaleTo(m_distanceBox, iTween.Hash("x", 1, "y", 1, "easetype", iTween.EaseType.linear, "time", 0.4f));
        // Opens after the 0.4 s tween has finished.
        Invoke("OpenTrophyBox", 0.5f);
    }

    void OpenTrophyBox()
    {
        // Swaps the distance box for the trophy box.
        m_distanceBox.SetActive(false);
        m_trophyBox.SetActive(true);
        PlaySaveTrophyEffect();
        // The coin count is banked 0.2 s later.
        Invoke("SetTrophy",0.2f);
    }

    void PlaySaveTrophyEffect()
    {
        string path = "Prefabs/effect/SetmentGlod";
        UnityEngine.Object prefab = AssetsManager.Load(path);

        // The effect is skipped if the prefab fails to load.
        if (prefab)
        {
            GameObject effect = (GameObject)Instantiate(prefab);
            effect.transform.parent = transform.FindChild("Anchor_Center");
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = new Vector3(1, 1, 1);

        }
        
    }

    private void InitTrophyNode()
    {
        // Both trophy panels start hidden.
        m_trophyBox = GetGameObjectByName("TrophyBox");
        m_trophyBox.SetActive(false);
        m_saveTrophyNode = GetGameObjectByName("SaveTrophyNode");
        m_saveTrophyNode.SetActive(false);

        m_distanceBox = GetGameObjectByName("StageBox");
        // Saved for ResetDistance and HideTrophyNode.
        m_distanceBoxPos = m_distanceBox.transform.localPosition;
    }

    /// <summary>
    /// 保存金币，设置距离为0
    /// </summary>
    private void SetTrophy()
    {
        // The panel is activated before "TrophyNum" is searched for, since inactive objects are
        // not found.
        m_saveTrophyNode.SetActive(true);

        GameObject trophyNum = GetGameObjectByName("TrophyNum");
        UILabel trophyLabel = trophyNum.GetComponent<UILabel>();
        trophyLabel.text = m_coin.ToString();

        // Banks this run's coins in the saved profile and in GameAttribute.Coin.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", m_coin);
        GameAttribute.gameAttribute.Coin += m_coin;

        int stageType = Util.Int(m_stage["Type"]);
        if (stageType == 1)
        {
        }

        // Run coins start again from 0, while m_missionCoin keeps counting.
        m_coin = 0;
        m_coinLabel.text = m_coin.ToString();

        // The panels hide after m_trophyTime.
        StartCoroutine(CancelTrophy());
    }

    private IEnumerator CancelTrophy()
    {
        // Counts down 1 s of scaled time, then hides the panels and resets the box.
        while (m_trophyTime > 0)
        {
            m_trophyTime -= Time.deltaTime;
            yield return 0;
        }
        m_trophyBox.SetActive(false);
        m_saveTrophyNode.SetActive(false);

        ResetDistance();

        // Restored so the next save shows for 1 s again.
        m_trophyTime = 1;
        yield return 0;
    }

    private void ResetDistance()
    {
        // The box returns to its saved place.
        m_distanceBox.SetActive(true);
        m_distanceBox.transform.localPosition = m_distanceBoxPos;
        // Back to 0.4 scale, which MoveDistanceBox grows to 1 on the next save.
        m_distanceBox.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        stageDistanceSlider.value = 0;
    }

    private void PlaySound(int id)
    {
        //这个技能复用之前的音效
        if (id == 20050)
        {
            id = 20010;
        }
        // For example, skill 20030 plays "fight_skill20030".
        string skillId = "fight_skill" + id.ToString();
        SoundManager.Instance.PlayEffect(skillId);
    }

    private void SetItemNum(int index)
    {
        // Index 1 to 4 selects the HP, sprint, shield or super-bomb count label; other values
        // change nothing.
        switch (index)
        {
            case 1:
                GameObject ItemHpNum = GetGameObjectByName("HPNum");
                UILabel itemHp = ItemHpNum.GetComponent<UILabel>();
                itemHp.text = m_HPNum.ToString();
                break;

            case 2:
                GameObject ItemSprint = GetGameObjectByName("SprintNum");
                UILabel itemSprintNum = ItemSprint.GetComponent<UILabel>();
                itemSprintNum.text = m_SprintNum.ToString();
                break;

            case 3:
                GameObject ItemShield = GetGameObjectByName("ShieldNum");
                UILabel itemShieldNum = ItemShield.GetComponent<UILabel>();
                itemShieldNum.text = m_ShieldNum.ToString();
                break;

            case 4:
                GameObject ItemSuperBomb = GetGameObjectByName("SuperBombNum");
                UILabel itemSuperBombNum = ItemSuperBomb.GetComponent<UILabel>();
                itemSuperBombNum.text = m_SuperBombNum.ToString();
                break;
            default:
                break;
        }
    }

	private void InitAttackCDTime()
	{
        // Base attack interval from the profile role's "atkrate".
        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int curRoleId = Util.Int(localInfo["m_CurRoleId"]);
        LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", curRoleId)[0];
		float value = Util.Float(role["atkrate"]);
		m_attackCDTime = value;
		
		int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70032)[0]);
		if (itemCount > 0)
		{
			LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70032)[0];
			int item_value = Util.Int(item["value"]);
			// Each owned item 70032 cuts the interval by its value in percent: rate 1.0, value 10
			// and 3 owned give 1.0 × (1 - 0.3) = 0.7.
			m_attackCDTime = m_attackCDTime * (1 - (item_value / 100f * itemCount));
			// Large counts would make it negative, so it is floored at 0.
			if (m_attackCDTime < 0)
			{
				m_attackCDTime = 0;
			}
		}
	}

	/// <summary>
	/// 检查是否关卡攻击失效
	/// </summary>
	public void CheckAndOpenAttack()
	{
		// Pattern 1 stages turn attacks and skills off; any other pattern turns attacks on.
		int pattern = Util.Int(m_stage["Pattern"]);
		if (pattern == 1)
		{
			SetAttackEnable(false);
            SetCastSkillEnable(false);
		}
		else
		{
			SetAttackEnable(true);
		}
	}

    public void SetAttackEnable(bool enable)
    {
		// Enabling is refused in Pattern 1 stages and reloads the interval; disabling also parks
		// the interval at 100000 s.
		if (enable)
		{
			//检查是不是解锁
			int pattern = Util.Int(m_stage["Pattern"]);
			if (pattern != 1)
			{
				m_enableattack = enable;
				InitAttackCDTime();
			}
		}
		else
		{
			m_enableattack = enable;
			m_attackCDTime = 100000;
		}
    }

    public void SetCastSkillEnable(bool enable)
    {
        // In Pattern 1 stages the flag is left as it was, false from Start.
        int pattern = Util.Int(m_stage["Pattern"]);
        if (pattern != 1)
        {
            m_enableCastSkill = enable;
        }
    }

    public void Attack()
    {
        // No attacks between game over and revival.
        if (m_isLost)
        {
            return;
        }
		if (m_enableattack)
		{
            player.AnimationStateChange();
            player.animationManager.animationState = player.animationManager.Attack;
            SoundManager.Instance.PlayEffect("attack");
            int imageId = Util.Int(m_role["image"]);
			player.Attack(imageId, false);

			// One attack per cooldown; CheckAttackCD turns attacks back on.
			m_enableattack = false;
			StartCoroutine("CheckAttackCD");
			player.SetAttackProgressVisible(true);
		}
        
    }

	public void StopAttackCD()
	{
		// Stops the cooldown by name; attacks stay off until something enables them again.
		StopCoroutine("CheckAttackCD");
	}

    IEnumerator CheckAttackCD()
    {
		// Counts a copy of the interval down while reporting progress to the player.
		float time = m_attackCDTime;
		while (time > 0)
		{
			time -= Time.deltaTime;
			// Progress is the elapsed share: 0.35 s left of 0.7 s gives 0.5.
			player.SetAttackProgress((m_attackCDTime - time) / m_attackCDTime);
			yield return 0;
		}
		m_enableattack = true;
		player.SetAttackProgressVisible(false);
        yield return 0;
    }

    public void OnScaleOver()
    {
        // Second half of the combo pop, shrinking the label back to 1 after the 0.2 s grow.
        iTween.ScaleTo(m_comboNumLabel, iTween.Hash("x", 1, "y", 1, "time", 0.2f));
    }

    private void SetComboNum(int num)
    {

        // The combo label appears only from 2 kills upward.
        if (num >= 2)
        {
            UILabel comboNum = m_comboNumLabel.GetComponent<UILabel>();
            comboNum.text = "连击x" + num;
            m_comboNumLabel.SetActive(true);

            // Grows to 2× in 0.2 s, then OnScaleOver shrinks it back.
            iTween.ScaleTo(m_comboNumLabel, iTween.Hash("x", 2, "y", 2, "time", 0.2f));

            Invoke("OnScaleOver", 0.2f);

            SetComboLabelColor(num);

        }
        else
        {
            m_comboNumLabel.SetActive(false);
        }

        // The bonus steps at 5, 10, 20, 30, 40 and 50 kills to 0.2, 0.4, 0.6, 0.8, 1.0 and 1.5; a
        // combo of 23 gives 0.6, shown as +60%.
        if (num >= 50)
        {
            m_scoreAdd = 1.5f;
        }
        else if (num >= 40)
        {
            m_scoreAdd = 1.0f;
        }
        else if(num >= 30)
        {
            m_scoreAdd = 0.8f;
        }
        else if (num >= 20)
        {
            m_scoreAdd = 0.6f;
        }
        else if (num >= 10)
        {
            m_scoreAdd = 0.4f;
        }
        else if (num >= 5)
        {
            m_scoreAdd = 0.2f;
        }
        else
        {
            m_scoreAdd = 0;
        }

        // The label follows the new bonus.
        SetScoreAdd();
        //成就
        SetAchievement(num);
    }

    private void SetComboLabelColor(int num)
    {
        UILabel comboNum = m_comboNumLabel.GetComponent<UILabel>();
        // Color tiers use the same thresholds as the score bonus.
        if (num >= 50)
        {
            comboNum.color = new Color(255.0f / 255.0f, 234.0f / 255.0f, 226.0f / 255.0f);
            comboNum.effectColor = new Color(255.0f / 255.0f, 34.0f / 255.0f, 11.0f / 255.0f);
           
        }
        else if (num >= 40)
        {
            comboNum.color = new Color(255.0f / 255.0f, 237.0f / 255.0f, 247.0f / 255.0f);
            comboNum.effectColor = new Color(249.0f / 255.0f, 0, 199.0f / 255.0f);
        }
        else if (num >= 30)
        {
            comboNum.color = new Color(195.0f / 255.0f, 239.0f / 255.0f, 254.0f / 255.0f);
            comboNum.effectColor = new Color(8.0f / 255.0f, 73.0f / 255.0f, 240.0f / 255.0f);

        }
        else if (num >= 20)
        {
            comboNum.color = new Color(195.0f / 255.0f, 239.0f / 255.0f, 254.0f / 255.0f);
            comboNum.effectColor = new Color(8.0f / 255.0f, 73.0f / 255.0f, 240.0f / 255.0f);
        }
        else if (num >= 10)
        {
            comboNum.color = new Color(73.0f / 255.0f, 253.0f / 255.0f, 1, 1);
            comboNum.effectColor = new Color(3.0f / 255.0f, 93.0f / 255.0f, 112.0f / 255.0f);

        }
        else if (num >= 5)
        {
            comboNum.color = new Color(137.0f / 255.0f, 1, 53.0f / 255.0f);
            comboNum.effectColor = new Color(4.0f / 255.0f, 109.0f / 255.0f, 53.0f / 255.0f);
        }
        else
        {
            comboNum.color = new Color(252.0f / 255.0f, 244.0f / 255.0f, 208.0f / 255.0f);
            comboNum.effectColor = new Color(216.0f / 255.0f, 108.0f / 255.0f, 28.0f / 255.0f); 
        }

    }

    private void SetAchievement(int num)
    {
        UILabel achievementLabel = m_achievement.GetComponent<UILabel>();
        // The outline style is set on every call, including calls that change nothing else.
        achievementLabel.effectStyle = UILabel.Effect.Outline;
        // Only exact counts match, so the praise shows on the kill that reaches a tier, and
        // CancelCombo hides it when the combo lapses.
        switch (num)
        {
            case 5:
                m_achievement.SetActive(true);
                achievementLabel.text = "不错哦！";
                achievementLabel.color = new Color(137.0f / 255.0f, 1, 53.0f / 255.0f);
                achievementLabel.effectColor = new Color(4.0f / 255.0f, 109.0f / 255.0f, 53.0f / 255.0f);
                break;
            case 10:
                m_achievement.SetActive(true);
                achievementLabel.text = "很好！";
                achievementLabel.color = new Color(3.0f / 255.0f, 253.0f / 255.0f, 1);
                achievementLabel.effectColor = new Color(3.0f / 255.0f, 93.0f / 255.0f, 112.0f / 255.0f);
                break;
            case 20:
                m_achievement.SetActive(true);
                achievementLabel.text = "厉害！";
                achievementLabel.color = new Color(195.0f / 255.0f, 239.0f / 255.0f, 254.0f / 255.0f);
                achievementLabel.effectColor = new Color(8.0f / 255.0f, 73.0f / 255.0f, 240.0f / 255.0f);
                break;
            case 30:
                m_achievement.SetActive(true);
                achievementLabel.text = "太夸张了！";
                achievementLabel.color = new Color(250.0f / 255.0f, 227.0f / 255.0f, 1);
                achievementLabel.effectColor = new Color(188.0f / 255.0f, 9.0f / 255.0f, 220.0f / 255.0f);
                break;
            case 40:
                m_achievement.SetActive(true);
                achievementLabel.text = "难以置信！";
                achievementLabel.color = new Color(1,237.0f/255.0f, 247.0f / 255.0f);
                achievementLabel.effectColor = new Color(249.0f / 255.0f, 0, 199.0f / 255.0f);
                break;
            case 50:
                m_achievement.SetActive(true);
                achievementLabel.text = "天下无敌！";
                achievementLabel.color = new Color(1,234.0f / 255.0f, 226.0f / 255.0f);
                achievementLabel.effectColor = new Color(255.0f / 255.0f, 34.0f / 255.0f, 11.0f / 255.0f);
                break;
            default:
                break;
        }
    }

    private void SetScoreAdd()
    {
        // Turns the bonus into a whole percent: 0.6 becomes 60.
        int percent = (int)(m_scoreAdd * 100);
        if (percent > 0)
        {
            m_scoreAddLabel.SetActive(true);


            UILabel scoreAddLabel = m_scoreAddLabel.GetComponent<UILabel>();
            scoreAddLabel.effectStyle = UILabel.Effect.Outline;
            scoreAddLabel.text = "+" + percent + "%";
            // Each tier percent has its own colors.
            switch (percent)
            {
                case 20:
                    scoreAddLabel.color = new Color(137.0f / 255.0f, 1, 53.0f / 255.0f);
                    scoreAddLabel.effectColor = new Color(4.0f / 255.0f, 109.0f / 255.0f, 53.0f / 255.0f);
                    break;
                case 40:
                    scoreAddLabel.color = new Color(73.0f / 255.0f, 253.0f / 255.0f, 1);
                    scoreAddLabel.effectColor = new Color(3.0f / 255.0f, 93.0f / 255.0f, 112.0f / 255.0f);
                    break;
                case 60:
                    scoreAddLabel.color = new Color(195.0f / 255.0f, 239.0f / 255.0f, 254.0f / 255.0f);
                    scoreAddLabel.effectColor = new Color(8.0f / 255.0f, 73.0f / 255.0f, 240.0f / 255.0f);
                    break;
                case 80:
                    scoreAddLabel.color = new Color(250.0f / 255.0f, 227.0f / 255.0f, 1);
                    scoreAddLabel.effectColor = new Color(188.0f / 255.0f, 9.0f / 255.0f, 220.0f / 255.0f);
                    break;
                case 100:
                    scoreAddLabel.color = new Color(1, 237.0f / 255.0f, 247.0f / 255.0f);
                    scoreAddLabel.effectColor = new Color(249.0f / 255.0f, 0, 199.0f / 255.0f);
                    break;
                case 150:
                    scoreAddLabel.color = new Color(1, 234.0f / 255.0f, 226.0f / 255.0f);
                    scoreAddLabel.effectColor = new Color(255.0f / 255.0f, 34.0f / 255.0f, 11.0f / 255.0f);
                    break;
                default:
                    // A percent outside the tier list hides the label.
                    m_scoreAddLabel.SetActive(false);
                    break;
            }
        }

        
    }

    private void AddScore(int level)
    {
        // Adds 50 per level with the combo factor: level 3 at +20% gives 180.
        GameAttribute.gameAttribute.OtherScore += (int)(level * 50 * (1 + m_scoreAdd));
    }

    /// <summary>
    /// Any kill within 3 s of the previous one extends the combo. The timer restarts at 3 s each
    /// time, and the combo multiplier applies to this kill's score. For example, score 100 at a +40%
    /// bonus adds 140 to OtherScore.
    /// </summary>
    private void KillMonster(int score,bool SpecificMonster = false)
    {

        // A running combo is extended and its timer restarted; otherwise a new streak starts at 1.
        if (m_isCombo)
        {
            StopCoroutine("CancelCombo");
            m_comboNum++;
            SetComboNum(m_comboNum);
            m_comboTime = 3;
            StartCoroutine("CancelCombo");
        }
        else
        {
            // A new streak hides the bonus label; the bonus was already reset to 0 when the last
            // combo lapsed.
            m_isCombo = true;
            m_comboNum = 1;
            m_comboTime = 3;
            m_scoreAddLabel.SetActive(false);
            StartCoroutine("CancelCombo");
        }

        // Keeps the best streak for the combo-count mission.
        if (m_MaxComboNum < m_comboNum)
        {
            m_MaxComboNum = m_comboNum;
        }

        if (SpecificMonster)
        {
            GameAttribute.gameAttribute.KillSpecificMonsterNum++;
        }

        GameAttribute.gameAttribute.MonsterNum++;
        GameAttribute.gameAttribute.OtherScore += (int)(score * (1 + m_scoreAdd));
    }

    IEnumerator CancelCombo()
    {
        // Counts the 3 s combo window down in scaled time.
        while (m_comboTime > 0)
        {
            m_comboTime -= 1 * Time.deltaTime;
            yield return 0;
        }
        m_isCombo = false;
        m_achievement.SetActive(false);

        // Ending the combo hides the label and resets the bonus to 0.
        SetComboNum(0);
        
        yield return 0;
    }

    public void AttackBossWeakness(GameObject boss)
    {
        // Uses the skill-1 cooldown and casts at once with a sound; m_enableCastSkill is not
        // checked here.
        if (m_skill1IsReady)
        {
            m_skill1IsReady = false;
            m_skill1LeftCD = m_skill1CDTime;

            int charactertype = Util.Int(m_role["Type"]);
            int skill1Id = Util.Int(m_role["skill_1"]);
            player.CastSkill(charactertype, skill1Id, false);
            PlaySound(skill1Id);
        }
    }

    private void StageWin()
    {
        // Saves the totals, stops the player's update coroutine and speed, turns the player
        // around, then waits 3 s for the win screen.
        SetData();
        player.StopCoroutine("UpdateAction");
        GameAttribute.gameAttribute.moveSpeed = 0;
        player.TurnBack();
        StartCoroutine(CheckWinTime());
    }

    public int GetStarNum()
    {
        // Stars equal the number of completed stage missions, 0 to 3.
        return m_missionComplete;
    }

    public int GetCompleteNum()
    {
        return m_missionComplete;
    }

    public float GetScoreAdd()
    {
        return m_scoreAdd;
    }

    public int GetComboNum()
    {
        return m_comboNum;
    }

    private void PlayerSmoke()
    {

        // The smoke is spawned at the prefab's own position, not attached to the player.
        UnityEngine.Object prefab = AssetsManager.Load("Prefabs/effect/smoke");
        GameObject smoke = (GameObject)Instantiate(prefab);

    }

    IEnumerator ScaleCoinForBig()
    {
       
        // Grows the coin icon 0.06 per frame until its x scale reaches 1.5, about nine frames from
        // 1, then starts the shrink.
        m_isCoinIconBig = true;
        Vector3 scale = new Vector3(2, 2, 1);
        while (m_CoinIcon.transform.localScale.x < 1.5f)
        {
            m_CoinIcon.transform.localScale += new Vector3(0.06f, 0.06f, 0);
            yield return 0;
        }
        // Clearing the flag before the shrink starts lets AddCoin stop the right phase.
        m_isCoinIconBig = false;
        StartCoroutine("ResetCoinScale");
        yield return 0;
    }

    IEnumerator ResetCoinScale()
    {
        // Shrinks 0.06 per frame until the x scale is 1 or less, about nine frames.
        m_isCoinIconSmall = true;
        Vector3 scale = new Vector3(1, 1, 1);
        while (m_CoinIcon.transform.localScale.x >1)
        {
            m_CoinIcon.transform.localScale -= new Vector3(0.06f, 0.06f,0);
            yield return 0;
        }
        m_isCoinIconSmall = false;
        yield return 0;
    }

    public int GetCoinNum()
    {
        return m_coin;
    }
    public int GetDiamondNum()
    {
        return m_diamond;
    }

    private void Teach()
    {

        //冲刺教学
        if (player.transform.position.z > 20)
        {
            // Tutorial script keyed to the player's z position: each step fires inside a window
            // about 2 units wide and returns early. Steps with isStartCor fire once per window,
            // and the first frame outside every window clears that latch.
            if (player.transform.position.z <= 22)
            {
                // Inside a window the latch blocks repeats while the early return keeps it set.
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(0);
                    Invoke("HideTipNode", 1);
                }
                return;
            }
        }

        //测试转身
        if (player.transform.position.z >= 62)
        {
            if (player.transform.position.z <= 64)
            {
                if (!isStartCor)
                {
                    m_TeachNode.SetActive(true);
                    isStartCor = true;
                    // Slow motion at 0.1 scale, then SetTimeScale freezes time; Invoke runs on
                    // scaled time, so the 0.1 s delay lasts about 1 real second.
                    Time.timeScale = 0.1f;
                    Invoke("SetTimeScale", 0.1f);
                    // The input coroutines keep running at timeScale 0 because yield return 0
                    // resumes every frame; they restore time after the swipe.
                    StartCoroutine("TurnLeft");
                }
                return;
            }
        }

        //测试变道
        if (player.transform.position.z >= 82)
        {
            if (player.transform.position.z <= 84)
            {
                if (!isStartCor)
                {
                    m_TeachNode.SetActive(true);
                    SetTeachNode(TouchDirection.Right);
                    Time.timeScale = 0.1f;
                    Invoke("SetTimeScale", 0.1f);
                    isStartCor = true;
                    StartCoroutine("TurnRight");
                }
                return;
            }
        }

        //滚地
        if (player.transform.position.z >= 112)
        {
            if (player.transform.position.z <= 114)
            {
                if (!isStartCor)
                {
                    m_TeachNode.SetActive(true);
                    SetTeachNode(TouchDirection.Down);
                    Time.timeScale = 0.1f;
                    Invoke("SetTimeScale", 0.1f);
                    isStartCor = true;
                    StartCoroutine("Roll");
                }
                return;
            }
        }

        //跳跃
        if (player.transform.position.z >= 142)
        {
            if (player.transform.position.z <= 144)
            {
                if (!isStartCor)
                {
                    m_TeachNode.SetActive(true);
                    SetTeachNode(TouchDirection.Up);
                    // The jump step freezes time at once, with no slow-motion phase.
                    Time.timeScale = 0.0f;
                    isStartCor = true;
                    StartCoroutine("Jump");
                }
                return;
            }
        }

        //准备攻击
        if (player.transform.position.z >= 157)
        {
            if (player.transform.position.z < 159)
            {
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(1);
                    Invoke("HideTipNode", 1);
                }
                return;
            }
        }

        //进入攻击
        if (player.transform.position.z >= 177)
        {
            if (player.transform.position.z < 179)
            {
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(2);
                    Invoke("HideTipNode", 1);
                }
                return;
            }
        }

        //攻击
        if (player.transform.position.z >= 199)
        {
            if (player.transform.position.z < 201)
            {
                if (!isStartCor)
                {
                    m_TeachAttackNode.SetActive(true);
                    SetAttackNode(TeachState.Attack);
                    Time.timeScale = 0.1f;
                    Invoke("SetTimeScale", 0.1f);
                    isStartCor = true;
                    StartCoroutine("TeachAttack");
                }
                return;
            }
        }

        //攻击结束
        if (player.transform.position.z >= 212)
        {
            if (player.transform.position.z < 214)
            {
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(3);
                    Invoke("HideTipNode", 1);
                }
                return;
            }
        }

        //释放技能
        if (player.transform.position.z >= 239)
        {
            if (player.transform.position.z < 241)
            {
                if (!isStartCor)
                {
                    m_TeachAttackNode.SetActive(true);
                    SetAttackNode(TeachState.CastSkill);
                    Time.timeScale = 0.1f;
                    Invoke("SetTimeScale", 0.1f);
                    SetCastSkillEnable(true);
                    isStartCor = true;
                    StartCoroutine("TeachSkill");
                }
                return;
            }
        }

        //释放技能结束
        if (player.transform.position.z >= 254)
        {
            if (player.transform.position.z < 256)
            {
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(4);
                    Invoke("HideTipNode", 1);
                }
                return;
            }
        }

        //进入变身关
        if (player.transform.position.z >= 284)
        {
            if (player.transform.position.z < 286)
            {
                // Uses its own one-shot flag instead of isStartCor, so the transformation happens
                // once per run.
                if (teachChangePending)
                {
                    teachChangePending = false;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(5);
                    // Stops forward movement and shows idle while the tips play.
                    GameAttribute.gameAttribute.moveSpeed = 0;

                    player.animationManager.animationState = player.animationManager.Idle;

                    // Timed chain: hide tip at 1 s, show the transform tip at 1.5 s, swap the role
                    // at 2.5 s.
                    Invoke("HideTipNode", 1);
                    Invoke("ShowTip", 1.5f);
                    Invoke("Change", 2.5f);
                }
                return;
            }
        }

        //进入二段跳
        if (player.transform.position.z > 349)
        {
            if (player.transform.position.z < 351)
            {
                if (!isStartCor)
                {
                    m_TeachNode.SetActive(true);
                    SetTeachNode(TouchDirection.DoubleJump);
                    // Freezes time until the double-jump swipe.
                    Time.timeScale = 0;
                    isStartCor = true;
                    StartCoroutine("DoubleJump");
                }
                return;
            }
        }

        //进入机甲继续跳跃的教学
        if (player.transform.position.z > 359)
        {
            if (player.transform.position.z <361)
            {
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(8);
                    Invoke("HideTipNode", 1);
                    Invoke("ShowTip2", 1.5f);
                }
                return;
            }
        }

        //防御弹跳
        if (player.transform.position.z > 379)
        {
            if (player.transform.position.z < 381)
            {
                if (!isStartCor)
                {
                    isStartCor = true;
                    m_TeachTipNode.SetActive(true);
                    SetTeachTipNode(10);
                    Invoke("HideTipNode", 1);
                }
                return;
            }
        }
        // Reached only outside every window, which re-arms the latch for the next window.
        isStartCor = false;

    }

    /// <summary>
    /// 基地的二段跳
    /// </summary>
    /// <returns></returns>
    private IEnumerator DoubleJump()
    {

        // Polls swipes every frame while time is frozen and leaves on an upward swipe.
        bool loop = true;
        while (loop)
        {
            DirectionAngleInput();

            if (touchDirection == TouchDirection.Up)
            {
                Time.timeScale = 1;
                player.animationManager.animationState = player.animationManager.Jump;
                // Lifts the player for the second jump prompt.
                StartCoroutine("JijiaJump");
                m_TeachNode.SetActive(false);
                loop = false;
            }

            yield return 0;
        }
        // Clears the swipe so the next prompt starts fresh.
        touchDirection = TouchDirection.NULL;
        yield return 0;


    }

    private IEnumerator JijiaJump()
    {
        // Turns gravity and forward speed off, then raises the player 0.1 per frame until y
        // reaches 3.
        player.gravity = 0;
        GameAttribute.gameAttribute.moveSpeed = 0;
        Vector3 pos = new Vector3(player.transform.position.x,3,player.transform.position.z);
        
        while (player.transform.position.y < 3)
        {
            player.transform.position += new Vector3(0, 0.1f, 0);
            yield return 0;
        }
        // Freezes at the top and prompts for the next jump.
        Time.timeScale = 0;
        m_TeachNode.SetActive(true);
        SetTeachNode(TouchDirection.ContineJump);
        StartCoroutine("JijiaJumpDouble");

        yield return 0;
    }

    private IEnumerator JijiaJumpDouble()
    {

        // Waits for another upward swipe while time is frozen.
        bool loop = true;
        while (loop)
        {
            DirectionAngleInput();

            if (touchDirection == TouchDirection.Up)
            {
                Time.timeScale = 1;
                // Makes Jump call JumpSecond.
                doubleJump = true;
                // StartCoroutine runs Jump at once up to its first yield, in this same frame.
                StartCoroutine("Jump");
                m_TeachNode.SetActive(false);
                loop = false;
            }
            
            yield return 0;
        }
        touchDirection = TouchDirection.NULL;
        yield return 0;

    }

    private void Change()
    {
        // Freezes monsters through a notification and starts the effect sequence before the old
        // player is destroyed.
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_PauseAllMonster");
        // The coroutine runs up to its first wait right away, so PlayChangeBackEffect reads the
        // old player's position here.
        StartCoroutine("PlayerChangeEffect");

        playerControl.WorldDirection curdirection = playerControl.instance.curDirection;
        Vector3 currentpos = playerControl.instance.transform.position;
        GameObject oldPlayer = GameObject.Find("Player");
        // Destroy takes effect at the end of the frame, after the swap below.
        Destroy(oldPlayer.gameObject);
        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");

        string gameName = SimpleFramework.AppConst.AppName;

        if (gameName == "happyrun")
        {
            // The tutorial's replacement role id depends on AppName and is recorded so ResetSkill
            // picks up the same role.
            GameAttribute.gameAttribute.TeachRoleId = 10110;
            m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", 10110)[0];
            
        }
        else if (gameName == "doulong")
        {
            GameAttribute.gameAttribute.TeachRoleId = 10150;
            m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", 10150)[0];
        }
        

        int roleImageId = Util.Int(m_role["image"]);
        string path="Prefabs/player/player_"+roleImageId;
        UnityEngine.Object prefab = AssetsManager.Load(path);
        // The new player is named "Player" so later name lookups find it.
        GameObject newPlayer = (GameObject)Instantiate(prefab);
        newPlayer.name = "Player";

        // The camera follows the new player, and `player` now refers to it.
        CameraFollow.instance.target = newPlayer.transform;
        player = newPlayer.GetComponent<playerControl>();

        // Reloads skill icons and cooldowns for the new role.
        ResetSkill();
        GameAttribute.gameAttribute.MaxRoleHp = Util.Int(m_role["HP"]);
        int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70033)[0]);
        if (itemCount > 0)
        {
            LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70033)[0];
            int item_value = Util.Int(item["value"]);
            // Max HP grows by item 70033's value in percent per unit owned: 400 HP, value 5 and 2
            // owned give 440.
            GameAttribute.gameAttribute.MaxRoleHp = (int)(GameAttribute.gameAttribute.MaxRoleHp * (1 + item_value / 100f * itemCount));
        }

        // The new role starts at full HP.
        GameAttribute.gameAttribute.CurRoleHP = GameAttribute.gameAttribute.MaxRoleHp;
        UpdateHp();

        // The old direction and position are stored so the new player can continue from them.
        GameAttribute.gameAttribute.isChangePlayer = true;
        GameAttribute.gameAttribute.direction = curdirection;
        GameAttribute.gameAttribute.position = currentpos;
    }

    private void AfterChange()
    {
        // Freezes time and waits for a skill press through TeachSkill.
        Time.timeScale = 0;
        SetCastSkillEnable(true);
        StartCoroutine("TeachSkill");
    }

    private void DestroyChangeEffect()
    {
        // Looks up the background light by its default clone name.
        GameObject effect = GameObject.Find("Change the background light(Clone)");
        Destroy(effect.gameObject);
    }

    private IEnumerator PlayerChangeEffect()
    {
        // Back light and base model first, then 1 s of scaled time before the transformation
        // effect.
        PlayChangeBackEffect();
        yield return new WaitForSeconds(1f);
        PlayChangeEffect();
        yield return 0;
    }

    private void PlayChangeBackEffect()
    {
        string gameName = SimpleFramework.AppConst.AppName;
        // The light sits 5 above the player and behind by 4 or 6, depending on AppName.
        string path = "Prefabs/effect/Change the background light";
        UnityEngine.Object prefab = AssetsManager.Load(path);
        Vector3 pos=Vector3.zero;
        if (gameName == "happyrun")
        {
            pos=new Vector3(player.transform.position.x,player.transform.position.y+5,player.transform.position.z-4);
        }
        else if (gameName == "doulong")
        {
            pos = new Vector3(player.transform.position.x, player.transform.position.y + 5, player.transform.position.z - 6);
        }
        
        GameObject backEffect = (GameObject)Instantiate(prefab, pos, Quaternion.Euler(90, 0, 0));
        backEffect.name = "backEffect";

        // The base model is shown on the HUD under Anchor_Center.
        string rolePath="Prefabs/rolers/role_10000";
        UnityEngine.Object rolePrefab = AssetsManager.Load(rolePath);
        GameObject change = (GameObject)Instantiate(rolePrefab, pos, Quaternion.Euler(0, -180, 0));
        change.name = "kaixin";
        change.transform.parent = transform.FindChild("Anchor_Center");
        change.transform.localPosition = new Vector3(0,-100,0);
        change.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        // Hides the name sprite if one exists.
        GameObject nameObj = GameObject.Find("nameSprite");
        if (nameObj)
        {
            nameObj.SetActive(false);
        }

    }

    private void PlayChangeEffect()
    {
        string gameName = SimpleFramework.AppConst.AppName;
        // The effect is placed on the HUD for one AppName only.
        string path = "Prefabs/effect/change";
        UnityEngine.Object prefab = AssetsManager.Load(path);
        GameObject change = (GameObject)Instantiate(prefab);
        change.name = "change";
        if (gameName == "happyrun")
        {
            change.transform.parent = transform.FindChild("Anchor_Center");
            change.transform.localPosition = new Vector3(0, -450, 0);
            change.transform.localScale = new Vector3(1, 1, 1);
        }
        else if (gameName == "doulong")
        {
           
        }
        // Removes the base model shown by PlayChangeBackEffect.
        Destroy(GameObject.Find("kaixin"));

        string rolePath="";
        if (gameName == "happyrun")
        {
            rolePath = "Prefabs/rolers/role_10005";
        }
        else if (gameName == "doulong")
        {
            rolePath = "Prefabs/rolers/role_10006";
        }
        
        UnityEngine.Object rolePrefab = AssetsManager.Load(rolePath);
        GameObject jijia = (GameObject)Instantiate(rolePrefab);

        jijia.name = "jijia";
        jijia.transform.parent = transform.FindChild("Anchor_Center");
        // The model starts high on the HUD and drops in.
        jijia.transform.localPosition = new Vector3(0, 500, 0);
        jijia.transform.rotation = Quaternion.Euler(0, -180, 0);
        jijia.transform.localScale=new Vector3(0.6f,0.6f,0.6f);
        GameObject nameObj = GameObject.Find("nameSprite");
        if (nameObj)
        {
            nameObj.SetActive(false);
        }

        // The drop ends the sequence.
        StartCoroutine(MoveDownJijia(jijia));
    }

    private IEnumerator MoveDownJijia(GameObject jijia)
    {
        
        // The Lerp target is set 1 below the stop line, because Lerp only comes near its target;
        // at 60 fps about 35 frames cover the 600-unit drop.
        Vector3 pos = new Vector3(0, -101, 0);
        while (jijia.transform.localPosition.y > -100)
        {
            jijia.transform.localPosition = Vector3.Lerp(jijia.transform.localPosition, (pos), 10*Time.deltaTime);
            yield return 0;
        }
        // Holds 1.5 s before finishing.
        yield return new WaitForSeconds(1.5f);
        OnChangeComplete();
        yield return 0;
    }

    /// <summary>
    /// 变身结束
    /// </summary>
    private void OnChangeComplete()
    {
        // Clears the transformation objects by name.
        Destroy(GameObject.Find("jijia"));
        Destroy(GameObject.Find("kaixin"));
        Destroy(GameObject.Find("backEffect"));

        m_TeachAttackNode.SetActive(true);
        SetAttackNode(TeachState.JijiaSkill);
        player.animationManager.animationState = player.animationManager.Run;
        // Freezes for the skill prompt; TeachSkill restores time once Skill1 is pressed.
        Time.timeScale = 0;
        SetCastSkillEnable(true);
        StartCoroutine("TeachSkill");


    }

    private void ShowTip()
    {
        // Transformation tip, hidden after 1 s.
        m_TeachTipNode.SetActive(true);
        SetTeachTipNode(6);
        Invoke("HideTipNode", 1);
    }
    private void SetTimeScale()
    {
        // Invoked after the slow-motion phase to freeze time fully.
        Time.timeScale = 0;
    }

    private IEnumerator TurnLeft()
    {

        // Waits for a left swipe and passes it to the player.
        bool loop = true;
        while (loop)
        {
            DirectionAngleInput();
			if (touchDirection == TouchDirection.Left)
			{
                player.directInput = playerControl.DirectionInput.Left;
				m_TeachNode.SetActive(false);
				loop = false;
			}
            yield return 0;
        }
        // A swipe during the slow-motion phase cancels the pending freeze, which would otherwise
        // stop time again afterwards.
        if (IsInvoking("SetTimeScale"))
        {
            CancelInvoke("SetTimeScale");
        }
        Time.timeScale = 1;
        // Clears both input sources so the turn is not repeated.
        player.directInput = playerControl.DirectionInput.Null;
		touchDirection = TouchDirection.NULL;
        yield return 0;

    }

    private IEnumerator TurnRight()
    {
        // Same as TurnLeft for a right swipe.
        bool loop = true;
        while (loop)
        {
            DirectionAngleInput();

            if (touchDirection == TouchDirection.Right)
            {
                player.directInput = playerControl.DirectionInput.Right;
                m_TeachNode.SetActive(false);
                loop = false;
            }
            yield return 0;
        }
        if (IsInvoking("SetTimeScale"))
        {
            CancelInvoke("SetTimeScale");
        }
        Time.timeScale = 1;
        player.directInput = playerControl.DirectionInput.Null;
		touchDirection = TouchDirection.NULL;
        yield return 0;
    }

    private IEnumerator Jump()
    {
        
        // Waits for an upward swipe, then resumes at speed 15.
        bool loop = true;
        while (loop)
        {
            DirectionAngleInput();

            if (touchDirection == TouchDirection.Up)
            {
                Time.timeScale = 1;
                GameAttribute.gameAttribute.moveSpeed = 15;
                m_TeachNode.SetActive(false);
                // The mech step uses the second-jump action.
                if (doubleJump)
                {
                    player.JumpSecond();
                }
                else
                {
                    player.Jump();
                }
                loop = false;
            }

            yield return 0;
        }
        // Gravity goes back to 25 after JijiaJump set it to 0.
        player.gravity = 25;
        if (IsInvoking("SetTimeScale"))
        {
            CancelInvoke("SetTimeScale");
        }
        Time.timeScale = 1;
        player.animationManager.run.speedAnimation = 1;

        touchDirection = TouchDirection.NULL;
        yield return 0;

    }

    private IEnumerator Roll()
    {
        // Waits for a downward swipe, then rolls.
        bool loop = true;
        while (loop)
        {
            DirectionAngleInput();

            if (touchDirection == TouchDirection.Down)
            {
                m_TeachNode.SetActive(false);
                player.Roll();
                loop = false;
            }

            yield return 0;
        }
        if (IsInvoking("SetTimeScale"))
        {
            CancelInvoke("SetTimeScale");
        }
        Time.timeScale = 1;
		touchDirection = TouchDirection.NULL;
        yield return 0;

    }

    private IEnumerator TeachAttack()
    {
        
        // Any mouse press or tap counts, not only a swipe.
        bool loop = true;
        while (loop)
        {
            // Attacks with the profile role's image, then closes the prompt.
            if (Input.GetMouseButtonDown(0))
            {
                LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int id = Util.Int(playerInfo["m_CurRoleId"]);
                LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", id)[0];
                int imageId = Util.Int(role["image"]);
                player.Attack(imageId, false);
                m_TeachAttackNode.SetActive(false);
                loop = false;
            }

            yield return 0;
        }
        if (IsInvoking("SetTimeScale"))
        {
            CancelInvoke("SetTimeScale");
        }
        Time.timeScale = 1;
        yield return 0;

    }

    private IEnumerator TeachSkill()
    {
        // Waits for the Skill1 button to set teachCastSkill, even while time is frozen.
        bool loop = true;
        while (loop)
        {
            if (teachCastSkill == true)
            {
                teachCastSkill = false;

                m_TeachAttackNode.SetActive(false);
                loop = false;

            }

            yield return 0;
        }

        if (IsInvoking("SetTimeScale"))
        {
            CancelInvoke("SetTimeScale");
        }
        Time.timeScale = 1;
        // Resumes running at speed 15.
        GameAttribute.gameAttribute.moveSpeed = 15;
        // Skill casting is turned off again after each tutorial skill step.
        SetCastSkillEnable(false);
        yield return 0;

    }

    private void ShowTip2()
    {
        // Second tip in the mech step, hidden after 1 s.
        m_TeachTipNode.SetActive(true);
        SetTeachTipNode(9);
        Invoke("HideTipNode", 1);
    }

    private void HideTipNode()
    {
        m_TeachTipNode.SetActive(false);
    }

    /// <summary>
    /// Prompts for the attack bubble; SetAttackNode sets text, size and pointer for each.
    /// </summary>
    private enum TeachState
    {
        Attack,
        Praise,
        CastSkill,
        JijiaAttack,
        JijiaSkill,
        OnceMore,
        NULL,
    }

    private void SetTeachNode(TouchDirection direction)
    {
        // Sets the label, rotates the arrow (90 left, -90 right, 0 up, 180 down) and tweens the
        // finger along the swipe.
        string gameName = SimpleFramework.AppConst.AppName;
        GameObject teachName = GetGameObjectByName("teachName");
        UILabel label = teachName.GetComponent<UILabel>();

        GameObject teachArrow = GetGameObjectByName("teachArrow");

        GameObject teachFinger = GetGameObjectByName("teachFinger");
        TweenPosition tp = teachFinger.GetComponent<TweenPosition>();

        switch (direction)
        {
            case TouchDirection.Left:
                label.text = "向左躲避~";
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, 90);

                tp.duration = 1;
                tp.from = new Vector3(100, -95, 0);
                tp.to = new Vector3(-100, -95, 0);
                tp.enabled = true;
                break;
            case TouchDirection.Right:
                label.text = "向右躲避~";
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, -90);

                tp.duration = 1;
                tp.from = new Vector3(-100, -95, 0);
                tp.to = new Vector3(100, -95, 0);
                tp.enabled = true;
                break;
            case TouchDirection.Up:
                label.text = "跳起来~";
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, 0);

                tp.duration = 1;
                // One AppName value shifts the finger 40 to the right.
                if (gameName == "happyrun")
                {
                    tp.from = new Vector3(0, -95, 0);
                    tp.to = new Vector3(0, -5, 0);
                }
                else if (gameName == "doulong")
                {
                    tp.from = new Vector3(40, -95, 0);
                    tp.to = new Vector3(40, -5, 0);
                }
                tp.enabled = true;
                break;
            case TouchDirection.Down:
                label.text = "蹲下~";
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, 180);

                tp.duration = 1;
                if (gameName == "happyrun")
                {
                    tp.from = new Vector3(0, -25, 0);
                    tp.to = new Vector3(0, -95, 0);
                }
                else if (gameName == "doulong")
                {
                    tp.from = new Vector3(40, -25, 0);
                    tp.to = new Vector3(40, -95, 0);
                }
                
                tp.enabled = true;
                break;
            case TouchDirection.JumpToTrain:
                label.text = "跳上火车！";
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, 0);

                tp.duration = 1;
                tp.from = new Vector3(0, -95, 0);
                if (gameName == "happyrun")
                {
                    tp.from = new Vector3(0, -95, 0);
                    tp.to = new Vector3(0, -5, 0);
                }
                else if (gameName == "doulong")
                {
                    tp.from = new Vector3(40, -95, 0);
                    tp.to = new Vector3(40, -5, 0);
                }
                tp.enabled = true;
                break;
            case TouchDirection.DoubleJump:
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, 0);

                tp.duration = 1;
                if (gameName == "happyrun")
                {
                    label.text = "开心机甲可以二段跳";
                    tp.from = new Vector3(0, -95, 0);
                    tp.to = new Vector3(0, -5, 0);
                }
                else if (gameName == "doulong")
                {
                    label.text = "铠甲兽龙可以二段跳";
                    tp.from = new Vector3(40, -95, 0);
                    tp.to = new Vector3(40, -5, 0);
                }
                
                tp.enabled = true;
                break;
            case TouchDirection.ContineJump:
                label.text = "继续跳";
                teachArrow.transform.localEulerAngles = new Vector3(0, 0, 0);

                tp.duration = 1;
                if (gameName == "happyrun")
                {
                    tp.from = new Vector3(0, -95, 0);
                    tp.to = new Vector3(0, -5, 0);
                }
                else if (gameName == "doulong")
                {
                    tp.from = new Vector3(40, -95, 0);
                    tp.to = new Vector3(40, -5, 0);
                }
                tp.enabled = true;
                break;
            default:
                break;
        }
        
    }

    private void SetAttackNode(TeachState state)
    {
        // Sets the prompt text, resizes the bubble and moves the pointer: the attack prompts point
        // lower left of the skill prompts.
        GameObject teachAttackName = GetGameObjectByName("teachAttackName");
        UILabel label = teachAttackName.GetComponent<UILabel>();
        UISprite pic = m_TeachAttackNode.GetComponent<UISprite>();
        string gameName = SimpleFramework.AppConst.AppName;
        switch (state)
        {
            case TeachState.Praise:
                break;
            case TeachState.Attack:
                label.text = "有坏蛋！点击屏幕打败它~";
                pic.width = 480;
                pic.height = 200;
                GameObject point = GetGameObjectByName("teachPoint");
                point.transform.localPosition = new Vector3(150, -410, 0);
                break;
            case TeachState.CastSkill:
                if (gameName == "happyrun")
                {
                    label.text = "这只怪物好强大，看我的开心铁拳！";
                }
                else if (gameName == "doulong")
                {
                    label.text = "这只恐龙好强大，释放必杀技！";
                }
                
                pic.width = 480;
                pic.height = 280;
                GameObject point1 = GetGameObjectByName("teachPoint");
                point1.transform.localPosition = new Vector3(252, -454, 0);
                break;
            case TeachState.JijiaAttack:
                label.text = "点击屏幕快速攻击";
                pic.width = 480;
                pic.height = 220;
                GameObject point2 = GetGameObjectByName("teachPoint");
                point2.transform.localPosition = new Vector3(150, -410, 0);
                break;
            case TeachState.JijiaSkill:
                if (gameName == "happyrun")
                {
                    label.text = "看我的！开心铁拳—白刃式！";
                }
                else if (gameName == "doulong")
                {
                    label.text = "看我的！焰雷喷发！";
                }
                pic.width = 480;
                pic.height = 200;
                GameObject point3 = GetGameObjectByName("teachPoint");
                point3.transform.localPosition = new Vector3(252, -454, 0);
                break;
            case TeachState.OnceMore:
                label.text = "再来一次！";
                pic.width = 400;
                pic.height = 200;
                GameObject point4 = GetGameObjectByName("teachPoint");
                point4.transform.localPosition = new Vector3(252, -454, 0);
                break;
            default:
                break;
        }
        
    }

    private void SetTeachTipNode(int index)
    {
        // Tip index 0 to 11 picks the text and bubble size; some texts depend on AppName, and
        // other indexes change nothing.
        GameObject teachTipName = GetGameObjectByName("teachTipName");
        UILabel label = teachTipName.GetComponent<UILabel>();
        UISprite pic = m_TeachTipNode.GetComponent<UISprite>();
        string gameName = SimpleFramework.AppConst.AppName;
        switch(index)
        {
            case 0:
                if (gameName == "happyrun")
                {
                    label.text = "欢迎来到星星球！";
                }
                else if (gameName == "doulong")
                {
                    label.text = "欢迎来到斗龙圣域！";
                }
                
                pic.width = 400;
                pic.height = 200;
                break;
            case 1:
                label.text = "真棒！我们继续前进！";
                pic.width = 500;
                pic.height = 200;
                break;
            case 2:
                label.text = "很好，等等…\n前面是什么？";
                pic.width = 400;
                pic.height = 200;
                break;
            case 3:
                label.text = "漂亮~ 继续！";
                pic.width = 420;
                pic.height = 200;
                break;
            case 4:
                label.text = "厉害~";
                pic.width = 400;
                pic.height = 200;
                break;
            case 5:
                if (gameName == "happyrun")
                {
                    label.text = "怪物越来越多了！\n变身机车侠！";
                }
                else if (gameName == "doulong")
                {
                    label.text = "一大波怪物！\n铠甲兽龙登场！";
                }
                
                pic.width = 500;
                pic.height = 220;
                break;
            case 6:
                if (gameName == "happyrun")
                {
                    label.text = "机车侠变身！";
                }
                else if (gameName == "doulong")
                {
                    label.text = "铠甲兽龙变身！";
                }
                
                pic.width = 400;
                pic.height = 300;
                break;
            case 7:
                label.text = "漂亮！";
                pic.width = 400;
                pic.height = 200;
                break;
            case 8:
                label.text = "完美！";
                pic.width = 400;
                pic.height = 200;
                break;
            case 9:
                if (gameName == "happyrun")
                {
                    label.text = "星星球有危险了~\n我要保护它~";
                }
                else if (gameName == "doulong")
                {
                    label.text = "星龙圣域有危险了~\n我要保护它~";
                }
                
                pic.width = 500;
                pic.height = 220;
                break;
            case 10:
                if (gameName == "happyrun")
                {
                    label.text = "到宅博士家休整\n马上出发！";
                }
                else if (gameName == "doulong")
                {
                    label.text = "到基地修整\n马上出发！";
                }
                
                pic.width = 500;
                pic.height = 250;
                break;
            case 11:
                label.text = "难度提升";
                pic.width = 400;
                pic.height = 200;
                break;
            default:
                break;
        }
    }

    #region 滑动方向判定
    /// <summary>
    /// Swipe results from DirectionAngleInput, plus prompt kinds for SetTeachNode; NULL means no
    /// swipe yet.
    /// </summary>
    enum TouchDirection
    {
        Left,//向左
        Right,//向右
        Up,//向上
        Down,//下滑
        JumpToTrain,//向上即跳上火车
        DoubleJump,//向上二段跳
        ContineJump,//继续跳
        NULL,//没有输入
    };

    /// <summary>
    /// Where the current press began.
    /// </summary>
    private Vector2 currentPos;//滑动起始坐标
    /// <summary>
    /// True from press until a direction is decided, so each press yields one direction.
    /// </summary>
    private bool activeInput;

    private void DirectionAngleInput()
    { 
      
        // Turns a drag into one direction: horizontal travel over 20 px is checked first, vertical
        // travel over 20 px only when it is not; the angle from CalculateAngle then decides the
        // result.
        if (Input.GetMouseButtonDown(0))
        {
            currentPos = Input.mousePosition;
            activeInput = true;
        }



        if (Input.GetMouseButton(0) && activeInput)
        {
            float angle = CalculateAngle.GetAngle(currentPos, Input.mousePosition);

            // Rightward drag: an angle inside ±45 is Right, 45 or more Up, -45 or less Down;
            // leftward drags mirror this, with the up and down results swapped.
            if (Input.mousePosition.x - currentPos.x > 20)
            {
                if (angle < 45 && angle > -45)
                {
                    activeInput = false;
                    touchDirection = TouchDirection.Right;
                }
                else if (angle >= 45)
                {
                    activeInput = false;
                    touchDirection = TouchDirection.Up;
                }
                else if (angle <= -45)
                {
                    activeInput = false;
                    touchDirection = TouchDirection.Down;
                }
            }
            else if (Input.mousePosition.x - currentPos.x < -20)
            {
                if (angle < 45 && angle > -45)
                {
                    activeInput = false;
                    touchDirection = TouchDirection.Left;
                }
                else if (angle >= 45)
                {
                    activeInput = false;
                    touchDirection = TouchDirection.Down;
                }
                else if (angle <= -45)
                {
                    activeInput = false;
                    touchDirection = TouchDirection.Up;
                }

            }
            else if (Input.mousePosition.y - currentPos.y > 20)
            {
                // Mostly vertical drags use the side of the x offset together with the angle to
                // pick the result.
                if (Input.mousePosition.x - currentPos.x > 0)
                {
                    if (angle > 45 && angle <= 90)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Up;
                    }
                    else if (angle <= 45 && angle >= -45)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Right;
                    }

                }
                else if (Input.mousePosition.x - currentPos.x < 0)
                {
                    if (angle < -45 && angle >= -89)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Up;
                    }
                    else if (angle >= -45)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Left;
                    }
                }
            }
            else if (Input.mousePosition.y - currentPos.y < -20)
            {
                if (Input.mousePosition.x - currentPos.x > 0)
                {
                    if (angle > -89 && angle < -45)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Down;
                    }
                    else if (angle >= -45)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Right;
                    }

                }
                else if (Input.mousePosition.x - currentPos.x < 0)
                {
                    if (angle > 45 && angle < 89)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Down;
                    }
                    else if (angle <= 45)
                    {
                        activeInput = false;
                        touchDirection = TouchDirection.Left;
                    }
                }
            }
        }

        // Release clears both this swipe and the player's direction input.
        if (Input.GetMouseButtonUp(0))
        {   
            player.directInput=playerControl.DirectionInput.Null;//解决角色转向问题
            activeInput = false;
            touchDirection = TouchDirection.NULL;
        }
    }
    #endregion
}
