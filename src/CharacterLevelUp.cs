/*
 * Drives the character upgrade screen: it reads the current role row from Lua data tables and
 * shows its HP, attack and level beside the next level's values. The player can spend coins for
 * one level, buy straight to the top level through an in-app purchase, or level either of two
 * skills. Start loads the current, next and top-level role rows, caches scene objects, and fills
 * the labels, sliders, role model and skill panels; later clicks refresh the same fields. Role
 * rows are fetched by id, and the next level is taken as id plus one, so the levels of one role
 * must sit at consecutive ids. Behaviour branches on AppConst.AppName, with separate layouts for
 * happyrun and doulong, and reaching the top level permanently switches the screen to its max
 * layout.
 */
using Debuger;
using LuaInterface;
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleFramework;

public class CharacterLevelUp : UIBase
{
    private UISlider hpSlider;
    private UISlider attackSlider;
    /// <summary>
    /// Current and next level's HP after the item bonus applied in initRoler; these feed only the
    /// labels, while the sliders read the raw table values.
    /// </summary>
    private int m_currentLife;
    private int m_nextLife;
    private int m_currentAttack;
    private int m_nextAttack;
    private int m_currentLevel;
    private int m_nextLevel;
    private int m_nextLevelNeedMoney;
    /// <summary>
    /// Price of the one-key max purchase, taken from the last matching recharge row found by
    /// initPayId and shown on MaxUpMoney with a currency suffix.
    /// </summary>
    private int m_OneKeyMax;
    /// <summary>
    /// Row of the role at its current level; it is replaced on every level-up and is the source for
    /// cost, name, image and slider values.
    /// </summary>
    private LuaTable m_role;
    /// <summary>
    /// Row at m_currentId + 1, loaded only while the role is below its top level.
    /// </summary>
    private LuaTable m_roleNext;
    /// <summary>
    /// Row for the same role at its top level, used as the slider denominator and for the doulong
    /// level cap text.
    /// </summary>
    private LuaTable m_MaxRole;
    /// <summary>
    /// Id of the current role row; Start reads it from LocalPlayerInfo and UpdateAfterLevelUp
    /// advances it by one per paid level.
    /// </summary>
    private int m_currentId;
    private DataSkill m_skill1;
    private DataSkill m_skill2;
    /// <summary>
    /// One-based indices of recharge rows of type 3 for the configured channel; MaxLevelUp buys the
    /// first one, so the list must hold at least one entry when that button is pressed.
    /// </summary>
    public List<int> m_Ids;
    /// <summary>
    /// These tip objects are cached at Start before being hidden, because GetGameObjectByName skips
    /// inactive objects and could no longer find them afterwards.
    /// </summary>
    private GameObject m_LevelMaxTip;
    private GameObject m_finger;
    private GameObject m_LevelTipNode;
    /// <summary>
    /// Gate for the LevelUp and MaxLevelUp buttons; it is cleared while the level-up tip is shown
    /// and restored by HideLevelTipNode.
    /// </summary>
    private bool m_enableClick = true;

    static Dictionary<string, int> na;
    public CharacterLevelUp()
    {
    }

    void Start()
    {
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        m_currentId = Util.Int(playerinfo["m_CurRoleId"]);
        m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", m_currentId)[0];
        int currentLv = Util.Int(m_role["level"]);
        int maxLv = Util.Int(m_role["level_max"]);
        // Role levels sit at consecutive ids, so the top-level row lies maxLv - currentLv ids
        // further on; for example id 1005 at level 5 of 30 gives 1030.
        int maxRoleId = m_currentId + maxLv - currentLv;
        m_MaxRole = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", maxRoleId)[0];
        // The order of these calls matters: SetMaxTip caches the tips before hiding them, and
        // initPayId, GetSlider and SetFreeLevelUp set m_OneKeyMax, the sliders and m_finger, which
        // initRoler reads through its label updates.
        SetMaxTip();
        initPayId();
        GetSlider();
        SetFreeLevelUp();
        // A role already at its top level has no next row, so the screen goes straight to the max
        // layout instead of loading m_roleNext.
        if (currentLv == maxLv)
        {
            SetStateAfterMax();
        }
        else
        {
            m_roleNext = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", m_currentId + 1)[0];
            initRoler();
        }
        // The role model is created after the labels; its object is named role so that
        // SetRoleEffect and PlayLevelUpEffect can find it.
        initRolerModel();
        initSkill();
        ListenNotification();
    }

    /// <summary>
    /// Only the two known app names subscribe to UI change messages; OnDestroy removes the same
    /// observer under the same check, so no callback outlives this object.
    /// </summary>
    private void ListenNotification()
    {
        string name = AppConst.AppName;
        if (name == "happyrun" || name == "doulong")
        {
            UNotificationCenter.sharedNotificationCenter().addObserver("Msg_UIChange", GameEventCallback);
        }
    }

    void OnDestroy()
    {
        string name = AppConst.AppName;
        if (name == "happyrun" || name == "doulong")
        {
            UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_UIChange", GameEventCallback);
        }
    }

    /// <summary>
    /// For Msg_UIChange, the first parameter is the screen being left and the second the one being
    /// shown. When this screen is left, the role animation is stopped and libao_button hidden; both
    /// are restored when it is shown again.
    /// </summary>
    public void GameEventCallback(string msg, params object[] param)
    {
        switch (msg)
        {
            case "Msg_UIChange":
                var leave_ui = param[0].ToString();
                var show_ui = param[1].ToString();
                if (leave_ui == "ui_CharacterLevelUp")
                {
                    SetRoleEffect(false);
                    // FindChild gives null when the path is absent, for example after
                    // SetStateAfterMax has destroyed MaxLevelUp, hence the check.
                    Transform trans = transform.FindChild("Anchor_center/MaxLevelUp/libao_button");
                    if(trans)
                    {
                        trans.gameObject.SetActive(false);
                    }
                }
                else if(show_ui == "ui_CharacterLevelUp")
                {
                    SetRoleEffect(true);
                    Transform trans = transform.FindChild("Anchor_center/MaxLevelUp/libao_button");
                    if (trans)
                    {
                        trans.gameObject.SetActive(true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Only doulong toggles the role animation: setIdle restarts it and Stop halts it.
    /// </summary>
    void SetRoleEffect(bool open)
    {
        if (AppConst.AppName != "doulong")
        {
            return;
        }
        var role = GetGameObjectByName("role");
        if(open)
        {
            role.GetComponent<RoleAction>().setIdle();
        }
        else
        {
            role.GetComponent<RoleAction>().Stop();
        }
    }

    /// <summary>
    /// Caches and hides the max-level tip and, for happyrun, the level-up tip node; both must be
    /// found while they are still active.
    /// </summary>
    void SetMaxTip()
    {
        m_LevelMaxTip = GetGameObjectByName("LevelMax");
        m_LevelMaxTip.SetActive(false);

        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            m_LevelTipNode = GetGameObjectByName("LevelUpTipNode");
            m_LevelTipNode.SetActive(false);
        } 
        else if (name == "doulong")
        {
           
         
        }
    }

    /// <summary>
    /// Sliders exist only in the happyrun layout, and UpdateSlider uses them under the same app
    /// check.
    /// </summary>
    void GetSlider()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            GameObject hpSliderObject = GetGameObjectByName("LifeSlider");
            hpSlider = hpSliderObject.GetComponent<UISlider>();
            GameObject attackSliderObject = GetGameObjectByName("AttackSlider");
            attackSlider = attackSliderObject.GetComponent<UISlider>();
        }
    }

    /// <summary>
    /// m_finger is cached for happyrun so that UpdateNextLevelUpNeedMoney can hide it once upgrades
    /// stop being free.
    /// </summary>
    void SetFreeLevelUp()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            m_finger = GetGameObjectByName("Finger");
        }
        else if (name == "doulong")
        {
           
        }
    }

    /// <summary>
    /// Scans every recharge row, one-based, and keeps those of type 3 for the current channel;
    /// value[3] is the type, value[4] the price and value[7] the channel name. When several rows
    /// match, m_OneKeyMax keeps the last one's price while MaxLevelUp buys the first id.
    /// </summary>
    void initPayId()
    {
        m_Ids = new List<int>();
        int count = Util.Int(LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValuesCount")[0].ToString());
        for (int i = 1; i <= count; ++i)
        {
            object[] value = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueByIndex", Util.Int(i.ToString())); 
            int type = Util.Int(value[3].ToString());
            string channel_name = value[7].ToString();
            // The configured channel is read again for each row and yields the same string each
            // time.
            string curchannel = LuaManager.callFunction("config/config", "getConfigData", "channel")[0].ToString(); 
            if (type == 3 && channel_name == curchannel)
            {
                m_Ids.Add(i);
                m_OneKeyMax = Util.Int(value[4].ToString());
            }
        }
    }

    /// <summary>
    /// Sliders are refreshed every frame from m_role, so they follow level changes without an
    /// explicit call.
    /// </summary>
    void LateUpdate()
    {
        UpdateSlider();
    }

    /// <summary>
    /// Dispatches on the button's object name: ButtonClose pops this screen, LevelUp spends coins
    /// for one level, and MaxLevelUp starts an in-app purchase.
    /// </summary>
    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonClose")
        {
            UIController.popUI();
        }
        else if (button.name == "LevelUp")
        {
            if (!m_enableClick)
            {
                return;
            }
            // The cost is the current row's upgrade value; with 300 coins and a cost of 300 the
            // check passes, since equality is enough.
            int needMoney = Util.Int(m_role["upgrade"]);
            bool enough = CheckMoneyEnough(needMoney);
            if (enough)
            {
                // Coins are taken and the role is levelled in Lua before UpdateAfterLevelUp
                // reloads m_role, so the achievement value and analytics level below read the new
                // level.
                LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_roleLevelUpCount", 1);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -needMoney, true);
                LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.CurRoleLevelup");
                UpdateAfterLevelUp();
                int type = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_RoleUpgradeLevel")[0]);
                LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", type, Util.Int(m_role["level"]));
                SoundManager.Instance.PlayEffect("levelup");
                int nextLevel = Util.Int(m_role["level"]);
                PlayLevelUpEffect();
                PluginUmeng.EventWithAttributes("JSLvupNum", new string[]{"name", m_role["name"].ToString(), "level", nextLevel.ToString()});
            }
            else
            {
                // Without enough coins, the coin purchase tip opens and nothing else changes.
                UIController.pushUI("CharacterLevelUp/ui_BuyCoinTip");
            }
        }
        else if (button.name == "MaxLevelUp")
        {
            if (!m_enableClick)
            {
                return;
            }
            // Looks up the id field of the first matching recharge row and hands it to the
            // purchase; the result arrives later in PayCallback.
            int id = Util.Int((LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex", m_Ids[0], "id")[0]));
            IAPPayment.getInstance().Purchase(id, 1, PayCallback);
        }
    }

    /// <summary>
    /// For happyrun only, spawns the level-up effect under the role model, shows the tip node and
    /// blocks both upgrade buttons for two seconds.
    /// </summary>
    void PlayLevelUpEffect()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            string path = "Prefabs/effect/shengji";
            UnityEngine.Object levelUp = AssetsManager.Load(path);
            GameObject levelUpEffect = (GameObject)GameObject.Instantiate(levelUp, transform.position, transform.rotation);
            int image = Util.Int(m_role["image"]);
            string rolerName = "role";
            Transform root = transform.FindChild("Anchor_center/" + rolerName);
            levelUpEffect.transform.parent = root.transform;
            levelUpEffect.transform.localPosition = new Vector3(0, 145, 0);
            m_LevelTipNode.SetActive(true);
            SetLevelUpEnable(false);
            // Invoke calls the method by name, so renaming HideLevelTipNode would silently stop
            // the buttons from being re-enabled.
            Invoke("HideLevelTipNode", 2);
        }
        else if( name == "doulong")
        {
           
        }
    }

    void HideLevelTipNode()
    {
        m_LevelTipNode.SetActive(false);
        SetLevelUpEnable(true);
    }

    void SetLevelUpEnable(bool enable)
    {
        m_enableClick = enable;
    }

    /// <summary>
    /// Handles the purchase result. On success it reads the role row from LocalPlayerInfo again
    /// instead of using m_role, computes the gained levels before CurRoleMaxLevelup moves the role
    /// to its top, then refreshes into the max layout. Every other result only shows a message.
    /// </summary>
    void PayCallback(IAPPayment.PayRes state, Dictionary<string, string> info)
    {
        switch (state)
        {
            case IAPPayment.PayRes.Success:
                LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                int roleId = Util.Int(playerinfo["m_CurRoleId"]);
                LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
                int levelMax = Util.Int(role["level_max"]);
                int level = Util.Int(role["level"]);
                // Levels gained by the purchase, for example level 12 of 30 gives 18; this count
                // is recorded as the daily-task level-up count.
                int addLevel = levelMax - level;
                LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_roleLevelUpCount", addLevel);
                LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.CurRoleMaxLevelup");
                UpdateMaxLevelUp();
                int type = Util.Int(LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.AchieveType", "E_RoleUpgradeLevel")[0]);
                // The achievement is given the top level itself, not the number of levels gained.
                LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.addValue", type, levelMax);
                SoundManager.Instance.PlayEffect("levelup");
                PlayLevelUpEffect();
                string name = role["name"].ToString();
                PluginUmeng.Event("JSyijianNum", name);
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
            // NoNotice shows nothing to the player; it is only logged.
            case IAPPayment.PayRes.NoNotice:
                print("IAPPayment PayRes NoNotice");
                break;
            default:
                UITiplayer.Show("付费失败");
                break;
        }
    }

    /// <summary>
    /// Walks this object and all its descendants and returns the first whose name matches, or null.
    /// GetComponentsInChildren without arguments skips inactive objects, which is why hidden
    /// objects are cached in fields before being deactivated. Every call walks the whole hierarchy.
    /// </summary>
    GameObject GetGameObjectByName(string name)
    {
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform t in transforms)
        {
            if(t.name == name)
                return t.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Fills the stat fields from m_role and m_roleNext and refreshes all labels and the sliders;
    /// m_roleNext must already be loaded for the current id.
    /// </summary>
    void initRoler()
    {
        m_currentLife = Util.Int(m_role["HP"]);
        m_nextLife = Util.Int(m_roleNext["HP"]);
        m_currentAttack = Util.Int(m_role["attack"]);
        m_nextAttack = Util.Int(m_roleNext["attack"]);
        m_currentLevel = Util.Int(m_role["level"]);
        m_nextLevel = Util.Int(m_roleNext["level"]);
        m_nextLevelNeedMoney = Util.Int(m_role["upgrade"]);

        // The owned count of item 70033 scales both HP values by the value field of item 70030,
        // taken as a percentage per item.
        int hpItemNum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70033)[0]);
        if (hpItemNum > 0)
        {
            LuaTable itemData = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70030)[0];
            int itemValue = Util.Int(itemData["value"]);
            // Float division keeps fractions: HP 1000, value 10 and two items give 1000 * (1 +
            // 0.2) = 1200, truncated to int.
            m_currentLife = (int)(m_currentLife*(1 + itemValue/100f*hpItemNum));
            m_nextLife = (int)(m_nextLife * (1 + itemValue / 100f * hpItemNum));
        }
        GameObject rolerNameObject = GetGameObjectByName("RolerName");
        UILabel rolerName = rolerNameObject.GetComponent<UILabel>();
        rolerName.text = m_role["name"].ToString();
        GameObject maxUpMoney = GetGameObjectByName("MaxUpMoney");
        UILabel maxLevelMoney = maxUpMoney.GetComponent<UILabel>();
        // UpdateNextLevelUpNeedMoney, called just below, may overwrite this text with the price
        // from recharge row 9.
        maxLevelMoney.text = m_OneKeyMax.ToString() + "元";
        UpdateAttack();
        UpdateLevel();
        UpdateLife();
        UpdateNextLevelUpNeedMoney();
        UpdateSlider();
    }

    /// <summary>
    /// Instantiates the role prefab chosen by the row's image field under Anchor_center, with a
    /// per-app position and scale; doulong also clears gexingParticles on its RoleAction.
    /// </summary>
    void initRolerModel()
    {
        int image = Util.Int( m_role["image"]);
        string path = "Prefabs/rolers/role_" + image;
        UnityEngine.Object go = AssetsManager.Load(path);
        GameObject obj = (GameObject)GameObject.Instantiate(go);
        obj.name = "role";
        GameObject root = GetGameObjectByName("Anchor_center");
        obj.transform.parent = root.transform;
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            obj.transform.localPosition = new Vector3(-132, -37, -119);
            obj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
        else if (name == "doulong")
        {
            obj.transform.localPosition = new Vector3(0, 10, -119);
            obj.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            RoleAction action = obj.GetComponent<RoleAction>();
            action.gexingParticles = null;
        }
    }

    /// <summary>
    /// Advances one level by taking the next row id as the current id plus one. At or above the top
    /// level it switches to the max layout and leaves m_roleNext untouched; otherwise it loads the
    /// following row and refreshes the stats.
    /// </summary>
    void UpdateAfterLevelUp()
    {
        m_currentId += 1;
        m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", m_currentId)[0];
        int currentLv = Util.Int(m_role["level"]);
        int maxLv = Util.Int(m_role["level_max"]);
        if (currentLv >= maxLv)
        {
            SetStateAfterMax();
            return;
        }
        m_roleNext = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", m_currentId + 1)[0];
        initRoler();
        UpdateAttack();
        UpdateLevel();
        UpdateLife();
        UpdateNextLevelUpNeedMoney();
    }

    /// <summary>
    /// After a one-key purchase the Lua role list already holds the top-level role, so its row is
    /// taken from the id in LocalPlayerInfo; m_currentId is left as it was.
    /// </summary>
    void UpdateMaxLevelUp()
    {
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleId = Util.Int(playerinfo["m_CurRoleId"]);
        m_role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
        SetStateAfterMax();
    }

    void UpdateNextUpNeedMoney()
    {
        GameObject obj = GetGameObjectByName("LevelUpMoney");
        UILabel lab = obj.GetComponent<UILabel>();
        lab.text = "300";
    }

    /// <summary>
    /// happyrun shows the bare number and doulong prefixes a label; for any other app name,
    /// CurrentLife keeps its previous text while NextLife is still written.
    /// </summary>
    void UpdateLife()
    {
        string name = AppConst.AppName;
        GameObject currentLifeObject = GetGameObjectByName("CurrentLife");
        UILabel currentLife = currentLifeObject.GetComponent<UILabel>();

        if (name == "happyrun")
        {
            currentLife.text = m_currentLife.ToString();
        }
        else if(name == "doulong")
        {
            currentLife.text = "生命" + m_currentLife.ToString();
        }

        GameObject nextLifeObject = GetGameObjectByName("NextLife");
        UILabel nextLife = nextLifeObject.GetComponent<UILabel>();
        nextLife.text = m_nextLife.ToString();
    }

    void UpdateAttack()
    {
        string name = AppConst.AppName;
        GameObject currentAttackObject = GetGameObjectByName("CurrentAttack");
        UILabel currentAttack = currentAttackObject.GetComponent<UILabel>();
        if (name == "happyrun")
        {
            currentAttack.text = m_currentAttack.ToString();
        }
        else if (name == "doulong")
        {
            currentAttack.text = "攻击" + m_currentAttack.ToString();
        }
        GameObject nextAttackObject = GetGameObjectByName("NextAttack");
        UILabel nextAttack = nextAttackObject.GetComponent<UILabel>();
        nextAttack.text = m_nextAttack.ToString();
    }

    /// <summary>
    /// happyrun shows the current and next level as separate labels; doulong shows one label of the
    /// current level over the cap from m_MaxRole, for example Lv.5/30.
    /// </summary>
    void UpdateLevel()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            GameObject currentLevelObject = GetGameObjectByName("CurrentLevel");
            UILabel currentLevel = currentLevelObject.GetComponent<UILabel>();
            string label_lv = "Lv";
            currentLevel.text = label_lv + m_currentLevel.ToString();
            GameObject nextLevelObject = GetGameObjectByName("NextLevel");
            UILabel nextLevel = nextLevelObject.GetComponent<UILabel>();
            nextLevel.text = label_lv + m_nextLevel.ToString();
        }
        else if (name == "doulong")
        {
            GameObject rolerLevel = GetGameObjectByName("RolerLevel");
            UILabel currentLevel = rolerLevel.GetComponent<UILabel>();
            int maxLevel = Util.Int(m_MaxRole["level_max"]);
            currentLevel.text = "Lv." + m_currentLevel.ToString() + "/" + maxLevel.ToString();
        }
       
    }

    /// <summary>
    /// Writes the upgrade button's caption and cost. For happyrun, a cost of zero keeps the free
    /// caption and the finger hint; the first paid level hides the finger.
    /// </summary>
    void UpdateNextLevelUpNeedMoney()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            if (m_nextLevelNeedMoney == 0)
            {
                GameObject levelUpLabelObj = GetGameObjectByName("LevelUpLabel");
                UILabel levelupLab = levelUpLabelObj.GetComponent<UILabel>();
                levelupLab.text = "免费升级";
            }
            else
            {
                GameObject levelUpLabelObj = GetGameObjectByName("LevelUpLabel");
                UILabel levelupLab = levelUpLabelObj.GetComponent<UILabel>();
                levelupLab.text = "角色升级";
                m_finger.SetActive(false);
            }
        }
        else if (name == "doulong")
        {
           
        }

        GameObject levelUpMoneyObj = GetGameObjectByName("LevelUpMoney");
        UILabel levelupMoney = levelUpMoneyObj.GetComponent<UILabel>();
        levelupMoney.text = Util.Int(m_role["upgrade"]).ToString();
        GameObject maxUpLabelObj = GetGameObjectByName("MaxUpMoney");
        UILabel maxLevelMoney = maxUpLabelObj.GetComponent<UILabel>();
        // MaxUpMoney is set from recharge row 9 only when that row's Type is 3; for other types it
        // keeps the text written in initRoler.
        LuaTable v = (LuaTable)LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueTable", 9)[0];
        int type = Util.Int(v["Type"]);
        switch (type)
        {
            case 1:
                {
                    break;
                }
            case 2:
                {
                    break;
                }
            case 3:
                int price = Util.Int(v["price"]);
                maxLevelMoney.text = price.ToString() + "元";
                break;
        }
    }

    void setCurrentId(int id)
    {
        m_currentId = id;
    }

    int getCurrentId()
    {
        return m_currentId;
    }

    /// <summary>
    /// Switches to the top-level layout: destroys both upgrade buttons and the next-value labels,
    /// moves each current label onto its arrow's position and removes the arrow. Destroy takes
    /// effect at the end of the frame, and these lookups expect every named widget to still exist.
    /// </summary>
    void SetStateAfterMax()
    {
        GameObject levelUp = GetGameObjectByName("LevelUp");
        Destroy(levelUp.gameObject);
        GameObject maxLevelUp = GetGameObjectByName("MaxLevelUp");
        Destroy(maxLevelUp.gameObject);
        GameObject hpArrows = GetGameObjectByName("HPArrows");
        GameObject currentLifeObject = GetGameObjectByName("CurrentLife");
        currentLifeObject.transform.position = hpArrows.transform.position;
        Destroy(hpArrows);
        GameObject nextLifeObject = GetGameObjectByName("NextLife");
        Destroy(nextLifeObject.gameObject);
        GameObject attackArrows = GetGameObjectByName("AttackArrows");
        GameObject currentAttackObject = GetGameObjectByName("CurrentAttack");
        currentAttackObject.transform.position = attackArrows.transform.position;
        Destroy(attackArrows);
        GameObject nextAttackObject = GetGameObjectByName("NextAttack");
        Destroy(nextAttackObject.gameObject);
        // SetLevelMax writes the final values before the happyrun branch recentres and moves the
        // CurrentLevel label.
        SetLevelMax();
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            GameObject levelArrows = GetGameObjectByName("LevelArrows");
            GameObject currentLevelObject = GetGameObjectByName("CurrentLevel");
            UIWidget currentLevel = currentLevelObject.GetComponent<UIWidget>();
            currentLevel.pivot = UIWidget.Pivot.Center;
            currentLevelObject.transform.position = levelArrows.transform.position;
            Destroy(levelArrows);
            GameObject nextLevelObject = GetGameObjectByName("NextLevel");
            Destroy(nextLevelObject.gameObject);
            m_LevelMaxTip.SetActive(true);
        }
        else if(name == "doulong")
        {
            m_LevelMaxTip.SetActive(true);
            GameObject lifeIconObject = GetGameObjectByName("LifeIcon");
            // doulong shifts the life and attack icons 30 units to the right, alongside the moved
            // labels.
            lifeIconObject.transform.localPosition += new Vector3(30, 0, 0);
            GameObject attackIconObject = GetGameObjectByName("AttackIcon");
            attackIconObject.transform.localPosition += new Vector3(30, 0, 0);
        }
       
        GameObject rolerNameObject = GetGameObjectByName("RolerName");
        UILabel rolerName = rolerNameObject.GetComponent<UILabel>();
        rolerName.text = m_role["name"].ToString();
    }

    /// <summary>
    /// Writes the top-level values: the level, HP with the same item bonus as in initRoler, and
    /// attack without any bonus.
    /// </summary>
    void SetLevelMax()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            GameObject currentLevelObject = GetGameObjectByName("CurrentLevel");
            UILabel currentLevel = currentLevelObject.GetComponent<UILabel>();
            int level = Util.Int(m_role["level"]);
            currentLevel.text = "Lv" + level.ToString();
        }
        else if(name == "doulong")
        {
            GameObject rolerLevel = GetGameObjectByName("RolerLevel");
            UILabel currentLevel = rolerLevel.GetComponent<UILabel>();
            int level = Util.Int(m_role["level"]);
            currentLevel.text = "Lv." + level.ToString();
        }
      
        GameObject currentLifeObject = GetGameObjectByName("CurrentLife");
        UILabel currentLife = currentLifeObject.GetComponent<UILabel>();
        int life = Util.Int(m_role["HP"]);
        int hpItemNum = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70033)[0]);
        if (hpItemNum > 0)
        {
            LuaTable itemData = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70030)[0];
            int itemValue = Util.Int(itemData["value"]);
            life = (int)(life * (1 + itemValue / 100f * hpItemNum));
        }
        currentLife.text = life.ToString();
        GameObject currentAttackObject = GetGameObjectByName("CurrentAttack");
        UILabel currentAttack = currentAttackObject.GetComponent<UILabel>();
        int attack = Util.Int(m_role["attack"]);
        currentAttack.text = attack.ToString();
    }

    /// <summary>
    /// Fills each slider with the ratio of the current value to the top-level value; for example,
    /// HP 600 against 1200 gives 0.5.
    /// </summary>
    void UpdateSlider()
    {
        string name = AppConst.AppName;
        if (name == "happyrun")
        {
            float hp = Util.Float(m_role["HP"]);
            float maxHp = Util.Float(m_MaxRole["HP"]);
            hpSlider.value = hp / maxHp;
            float attack = Util.Float(m_role["attack"]);
            float maxAttack = Util.Float(m_MaxRole["attack"]);
            attackSlider.value = attack / maxAttack;
        }
    }

    /// <summary>
    /// Reads both skill ids from the current role in LocalRoleList, builds DataSkill objects for
    /// the panels and places the skill head icons, raising their sprites to depth 30.
    /// </summary>
    void initSkill()
    {
        LuaTable lcurrole = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
        int skill1Id = Util.Int(lcurrole["m_Skill1"]);
        int skill2Id = Util.Int(lcurrole["m_Skill2"]);
        m_skill1 = new DataSkill(skill1Id);
        m_skill2 = new DataSkill(skill2Id);
        UpdateSkill1();
        UpdateSkill2();
        GameObject skill1Object = GetGameObjectByName("Skill1Icon");
        GameObject skill1Head = CardHead.setHead(skill1Object, skill1Id, false);
        UISprite sp = skill1Head.GetComponent<UISprite>();
        sp.depth = 30;
        GameObject skill2Object = GetGameObjectByName("Skill2Icon");
        GameObject skill2Head = CardHead.setHead(skill2Object, skill2Id, false);
        UISprite sp2 = skill2Head.GetComponent<UISprite>();
        sp2.depth = 30;
        GameObject skill2Head2 = CardHead.setHead(skill2Object, skill2Id, false);
    }

    /// <summary>
    /// Shows the name and level with colour tags, the description and the upgrade cost, and
    /// destroys the Skill1LevelUp button once the skill reaches its cap.
    /// </summary>
    void UpdateSkill1() 
    {
        GameObject skill1NameObject = GetGameObjectByName("Skill1Name");
        UILabel skill1Name = skill1NameObject.GetComponent<UILabel>();
        GameObject skill1DescribeObject = GetGameObjectByName("Skill1Describe");
        UILabel skill1Des = skill1DescribeObject.GetComponent<UILabel>();
        skill1Name.text = "[20ff02]" + m_skill1.Name + "[-][ffff00]Lv" + m_skill1.Level.ToString();
        skill1Des.text = m_skill1.Description;
        GameObject skill1MoneyObject = GetGameObjectByName("upgrade1Money");
        UILabel skill1Upgrade = skill1MoneyObject.GetComponent<UILabel>();
        skill1Upgrade.text = m_skill1.UpgradeCost.ToString();
        if(m_skill1.Level >= m_skill1.LevelMax)
        {
            GameObject skill1 = GetGameObjectByName("Skill1LevelUp");
            Destroy(skill1.gameObject);
        }
    }

    void UpdateSkill2() 
    {
        GameObject skill2NameObject = GetGameObjectByName("Skill2Name");
        UILabel skill2Name = skill2NameObject.GetComponent<UILabel>();
        GameObject skill2DescribeObject = GetGameObjectByName("Skill2Describe");
        UILabel skill2Des = skill2DescribeObject.GetComponent<UILabel>();
        skill2Name.text = "[20ff02]" + m_skill2.Name + "[-][ffff00]Lv" + m_skill2.Level.ToString();
        skill2Des.text = m_skill2.Description;
        GameObject skill2MoneyObject = GetGameObjectByName("upgrade2Money");
        UILabel skill2Upgrade = skill2MoneyObject.GetComponent<UILabel>();
        skill2Upgrade.text = m_skill2.UpgradeCost.ToString();
        if (m_skill2.Level >= m_skill2.LevelMax)
        {
            GameObject skill2LevelUpObject = GetGameObjectByName("Skill2LevelUp");
            Destroy(skill2LevelUpObject.gameObject);
        }
    }

    /// <summary>
    /// The cost comes from a DataSkill built from the stored m_Skill1 id rather than from m_skill1.
    /// Index 0 selects the first skill in CurRoleSkillLevelup and 1 the second.
    /// </summary>
    public void OnSkill1Upgrade()
    {
        LuaTable lcurrole = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
        int skill1Id = Util.Int(lcurrole["m_Skill1"]);
        DataSkill tmpSkill = new DataSkill(skill1Id);
        int needMoney = tmpSkill.UpgradeCost;
        bool enough = CheckMoneyEnough(needMoney);
        if(enough)
        {
            LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.CurRoleSkillLevelup", 0);
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -needMoney, true);
            // The role is read again after the level-up, and a new DataSkill is built from its
            // stored skill id, so the panel reflects the saved skill.
            LuaTable lcurrole1 = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
            int skill1Id1 = Util.Int(lcurrole1["m_Skill1"]);
            m_skill1 = new DataSkill(skill1Id1);
            UpdateSkill1();
            PluginUmeng.EventWithAttributes("JSactskillNum", new string[]{"name", m_role["name"].ToString(), "skill", m_skill1.Name, "level", m_skill1.Level.ToString()});
        }
        else
        {
            UIController.pushUI("CharacterLevelUp/ui_BuyCoinTip");
        }
    }

    /// <summary>
    /// Same flow as OnSkill1Upgrade for the second skill, using index 1.
    /// </summary>
    public void OnSkill2Upgrade()
    {
        LuaTable lcurrole = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
        int skill2Id = Util.Int(lcurrole["m_Skill2"]);
        DataSkill tmpSkill = new DataSkill(skill2Id);
        int needMoney = tmpSkill.UpgradeCost;
        bool enough = CheckMoneyEnough(needMoney);
        if (enough)
        {
            LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.CurRoleSkillLevelup", 1);
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -needMoney, true);
            LuaTable lcurrole1 = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCurRole")[0];
            int skill2Id1 = Util.Int(lcurrole1["m_Skill2"]);
            m_skill2 = new DataSkill(skill2Id1);
            UpdateSkill2();
            PluginUmeng.EventWithAttributes("JSpassskillNum", new string[]{"name", m_role["name"].ToString(), "skill", m_skill2.Name, "level", m_skill2.Level.ToString()});
        }
        else
        {
            UIController.pushUI("CharacterLevelUp/ui_BuyCoinTip");
        }
    }

    /// <summary>
    /// True when the coin balance in LocalPlayerInfo covers the cost; equal amounts pass.
    /// </summary>
    private bool CheckMoneyEnough(int coin)
    {
        LuaTable lplayerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int curMoney = Util.Int(lplayerinfo["m_Coin"]);
        return curMoney >= coin;
    }

    private void ShowMessageBox(string name)
    {
        UIMessagebox.Show(name, "金币不足！", string.Empty);
        UIMessagebox.setCallBack(GotoShop);
    }

    /// <summary>
    /// Message box callback: index 0 closes the box and opens the shop, while any other index only
    /// closes it; it always returns false.
    /// </summary>
    public bool GotoShop(int index)
    {
        if (index == 0)
        {
            UIController.popUI();
            UIController.runUI("shop/ui_buy");
        }
        else
        {
            UIController.popUI();
        }
        return false;
    }
}
