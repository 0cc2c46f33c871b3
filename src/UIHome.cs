/*
 * Runs the home screen. On first entry it loads or creates the player's saved data held in Lua
 * tables, builds the per-type role list, and shows one role model at a time. It reacts to button
 * taps, drags and notification-center messages. Static members such as bEnterHomePage, SignState,
 * TaskState and SignDate outlive each instance, so first-entry work (player info, sound, register
 * or login) runs only while bEnterHomePage is false, and later entries only rebuild views. Role
 * browsing passes through switchPerson, changePerson and the RoleAction enter and leave callbacks,
 * and purchases pass through buyPerson and buycallback. Power regeneration, the daily reset and
 * sign-in all count whole seconds since 1970-01-01 and cut them into fixed periods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;

/// <summary>
/// UIHome
/// </summary>
public class UIHome : UIBase
{
    //签到状态，0表示检查中，1表示检查结束，-1表示失败
    public static int SignState = 0;
    //任务状态，0表示检查中，1表示检查结束，-1表示失败
    public static int TaskState = 0;
    //签到时间
    public static DateTime SignDate = new DateTime();
    /// <summary>
    /// Latch for the power refill in UpdateTick. It is set when one point has been added inside the
    /// current 0–3 second window of a period, and cleared once the tick leaves that window, so the
    /// many ticks landing in one window add only one point.
    /// </summary>
    public bool bPowerAdd = false;
    /// <summary>
    /// True while a boss-fight request is in flight. connectCallback checks it first, so a
    /// connection opened with it set sends ServerTime instead of register or login. It is cleared
    /// on connection failure and when the ServerTime reply arrives.
    /// </summary>
    public bool bBossFight = false;
    /// <summary>
    /// Static, so it survives new home instances. False means the process has not yet entered the
    /// home screen; it gates the one-time player-info, sound and network setup in Start and the
    /// write of the current role id in InitRoleInfo.
    /// </summary>
    public static bool bEnterHomePage = false;
    /// <summary>
    /// Parent of the shown role model. The live model is its child named "role", and a model on its
    /// way out is renamed "oldrole".
    /// </summary>
    public GameObject m_container;

    /// <summary>
    /// Length in seconds of one power-regeneration period used by UpdateTick; at launch
    /// EnterGameLoadPowerTime uses DateManager.PowerTime instead.
    /// </summary>
    public static int mPowerTime = 300;

    /// <summary>
    /// Looked up lazily on the first UpdateTick and kept, together with m_timeLabel, so the
    /// hierarchy is not searched every 0.3 seconds.
    /// </summary>
    protected UISprite m_spriteTimeBg;
    protected UILabel m_timeLabel;

    // 游戏里拥有的所有角色,编号切换
    protected Dictionary<int, UIHome.RoleInfo> m_rolesInfo;
    // 游戏展示的所有角色
    protected List<int> m_roles;
    /// <summary>
    /// Direction of the last Button_bianshen tap, read by FlyBianshen to pick which fly animation
    /// plays.
    /// </summary>
    protected int m_bianState;
    /// <summary>
    /// Direction the next model enters from; E_Idle makes MoveInAction skip the move-in animation
    /// and call PersonEnterCallback at once.
    /// </summary>
    protected RoleAction.MoveDir m_EnterDir;
    /// <summary>
    /// Particle object that bianshenPerson activates, clears and replays on every call.
    /// </summary>
    public GameObject BianshenParticle;
    /// <summary>
    /// Optional. When set it is registered for drag events, and its summed drag distance decides
    /// role switching in onButtonDragEnd.
    /// </summary>
    public GameObject DragButton;
    /// <summary>
    /// Horizontal drag distance summed over one drag on Button_qiehuan; reset at drag start and at
    /// drag end.
    /// </summary>
    protected float m_horOffset;
    /// <summary>
    /// Local positions of the three left-side buttons, captured on the first ArrangeButton call and
    /// reused as fixed slots afterwards.
    /// </summary>
    private List<Vector3> m_buttonsPos;
    /// <summary>
    /// Objects hidden when the home screen is left and re-enabled on return only if the guide flag
    /// is non-zero.
    /// </summary>
    public GameObject[] HideParticles;

    /// <summary>
    /// Index into m_roles of the role type on screen; switchPerson wraps it at both ends.
    /// </summary>
    private int m_roleIndex;
    /// <summary>
    /// Cached m_roles.Count, set by InitRoleInfo; it bounds m_roleIndex and sizes the dot grid.
    /// </summary>
    private int m_roleCount;
    /// <summary>
    /// Which of the child objects root1 and root2 is active. Awake picks 1 or 2 by app name and
    /// changeUI swaps them; changePerson and the drag handlers only act while it is 1.
    /// </summary>
    private int RootId;
    /// <summary>
    /// Battle mode chosen before Button_zhandou is tapped: 1 and 2 come from Button_mode1 and
    /// Button_mode2, 3 from Button_fightboss.
    /// </summary>
    private int m_mode;
    /// <summary>
    /// Whether a positive m_userId is stored; connectCallback sends Register when it is false and
    /// Login when it is true.
    /// </summary>
    private bool bRegister = false;
    /// <summary>
    /// Static flag that InitRoleInfo sets to false on every call.
    /// </summary>
    public static bool bRandRole = false;

    /// <summary>
    /// Chooses between registering and logging in from the stored user id, then opens a connection;
    /// the request itself is sent from connectCallback once the connection result is known. With no
    /// network bRegister is still updated, but nothing is sent.
    /// </summary>
    private void connectNetwork()
    {
        bool isNetworkAvailable = SystemManager.isNetworkAvailable();
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int userId = Util.Int(localplayerinfo["m_userId"]);
        if (userId <= 0)
        {
            bRegister = false;
        }
        else
        {
            bRegister = true;
        }
        if (isNetworkAvailable)
        {
            NetworkManager.getInstance().ConnectNetwork(connectCallback);
        }
    }

    /// <summary>
    /// Builds and sends the registration request; the reply comes back through NetworkCallback on
    /// the same connection.
    /// </summary>
    private void register()
    {
        string protoName = "Register";
        int protoNum = LuaManager.getProtoId(protoName);
        byte[] data = null;
		// protoName is fixed above, so the Register branch builds the payload: the stored
		// nickname, the umengchannel config value and the app version.
		if(protoName == "ServerTime")
        {
            data = LuaManager.getLuaSendData(protoName);
        }
        else if (protoName == "Register")
        {
            int name_count = Util.Int((LuaManager.callFunction("xlsdata/ld_playername", "LuaData_playername.getValuesCount")[0]));
            LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            string nickname = localplayerinfo["m_name"].ToString();
            string platform = LuaManager.getConfigData("umengchannel");
            string version = SystemManager.getAppVersion();
            data = LuaManager.getLuaSendData(protoName, nickname, platform, version);
        }
        else if (protoName == "RankList")
        {
            LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int userId = Util.Int(localplayerinfo["m_userId"]);
            int maxScore = Util.Int(localplayerinfo["m_MaxScore"]);
            data = LuaManager.getLuaSendData(protoName, userId, maxScore);
        }
        NetworkManager.getInstance().SendMessage(protoNum, data, NetworkCallback);
    }

    /// <summary>
    /// Shared reply handler for every request sent from this class. The numeric id is mapped back
    /// to a name, decoded into a Lua table by LuaManager and dispatched on that name. Each handled
    /// reply carries a "res" sub-table whose "succeed" field is checked before other fields are
    /// read.
    /// </summary>
    public void NetworkCallback(int protoNum, byte[] data)
    {
        string protoName = LuaManager.getProtoName(protoNum);
        LuaTable ret = LuaManager.getLuaReceiveData(protoName, data);
        switch (protoName)
        {
            // Boss-fight path. The reply carries the server time as seconds since 1970-01-01,
            // which becomes SignDate before the boss UI is pushed. The loading layer is hidden and
            // the connection closed whether or not the reply succeeded.
            case "ServerTime":
                {
                    bBossFight = false;
                    LuaTable res = (LuaTable)ret["res"];
                    bool succeed = Util.Bool(res["succeed"]);
                    if (succeed)
                    {
                        TimeZone localZone = TimeZone.CurrentTimeZone;
                        int time = Util.Int(ret["time"]);
                        print("net time = " + time);
                        // Example: time = 86400 yields one day after the parsed 1970-01-01
                        // midnight, which the next step shifts into the local zone.
                        SignDate = DateTime.Parse(DateTime.Now.ToString("1970-01-01 00:00:00")).AddSeconds(time);
                        //本地时间
                        SignDate = localZone.ToLocalTime(SignDate);
                        UIController.pushUI("challengeboss/ui_challengeboss");
                    }
                    else
                    {
                        UIMessagebox.Show("获取数据失败！", string.Empty, string.Empty);
                        UIMessagebox.setButtonNum(1);
                    }
                    UILoadingLayer.hide();
                    NetworkManager.getInstance().CloseNetwork();
                }
                break;
            // On success the server-assigned user id is stored and saved, then Login is sent on
            // the still-open connection. The next connectNetwork therefore sees a positive id and
            // goes straight to login.
            case "Register":
                {
                    LuaTable res = (LuaTable)ret["res"];
                    bool succeed = Util.Bool(res["succeed"]);
                    if (succeed)
                    {
                        int userid = Util.Int(ret["userid"]);
                        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                        localplayerinfo["m_userId"] = userid;
                        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                        sendLogin();
                    }
                    else
                    {
                        // No login follows a failed registration, so the connection is closed here.
                        NetworkManager.getInstance().CloseNetwork();
                    }
                }
                break;
            // Last step of the register and login chain: the connection is closed whatever the
            // result.
            case "Login":
                {
                    LuaTable res = (LuaTable)ret["res"];
                    bool succeed = Util.Bool(res["succeed"]);
                    print("Login state = " + succeed);
                    NetworkManager.getInstance().CloseNetwork();
                }
                break;
            // Rank entries form a 1-based Lua array, and each entry is only printed.
            case "RankList":
                {
                    LuaTable res = (LuaTable)ret["res"];
                    bool succeed = Util.Bool(res["succeed"]);
                    if (succeed)
                    {
                        int rank = Util.Int(ret["myrank"]);
                        LuaTable ranks = (LuaTable)ret["rank"];
                        int count = LuaManager.getTableArrayCount(ranks);
                        for (int i = 1; i <= count; i++)
                        {
                            LuaTable r = (LuaTable)ranks[i];
                            int ranknum = Util.Int(r["rank"]);
                            string name = r["name"].ToString();
                            int val = Util.Int(r["value"]);
                            print(string.Format("排行榜:{0},{1},{2}", ranknum, name, val));
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends the stored user id and app version; the Login case of NetworkCallback handles the
    /// reply and closes the connection.
    /// </summary>
    private void sendLogin()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int userId = Util.Int(localplayerinfo["m_userId"]);
        string version = SystemManager.getAppVersion();
        string protoName = "Login";
        print(string.Format("send login msg = {0},{1}", userId, version));
        int protoNum = LuaManager.getProtoId(protoName);
        byte[] data = LuaManager.getLuaSendData(protoName, userId, version);
        NetworkManager.getInstance().SendMessage(protoNum, data, NetworkCallback);
    }

    /// <summary>
    /// Requests the server time with no payload fields; the ServerTime reply opens the boss UI.
    /// </summary>
    private void sendBossFight()
    {
        string protoName = "ServerTime";
        int protoNum = LuaManager.getProtoId(protoName);
        byte[] data = LuaManager.getLuaSendData(protoName);
        NetworkManager.getInstance().SendMessage(protoNum, data, NetworkCallback);
    }
    
    //ret 1:连接成功, -1:超时, -2:连接失败
    private void connectCallback(int ret)
    {
        // On success the request is chosen in this order: boss fight, then registration, then
        // login. Only the boss-fight flow reports a failure with a message box; both failure codes
        // hide the loading layer, and any other code does nothing.
        if (ret == 1)
        {
            print("网络连接成功！");
            if (bBossFight)
            {
                sendBossFight();
            }
            else if (!bRegister)
            {
                register();
            }
            else
            {
                sendLogin();
            }
        }
        else if (ret == -1)
        {
            if (bBossFight)
            {
                UIMessagebox.Show("网络连接失败！", string.Empty, string.Empty);
                UIMessagebox.setButtonNum(1);
                bBossFight = false;
            }
            print("网络连接超时！");
            UILoadingLayer.hide();
        }
        else if (ret == -2)
        {
            if (bBossFight)
            {
                UIMessagebox.Show("网络连接失败！", string.Empty, string.Empty);
                UIMessagebox.setButtonNum(1);
                bBossFight = false;
            }
            print("网络连接失败！");
            UILoadingLayer.hide();
        }
    }

    /// <summary>
    /// Tap counters for the hidden log switch at the top of onButtonClick. ShowLog tracks the
    /// sequence that turns logging on, HideLog the one that turns it off.
    /// </summary>
    protected Steps ShowLog = new Steps();
    protected Steps HideLog = new Steps();

    /// <summary>
    /// Three counters for one tap sequence. step1 counts taps on the first button of the sequence,
    /// step2 counts only once step1 has reached 3, and step3 counts only once both earlier steps
    /// have reached 3.
    /// </summary>
    public class Steps
    {
        public int step1 = 0;
        public int step2 = 0;
        public int step3 = 0;

        public Steps()
        {
            step1 = 0;
            step2 = 0;
            step3 = 0;
        }
    }
    /// <summary>
    /// Per-type display and purchase data built by InitRoleInfo. Id is the concrete role id: the
    /// owned one, or the level-1 id when not owned; Msg_RoleLevelUp updates it. IsHave is 1 when
    /// owned. bianType &gt; 0 marks a form derived from that base type, and nextType is the reverse
    /// link written onto the base. Buying uses CostDiamond first, then CostCoin, then payid and
    /// price, which are -1 when no package entry exists.
    /// </summary>
    public class RoleInfo
    {
        public int Id;
        public int bianType;
        public int nextType;
        public int IsHave;
        public int CostCoin;
        public int CostDiamond;
        public int price;
        public int payid;
        public string Name;
        public int StarNum;
        public int HPStar;      //生命星星个数
        public int AttackStar;  //攻击星星个数
        public RoleInfo(int id)
        {
            Id = id;
            IsHave = 0;
            CostCoin = 0;
            CostDiamond = 0;
            price = 0;
            payid = 0;
            StarNum = 1;
            Name = string.Empty;
            bianType = 0;
            nextType = 0;
            HPStar = 0;
            AttackStar = 0;
        }
    }

    /// <summary>
    /// Runs before Start, so RootId and the message subscriptions are in place before the first
    /// view build. Every message name added here is removed in OnDestroy, and the two lists must
    /// stay in step so that no subscription outlives this object.
    /// </summary>
    void Awake()
    {
        // Sets timeScale back to 1 so Invoke delays and animations on this screen run at normal
        // speed.
        Time.timeScale = 1;
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_UIChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_CoinChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_DiamondChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_PowerChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RoleLevelUp", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RoleUnlock", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_AnimatorCallback", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_NetworkError", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_GuideTeach", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_GuideSign", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_GetReward", MsgCallback);

        // The tutorial mask stays visible while the stored guide index is at or below the
        // "jiaocheng" entry of the guide table.
        int guide_index = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0]);
        LuaTable guide_table = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
        if (guide_index <= Util.Int(guide_table["jiaocheng"].ToString()))
        {
            transform.FindChild("guide_mask").gameObject.SetActive(true);
        }

        // One app name starts on root1 and any other on root2; with RootId 2, changePerson does
        // nothing, so no role model exists until changeUI(1).
        if (AppConst.AppName == "happyrun")
        {
            RootId = 1;
        }
        else
        {
            RootId = 2;
        }
    }
    
    /// <summary>
    /// Order matters here. InitData builds m_roles and m_rolesInfo, which changePerson and
    /// refreshButton index into. The Check*ButtonShow calls set visibility before ArrangeButton
    /// packs the visible left buttons. First-entry work is guarded by the static bEnterHomePage,
    /// which is set just before the first connectNetwork call so later instances skip both.
    /// </summary>
    void Start()
    {
        if (!bEnterHomePage)
        {
            EnterGameInitPlayerInfo();
            EnterGameInitSoundState();
        }
        InitData();
        changePerson(RoleAction.MoveDir.E_Idle);
        InitView();
        CheckShouchongButtonShow();
        CheckAboutButtonShow();
        ArrangeButton();
        m_EnterDir = RoleAction.MoveDir.E_Idle;
        m_horOffset = 0;

        // TaskCallback and SignCallback go through Invoke with zero delay, which runs them after
        // Start has finished instead of inline.
        Invoke("TaskCallback", 0f);
        Invoke("SignCallback", 0f);
        if (!bEnterHomePage)
        {
            bEnterHomePage = true;
            connectNetwork();
        }
        string channel = LuaManager.getConfigData("umengchannel");
        string package = LuaManager.getConfigData("packageName");
        string sign = SystemManager.getAPKSignature(package);
        bool isnetOpen = SystemManager.isNetworkAvailable();
        print("++++++++++++++++++++++++++++channel info = " + channel + "," + sign + "," + isnetOpen);
        // Runs a Lua garbage collection after the heavy setup and clears the loading screen's
        // static GameObj reference.
        LuaManager.Instance.getMgr().LuaGC();
        UIGameLoading.GameObj = null;
    }
    
    /// <summary>
    /// EnterGameInitPower must run first because it reads the m_time that EnterGameInitPlayerInfo
    /// writes. InitRoleInfo must come before InitAchievement, which seeds the role-count
    /// achievement from the role list that InitRoleInfo may have just created.
    /// </summary>
    private void InitData()
    {
        EnterGameInitPower();
        InitRoleInfo();
        InitItems();
        InitDailyTask();
        InitAchievement();
    }

    /// <summary>
    /// Gate for every ordinary button tap. When UpdateManager reports the game disabled or an
    /// update pending, a one-button message box is shown and false is returned; if both flags are
    /// set, the disabled message wins.
    /// </summary>
    public static bool checkPackageSign()
    {
        if (UpdateManager.bDisableGame != 0)
        {
            UIMessagebox.Show("支持正版游戏，请到合法渠道上下载！", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);
            return false;
        }
        if (UpdateManager.bUpdateGame != 0)
        {
            UIMessagebox.Show("亲，游戏版本过低，请等待更新完成！", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);
            return false;
        }
        return true;
    }

    private void forceQuit()
    {
        print("apk change, quit!");
        SystemManager.Quit();
    }
 
    /// <summary>
    /// Switches between the root1 and root2 child objects; a call with the current id does nothing.
    /// Entering root1 clears any leftover role models and rebuilds the view and buttons as Start
    /// does.
    /// </summary>
    private void changeUI(int uiid)
    {
        if (uiid == RootId)
        {
            return;
        }
        string root_str = string.Format("root{0}", RootId);
        transform.FindChild(root_str).gameObject.SetActive(false);
        RootId = uiid;
        string root_str2 = string.Format("root{0}", RootId);
        transform.FindChild(root_str2).gameObject.SetActive(true);
        if (RootId == 1)
        {
            Transform deleteObj = m_container.transform.FindChild("oldrole");
            if (deleteObj != null)
            {
                // DestroyImmediate instead of Destroy, because deferred destruction would leave
                // "role" findable by changePerson later in the same frame, and changePerson would
                // then try to animate it away.
                DestroyImmediate(deleteObj.gameObject);
            }
            deleteObj = m_container.transform.FindChild("role");
            if (deleteObj != null)
            {
                DestroyImmediate(deleteObj.gameObject);
            }

            changePerson(RoleAction.MoveDir.E_Idle);
            InitView();
            CheckShouchongButtonShow();
            CheckAboutButtonShow();
            ArrangeButton();

            bEnterHomePage = true;
            m_EnterDir = RoleAction.MoveDir.E_Idle;
            m_horOffset = 0;
        }
    }
 
    void Update()
    {
    }

    /// <summary>
    /// Adds drag handling for DragButton on top of the base registration and clears its
    /// UIEventListener click delegate, leaving it as a drag-only control.
    /// </summary>
    public override void registerTouchHandler()
    {
        base.registerTouchHandler();
        if (DragButton != null)
        {
            UIButton dragButton = DragButton.GetComponent<UIButton>();
            registerDragHanler(dragButton);
            UIEventListener.Get(dragButton.gameObject).onClick = null;
        }
    }

    /// <summary>
    /// Paired with registerTouchHandler. changePerson and bianshenPerson call it so no drag or tap
    /// lands while a model is being swapped; PersonEnterCallback and FlyEndCallback register again.
    /// </summary>
    public override void unregisterTouchHandler()
    {
        base.unregisterTouchHandler();
        if (DragButton != null)
        {
            UIButton dragButton = DragButton.GetComponent<UIButton>();
            unregisterDragHanler(dragButton);
        }
    }

    /// <summary>
    /// Runs every 0.3 s once InitView has started it. Each tick stamps the current time into
    /// m_time, adds one power point near the start of each mPowerTime period, and refreshes the
    /// countdown label. Periods are aligned to whole multiples of mPowerTime seconds since
    /// 1970-01-01, not to when the game started.
    /// </summary>
    private void UpdateTick()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int power = Util.Int(localplayerinfo["m_Power"]);
        int powerup = Util.Int(localplayerinfo["PowerUp"]);
        DateTime now = DateManager.getInstance().getDateTime();
        string th_className = "localdata/localplayerinfo";
        //保存时间，后面热加载验证的时候用到
        localplayerinfo["m_time"] = now.ToString(DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
        //计算体力
        TimeSpan cha = now - new DateTime(1970, 1, 1, 0, 0, 0);
        // Seconds from 1970-01-01 to the DateManager time as given, with no time-zone conversion.
        long nowinsec = (long)cha.TotalSeconds;
        int leftpower = (int)(nowinsec % mPowerTime);
        // The window spans four whole seconds so that, with ticks 0.3 s apart, at least one tick
        // falls inside it; bPowerAdd stops the other ticks from adding again. Example: with
        // mPowerTime 300, all ticks at remainders 0 through 3 together add one point.
        if (leftpower >= 0 && leftpower <= 3)
        {
            if (!bPowerAdd)
            {
                bPowerAdd = true;
                //count多少时间加一次体力, 强制存储
                LuaManager.callFunction(th_className, "LocalPlayerInfo.ChangePower", 1, true);
            }
        }
        else
        {
            bPowerAdd = false;
        }
        //界面上的体力信息
        //update倒计时
        string timestr = "00:00";
        // The lookup happens only once; later ticks reuse the cached sprite and label.
        if (m_spriteTimeBg == null)
        {
            Transform spriteBgObj = transform.FindChild("Anchor_lefttop/Sprite_bg/Sprite_timebg");
            m_spriteTimeBg = spriteBgObj.GetComponent<UISprite>();
            Transform timeObj = spriteBgObj.FindChild("Label_time");
            m_timeLabel = timeObj.GetComponent<UILabel>();
        }

        // The countdown is visible only while power is below its cap. At or above the cap the
        // background is made transparent and the label is set to 00:00.
        if (power < powerup)
        {
            m_spriteTimeBg.alpha = 1;
            DateManager dateMgr = DateManager.getInstance();
            // Seconds left until the next period boundary. For example, nowinsec % 300 = 125
            // gives 175, shown as "02:55"; exactly on a boundary it shows "05:00".
            int time = mPowerTime - (int)(nowinsec % mPowerTime);
            int min = time / 60;
            int second = time % 60;
            timestr = string.Format("{0:D2}:{1:D2}", min, second);
        }
        else
        {
            m_spriteTimeBg.alpha = 0;
        }
        m_timeLabel.text = timestr;
    }

    /// <summary>
    /// Removes the same subscriptions that Awake added and saves time info through DateManager.
    /// </summary>
    void OnDestroy()
    {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_UIChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_CoinChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_DiamondChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_PowerChange", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RoleLevelUp", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RoleUnlock", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_AnimatorCallback", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_NetworkError", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_GuideTeach", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_GuideSign", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_GetReward", MsgCallback);
        DateManager.saveTimeInfo();
    }

    /// <summary>
    /// Single handler for every notification subscribed in Awake; each case reads the parameter
    /// layout of its own message.
    /// </summary>
    public void MsgCallback(string msg, params object[] param)
    {
        switch (msg)
        {
            // param holds the name of the UI being left, the name of the UI being entered and a
            // numeric id, in that order. Only transitions to or from ui_home do more than re-pack
            // the buttons.
            case "Msg_UIChange":
                string leaveUI = param[0].ToString();
                string enterUI = param[1].ToString();
                int uiresid = int.Parse(param[2].ToString());
                if (enterUI == "ui_home")
                {
                    CheckShouchongButtonShow();
                    if (m_container != null)
                    {
                        // Returning to the home screen puts the shown model back into its idle
                        // pose; leaving the screen calls Stop on the same RoleAction.
                        Transform curPerson = m_container.transform.FindChild("role");
                        if (curPerson != null)
                        {
                            RoleAction action = curPerson.GetComponent<RoleAction>();
                            action.setIdle();
                        }
                    }
					if (AppConst.AppName == "doulong")
                    {
                        transform.FindChild("root1/Anchor_righttop/Button_bianshen/bianshenUItexiao").particleSystem.Play();
                    }
                    if (HideParticles != null)
                    {
                        bool active = true;
                        // The hidden particles come back only while the guide flag is non-zero; at
                        // 0 they stay off.
                        int isGuide = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getIsGuide")[0]);
                        if (isGuide == 0)
                        {
                            active = false;
                        }
                        foreach (GameObject g in HideParticles)
                        {
                            g.SetActive(active);
                        }

                    }
                }
                else if (leaveUI == "ui_home")
                {
                    if (m_container != null)
                    {
                        Transform curPerson = m_container.transform.FindChild("role");
                        if (curPerson != null)
                        {
                            RoleAction action = curPerson.GetComponent<RoleAction>();
                            action.Stop();
                        }
                    }

					if (AppConst.AppName == "doulong")
                    {
                        transform.FindChild("root1/Anchor_righttop/Button_bianshen/bianshenUItexiao").particleSystem.Stop();
                    }
                    if (HideParticles != null)
                    {
                        foreach (GameObject g in HideParticles)
                        {
                            g.SetActive(false);
                        }
                    }
                }
                ArrangeButton();
                break;
            case "Msg_CoinChange":
                refreshCoin();
                break;
            case "Msg_PowerChange":
                refreshPower();
                break;
            case "Msg_DiamondChange":
                refreshDiamond();
                break;
            // param[0] is the role id before the level-up and param[1] the new id. The type is
            // looked up from the old id, and only RoleInfo.Id changes, so the new id takes effect
            // the next time changePerson loads that type.
            case "Msg_RoleLevelUp":
                int dataId = Util.Int(param[0]);
                int levelNewId = Util.Int(param[1]);
                int type = Util.Int(LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.quickseekValue", dataId, "Type")[0]);
                UIHome.RoleInfo roleInfo = m_rolesInfo[type];
                roleInfo.Id = levelNewId;
                break;
            case "Msg_AnimatorCallback":
                // A direct cast, so the sender must pass a boxed int; any other numeric type
                // throws InvalidCastException.
                int state = (int)param[0];
                FlyEndCallback(state);
                break;
            case "Msg_RoleUnlock":
                // param[0] is used as a role-type key. When the unlocked role's id equals
                // m_CurRoleId, the whole bottom panel is refreshed; otherwise setZhanduiButtonShow
                // re-checks its button.
                int unlockId = Util.Int(param[0]);
                UIHome.RoleInfo roleInfo2 = m_rolesInfo[unlockId];
                roleInfo2.IsHave = 1;
                LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int curId = Util.Int(localplayerinfo["m_CurRoleId"]);
                if (curId == roleInfo2.Id)
                {
                    // A null person makes refreshButton skip the name plate on the model.
                    refreshButton(null);
                }
                else
                {
                    setZhanduiButtonShow();
                }
                CheckShouchongButtonShow();
                ArrangeButton();
                break;
            case "Msg_GuideTeach":
                // Sets a fixed stage id and replaces the current scene with the battle scene.
                GameAttribute.StageId = 149999;
                SceneController.replaceScene(SceneController.SceneType.SCENE_BATTLE);
                break;
            case "Msg_GuideSign":
                // Re-runs the sign-in check on request.
                SignCallback();
                break;
            case "Msg_NetworkError":
                Debug.Log("network disconnect");
                break;
            case "Msg_GetReward":
                UIRewardLayer.getReward(param);
                break;
        }
    }

    /// <summary>
    /// Refreshes the currency labels, starts the 0.3 s UpdateTick timer, and sets button visibility
    /// by app name and by whether the config has a bGiftUI key. It is called from Start and again
    /// from changeUI(1).
    /// </summary>
    void InitView()
    {
        refreshPower();
        refreshCoin();
        refreshDiamond();

        // IsInvoking stops a second InvokeRepeating when changeUI calls InitView again; without it
        // UpdateTick would run on two timers.
        if (!IsInvoking("UpdateTick"))
        {
            InvokeRepeating("UpdateTick", 0.3f, 0.3f);
        }

		// A count below 4 shows the mode-2 lock label and enables the left and right arrow
		// animators; Button_mode2 in onButtonClick uses the same threshold.
		int max_stage_num = UIStage.getPassStageNum();

        bool bGiftOpen = LuaManager.ConfigHaveKey("bGiftUI");

        // Without a bGiftUI key, Button_shouchonglibao plays its idle animations now and switches
        // to blow and shake 0.5 s later in delayAnimator. With the key, the left gift buttons and
        // the highlight sprites on the bottom buttons are hidden.
        if (AppConst.AppName == "happyrun")
        {
            if (!bGiftOpen)
            {
                Animator ani = transform.FindChild("root1/Anchor_left/Button_shouchonglibao/Sprite_light").GetComponent<Animator>();
                ani.Play("blowidle");
                ani = transform.FindChild("root1/Anchor_left/Button_shouchonglibao/Background").GetComponent<Animator>();
                ani.Play("shakeidle");
                Invoke("delayAnimator", 0.5f);
            }else
            {
                Transform leftShouchongBtn = transform.FindChild("root1/Anchor_left/Button_shouchonglibao");
                Transform leftXingjiaoBtn = transform.FindChild("root1/Anchor_left/Button_jiaoselibao");
                Transform leftLibaoBtn = transform.FindChild("root1/Anchor_left/Button_libao");

                Transform downLevelupBtn = transform.FindChild("root1/Anchor_bottom/Sprite/Button_levelup");
                Transform downMod1Btn = transform.FindChild("root1/Anchor_bottom/Button_mode1");
                Transform downMod2Btn = transform.FindChild("root1/Anchor_bottom/Button_mode2");

                leftShouchongBtn.gameObject.SetActive(false);
                leftXingjiaoBtn.gameObject.SetActive(false);
                leftLibaoBtn.gameObject.SetActive(false);

                downMod1Btn.FindChild("Sprite_light").gameObject.SetActive(false);
                downMod1Btn.FindChild("Sprite_icon").gameObject.SetActive(false);
                downMod2Btn.FindChild("Sprite_light").gameObject.SetActive(false);
                downMod2Btn.FindChild("Sprite_icon").gameObject.SetActive(false);
                downLevelupBtn.FindChild("Sprite_light").gameObject.SetActive(false);
                downLevelupBtn.FindChild("Sprite_icon").gameObject.SetActive(false);
            }

            if (max_stage_num < 4)
            {
                m_container.transform.FindChild("Button_mode2/Label_kaiqi").gameObject.SetActive(true);
            }
            else
            {
                m_container.transform.FindChild("Button_mode2/Label_kaiqi").gameObject.SetActive(false);
            }
        }
        else if (AppConst.AppName == "doulong")
        {
            if (bGiftOpen)
            {
                Transform rightShouchongBtn = transform.FindChild("root1/Anchor_right/Button_shouchonglibao");
                Transform leftXingjiaoBtn = transform.FindChild("root1/Anchor_left/Button_jiaoselibao");
                Transform root2GiftBtn = transform.FindChild("root2/Anchor_right/Button_libao");

                rightShouchongBtn.gameObject.SetActive(false);
                leftXingjiaoBtn.gameObject.SetActive(false);
                root2GiftBtn.gameObject.SetActive(false);
            }
        }

        bool hasmodebutton = max_stage_num < 4;

        Transform left_button = transform.FindChild("root1/Anchor_left/Button_left");
        Transform right_button = transform.FindChild("root1/Anchor_right/Button_right");

        // Only the first child of each arrow button is checked for an Animator, and a missing one
        // is skipped.
        Animator left_animator = left_button.GetChild(0).GetComponent<Animator>();
        Animator right_animator = right_button.GetChild(0).GetComponent<Animator>();
        if (left_animator != null)
        {
            left_animator.enabled = hasmodebutton;
        }
        if (right_animator != null)
        {
            right_animator.enabled = hasmodebutton;
        }

        guideLevelup();
    }
        /// <summary>
        /// Second half of the staged start in InitView: switches the two animators from their idle
        /// states to the active ones.
        /// </summary>
        void delayAnimator()
{
		Animator ani = transform.FindChild("root1/Anchor_left/Button_shouchonglibao/Sprite_light").GetComponent<Animator>();
		ani.Play("blow");
		ani = transform.FindChild("root1/Anchor_left/Button_shouchonglibao/Background").GetComponent<Animator>();
		ani.Play("shake");
		CancelInvoke("delayAnimator");
}
	
		/// <summary>
		/// Shows power as "current / cap"; unlike refreshCoin and refreshDiamond, it tolerates a
		/// missing label.
		/// </summary>
		void refreshPower()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int power = Util.Int(localplayerinfo["m_Power"]);
        int powerup = Util.Int(localplayerinfo["PowerUp"]);
        Transform labelpowerObj = transform.FindChild("Anchor_lefttop/Sprite_bg/Label_tili");
        if (labelpowerObj != null)
        {
            UILabel labelPower = labelpowerObj.GetComponent<UILabel>();
            labelPower.text = string.Format("{0} / {1}", power, powerup);
        }
    }

    void refreshCoin()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int coin = Util.Int(localplayerinfo["m_Coin"]);
        Transform labelcoin = transform.FindChild("Anchor_top/Sprite_bg/Label_jinbi");
        UILabel labelCoin = labelcoin.GetComponent<UILabel>();
        labelCoin.text = string.Format("{0}", coin);
    }

    void refreshDiamond()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int diamond = Util.Int(localplayerinfo["m_Diamond"]);
        Transform label_diamondObj = transform.FindChild("Anchor_righttop/Sprite_bg/Label_zuanshi");
        UILabel labelDiamond = label_diamondObj.GetComponent<UILabel>();
        labelDiamond.text = string.Format("{0}", diamond);
    }

    /// <summary>
    /// Shows the "UI Root" name plate under a model again once its entrance has finished, since
    /// refreshButton hides it while the model is still arriving. Only one app name uses the plate.
    /// </summary>
    void refreshButtonDelay(GameObject person)
    {
        Transform buttonObj = person.transform.FindChild("UI Root");
		if(AppConst.AppName == "happyrun")
		{
	        if (buttonObj != null && !buttonObj.gameObject.activeSelf)
	        {
	            buttonObj.gameObject.SetActive(true);
	        }
		}
    }
    
    /// <summary>
    /// Rebuilds the bottom panel for the role in m_CurRoleId: description, unlock price, buttons,
    /// quality sprite, attack and HP stars, and position dots. The role is found through its type,
    /// so m_rolesInfo must already hold that type. The two app names use different layouts, and the
    /// second skips all of it while RootId is 2.
    /// </summary>
    void refreshButton(GameObject person)
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleId = Util.Int(localplayerinfo["m_CurRoleId"]);
        int type = DataRole.getRoleType(roleId);
        UIHome.RoleInfo roleinfo = m_rolesInfo[type];
        DataRole role = new DataRole(roleinfo.Id);
        if (AppConst.AppName == "happyrun")
        {
                if (person != null)
                {
                    Transform buttonObj = person.transform.FindChild("UI Root");
                    if (buttonObj != null)
                    {
                        Transform offset = buttonObj.GetChild(0);
                        offset.FindChild("Label").GetComponent<UILabel>().text = roleinfo.Name;
                        buttonObj.gameObject.SetActive(false);
                    }
                }
        }

        if (AppConst.AppName == "happyrun")
        {
            Transform anchorbottom = transform.FindChild("root1/Anchor_bottom");

            Transform mode1Obj = anchorbottom.FindChild("Button_mode1");
            Transform mode2Obj = anchorbottom.FindChild("Button_mode2");

            UIButton mode1 = mode1Obj.GetComponent<UIButton>();
            UIButton mode2 = mode2Obj.GetComponent<UIButton>();


            Transform descLab = anchorbottom.FindChild("Sprite/Label_mandes");
            UILabel roleDesc = descLab.GetComponent<UILabel>();

            string desc = string.Empty;

            // The price suffix follows the same priority as buyPerson: diamonds if CostDiamond >
            // 0, else coins if CostCoin > 0, else the real-money price. Example: CostDiamond 0 and
            // CostCoin 5000 appends the 5000-coin text before the unlock word.
            if (roleinfo.IsHave == 0)
            {
                string temp_desc = string.Empty;
                if (roleinfo.CostDiamond > 0)
                {
                    temp_desc = string.Format("{0}钻石", roleinfo.CostDiamond);
                }
                else if (roleinfo.CostCoin > 0)
                {
                    temp_desc = string.Format("{0}金币", roleinfo.CostCoin);
                }
                else
                {
                    temp_desc = string.Format("{0}元", roleinfo.price);
                }
                desc = string.Format("{0}{1}解锁。", role.Description, temp_desc);

            }
            else
            {
                desc = role.Description;
            }
            roleDesc.text = desc;

            Transform levelupObj = anchorbottom.FindChild("Sprite/Button_levelup");
            Transform bianshenBtn = anchorbottom.FindChild("Sprite/Button_bianshen");
            Transform unlockObj = anchorbottom.FindChild("Sprite/Button_buy");

            Transform labelLevelup = levelupObj.FindChild("Label");
            UILabel labelDesc = labelLevelup.GetComponent<UILabel>();

            if (roleinfo.IsHave == 1)
            {
                levelupObj.gameObject.SetActive(true);
                unlockObj.gameObject.SetActive(false);
                // While the bianshen button is shown, the level-up button takes its mirrored x;
                // otherwise the level-up button is centered. Example: bianshen at x = 120 puts
                // level-up at x = -120.
                Vector3 basePos = bianshenBtn.localPosition;
                if (roleinfo.bianType > 0 || roleinfo.nextType > 0)
                {
                    bianshenBtn.gameObject.SetActive(true);
                    basePos.x = -basePos.x;
                }
                else
                {
                    bianshenBtn.gameObject.SetActive(false);
                    basePos.x = 0;
                }
                levelupObj.localPosition = basePos;
            }
            else
            {
                levelupObj.gameObject.SetActive(false);
                bianshenBtn.gameObject.SetActive(false);
                unlockObj.gameObject.SetActive(true);
                // For a role that is not owned, the bianshen button still appears when a form link
                // exists.
                if (roleinfo.bianType > 0 || roleinfo.nextType > 0)
                {
                    bianshenBtn.gameObject.SetActive(true);
                }
                else
                {
                    bianshenBtn.gameObject.SetActive(false);
                }
            }

            // StarNum selects the sprite home_quality_{n}, so each quality value needs a sprite of
            // that name.
            int starNum = roleinfo.StarNum;
            string spriteName = string.Format("home_quality_{0}", starNum);
            Transform spriteObj = anchorbottom.FindChild("Sprite/Sprite_frame/Sprite_quality");
            UISprite spriteQuality = spriteObj.GetComponent<UISprite>();
            spriteQuality.spriteName = spriteName;

            Transform gridObj1 = anchorbottom.FindChild("Sprite/Sprite_frame/Grid1");
            Transform gridObj2 = anchorbottom.FindChild("Sprite/Sprite_frame/Grid2");
            Transform orderObj = anchorbottom.FindChild("Sprite/Grid_order");

            UIGrid grid1 = gridObj1.GetComponent<UIGrid>();
            UIGrid grid2 = gridObj2.GetComponent<UIGrid>();
            UIGrid gridorder = orderObj.GetComponent<UIGrid>();
            setStarNum(grid1, roleinfo.AttackStar);
            setStarNum(grid2, roleinfo.HPStar);
            setRoleDot(gridorder);
            setZhanduiButtonShow();
        }
        else if (AppConst.AppName == "doulong")
        {
            // root1 is hidden while RootId is 2, so its panel is left alone until changeUI(1)
            // reaches this method again through changePerson.
            if (RootId == 2)
            {
                return;
            }
            Transform anchorbottom = transform.FindChild("root1/Anchor_bottom");
            string desc = role.Description;

            Transform descLab = anchorbottom.FindChild("Sprite/Label_mandes");
            UILabel roleDesc = descLab.GetComponent<UILabel>();
            roleDesc.text = desc;

            int starNum = roleinfo.StarNum;
            string spriteName = string.Format("home_quality_{0}", starNum);
            Transform spriteObj = anchorbottom.FindChild("Sprite/Sprite_quality");
            UISprite spriteQuality = spriteObj.GetComponent<UISprite>();
            spriteQuality.spriteName = spriteName;

            Transform gridObj1 = anchorbottom.FindChild("Sprite/Grid1");
            Transform gridObj2 = anchorbottom.FindChild("Sprite/Grid2");
            Transform orderObj = anchorbottom.FindChild("Sprite/Grid_order");

            UIGrid grid1 = gridObj1.GetComponent<UIGrid>();
            UIGrid grid2 = gridObj2.GetComponent<UIGrid>();
            UIGrid gridorder = orderObj.GetComponent<UIGrid>();
            setStarNum(grid1, roleinfo.AttackStar);
            setStarNum(grid2, roleinfo.HPStar);
            setRoleDot(gridorder);

            Transform label_name = anchorbottom.FindChild("Sprite/Label_name");
            label_name.GetComponent<UILabel>().text = roleinfo.Name;

            // Button_zhandou also serves as the buy button for a role that is not owned, showing
            // the price text; its click handler makes the same IsHave check.
            if (roleinfo.IsHave == 1)
            {
                anchorbottom.FindChild("Button_zhandou").FindChild("Label").GetComponent<UILabel>().text = "开始战斗";
            }
            else
            {
                string temp_desc = string.Empty;
                if (roleinfo.CostDiamond > 0)
                {
                    temp_desc = string.Format("{0}钻石", roleinfo.CostDiamond);
                }
                else if (roleinfo.CostCoin > 0)
                {
                    temp_desc = string.Format("{0}金币", roleinfo.CostCoin);
                }
                else
                {
                    temp_desc = string.Format("{0}元", roleinfo.price);
                }
                string p_desc = string.Format("{0}解锁", temp_desc);
                anchorbottom.FindChild("Button_zhandou").FindChild("Label").GetComponent<UILabel>().text = p_desc;
            }

            Transform bianObj = transform.FindChild("root1/Anchor_righttop/Button_bianshen");
            if (roleinfo.bianType > 0 || roleinfo.nextType > 0)
            {
                bianObj.gameObject.SetActive(true);
            }
            else
            {
                bianObj.gameObject.SetActive(false);
            }
            setZhanduiButtonShow(); 
        }
    }

    /// <summary>
    /// Shows Button_jiaoselibao while at least one role listed in the E_LIBAO_JIAOSE package is not
    /// yet owned; with a bGiftUI config key the button is left as it is. The type of each listed
    /// role must be a key of m_rolesInfo.
    /// </summary>
    void setZhanduiButtonShow()
    {
        bool bGiftOpen = LuaManager.ConfigHaveKey("bGiftUI");
        if (bGiftOpen)
        {
            return;
        }
        bool bShow = false;
        List<int> ids = DataPackage.getIds((int)LocalItemInfo.Package.E_LIBAO_JIAOSE);
        for (int i = 0; i < ids.Count; i++)
        {
            int roleType = DataRole.getRoleType(ids[i]);
            UIHome.RoleInfo info = m_rolesInfo[roleType];
            if (info.IsHave == 0)
            {
                bShow = true;
                break;
            }
        }
		if (AppConst.AppName == "happyrun")
        {
            Transform jiaoselibaoBtn = transform.FindChild("root1/Anchor_left/Button_jiaoselibao");
            jiaoselibaoBtn.gameObject.SetActive(bShow);
        }else if(AppConst.AppName == "doulong")
        {
            Transform jiaoselibaoBtn = transform.FindChild("root1/Anchor_left/Button_jiaoselibao");
            jiaoselibaoBtn.gameObject.SetActive(bShow);
        }
    }

    /// <summary>
    /// Hides the about button when the config call for "bAbout" returns null. For the second app
    /// name this applies only to root2, and only while RootId is 2.
    /// </summary>
    void CheckAboutButtonShow()
    {
        Transform p = null;
        if (AppConst.AppName == "happyrun")
        {
            p = transform.FindChild("root1");
        }else if(AppConst.AppName == "doulong")
        {
            if (RootId == 2)
            {
                p = transform.FindChild("root2");
            }else
            {
                return;
            }
        }

        object[] ret = LuaManager.callFunction("config/config", "getConfigData", "bAbout");
        if (ret[0] == null)
        {
            Transform aboutB = p.FindChild("Anchor_left/Button_guanyu");
            aboutB.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides Button_shouchonglibao once m_shouchonglibao is non-zero and shows it otherwise. The
    /// button sits on the left anchor for one app name and on the right anchor for the other.
    /// Nothing is done when the config has a bGiftUI key.
    /// </summary>
    public void CheckShouchongButtonShow()
    {
        bool bGiftOpen = LuaManager.ConfigHaveKey("bGiftUI");

        if (bGiftOpen)
        {
            return;
        }
        string appName = AppConst.AppName;
        string name = string.Empty;
        if (appName == "happyrun")
        {
            name = "root1/Anchor_left/Button_shouchonglibao";
        }
        else if (appName == "doulong")
        {
            name = "root1/Anchor_right/Button_shouchonglibao";
        }

        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int shouchongId = Util.Int(localplayerinfo["m_shouchonglibao"]);
        if (shouchongId != 0)
        {
            transform.FindChild(name).gameObject.SetActive(false);
            return;
        }
        else
        {
            transform.FindChild(name).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Static; fires the mianfeilibao guide step once. It returns at once when the guide index is
    /// already past that step. Otherwise it loads or initializes the stage data and triggers the
    /// step only if m_shouchonglibao is 0, the stage table holds at least two entries and
    /// m_firstPassStage3 is still 0. The flag is set to "1" and saved before the guide runs, so
    /// later calls do nothing.
    /// </summary>
    public static void CheckShouchongShow()
    {
        int guide_index = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0].ToString());
        LuaTable guide_table = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
        if (guide_index > Util.Int(guide_table["mianfeilibao"].ToString()))
        {
            return;
        }

        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int shouchongId = Util.Int(localplayerinfo["m_shouchonglibao"]);
        LuaTable localStageData;
        if (LocalDataManager.haveKey("LocalStageData"))
        {
            LuaManager.callFunction("localdata/localstagedata", "LocalStageData.readData");
            localStageData = LuaManager.Instance["localdata/localstagedata"].getTable("LocalStageData");
        }
        else
        {
            LuaManager.callFunction("localdata/localstagedata", "LocalStageData.InitData");
            localStageData = LuaManager.Instance["localdata/localstagedata"].getTable("LocalStageData");
        }
        LuaTable stagesData = (LuaTable)localStageData["m_stages"];
        int passFirstShouchong = Util.Int(localplayerinfo["m_firstPassStage3"]);
        //第一次如果没有升级和触发首充，直接弹对话节点, 并且纪录成功过状态
        if (shouchongId == 0 && stagesData.Count >= 2 && passFirstShouchong == 0)
        {
            localplayerinfo["m_firstPassStage3"] = "1";
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
            LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideIndex", Util.Int(guide_table["mianfeilibao"].ToString()));
            LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.GuideByIndex", Util.Int(guide_table["mianfeilibao"].ToString()));
        }
    }

    /// <summary>
    /// Packs the visible left-side buttons into the saved slots in order and leaves hidden ones
    /// where they are. Example: with the first button hidden, the second moves to slot 0 and the
    /// third to slot 1. Only one app name has this column, and a bGiftUI config key skips it.
    /// </summary>
    public void ArrangeButton()
    {
        bool bGiftOpen = LuaManager.ConfigHaveKey("bGiftUI");

        if (bGiftOpen)
        {
            return;
        }

        if (AppConst.AppName == "happyrun")
        {
            Transform LeftFirstButton = transform.FindChild("root1/Anchor_left/Button_shouchonglibao");
            Transform LeftSecondButton = transform.FindChild("root1/Anchor_left/Button_jiaoselibao");
            Transform LeftThirdButton = transform.FindChild("root1/Anchor_left/Button_libao");
            List<Transform> allbutton = new List<Transform>();
            allbutton.Add(LeftFirstButton);
            allbutton.Add(LeftSecondButton);
            allbutton.Add(LeftThirdButton);
            // Captured once, so the first call must come before any button has been moved; every
            // later call packs from the positions found on that first call.
            if (m_buttonsPos == null)
            {
                m_buttonsPos = new List<Vector3>();
                m_buttonsPos.Add(LeftFirstButton.localPosition);
                m_buttonsPos.Add(LeftSecondButton.localPosition);
                m_buttonsPos.Add(LeftThirdButton.localPosition);
            }
            int count = allbutton.Count;
            int baseIndex = 0;
            for (int i = 0; i < count; i++)
            {
                Vector3 pos = m_buttonsPos[baseIndex];
                if (allbutton[i].gameObject.activeSelf)
                {
                    allbutton[i].localPosition = pos;
                    baseIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Shows the finger hint on the level-up button while m_Guidelevelup is 0; Button_levelup sets
    /// it to -1 and saves.
    /// </summary>
    void guideLevelup()
    {
        Transform finger = transform.FindChild("root1/Anchor_bottom/Sprite/Button_levelup/Finger");
        if (finger != null)
        {
            LuaTable localguideinfo = LuaManager.Instance["localdata/localguideinfo"].getTable("LocalGuideInfo");
            int guidelevelup = Util.Int(localguideinfo["m_Guidelevelup"]);
            if (guidelevelup == 0)
            {
                finger.gameObject.SetActive(true);
            }
            else
            {
                finger.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Makes the grid hold starNum children. To grow, it clones the first child and keeps its name
    /// and scale; to shrink, it destroys the extra children at once and asks the grid to
    /// reposition. Growing needs at least one child to copy. Example: 2 children and starNum 4 adds
    /// two clones; starNum 1 destroys the second child.
    /// </summary>
    void setStarNum(UIGrid grid,int starNum)
    {
        List<Transform> childs = grid.GetChildList();
        if (starNum >= childs.Count)
        {
            Transform child1 = grid.GetChild(0);
            for (int i = childs.Count; i < starNum; i++)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(child1.gameObject);
                obj.name = child1.name;
                grid.AddChild(obj.transform, true);
                obj.transform.localScale = child1.localScale;
            }
        }
        else
        {
            for (int i = starNum; i < childs.Count; i++)
            {
                    GameObject.DestroyImmediate(childs[i].gameObject);
            }
            grid.repositionNow = true;
        }
    }

    /// <summary>
    /// Grows the dot grid to m_roleCount by cloning the first dot, then gives dot m_roleIndex the
    /// highlight color and the other dots white. Dots beyond m_roleCount are neither removed nor
    /// recolored.
    /// </summary>
    void setRoleDot(UIGrid grid)
    {
        List<Transform> dots = grid.GetChildList();
        if (dots.Count < m_roleCount)
        {
            Transform child1 = grid.GetChild(0);
            for (int i = dots.Count; i < m_roleCount; i++)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(child1.gameObject);
                obj.name = child1.name;
                grid.AddChild(obj.transform, true);
                obj.transform.localScale = child1.localScale;
            }

        }
        for (int i = 0; i < m_roleCount; i++)
        {
            Transform child = grid.GetChild(i);
            UISprite sprite = child.GetComponent<UISprite>();
            if (i == m_roleIndex)
            {
                sprite.color = new Color(152 / 255.0f, 1, 4 / 255.0f);
            }
            else
            {
                sprite.color = new Color(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Passed to RoleAction.GoAway in changePerson; the outgoing model is destroyed when GoAway
    /// calls back.
    /// </summary>
    void PersonLeaveCallback(GameObject person)
    {
        Destroy(person);
    }

    /// <summary>
    /// Runs when a model has finished entering, or at once for E_Idle. It idles the model, turns
    /// touch back on, shows the name plate again and stops the playing effect. The model's own
    /// AudioSource plays only while the guide flag is non-zero.
    /// </summary>
    void PersonEnterCallback(GameObject person)
    {
        RoleAction action = person.GetComponent<RoleAction>();
        action.setIdle();
        registerTouchHandler();
        refreshButtonDelay(person);
        SoundManager.Instance.StopEffect();
        int isGuide = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getIsGuide")[0]);
        if (isGuide == 0)
        {
            return;
        }
        AudioSource audioSource = person.GetComponent<AudioSource>();
        if (audioSource != null)
        {
            SoundManager.Instance.PlayEffect(audioSource);
        }
    }

    /// <summary>
    /// Deferred by Invoke from changePerson; starts the entrance of the model named "role" in
    /// m_EnterDir.
    /// </summary>
    void MoveInAction()
    {
        string roleName = "role";
        Transform personObj = m_container.transform.FindChild(roleName);
        if (m_EnterDir != RoleAction.MoveDir.E_Idle)
        {
            personObj.gameObject.SetActive(true);
            RoleAction action = personObj.GetComponent<RoleAction>();
            action.MoveIn(m_EnterDir, PersonEnterCallback);
        }
        else
        {
            PersonEnterCallback(personObj.gameObject);
        }
    }

    /// <summary>
    /// Swaps the shown model for the type at m_roleIndex; it does nothing unless RootId is 1. The
    /// old model is renamed "oldrole" first, so a lookup of "role" finds only the new one; it
    /// leaves in dir and PersonLeaveCallback destroys it. The prefab path comes from the role's
    /// ImageId. m_CurRoleId is written here, and buyPerson, Button_levelup and refreshButton read
    /// the current role from it.
    /// </summary>
    void changePerson(RoleAction.MoveDir dir)
    {
        if (RootId != 1)
        {
            return;
        }
        unregisterTouchHandler();
        string roleName = "role";
        Transform oldpersonObj = m_container.transform.FindChild(roleName);
        if (oldpersonObj != null)
        {
            oldpersonObj.name = "oldrole";
            RoleAction action = oldpersonObj.GetComponent<RoleAction>();
            action.GoAway(dir, PersonLeaveCallback);
        }
        m_EnterDir = dir;

        //保存
        int roleType = m_roles[m_roleIndex];
        UIHome.RoleInfo roleinfo = m_rolesInfo[roleType];
        DataRole role = new DataRole(roleinfo.Id);
        string path = "Prefabs/rolers/role_" + role.ImageId;

        UnityEngine.Object roleObj = AssetsManager.Load(path);
        GameObject obj = (GameObject)GameObject.Instantiate(roleObj);
        // Local position and scale are saved before reparenting and restored afterwards, because
        // assigning Transform.parent keeps the world transform and would change the local values.
        Vector3 localscale = obj.transform.localScale;
        Vector3 localpos = obj.transform.localPosition;
        obj.transform.parent = m_container.transform;	
        obj.transform.localPosition = localpos;
        obj.transform.localScale = localscale;
        obj.name = roleName;

        Invoke("MoveInAction", 0.0f);

        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        localplayerinfo["m_CurRoleId"] = roleinfo.Id;
        refreshButton(obj);
        print("UIHome changePerson id = " + roleinfo.Id);
    }

    /// <summary>
    /// Swap used by Button_bianshen. The new form is created hidden as "role" and the old one is
    /// renamed; m_CurRoleId and the panel are updated at once. The visual swap waits 0.5 s for
    /// FlyBianshen while the particle effect plays, and touch stays off until FlyEndCallback.
    /// </summary>
    void bianshenPerson()
    {
        unregisterTouchHandler();

        BianshenParticle.SetActive(true);
        BianshenParticle.particleSystem.Clear(true);
        BianshenParticle.particleSystem.Play(true);

        string roleName = "role";
        Transform oldpersonObj = m_container.transform.FindChild(roleName);
        if (oldpersonObj != null)
        {
            oldpersonObj.name = "oldrole";
        }

        //保存
        int roleType = m_roles[m_roleIndex];
        UIHome.RoleInfo roleinfo = m_rolesInfo[roleType];
        DataRole role = new DataRole(roleinfo.Id);
        string path = "Prefabs/rolers/role_" + role.ImageId;

        UnityEngine.Object roleObj = AssetsManager.Load(path);
        GameObject obj = (GameObject)GameObject.Instantiate(roleObj);
        Vector3 localscale = obj.transform.localScale;
        Vector3 localpos = obj.transform.localPosition;
        obj.transform.parent = m_container.transform;
        obj.transform.localPosition = localpos;
        obj.transform.localScale = localscale;
        obj.name = roleName;
        obj.SetActive(false);

        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        localplayerinfo["m_CurRoleId"] = roleinfo.Id;

        refreshButton(obj);

        Invoke("FlyBianshen", 0.5f);

    }

    /// <summary>
    /// With m_bianState 1 the old model is destroyed and the new one is shown flying in. With 0 the
    /// old model flies out and the new one stays hidden until FlyEndCallback shows it. Both
    /// animations run on the child named "role" inside each model.
    /// </summary>
    void FlyBianshen()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleId = Util.Int(localplayerinfo["m_CurRoleId"]);
        int type = DataRole.getRoleType(roleId);

        string oldName = "oldrole";
        Transform oldpersonObj = m_container.transform.FindChild(oldName);

        if (oldpersonObj != null)
        {
            if (m_bianState == 1)
            {
                Destroy(oldpersonObj.gameObject);
            }
            else
            {
                Transform oldpersonAnim = oldpersonObj.transform.FindChild("role");
                Animator animator = oldpersonAnim.GetComponent<Animator>();
                animator.enabled = true;
                animator.Play("role_flyout");
                Animation anim = oldpersonAnim.GetComponent<Animation>();
                anim.Play("Xuanfu");
            }
        }

        string name = "role";
        Transform personObj = m_container.transform.FindChild(name);
        if (m_bianState == 1)
        {
            personObj.gameObject.SetActive(true);
            Transform personAnim = personObj.transform.FindChild("role");
            Animator animator = personAnim.GetComponent<Animator>();
            animator.enabled = true;
            animator.Play("role_flyin");
            Animation anim = personAnim.GetComponent<Animation>();
            anim.Play("Xuanfu");
        }
    }

    /// <summary>
    /// Reached through Msg_AnimatorCallback when a fly animation ends. The new model is shown and
    /// idled and touch is registered again; with state 2 the leftover old model is destroyed.
    /// Unlike PersonEnterCallback, the AudioSource plays whatever the guide flag is.
    /// </summary>
    public void FlyEndCallback(int state)
    {
        registerTouchHandler();

        string name = "role";
        Transform personObj = m_container.transform.FindChild(name);
        personObj.gameObject.SetActive(true);
        refreshButtonDelay(personObj.gameObject);
        RoleAction action = personObj.GetComponent<RoleAction>();
        action.setIdle();

        if (state == 1)
        {

        }
        else if (state == 2)
        {
            string deleteObj = "oldrole";
            Transform oldpersonObj = m_container.transform.FindChild(deleteObj);
            if (oldpersonObj != null)
            {
                Destroy(oldpersonObj.gameObject);
            }
        }
        AudioSource audioSource = personObj.GetComponent<AudioSource>();
        if (audioSource != null)
        {
            SoundManager.Instance.PlayEffect(audioSource);
        }
    }

    /// <summary>
    /// Drags only matter on root1, where the role model lives.
    /// </summary>
    public override void onButtonDragStart(GameObject button)
    {
        if (RootId != 1)
        {
            return;
        }
        m_horOffset = 0;
    }

    public override void onButtonDrag(GameObject button, Vector2 delta)
    {
        if (RootId != 1)
        {
            return;
        }
        string name = button.name;
        switch (name)
        {
            case "Button_qiehuan":
                m_horOffset += delta.x;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A drag of at least 50 units on Button_qiehuan switches role. A rightward drag (positive
    /// offset) maps to E_Left, the previous index, and a leftward drag to the next. Example: deltas
    /// of 30 and 25 sum to 55 and step back one role.
    /// </summary>
    public override void onButtonDragEnd(GameObject button)
    {
        if (RootId != 1)
        {
            return;
        }
        string name = button.name;
        switch (name)
        {
            case "Button_qiehuan":
                if (m_horOffset >= 50)
                {
                    switchPerson(RoleAction.MoveDir.E_Left);
                }
                if (m_horOffset <= -50)
                {
                    switchPerson(RoleAction.MoveDir.E_Right);
                }
                break;
            default:
                break;
        }
        m_horOffset = 0;
    }

    /// <summary>
    /// Moves m_roleIndex with wrap-around and loads the new type. Example: with 4 roles, E_Left at
    /// index 0 goes to 3 and E_Right at index 3 goes to 0. Other directions do nothing.
    /// </summary>
    protected void switchPerson(RoleAction.MoveDir dir)
    {
        switch (dir)
        {
            case RoleAction.MoveDir.E_Left:
                m_roleIndex--;
                if (m_roleIndex < 0)
                {
                    m_roleIndex = m_roleCount - 1;
                }
                changePerson(dir);
                break;
            case RoleAction.MoveDir.E_Right:
                m_roleIndex++;
                if (m_roleIndex >= m_roleCount)
                {
                    m_roleIndex = 0;
                }
                changePerson(dir);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Two passes over the button name. The first drives the hidden log switch and may return
    /// early; the second handles the normal buttons and is reached only if checkPackageSign passes.
    /// </summary>
    public override void onButtonClick(GameObject button)
    {
        #region open log
        // Three taps each on blackdoor1, then blackdoor2, then blackdoor3 complete ShowLog; the
        // reverse order (3, 2, 1) completes HideLog. A tap counts toward a later step only once
        // each earlier step has three taps.
        switch (button.name)
        {
            case "Button_blackdoor1":
                ShowLog.step1++;
                if (HideLog.step1 >= 3 && HideLog.step2 >= 3)
                {
                    HideLog.step3++;
                }
                break;
            case "Button_blackdoor2":
                if (ShowLog.step1 >= 3)
                {
                    ShowLog.step2++;
                }
                if (HideLog.step1 >= 3)
                {
                    HideLog.step2++;
                }
                break;
            case "Button_blackdoor3":
                HideLog.step1++;
                if (ShowLog.step1 >= 3 && ShowLog.step2 >= 3)
                {
                    ShowLog.step3++;
                }
                break;
            case "Button_LogState":
                button.SetActive(false);
                // The button hides itself on every tap. ShowLog is checked first, so logging is
                // turned on if both sequences are complete, and a completed sequence resets both
                // counters.
                if (ShowLog.step3 >= 3)
                {
                    ShowLog = new Steps();
                    HideLog = new Steps();
                    AppConst.ShowLog = true;
                    UITiplayer.Show("Log Opened!");
                    return;
                }
                else if (HideLog.step3 >= 3)
                {
                    ShowLog = new Steps();
                    HideLog = new Steps();
                    AppConst.ShowLog = false;
                    UITiplayer.Show("Log Closed!");
                    return;
                }
                break;
            case "Button_setting":
                Transform logStateBtn = transform.FindChild("Anchor_top/Button_LogState");
                Transform logStateLabel = logStateBtn.FindChild("Label_State");
                // With a sequence complete, Button_setting reveals Button_LogState, labelled for
                // that sequence, and returns, so the settings UI does not open; otherwise the tap
                // falls through to the second switch, which opens it.
                if (ShowLog.step3 >= 3)
                {
                    logStateBtn.gameObject.SetActive(true);
                    logStateLabel.GetComponent<UILabel>().text = "ShowLog";
                    return;
                }
                else if (HideLog.step3 >= 3)
                {
                    logStateBtn.gameObject.SetActive(true);
                    logStateLabel.GetComponent<UILabel>().text = "HideLog";
                    return;
                }
                break;
        }
        #endregion

        // Every button below is blocked when checkPackageSign fails; the log switch above is not.
        if (!checkPackageSign())
        {
            return;
        }

        string name = button.name;
        switch (name)
        {
            case "Button_levelup":
                // Tapping level-up ends the finger hint for good, before the owned check runs.
                LuaTable localguideinfo = LuaManager.Instance["localdata/localguideinfo"].getTable("LocalGuideInfo");
                localguideinfo["m_Guidelevelup"] = -1;
                LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.Save");
                guideLevelup();


                LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int curId = Util.Int(localplayerinfo["m_CurRoleId"]);
                int type = DataRole.getRoleType(curId);
                UIHome.RoleInfo tmpinfo = m_rolesInfo[type];
                int is_have = tmpinfo.IsHave;
                if (is_have == 1)
                {
                    PluginUmeng.Event("GKClickLayerNum", "角色升级界面");
                    UIController.pushUI("CharacterLevelUp/ui_CharacterLevelUp");
                }
                else
                {
                    UITiplayer.Show("角色未解锁");
                }
                break;
            case "Button_renwu":
                PluginUmeng.Event("GKClickLayerNum", "任务界面");
                UIController.pushUI("task/ui_task");
                break;
            case "Button_setting":
                PluginUmeng.Event("GKClickLayerNum", "设置界面");
                UIController.pushUI("setting/ui_setting");
                break;
            case "Button_libao":
                PluginUmeng.Event("GKClickLayerNum", "道具礼包界面");
                // Opens the gift UI with the pack id saved in m_libaoId; Button_shouchonglibao
                // opens the same UI with id 1.
                LuaTable localpinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int libaoId = Util.Int(localpinfo["m_libaoId"]);
                UIController.pushUI("libao/ui_libao", libaoId);
                break;
            case "Button_chongwu":
                UIMessagebox.Show("功能尚未开启，敬请期待", string.Empty, string.Empty);
                UIMessagebox.setButtonNum(1);
                break;
            case "Button_shop":
                PluginUmeng.Event("GKClickLayerNum", "商店购买界面");
                UIController.pushUI("shop/ui_buy");
                break;
            case "Button_mode1":
                // One app name acts on the mode at once and requires the shown role to be owned.
                // The other only records m_mode and switches to root1, where Button_zhandou starts
                // the chosen mode.
                string app = AppConst.AppName;
                if (app == "happyrun")
                {
                    LuaTable localplayerinfo2 = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                    int curId2 = Util.Int(localplayerinfo2["m_CurRoleId"]);
                    int type2 = DataRole.getRoleType(curId2);
                    UIHome.RoleInfo tmpinfo2 = m_rolesInfo[type2];
                    int is_have2 = tmpinfo2.IsHave;
                    if (is_have2 == 0)
                    {
                        // Choosing button index 0 in the message box leads to buyPerson through
                        // messageboxCallback.
                        UIMessagebox.Show("角色没有解锁哦，是否需要购买？", string.Empty, string.Empty);
                        UIMessagebox.setCallBack(messageboxCallback);
                    }
                    else
                    {
                        PluginUmeng.Event("GKClickLayerNum", "闯关模式关卡界面");
                        UIController.runUI("stage/ui_stage");
                    }
                }
                else if (app == "doulong")
                {
                    changeUI(1);
                    m_mode = 1;
                }
                break;
            case "Button_mode2":
                //无尽模式
                int maxstage = UIStage.getPassStageNum();
                // Blocked until the stage count from UIStage reaches 4.
                if (maxstage < 4)
                {
                    UITiplayer.Show("无尽模式在第5关后开启！");
                    return;
                }
                string app2 = AppConst.AppName;
                if (app2 == "happyrun")
                {
                    LuaTable localplayerinfo3 = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                    int curId3 = Util.Int(localplayerinfo3["m_CurRoleId"]);
                    int type3 = DataRole.getRoleType(curId3);
                    UIHome.RoleInfo tmpinfo3 = m_rolesInfo[type3];
                    int is_have3 = tmpinfo3.IsHave;
                    if (is_have3 == 0)
                    {
                        UIMessagebox.Show("角色没有解锁哦，是否需要购买？", string.Empty, string.Empty);
                        UIMessagebox.setCallBack(messageboxCallback);
                    }
                    else
                    {
                        PluginUmeng.Event("GKClickLayerNum", "无尽模式补给道具界面");
                        UIController.pushUI("endlessmode/ui_endless");
                    }
                }
                else if (app2 == "doulong")
                {
                    changeUI(1);
                    m_mode = 2;
                }
                break;
            case "Button_addjinbi":
                PluginUmeng.Event("GKClickLayerNum", "商店购买界面");
                UIController.pushUI("shop/ui_buy");
                break;
            case "Button_addgold":
                PluginUmeng.Event("GKClickLayerNum", "商城充值界面");
                UIController.pushUI("shop/ui_pay");
                break;
            case "Button_left":
                switchPerson(RoleAction.MoveDir.E_Left);
                break;
            case "Button_right":
                switchPerson(RoleAction.MoveDir.E_Right);
                break;
            case "Button_shouchonglibao":
                PluginUmeng.Event("GKClickLayerNum", "首充礼包界面");
                UIController.pushUI("libao/ui_libao", 1);
                break;
            case "Button_duihuan":
                PluginUmeng.Event("GKClickLayerNum", "激活码兑换界面");
                UIController.pushUI("exchangecode/ui_exchangecode");
                break;
            case "Button_bianshen":
                LuaTable localplayerinfo1 = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int curId1 = Util.Int(localplayerinfo1["m_CurRoleId"]);
                int type1 = DataRole.getRoleType(curId1);
                UIHome.RoleInfo tmpinfo1 = m_rolesInfo[type1];
                // Transforming swaps the type stored at the current index, so browsing left or
                // right from here starts from the transformed form. The current role's own
                // bianType decides the way: a base form (no bianType) turns into its nextType with
                // m_bianState 1, a transformed form back into its bianType with m_bianState 0.
                if (tmpinfo1.bianType <= 0)
                {
                    if (tmpinfo1.nextType > 0)
                    {
                        m_roles[m_roleIndex] = tmpinfo1.nextType;
                        m_bianState = 1;
                        bianshenPerson();
                    }
                }
                else if (tmpinfo1.bianType > 0)
                {
                    if (tmpinfo1.bianType > 0)
                    {
                        m_roles[m_roleIndex] = tmpinfo1.bianType;
                        m_bianState = 0;
                        bianshenPerson();
                    }
                }
                break;
            case "Button_jiaoselibao":
                PluginUmeng.Event("GKClickLayerNum", "超人战队礼包界面");
                UIController.pushUI("superteam/ui_superteam", 2);
                break;
            case "Button_guanyu":
                UIController.pushUI("homepage/ui_guanyu");
                break;
            case "Button_exit":
                SystemManager.Instance.showMessageBox("警告", "是否退出游戏?", "是", "取消");
                break;
            case "Button_back":
                changeUI(2);
                break;
            // Buys the shown role if it is not owned; otherwise starts the mode stored in m_mode.
            // Mode 3 opens a connection with bBossFight set, so connectCallback sends ServerTime
            // and the boss UI opens from the reply.
            case "Button_zhandou":
                LuaTable localplayerinfo4 = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int curId4 = Util.Int(localplayerinfo4["m_CurRoleId"]);
                int type4 = DataRole.getRoleType(curId4);
                UIHome.RoleInfo tmpinfo4 = m_rolesInfo[type4];
                int is_have4 = tmpinfo4.IsHave;
                if (is_have4 == 0)
                {
                    buyPerson();
                    break;
                }
                //战斗
                if (m_mode == 1)
                {
                    PluginUmeng.Event("GKClickLayerNum", "闯关模式关卡界面");
                    UIController.runUI("stage/ui_stage");
                }
                else if (m_mode == 2)
                {
                    PluginUmeng.Event("GKClickLayerNum", "无尽模式补给道具界面");
                    UIController.pushUI("endlessmode/ui_endless");
                }
                else if (m_mode == 3)
                {
                    // bBossFight is set before connecting because connectCallback reads it to
                    // choose the request.
                    bBossFight = true;
                    bool isnetOpen = SystemManager.isNetworkAvailable();
                    if (isnetOpen)
                    {
                        NetworkManager.getInstance().ConnectNetwork(connectCallback);
                        UILoadingLayer.show(false);
                    }
                    else
                    {
                        UIMessagebox.Show("网络连接失败！", string.Empty, string.Empty);
                        UIMessagebox.setButtonNum(1);
                    }
                }
                break;
            case "Button_equip":
                UITiplayer.Show("功能未开启");
                break;
            case "Button_buy":
                buyPerson();
                break;
            case "Button_pvp":
                UITiplayer.Show("PVP对战");
                break;
            // Only records mode 3 and shows root1; the fight itself starts from Button_zhandou.
            case "Button_fightboss":
                changeUI(1);
                m_mode = 3;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds a random name from two separate draws over the name table. Rows are drawn until one
    /// has a non-empty familyname, then again until one has a non-empty name, and the two parts are
    /// joined with no separator. Draws use bounds 1 and name_count + 1, since the table is indexed
    /// from 1.
    /// </summary>
    private static string randName()
    {
        string path = "xlsdata/ld_playername";
        int name_count = Util.Int((LuaManager.callFunction(path, "LuaData_playername.getValuesCount")[0]));
        string familyName = string.Empty;
        while (true)
        {
            int index = GamePlugin.Random(1, name_count + 1);
            LuaTable random_name_table = (LuaTable)LuaManager.callFunction(path, "LuaData_playername.getValueTableByIndex", index)[0];
            familyName = random_name_table["familyname"].ToString();
            if (!string.IsNullOrEmpty(familyName))
            {
                break;
            }
        }
        string name = string.Empty;
        while (true)
        {
            int index = GamePlugin.Random(1, name_count + 1);
            LuaTable random_name_table = (LuaTable)LuaManager.callFunction(path, "LuaData_playername.getValueTableByIndex", index)[0];
            name = random_name_table["name"].ToString();
            if (!string.IsNullOrEmpty(name))
            {
                break;
            }
        }
        
        return familyName + name;
    }

    /// <summary>
    /// Builds m_rolesInfo with one entry per role type, and m_roles with only the types whose
    /// BianType is 0 or less, the ones browsing can land on. Owned ids come from the saved role
    /// list, created on first run. Afterwards each derived form writes its own type into its base's
    /// nextType, and m_roleIndex is set to the position of the current role's type.
    /// </summary>
    private void InitRoleInfo()
    {
        int count = DataRole.getRolesCount();
        // With no role data it logs and returns, leaving m_roles and m_rolesInfo as they were,
        // null on a fresh component.
        if (count <= 0)
        {
            Debug.LogError("UIHome get role count Invalid");
            return;
        }
        m_roles = new List<int>();
        m_rolesInfo = new Dictionary<int, UIHome.RoleInfo>();
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleid = Util.Int(localplayerinfo["m_CurRoleId"]);
        LuaTable localrolelist = LuaManager.Instance["localdata/localrolelist"].getTable("LocalRoleList");
        // First run: the list is cleared and seeded with the current role, or with the role_id of
        // row 1 of the init table when no positive id is stored.
        if (!LocalDataManager.haveKey("LocalRoleList"))
        {
            LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.Clear");
            if (roleid <= 0)
            {
                roleid = Util.Int((DataManager.getLuaValue("xlsdata/ld_init", "LuaData_init.seekValue", 1, "role_id")[0]));
                localplayerinfo["m_CurRoleId"] = roleid;
            }
            LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", roleid, false);
        }
        else
        {
            LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.readData");
        }

        Dictionary<int, int> ownedRoles = new Dictionary<int, int>();

        LuaTable uiroles = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getRoles")[0];
        for (int i = 1; i <= uiroles.Count; i++)
        {
            LuaTable temp = (LuaTable)uiroles[i];
            int roleId = Util.Int(temp["m_ObjectId"]);
            DataRole role = new DataRole(roleId);
            // One owned id is kept per type; a later entry of the same type is logged and skipped,
            // so the first in list order wins.
            if (ownedRoles.ContainsKey(role.RType))
            {
                Debug.LogWarning("InitRoleInfo data error:Repeat");
                continue;
            }
            ownedRoles.Add(role.RType, roleId);
        }

        // Falls back to the first saved role (Lua arrays start at 1) when no valid current id
        // exists.
        if (roleid <= 0)
        {
            LuaTable roletable2 = (LuaTable)uiroles[1];
            roleid = Util.Int(roletable2["m_ObjectId"]);
        }
        
        // Only the first entry of the process writes the current role; later entries keep whatever
        // changePerson stored last.
        if (!bEnterHomePage)
        {
            localplayerinfo["m_CurRoleId"] = roleid;
        }

        List<int> roleTypes = DataRole.getRolesType();
        for(int i = 0; i < roleTypes.Count; i++)
        {
            int roletype = roleTypes[i];
            int isHave = 0;
            int haveRoleId = 0;
            if (ownedRoles.ContainsKey(roletype))
            {
                haveRoleId = ownedRoles[roletype];
                isHave = 1;
            }
            else
            {
                // A type that is not owned is shown with its level-1 id.
                haveRoleId = DataRole.getRoleId(roleTypes[i], 1);
            }
            
            DataRole role = new DataRole(haveRoleId);

            UIHome.RoleInfo info = new UIHome.RoleInfo(haveRoleId);
            info.IsHave = isHave;
            info.CostCoin = role.CoinNum;
            info.CostDiamond = role.DiamondNum;
            info.Name = role.Name;
            info.StarNum = role.Quality;
            info.bianType = role.BianType;
            info.HPStar = role.HPStar;
            info.AttackStar = role.AttackStar;
            if (info.IsHave == 0)
            {
                // Roles that are not owned look up a payid in the package table and its price in
                // the payment config; with no package entry, both are set to -1.
                object[] package_ret = LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.quickseekValue", role.Id, "payid");
                if (package_ret != null && package_ret[0] != null)
                {
                    int payid = Util.Int(package_ret[0]);
                    package_ret = LuaManager.callFunction("config/payment", "Payment.getPayFieldByPayId", payid, "price");
                    int price = Util.Int(package_ret[0]);
                    info.payid = payid;
                    info.price = price;
                }
                else
                {
                    info.payid = -1;
                    info.price = -1;
                }
            }
            m_rolesInfo.Add(roletype, info);
            // Derived forms stay in m_rolesInfo for lookups but are left out of m_roles.
            if (role.BianType <= 0)
            {
                m_roles.Add(role.RType);
            }
        }

        m_roleCount = m_roles.Count;

        roleid = Util.Int(localplayerinfo["m_CurRoleId"]);
        int type = DataRole.getRoleType(roleid);
        // When the current role is a derived form, its type is not in m_roles, so the loop finds
        // nothing and m_roleIndex keeps its previous value.
        for (int i = 0; i < m_roleCount; i++)
        {
            if (m_roles[i] == type)
            {
                m_roleIndex = i;
                break;
            }
        }

        //init 
        foreach (KeyValuePair<int, UIHome.RoleInfo> pairs in m_rolesInfo)
        {
            RoleInfo info = pairs.Value;
            int roleType = pairs.Key;
            int baseType = info.bianType;
            // The base type must also be a key of m_rolesInfo, or the indexer throws
            // KeyNotFoundException. If two forms share a base, only one of them ends up in
            // nextType.
            if (baseType > 0)
            {
                UIHome.RoleInfo baseInfo = m_rolesInfo[baseType];
                baseInfo.nextType = roleType;
            }
        }

        m_bianState = 0;
        bRandRole = false;

        if (bEnterHomePage && bRandRole)
        {
            int index = GamePlugin.Random(0, m_roleCount);
            m_roleIndex = index;
            int type5 = m_roles[m_roleIndex];
            roleid = m_rolesInfo[type5].Id;
            localplayerinfo["m_CurRoleId"] = roleid;
            bRandRole = false;
        }
    }

    /// <summary>
    /// Loads the saved player info or, on a first run, creates it from row 1 of the init table with
    /// a random name, then saves. PowerUp is taken from the init table's vitmax on every call, not
    /// from saved data.
    /// </summary>
    public static void EnterGameInitPlayerInfo()
    {
        if (LocalDataManager.haveKey("LocalPlayerInfo"))
        {
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.readData");
            LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int vitMax = Util.Int((DataManager.getLuaValue("xlsdata/ld_init", "LuaData_init.seekValue", 1, "vitmax")[0]));
            localplayerinfo["PowerUp"] = vitMax;
            string timestr = localplayerinfo["m_time"].ToString();
            //兼容老的游戏版本留下的数据
            if (string.IsNullOrEmpty(timestr))
            {
                DateTime now = DateManager.getInstance().getDateTime();
                localplayerinfo["m_time"] = now.ToString(DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
            }
        }
        else
        {
            //get default
            string th_className = "xlsdata/ld_init";
            int diamond = Util.Int((DataManager.getLuaValue(th_className, "LuaData_init.seekValue", 1, "Diamond")[0]));
            int coin = Util.Int((DataManager.getLuaValue(th_className, "LuaData_init.seekValue", 1, "coin")[0]));
            int power = Util.Int((DataManager.getLuaValue(th_className, "LuaData_init.seekValue", 1, "vitality")[0]));
            int role_id = Util.Int((DataManager.getLuaValue(th_className, "LuaData_init.seekValue", 1, "role_id")[0]));
            int vitMax = Util.Int((DataManager.getLuaValue(th_className, "LuaData_init.seekValue", 1, "vitmax")[0]));
            LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            localplayerinfo["PowerUp"] = vitMax;
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.InitBase", coin, diamond, role_id, power);
            DateTime now = DateManager.getInstance().getDateTime();
            localplayerinfo["m_time"] = now.ToString(DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
            localplayerinfo["m_name"] = randName();
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
        }
    }

    /// <summary>
    /// Credits the power earned while the game was closed, computed from the saved m_time by
    /// EnterGameLoadPowerTime, and passes true as ChangePower's second argument, as UpdateTick
    /// does.
    /// </summary>
    public static void EnterGameInitPower()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        string timestr = localplayerinfo["m_time"].ToString();
        //update power
        int powerGain = EnterGameLoadPowerTime(timestr);
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangePower", powerGain, true);
    }

    /// <summary>
    /// When the config has a bSound key, the sound state comes from IAPPayment and is written into
    /// m_soundState. Otherwise the stored m_soundState decides, with 1 meaning on and any other
    /// value off.
    /// </summary>
    public static void EnterGameInitSoundState()
    {
        bool bSound = true;
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int soundState = Util.Int(localplayerinfo["m_soundState"]);
        if (LuaManager.ConfigHaveKey("bSound"))
        {
            //V6渠道，配置文件里没有声音，则就是检查了, 则要发送请求获取信息，同时设置本地音乐
            bSound = IAPPayment.getInstance().getSoundState();
            SoundManager.SoundEnable = bSound;
            localplayerinfo["m_soundState"] = bSound;
        }
        else
        {
            if (soundState == 1)
            {
                SoundManager.SoundEnable = true;
            }
            else
            {
                SoundManager.SoundEnable = false;
            }
        }
    }

    /// <summary>
    /// Counts the period boundaries, multiples of DateManager.PowerTime seconds since 1970-01-01,
    /// that lie after the saved time and no later than now. Example with PowerTime 300: saved 1000
    /// s is 100 s into its period, so the first boundary is 1200; now = 1100 gives 0, now = 1900
    /// gives 1 + 700 / 300 = 3. timeStr must match DateManager.TimeFormat, or ParseExact throws.
    /// </summary>
    public static int EnterGameLoadPowerTime(string timeStr)
    {
        DateTime time = DateTime.ParseExact(timeStr, DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
        TimeSpan cha = time - new DateTime(1970, 1, 1, 0, 0, 0);
        long timeInSec = (long)cha.TotalSeconds;
        DateManager dateMgr = DateManager.getInstance();
        DateTime now = dateMgr.getDateTime();
        cha = now - new DateTime(1970, 1, 1, 0, 0, 0);
        long nowinsec = (long)cha.TotalSeconds;
        int max_power_time = dateMgr.PowerTime;
        //启动之前第一个加1体力的剩余时间，刚好是这个值，则立刻加1体力
        int leftpower = max_power_time - (int)(timeInSec % max_power_time);
        int powerGain = 0;
        if (timeInSec + leftpower > nowinsec)
        {
            return powerGain;
        }
        //加体力,这个必须储存
        timeInSec = timeInSec + leftpower;
        powerGain = 1;
        powerGain += (int)(nowinsec - timeInSec) / max_power_time;
        return powerGain;
    }

    /// <summary>
    /// Reads the item list only when a save exists; with none, nothing is set up here.
    /// </summary>
    public static void InitItems()
    {
        if (LocalDataManager.haveKey("LocalItemList"))
        {
            LuaManager.callFunction("localdata/localitemlist", "LocalItemList.readData");
        }
    }

    /// <summary>
    /// Reads the saved daily tasks, or resets them when no save exists.
    /// </summary>
    public static void InitDailyTask()
    {
        if (LocalDataManager.haveKey("LocalDailyTask"))
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.readData");
        }
        else
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.ResetData");
        }
    }

    /// <summary>
    /// On first creation the achievement data is seeded with 1 for E_RoleUpgradeLevel and with the
    /// current role-list count for E_RoleNum, so InitRoleInfo has to create the role list before
    /// this runs.
    /// </summary>
    public static void InitAchievement()
    {
        if (LocalDataManager.haveKey("LocalAchievementData"))
        {
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.readData");
        }
        else
        {
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.InitData");
            //初始化默认角色个数成就
            int count = Util.Int(LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCount")[0]);
            int id = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_RoleUpgradeLevel")[0]);
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", id, 1);
            id = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_RoleNum")[0]);
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", id, count);
        }
    }

    /// <summary>
    /// Buys the role in m_CurRoleId with the first cost that applies: diamonds, then coins, then a
    /// real-money purchase by payid. Currency purchases deduct the cost, add the role and run
    /// buySuccess at once, and a shortfall only shows a tip. The real-money path finishes later in
    /// buycallback.
    /// </summary>
    private void buyPerson()
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int curId = Util.Int(localplayerinfo["m_CurRoleId"]);
        int type = DataRole.getRoleType(curId);
        UIHome.RoleInfo roleinfo = m_rolesInfo[type];

        if (roleinfo.CostDiamond > 0)
        {
            int diamond = Util.Int(localplayerinfo["m_Diamond"]);
            if (diamond < roleinfo.CostDiamond)
            {
                UITiplayer.Show("钻石不足，等不及就到商店买钻石吧");
            }
            else
            {
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -roleinfo.CostDiamond);
                LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", roleinfo.Id, true);
                PluginUmeng.Event("JSBugchaorenSuccess", roleinfo.Id.ToString());
                buySuccess();
            }
        }
        else if (roleinfo.CostCoin > 0)
        {
            int coin = Util.Int(localplayerinfo["m_Coin"]);
            if (coin < roleinfo.CostCoin)
            {
                UITiplayer.Show("金币不足，等不及就到商店买金币吧");
            }
            else
            {
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -roleinfo.CostCoin);
                LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", roleinfo.Id, true);
                PluginUmeng.Event("JSBugchaorenSuccess", roleinfo.Id.ToString());
                buySuccess();
            }
        }
        else
        {
            IAPPayment.getInstance().Purchase(roleinfo.payid, 1, buycallback);
        }
    }
    /// <summary>
    /// Handles the payment result, looking the role up from m_CurRoleId as it stands when the
    /// result arrives. Success adds the role and passes price and name to PluginUmeng.Pay. One
    /// specific role id also sets and saves m_shouchonglibao, which hides Button_shouchonglibao on
    /// its next check. Other results only show a tip, except NoNotice, which is only logged.
    /// </summary>
    private void buycallback(IAPPayment.PayRes state, Dictionary<string, string> info)
    {
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int curId = Util.Int(localplayerinfo["m_CurRoleId"]);
        int type = DataRole.getRoleType(curId);
        UIHome.RoleInfo roleinfo = m_rolesInfo[type];

        switch (state)
        {
            case IAPPayment.PayRes.Success:
                {
                    //首充购买
                    if (roleinfo.Id == 10100)
                    {
                        localplayerinfo["m_shouchonglibao"] = "1";
                        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                    }
                    LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", roleinfo.Id, true);
                    PluginUmeng.Event("JSBugchaorenSuccess", roleinfo.Id.ToString());
                    PluginUmeng.Pay(roleinfo.price, roleinfo.Name, 1);
                    buySuccess();
                }
                break;
            case IAPPayment.PayRes.Fail:
                UITiplayer.Show("付费失败");
                break;
            case IAPPayment.PayRes.Cancel:
                UITiplayer.Show("付费取消");
                break;
            case IAPPayment.PayRes.TimeOut:
                UITiplayer.Show("付费超时");
                break;
            case IAPPayment.PayRes.SimIllegal:
                UITiplayer.Show("支付异常，请检查SIM卡和飞行模式设置");
                break;
            case IAPPayment.PayRes.ChargeIllegal:
                UITiplayer.Show("付费异常");
                break;
            case IAPPayment.PayRes.UnknowOperator:
                UITiplayer.Show("未知运营商！");
                break;
            case IAPPayment.PayRes.NoSimcard:
                UITiplayer.Show("未检测到SIM卡，无法完成支付");
                break;
            case IAPPayment.PayRes.NoNotice:
                print("IAPPayment PayRes NoNotice");
                break;
            default:
                UITiplayer.Show("付费失败");
                break;
        }
    }
    /// <summary>
    /// Button index 0 of the unlock prompt starts buyPerson; true is returned to UIMessagebox for
    /// every button.
    /// </summary>
    private bool messageboxCallback(int buttonIndex)
    {
        if (buttonIndex == 0)
        {
            buyPerson();
        }
        return true;
    }

    /// <summary>
    /// Shows the lock sprite with its glow turning one full circle, and endShowText hides it 3 s
    /// later.
    /// </summary>
    public void buySuccess()
    {
        Transform lockSprite = transform.FindChild("root1/Anchor_center/Sprite_lock");
        lockSprite.gameObject.SetActive(true);
        Transform glowSprite = lockSprite.FindChild("Sprite_guang");
        iTween.RotateBy(glowSprite.gameObject, iTween.Hash("amount", new Vector3(0f, 0f, 360.0f), "speed", 30f));
        Invoke("endShowText", 3.0f);
    }
    public void endShowText()
    {
        Transform lockSprite = transform.FindChild("root1/Anchor_center/Sprite_lock");
        lockSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// On success, marks both the sign-in and task checks finished and stores the network date in
    /// SignDate, which SignCallback, TaskCallback and CheckIsNewDay compare against. On failure the
    /// states are left as they were.
    /// </summary>
    public static void NetTimeCallback(bool bSuccess, DateTime date)
    {
        if (bSuccess)
        {
            print("NetTimeCallback success!");
            SignState = 1;
            TaskState = 1;
            SignDate = date;
        }else
        {
            print("NetTimeCallback fail!");
        }
    }

    //时间相减比较是否跨越一天
    public static bool CheckIsNewDay()
    {
        // Compares the saved m_newdayTime with SignDate; it is a new day once SignDate has reached
        // the first midnight after the saved time. Example: a saved 10:00 gives onedaysec = 14 h,
        // so any SignDate from the next 00:00 on returns true. An empty saved value counts as
        // 1970-01-01. m_newDay is reset in the table but not saved here.
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        string timeStr = localplayerinfo["m_newdayTime"].ToString();
        DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
        if (timeStr != string.Empty)
        {
            time = DateTime.ParseExact(timeStr, DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
        }
        TimeSpan cha = time - new DateTime(1970, 1, 1, 0, 0, 0);
        long timeInSec = (long)cha.TotalSeconds;
        cha = SignDate - new DateTime(1970, 1, 1, 0, 0, 0);
        long nowinsec = (long)cha.TotalSeconds;
        int daySeconds = 24 * 60 * 60;
        int onedaysec = daySeconds - (int)(timeInSec % daySeconds);
        if (timeInSec + onedaysec > nowinsec)
        {
            return false;
        }
        //重置
        localplayerinfo["m_newDay"] = (0);
        return true;
    }

    /// <summary>
    /// Acts only once TaskState is 1 and uses the same day-boundary test as CheckIsNewDay. On a new
    /// day it clears m_newDay and m_ChallengeCountReset. In every case it then stores SignDate as
    /// the new m_newdayTime and saves, so the next check measures from this moment.
    /// </summary>
    public void TaskCallback()
    {
        if (TaskState == 1)
        {
            LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            string timeStr = localplayerinfo["m_newdayTime"].ToString();
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
            if (timeStr != string.Empty)
            {
                time = DateTime.ParseExact(timeStr, DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
            }
            TimeSpan cha = time - new DateTime(1970, 1, 1, 0, 0, 0);
            long timeInSec = (long)cha.TotalSeconds;
            cha = SignDate - new DateTime(1970, 1, 1, 0, 0, 0);
            long nowinsec = (long)cha.TotalSeconds;
            int daySeconds = 24 * 60 * 60;
            int onedaysec = daySeconds - (int)(timeInSec % daySeconds);
            if (timeInSec + onedaysec > nowinsec)
            {
            }
            else
            {
                //重置
                localplayerinfo["m_newDay"] = (0);
                localplayerinfo["m_ChallengeCountReset"] = (0);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
            }
            localplayerinfo["m_newdayTime"] = SignDate.ToString(DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
        }
    }

    /// <summary>
    /// Opens the sign-in UI when a day boundary has passed since the saved m_signTime, for at most
    /// seven sign-ins. It does nothing while a ui_sign object exists, before NetTimeCallback has
    /// set SignState to 1, before the guide reaches its qiandao entry, or once m_signId is above 7.
    /// </summary>
    public void SignCallback()
    {
        GameObject gameobj = GameObject.Find("ui_sign");
        if (gameobj != null)
        {
            return;
        }
        int guide_index = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex")[0].ToString());
        LuaTable localplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int signId = Util.Int(localplayerinfo["m_signId"]);
        LuaTable guide_table = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable")[0];
        if (SignState == 1 && guide_index >= Util.Int(guide_table["qiandao"].ToString()) && signId <= 7)
        {
            string timeStr = localplayerinfo["m_signTime"].ToString();
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
            if (timeStr != string.Empty)
            {
                time = DateTime.ParseExact(timeStr, DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                // No saved sign time means the count restarts, and the 1970 base makes the day
                // test below pass.
                signId = 0;
            }
            TimeSpan cha = time - new DateTime(1970, 1, 1, 0, 0, 0);
            long timeInSec = (long)cha.TotalSeconds;
            cha = SignDate - new DateTime(1970, 1, 1, 0, 0, 0);
            long nowinsec = (long)cha.TotalSeconds;
            int dayCount = 0;
            int daySeconds = 24 * 60 * 60;
            // Same boundary test as EnterGameLoadPowerTime, with a period of one day. Example:
            // last sign at 20:00 and SignDate at 09:00 the next day; the boundary falls 4 h after
            // the sign and has passed, so dayCount = 1 + 9 h / 24 h = 1.
            int onedaysec = daySeconds - (int)(timeInSec % daySeconds);
            //一天内
            if (timeInSec + onedaysec > nowinsec)
            {
            }
            else
            {
                timeInSec = timeInSec + onedaysec;
                dayCount = 1;
                dayCount += (int)(nowinsec - timeInSec) / daySeconds;
                if (dayCount < 0)
                {
                    dayCount = 0;
                }
            }
            //明天签到
            if (dayCount > 0)
            {
                //设置新的对象
                signId = signId + 1;
                // Going past 7 only stores the new id, so later calls stop at the signId check.
                // Otherwise ui_sign opens with the next sign number and SignDate as text;
                // m_signTime is not written here.
                if (signId > 7)
                {
                    localplayerinfo["m_signId"] = signId.ToString();
                    LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                }
                else
                {
                    string timeStr2 = SignDate.ToString(DateManager.TimeFormat, System.Globalization.CultureInfo.CurrentCulture);
                    UIController.pushUI("sign/ui_sign", signId, timeStr2);
                }
            }
        }
    }
}
