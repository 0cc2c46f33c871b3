/*
 * Runs the revive prompt: a radial countdown fills m_cover, and if it runs out before the player
 * acts, a settlement screen is opened based on app name and stage type. The revive mode is fixed
 * once in Start: baton when the role list counts more than one and item 70028 is held, otherwise
 * diamonds. Diamond revives cost 10 plus 5 per earlier revive, capped at 50, and a shortfall
 * routes through the pay screen, whose return triggers RefreshDiamond. In doulong endless stages
 * the settlement is reached through a chain of connect, optional register, then rank request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;
using System;

public class Revive : UIBase
{
    /// <summary>
    /// Chosen once by ReviveMode and read by onButtonClick to decide whether a revive press spends
    /// an item or diamonds.
    /// </summary>
    private enum ReviveType 
    {
        Baton,          // 接力棒
        Diamond,        // 钻石
    }

    /*
     *  外部引用
     * */
    #region
    public UISprite m_cover;
    /// <summary>
    /// Total countdown length in the same units as m_CDSub; with 200 and 0.01 the bar needs 20000
    /// frames to fill.
    /// </summary>
    public float m_CDTime = 200;            //复活时间
    /// <summary>
    /// Counts down from m_CDTime and is never reset after Start, so restarting CheckCD resumes the
    /// bar where it paused.
    /// </summary>
    private float m_leftCD;                 //剩余时间
    /// <summary>
    /// Subtracted once per frame, not per second, so the countdown's real duration depends on frame
    /// rate.
    /// </summary>
    private float m_CDSub = 0.01f;          //减少时间间隔
    public GameObject m_TrophyNode1;
    public GameObject m_TrophyNode2;
    public GameObject m_ReviveLabel;
    public GameObject m_ReviveCostIcon;
    public GameObject m_ReviveCostNum;
    public GameObject m_leftNum;
    #endregion

    private ReviveType m_reviveType;        //复活方式
    /// <summary>
    /// Captured once at Start; ReviveByBaton draws its random index from 0 to this value minus one.
    /// </summary>
    private int m_rolesCount;               //剩余角色数量
    private int m_buyIndex;                 //支付序列

    // Use this for initialization
    void Start()
    {
        // Starts the cover empty; CheckCD fills it toward 1 as the time left drops.
        m_cover.fillAmount = 0;
        m_leftCD = m_CDTime;
        m_rolesCount = GameAttribute.gameAttribute.leftRoleId.Count;
        InitTrophyNode();
        ReviveMode();
        // The observer must be removed in OnDestroy, or the notification center would keep calling
        // a destroyed component.
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_UIChange", MsgCallback);
        StartCoroutine("CheckCD");
    }
    public void MsgCallback(string msg, params object[] param)
    {
        switch (msg)
        {
            case "Msg_UIChange":
                string sourceName = param[0].ToString();
                string destinationName = param[1].ToString();
                int index = int.Parse(param[2].ToString());
                // Only a change from the pay screen back to this screen refreshes the balance;
                // other UI changes are ignored.
                if (sourceName == "ui_pay" && destinationName == "ui_Revive")
                {
                    RefreshDiamond();
                }
                break;
        }
    }
    /// <summary>
    /// Re-reads the balance after a purchase and restarts the countdown, which onButtonClick
    /// stopped when it sent the player to pay.
    /// </summary>
    void RefreshDiamond()
    {
        LuaInterface.LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int diamond = Util.Int(table["m_Diamond"]);
        UILabel label = m_leftNum.GetComponent<UILabel>();
        label.text = "( 剩余钻石：" + diamond.ToString() + " )";
        StartCoroutine("CheckCD");
    }
    void OnDestroy() 
    {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_UIChange", MsgCallback);
    }
    //初始化宝箱
    void InitTrophyNode()
    {
        int coinCount = FightUIControll.m_instance.GetCoinNum();
        int cash = FightUIControll.m_instance.GetDiamondNum();
        // With no diamond reward only the coin node is shown, and it is moved to world x = 0
        // (keeping y and z) so it sits centred alone.
        if (cash <= 0)
        {
            GameObject label1 = GameObject.Find("Trophy1Num");
            UILabel coinLabel1 = label1.GetComponent<UILabel>();
            coinLabel1.text = "x" + coinCount.ToString();
            m_TrophyNode2.SetActive(false);
            Vector3 pos = new Vector3(0.0f, m_TrophyNode1.transform.position.y, m_TrophyNode1.transform.position.z);
            m_TrophyNode1.transform.position = pos;
        }
        else
        {
            GameObject label1 = GameObject.Find("Trophy1Num");
            UILabel coinLabel1 = label1.GetComponent<UILabel>();
            coinLabel1.text = "x" + coinCount.ToString();
            GameObject label2 = GameObject.Find("Trophy2Num");
            UILabel cashLabel2 = label2.GetComponent<UILabel>();
            cashLabel2.text = "x" + cash.ToString();
        }
    }
    //根据复活模式变换文字及图片
    void ReviveMode() 
    {
        // Both counts come from Lua; the first return value of each call holds the number.
        object[] items = LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCount");
        int roleCount = Util.Int(items[0]);
        object[] relive_item = LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70028);
        int reliveCount = Util.Int(relive_item[0]);
        // Example: two roles and one item give baton mode; one role, or zero items, falls through
        // to diamond mode.
        if (roleCount > 1 && reliveCount >= 1)
        {
            string appName = SimpleFramework.AppConst.AppName;
            // The label and button skins differ per app; any other app name skips this styling but
            // still gets the icon and cost set below.
            if (appName == "happyrun")
            {
                UILabel label = m_ReviveLabel.GetComponent<UILabel>();
                label.text = "金色接力棒";
                label.effectColor = new Color(0.7254902f, 0.40784314f, 0.0f);

                GameObject ButtonRevive = GetGameObjectByName("ButtonRevive");
                UIButton btn = ButtonRevive.GetComponent<UIButton>();
                btn.normalSprite = "common2_btn1_nor";
                btn.pressedSprite = "common2_btn1_sel";

                UILabel label2 = m_leftNum.GetComponent<UILabel>();
                label2.text = "( 剩余接力棒：" + reliveCount.ToString() + " )";
            }
            else if (appName == "doulong")
            {
                UILabel label = m_ReviveLabel.GetComponent<UILabel>();
                label.effectColor = new Color(0.7254902f, 0.40784314f, 0.0f);

                GameObject ButtonRevive = GetGameObjectByName("ButtonRevive");
                UISprite spr = ButtonRevive.GetComponent<UISprite>();
                spr.spriteName = "common_btn3_nor";
                UIButton btn = ButtonRevive.GetComponent<UIButton>();
                btn.normalSprite = "common_btn3_nor";
                btn.pressedSprite = "common_btn3_sel";

                UILabel label2 = m_leftNum.GetComponent<UILabel>();
                label2.text = "( 剩余斗龙召唤器：" + reliveCount.ToString() + " )";
            }

            
            UISprite sprite = m_ReviveCostIcon.GetComponent<UISprite>();
            sprite.spriteName = "common_bang2";

            UILabel costNum = m_ReviveCostNum.GetComponent<UILabel>();
            // A baton revive always costs exactly one item, matching the single decrement in
            // ReviveByBaton.
            costNum.text = "x" + 1;
            m_reviveType = ReviveType.Baton;
        }
        else 
        {
            UILabel costNum = m_ReviveCostNum.GetComponent<UILabel>();
            // Same formula as onButtonClick and ReLive: ReliveCount 0 gives 10, 3 gives 25, and 9
            // would give 55 but is capped at 50.
            int diamondCost = 10 + GameAttribute.gameAttribute.ReliveCount * 5;
            if (diamondCost > 50) //钻石上限
            {
                diamondCost = 50;
            }
            costNum.text = "x" + diamondCost.ToString();

            LuaInterface.LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int diamond = Util.Int(table["m_Diamond"]);

            UILabel label = m_leftNum.GetComponent<UILabel>();
            label.text = "( 剩余钻石：" + diamond.ToString() + " )";
            m_reviveType = ReviveType.Diamond;
        }
    }

	// Update is called once per frame
	void Update () 
    {   

	}

    //倒计时
    IEnumerator CheckCD() 
    {
        // Each pass lowers the time left and waits one frame; fillAmount goes 0 to 1, e.g. 150
        // left of 200 shows 0.25.
        while (m_leftCD > 0)
        {
            m_leftCD -= m_CDSub;
            m_cover.fillAmount = 1 - m_leftCD / m_CDTime;
            yield return 0;
        }
        // Reached only when the countdown runs out, and it makes the same choice of screen as the
        // close button, except that this doulong boss branch also plays the lost sound.
        DataStage stage = new DataStage(GameAttribute.StageId);
        //判断打开哪种结算界面
        string appName = SimpleFramework.AppConst.AppName;
        if (appName == "happyrun")
        {
            if (stage.SType == DataStage.StageType.E_Stage)
            {
                if (GameAttribute.gameAttribute.isStageWin)
                {
                    UIController.runUI("settlement/ui_SettlementWin");
                }
                else
                {
                    SoundManager.Instance.PlayEffect("lost");
                    UIController.runUI("settlement/ui_SettlementLost");
                }
            }
            else if (stage.SType == DataStage.StageType.E_Endless)
            {
                UIController.runUI("settlement/ui_SettlementEndless");
            }
        }
        else if (appName == "doulong") 
        {
            if (stage.SType == DataStage.StageType.E_Endless)
            {
                /*
                 * 成功条件:连接网络成功且玩家有账号(userId大于0)
                 * 第一:如果无账号则注册
                 * 第二:如果有账号则直接发送排行榜请求
                 * */
                bool bNetwork = SystemManager.isNetworkAvailable();
                // Offline endless runs skip the ranking and show the settlement with Rank 0.
                if (bNetwork)
                {
                    connectNetwork();
                }
                else
                {
                    GameAttribute.gameAttribute.Rank = 0;
                    UIController.runUI("settlement/ui_SettlementEndless");
                }
            }
            else if (stage.SType == DataStage.StageType.E_Stage)
            {
                if (GameAttribute.gameAttribute.isStageWin)
                {
                    UIController.runUI("settlement/ui_SettlementWin");
                }
                else
                {
                    SoundManager.Instance.PlayEffect("lost");
                   
                    UIController.runUI("settlement/ui_SettlementLost");
                }
            }
            else if (stage.SType == DataStage.StageType.E_ChallengeBoss)
            {
                SoundManager.Instance.PlayEffect("lost");
                UIController.runUI("settlement/ui_BossFightLost");
            }
        }
        
	    yield return 0;
    }
    //-------------------------网络相关：开始-------------------------------
    void connectNetwork()
    {
        // The result arrives asynchronously in connectCallback.
        NetworkManager.getInstance().ConnectNetwork(connectCallback);

    }
    /// <summary>
    /// 1 means connected and goes on to SendData; -1 (timeout) and -2 (failure) show the endless
    /// settlement with Rank 0; any other code does nothing here.
    /// </summary>
    void connectCallback(int ret)
    {
        if (ret == 1)
        {
            print("网络连接成功！");
            SendData();
        }
        else if (ret == -1)
        {
            GameAttribute.gameAttribute.Rank = 0;
            UIController.pushUI("settlement/ui_SettlementEndless");
            print("网络连接超时！");
        }
        else if (ret == -2)
        {
            GameAttribute.gameAttribute.Rank = 0;
            UIController.pushUI("settlement/ui_SettlementEndless");
            print("网络连接失败！");
        }
    }
    void SendData()
    {
        LuaInterface.LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");

        int userId = Util.Int(table["m_userId"]);
        string protoName = string.Empty;
        byte[] itemBuffer = null;
        // A user id of 0 or less means no account yet, so a Register request with the player name
        // is sent instead of the rank request.
        if (userId <= 0)
        {
            string name = table["m_name"].ToString();
            protoName = "Register";
            itemBuffer = LuaManager.getLuaSendData(protoName, name);
        }
        else
        {
            protoName = "RankList";
            int score = Util.Int(table["m_MaxScore"]);
            itemBuffer = LuaManager.getLuaSendData(protoName, userId, score);
        }
        // The wire id is looked up from the proto name so the reply can be decoded by name in
        // NetworkCallback.
        int protoNum = LuaManager.getProtoId(protoName);
        NetworkManager.getInstance().SendMessage(protoNum, itemBuffer, NetworkCallback);
    }
    public void NetworkCallback(int protoNum, byte[] data) 
    {
        string protoName = LuaManager.getProtoName(protoNum);
        LuaInterface.LuaTable receiveData = LuaManager.getLuaReceiveData(protoName, data);
        // Every reply is expected to carry a res table with a succeed flag, read before branching
        // on the proto.
        LuaInterface.LuaTable res = (LuaInterface.LuaTable)receiveData["res"];
        bool succeed = Util.Bool(res["succeed"]);
        switch (protoName)
        {
            case "Register":
                if (succeed)
                {
                    int userid = Util.Int(receiveData["userid"]);
                    LuaInterface.LuaTable pinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                    pinfo["m_userId"] = userid;
                    LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                    // After storing and saving the new id, reconnecting runs SendData again, which
                    // now sees a positive id and sends RankList.
                    connectNetwork();
                }
                else
                {
                    GameAttribute.gameAttribute.Rank = 0;
                    UIController.pushUI("settlement/ui_SettlementEndless");
                }
                break;
            case "RankList":
                {
                    if (succeed)
                    {
                        // The returned rank is stored for the endless settlement screen opened
                        // next.
                        GameAttribute.gameAttribute.Rank = Util.Int(receiveData["myrank"]);
                        UIController.pushUI("settlement/ui_SettlementEndless");
                    }
                    else
                    {
                        GameAttribute.gameAttribute.Rank = 0;
                        UIController.pushUI("settlement/ui_SettlementEndless");
                    }
                }
                break;
        }
    }
    //-------------------------网络相关：结束-------------------------------

    //-------------------------支付相关：开始-------------------------------
    //购买钻石
    void BuyDiamond() 
    {
        // The pay screen's return is caught by MsgCallback as a UI change from ui_pay to
        // ui_Revive.
        UIController.pushUI("shop/ui_pay");
    }
    /// <summary>
    /// Success grants diamonds and revives; NoNotice only logs; every other result, including
    /// unlisted ones, offers to retry.
    /// </summary>
    void PayCallback(IAPPayment.PayRes state, Dictionary<string, string> info)
    {
        switch (state)
        {
            case IAPPayment.PayRes.Success:
                BuyDiamondSuccess();
                break;
            case IAPPayment.PayRes.Fail:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.Cancel:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.TimeOut:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.SimIllegal:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.ChargeIllegal:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.UnknowOperator:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.NoSimcard:
                RepeatBuy();
                break;
            case IAPPayment.PayRes.NoNotice:
                print("IAPPayment PayRes NoNotice");
                break;
            default:
                RepeatBuy();
                break;
        }
    }
    void RepeatBuy()
    {
        // The dialog reports the chosen button to RepeatBuyCallback.
        UIMessagebox.Show("购买失败,是否重新购买？", string.Empty, string.Empty);
        UIMessagebox.MessageCallBack cb = new UIMessagebox.MessageCallBack(RepeatBuyCallback);
        UIMessagebox.setCallBack(cb);
    }
    void BuyAgain()
    {
        // Looks up the recharge id in the recharge table row at m_buyIndex and buys one unit of
        // it.
        object[] rechargeId = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex", m_buyIndex, "id");
        int id = Util.Int(rechargeId[0]);
        IAPPayment.getInstance().Purchase(id, 1, PayCallback);
    }
    public bool RepeatBuyCallback(int index)
    {
        // Button 0 retries the purchase; any other button resumes the paused countdown.
        if (index == 0)
        {
            BuyAgain();
            return true;
        }
        else
        {
            StartCoroutine("CheckCD");
            return true;
        }
    }
    void BuyDiamondSuccess()
    {
        // Reads the same recharge row as BuyAgain: field 2 is a drop id, and field 4 is the price.
        object[] rechargeRow = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueByIndex", m_buyIndex);

        DataDrops dataDrops = new DataDrops(Util.Int(rechargeRow[2].ToString()));

        // The first drop's Number is taken as the number of diamonds granted.
        DataDrop dataDrop = dataDrops.getItemAtIndex(0);
        int number = dataDrop.Number;

        int price = Util.Int(rechargeRow[4].ToString());

        /*
         * 付费点统计
         * */
        PluginUmeng.Pay(price, number);

        // Diamonds are added before ReLive, which deducts the current revive cost from the new
        // balance.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", number);
        ReLive();
        UIController.popUI();
    }
    //-------------------------支付相关：结束-------------------------------

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonRevive")
        {
            // Pausing first stops the countdown from opening a settlement while the revive or a
            // pay dialog is in progress.
            StopCoroutine("CheckCD");
            if(m_reviveType == ReviveType.Baton)
			{
                // ReviveByBaton pops this UI itself, so no pop follows here.
                ReviveByBaton();
                FightUIControll.m_instance.isSurvive = true;
            }
            else if (m_reviveType == ReviveType.Diamond)
            {
                //检查钻石
                LuaInterface.LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int diamond = Util.Int(table["m_Diamond"]);

                // Must match the cost shown by ReviveMode and charged by ReLive, since the balance
                // is checked against it.
                int diamondCost = 10 + GameAttribute.gameAttribute.ReliveCount * 5;
                if (diamondCost > 50) //钻石上限
                {
                    diamondCost = 50;
                }

                if (diamond < diamondCost)
                {
                    UIMessagebox.Show("钻石不足,请充值！", string.Empty, string.Empty);
                    UIMessagebox.MessageCallBack cb = new UIMessagebox.MessageCallBack(GotoPay);
                    UIMessagebox.setCallBack(cb);
                    // Returning here skips the revive statistics event; the countdown stays paused
                    // until GotoPay resumes it or leaves for the pay screen.
                    return;
                }
                FightUIControll.m_instance.isSurvive = true;
                //复活
                ReLive();
                // ReLive has already charged the diamonds and raised ReliveCount, so this pop
                // closes the prompt after the cost is paid.
                UIController.popUI();
                
            }
            //复活统计
            PluginUmeng.Event("WJreviveNum");
        }
        else if (button.name == "ButtonClose")
        {
            // Closing without reviving picks the settlement screen the same way CheckCD does when
            // the countdown ends.
            DataStage stage = new DataStage(GameAttribute.StageId);

            //判断打开哪种结算界面
            string appName = SimpleFramework.AppConst.AppName;
            if (appName == "happyrun")
            {
                if (stage.SType == DataStage.StageType.E_Stage) 
                {
                    if (GameAttribute.gameAttribute.isStageWin)
                    {
                        UIController.runUI("settlement/ui_SettlementWin");
                    }
                    else
                    {
                        SoundManager.Instance.PlayEffect("lost");
                        UIController.runUI("settlement/ui_SettlementLost");
                    }
                }
                else if(stage.SType == DataStage.StageType.E_Endless)
                {
                    UIController.runUI("settlement/ui_SettlementEndless");
                }           
            }
            else if (appName == "doulong") 
            {
                if (stage.SType == DataStage.StageType.E_Endless)
                {
                    /*
                     * 成功条件:连接网络成功且玩家有账号(userId大于0)
                     * 第一:如果无账号则注册
                     * 第二:如果有账号则直接发送排行榜请求
                     * */
                    bool bNetwork = SystemManager.isNetworkAvailable();
                    if (bNetwork)
                    {
                        connectNetwork();
                    }
                    else
                    {
                        GameAttribute.gameAttribute.Rank = 0;
                        UIController.runUI("settlement/ui_SettlementEndless");
                    }
                }
                else if (stage.SType == DataStage.StageType.E_Stage)
                {
                    if (GameAttribute.gameAttribute.isStageWin)
                    {
                        UIController.runUI("settlement/ui_SettlementWin");
                    }
                    else
                    {
                        SoundManager.Instance.PlayEffect("lost");
                        UIController.runUI("settlement/ui_SettlementLost");
                    }
                }
                else if (stage.SType == DataStage.StageType.E_ChallengeBoss) 
                {
                    UIController.runUI("settlement/ui_BossFightLost");
                }
            }
        }
    }

    /*
     * 接力棒复活
     * */
    public void ReviveByBaton()
    {
        //1.扣除接力棒
        LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", 70028, -1);

        //2.替换角色

        playerControl.WorldDirection worldDirection = playerControl.instance.curDirection;
        // Direction and position are saved before the old player is destroyed, then stored in
        // GameAttribute for the replacement.
        Vector3 worldPos = playerControl.instance.transform.position;
        
        //2.1释放旧的角色
        GameObject oldPlayer = GameObject.Find("Player");
        // The old object must be gone before the new one is named Player, so later lookups by that
        // name find only the replacement.
        GameObject.Destroy(oldPlayer.gameObject);

        //2.2生成新的角色
        
        int index = UnityEngine.Random.Range(0, m_rolesCount);
        // Random.Range with int bounds excludes the upper bound, so with three roles index is 0, 1
        // or 2.
        int roleId = GameAttribute.gameAttribute.leftRoleId[index];

        LuaInterface.LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        table["m_CurRoleId"] = roleId;

        object[] roleArray = LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId);
        LuaInterface.LuaTable roleTable = (LuaInterface.LuaTable)roleArray[0];

        int imageRes = Util.Int(roleTable["image"]);

        // The prefab path uses the role's image field, e.g. image 3 loads Prefabs/player/player_3.
        string roleUrl = string.Format("Prefabs/player/player_{0}", imageRes);
        var roleObj = AssetsManager.Load(roleUrl);
        var role = (GameObject)Instantiate(roleObj);
        // Named Player so this method's GameObject.Find on a later revive finds it.
        role.name = "Player";

        //2.3设置新角色在UI上的小部件
        CameraFollow.instance.target = role.transform;
        FightUIControll.m_instance.isChangePlayer = true;
        // The fight UI is pointed at the new player's controller, and attack and skills are reset
        // for it.
        FightUIControll.m_instance.player = role.GetComponent<playerControl>();
        
        FightUIControll.m_instance.SetAttackEnable(true);
        FightUIControll.m_instance.ResetSkill();

        //2.4赋值额外属性
        GameAttribute.gameAttribute.isChangePlayer = true;
        GameAttribute.gameAttribute.direction = worldDirection;
        GameAttribute.gameAttribute.position = worldPos;
        // Counting baton revives too means a later diamond revive in the same run costs more.
        GameAttribute.gameAttribute.ReliveCount++;

        //2.5发布复活动画帧侦听
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ReLive", 0);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RebronBegin");

        // Both revive paths set the same move speed after posting the revive notifications.
        GameAttribute.gameAttribute.moveSpeed = 30;
        //复活记录
        object[] reliveVal = LuaManager.callFunction("localdata/localachievementdata","LocalAchievementData.AchieveType" ,"E_ReliveCount");
        int reliveEnum = Util.Int(reliveVal[0]);
        // The achievement type id is fetched from Lua by name, then its counter is increased by
        // one.
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", reliveEnum, 1);

        //------------------
        DataStage stage = new DataStage(GameAttribute.StageId);
        // The daily task value is only set in endless stages.
        if (stage.SType == DataStage.StageType.E_Endless) 
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_reliveCount", 1);
        }
        UIController.popUI();
    }

    //进入支付界面
    public bool GotoPay(int index) 
    {
        // Button 0 closes the current UI and opens the pay screen, leaving the countdown paused
        // until RefreshDiamond restarts it; any other button resumes the countdown.
        if (index == 0)
        {
            UIController.popUI();
            BuyDiamond();
            return false;
        }
        else 
        {
            StartCoroutine("CheckCD");
            return true;
        }
    }
    void ReLive() 
    {
        // The cost uses ReliveCount before this method increments it, so it matches the amount
        // shown and checked.
        int diamondCost = 10 + GameAttribute.gameAttribute.ReliveCount * 5;
        if (diamondCost > 50) //钻石上限
        {
            diamondCost = 50;
        }
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -diamondCost);

        // Unlike the baton path the same character continues, so HP is refilled and both
        // change-player flags are cleared.
        GameAttribute.gameAttribute.CurRoleHP = GameAttribute.gameAttribute.MaxRoleHp;
        GameAttribute.gameAttribute.ReliveCount++;
        FightUIControll.m_instance.isChangePlayer = false;
        GameAttribute.gameAttribute.isChangePlayer = false;

        object[] reliveVal = LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_ReliveCount");
        int reliveEnum = Util.Int(reliveVal[0]);
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", reliveEnum, 1);

        //-----------------
        DataStage stage = new DataStage(GameAttribute.StageId);
        if (stage.SType == DataStage.StageType.E_Endless)
        {
            LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_reliveCount", 1);
        }

        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_ReLive", 0);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RebronBegin");
        GameAttribute.gameAttribute.moveSpeed = 30;

    }
    GameObject GetGameObjectByName(string name)
    {
        // GetComponentsInChildren includes this object itself and skips inactive children; the
        // first match in that order is returned, or null if none matches.
        Transform[] trans = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if (tran.name == name)
            {
                return tran.gameObject;
            }
        }
        return null;
    }
}
