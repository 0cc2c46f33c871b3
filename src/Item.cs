/*
 * Handles what happens when the player meets a pickup, obstacle, monster or boss bullet. ItemGet
 * switches on itemType to a handler. The handlers read amounts from Lua data tables or
 * DataItem/DataObstacle, change the shared GameAttribute.gameAttribute state, post
 * UNotificationCenter messages, play effects on the player, and usually remove the object with
 * HideObj. Harmful types first check a series of player protections, in a set order, before they
 * take HP. During a sprint, some obstacles are flung away by iTween and destroyed when the tween
 * ends. Coins, gold bars and score items can instead be pulled in by the UseAbsorb coroutine and
 * collected on arrival.
 */
using System;
using UnityEngine;
using System.Collections;
using LuaInterface;
using SimpleFramework;


public class Item : ObjectBase
{
    /// <summary>
    /// Key for the ld_item Lua row, DataItem and DataObstacle lookups. Some handlers also compare
    /// it against fixed ids.
    /// </summary>
    public int m_itemId;

    /// <summary>
    /// Read only by the ItemJump branch, which passes it to player.JumpDouble.
    /// </summary>
    public float duration;
    /// <summary>
    /// Prefab that initEffect spawns on the player for coin, score and HP pickups, so those item
    /// types need it assigned.
    /// </summary>
    public GameObject effectHit;

    public ItemType itemType;

    /// <summary>
    /// Set to true while UseAbsorb is moving this item and back to false once the item has arrived.
    /// </summary>
    [HideInInspector]
    public bool useAbsorb;

    private enum ItemPosition
    {
        Left = 0,
        Middle,
        Right,
        Null
    }

    /// <summary>
    /// Chooses the branch in ItemGet. Coin and Score also return early in OnTriggerEnter. Coin,
    /// GoldBar and Score are the only types Magnet pulls in. NULL has no case and falls through to
    /// default.
    /// </summary>
    public enum ItemType
    {
        Coin = 0, //金币
        Score, //积分
        Hp, //血
        Mp, //怒气
        Obstacle, //静态障碍
        ObstacleRoll,
        Monster,
        ItemJump, //弹簧
        ItemSprint, //冲刺道具
        ItemMagnet, //磁铁道具
        MovingObstacle,
        ItemWind,
        ItemRocket,
        God,
        ItemSuperBomb,
        BossBullet,//Boss子弹
        Diamond, //钻石
        ManholeCovers,
        RandomBox,
        ItemShield,
        GoldBar,
        DeadlyObstacle,
        ConstructRoad,//施工路
        NULL,
        ItemSpeed,
    }

    public bool bReclaim = true;

    /// <summary>
    /// Reassigned in every OnEnable, so it points at whichever Item was enabled last.
    /// </summary>
    public static Item instance;
    private playerControl player;

    /// <summary>
    /// Every handler relies on the player reference cached here. The lookup is by object name, so
    /// an active object named "Player" must exist when the item is enabled.
    /// </summary>
    public void OnEnable()
    {
        instance = this;
        GameObject go = GameObject.Find("Player");
        player = go.GetComponent<playerControl>();
    }

    /// <summary>
    /// Handles only player bullets; pickup and damage go through ItemGet instead. The item itself
    /// is never changed here, only the bullet may be destroyed.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        //金币 分数
        if (itemType == ItemType.Coin)
        {
            return;
        }
        if (itemType == ItemType.Score)
        {
            return;
        }
        if (col.name == "Bullet")
        {
            // Any collider named "Bullet" is assumed to carry a PlayerBullet component.
            PlayerBullet bullet = col.GetComponent<PlayerBullet>();
            if (bullet.bulletType == PlayerBullet.BulletType.Skill)
            {
                // For the skill types that call Destroy, the bullet is used up on this object; for
                // the others it passes through.
                switch (bullet.skillType)
                {
                    case PlayerBullet.SkillType.S_KaiXin:
                        Destroy(col.gameObject);
                        break;
                    case PlayerBullet.SkillType.S_TianXin:
                        break;
                    case PlayerBullet.SkillType.S_ZhaiBoShi:
                        break;
                    case PlayerBullet.SkillType.S_DaDaGuai:
                        Destroy(col.gameObject);
                        break;
                    case PlayerBullet.SkillType.S_HuaXin:
                        break;
                    case PlayerBullet.SkillType.S_KaiXinJiJia:
                        Destroy(col.gameObject);
                        break;
                    case PlayerBullet.SkillType.S_XiaoXin:
                        break;
                    case PlayerBullet.SkillType.S_TaoZiJieJie:
                        break;
                    case PlayerBullet.SkillType.S_XiaoXiaoGuai:
                        Destroy(col.gameObject);
                        break;
                    case PlayerBullet.SkillType.S_LeiGuMan:
                        Destroy(col.gameObject);
                        break;
                    case PlayerBullet.SkillType.S_JiaBiNa:
                        break;
                    case PlayerBullet.SkillType.S_JiYaDuo:
                        break;
                    case PlayerBullet.SkillType.S_SenMeiLa:
                        Destroy(col.gameObject);
                        break;
                    case PlayerBullet.SkillType.S_SuoNi:
                        break;
                    case PlayerBullet.SkillType.S_KaWeiLi:
                        break;
                    case PlayerBullet.SkillType.S_LeiDiShouLong:
                        Destroy(col.gameObject);
                        break;
                    default:
                        break;
                }
            }
            else if (bullet.bulletType == PlayerBullet.BulletType.Normal)
            {
                // A normal bullet is stopped only by DeadlyObstacle items; other item types let it
                // pass.
                if (itemType == ItemType.DeadlyObstacle)
                {
                    Destroy(col.gameObject);
                }

            }
        }
    }

    /// <summary>
    /// Public entry point for contact with the player. The null check re-finds the player when the
    /// cached reference is missing or its object has been destroyed, since Unity's == null treats
    /// destroyed objects as null.
    /// </summary>
    public void ItemGet()
    {
        if (player == null)
        {
            GameObject go = GameObject.Find("Player");
            player = go.GetComponent<playerControl>();
        }
        switch (itemType)
        {
            case ItemType.Coin:
                HitCoin();
                break;
            case ItemType.Score:
                HitScore();
                break;
            case ItemType.Hp:
                HitHp();
                break;
            case ItemType.Mp:
                HitMp();
                break;
            case ItemType.Obstacle:
                HitObstacle();
                break;
            case ItemType.ObstacleRoll:
                // A rolling player goes under this obstacle untouched, and the item stays in the
                // scene.
                if (!player.isRoll)
                {
                    HitObstacle();
                }
                break;
            case ItemType.Monster:
                HitMonster();
                break;
            case ItemType.ItemJump:
                // The jump length comes from the inspector field duration, not from the Lua table.
                player.JumpDouble(duration);
                HideObj();
                break;
            case ItemType.ItemSprint:
                HitSprint();
                break;
            case ItemType.ItemMagnet:
                HitMagnet();
                break;
            case ItemType.MovingObstacle:
                HitObstacle();
                break;
            case ItemType.ItemWind:
                GetWind();
                break;
            case ItemType.ItemRocket:
                HitRocket();
                break;
            case ItemType.ItemSuperBomb:
                HitSuperBomb();
                break;
            case ItemType.God:
                HitItemGod();
                break;
            case ItemType.BossBullet:
                HitBossBullet();
                break;
            case ItemType.Diamond:
                HitDiamond();
                break;
            case ItemType.ManholeCovers:
                HitManholeCovers();
                break;
            case ItemType.RandomBox:
                HitRandomBox();
                break;
            case ItemType.ItemShield:
                HitShield();
                break;
            case ItemType.GoldBar:
                HitGoldBar();
                break;
            case ItemType.DeadlyObstacle:
                HitDeadlyObstacle();
                break;
            case ItemType.ConstructRoad:
                break;
            case ItemType.ItemSpeed:
                HitItemSpeed();
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Takes the flat DataObstacle.Attack, with no level growth as in HitObstacle. The Tianxin
    /// cover absorbs the hit instead. This method never calls HideObj.
    /// </summary>
    private void HitConstructRoad()
    {
        CameraFollow.instance.ActiveShake();
        player.PlayEffect("impact", 0);
        if (player.hasTianxin)
        {
            player.DestroyEffect("The red cover");
            player.hasTianxin = false;
        }
        else
        {
            DataObstacle obstacleData = new DataObstacle(m_itemId);
            GameAttribute.gameAttribute.CurRoleHP -= obstacleData.Attack;
            GameAttribute.gameAttribute.isIntact = false;
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
        }
    }

    /// <summary>
    /// Sprint and the Tianxin cover are the only protections checked here; god mode and the shield
    /// are not. Otherwise HP is set straight to 0 whatever the obstacle's attack. Item id 40004
    /// skips the hit-fly flag and its sound but still kills.
    /// </summary>
    private void HitDeadlyObstacle()
    {
        if (player.isSprint)
        {
            ItemMove();
            return;
        }
        if (player.hasTianxin)
        {
            player.DestroyEffect("The red cover");
            player.hasTianxin = false;
            FightUIControll.m_instance.StartSecondCD();
            HideObj();
            return;
        }
        if (m_itemId != 40004)
        {
            player.beHitFly = true;
            SoundManager.Instance.PlayEffect("behitfly");
        }
        player.PlayEffect("impact", 0);

        DataObstacle obstacleData = new DataObstacle(m_itemId);
        GameAttribute.gameAttribute.CurRoleHP = 0;
        GameAttribute.gameAttribute.isIntact = false;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
    }

    /// <summary>
    /// The row's value is passed to the Lua LocalPlayerInfo.ChangeDiamond together with true.
    /// </summary>
    private void HitDiamond()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", value, true);
        HideObj();
    }

    /// <summary>
    /// Coins gained = row value × m_rate. For example, value 50 at rate 2 posts Msg_AddCoin with
    /// 100. Ids 70001 and 70002 each get their own effect; any other id gets none.
    /// </summary>
    private void HitGoldBar()
    {
        LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int coinRate = Util.Int(localPlayerInfo["m_rate"]);

        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddCoin",value * coinRate);
        if (m_itemId == 70001)
        {
            player.PlayEffect("Eat gold bars", 0);
        }
        else if (m_itemId == 70002)
        {
            player.PlayEffect("Eat gold heap", 0);
        }
        HideObj();
    }

    /// <summary>
    /// hasShield stays set until one harmful hit uses it up: an obstacle, monster, boss bullet or
    /// manhole.
    /// </summary>
    private void HitShield()
    {
        player.PlayEffect("Shield skills", 0);
        player.hasShield = true;
        FightUIControll.m_instance.AddBuff(70022, 0);
        GameAttribute.gameAttribute.GetItemNum++;
        HideObj();
    }

    /// <summary>
    /// Random.Range(0, 100) on ints gives 0–99. 76–99 (24 values) heals by the value in row 70006.
    /// 51–75 (25) gives a shield. 26–50 (25) gives a magnet for row 70012's value. 0–25 (26)
    /// sprints at moveSpeed + 10 for row 70010's value. GetItemNum goes up once whichever branch
    /// runs.
    /// </summary>
    private void HitRandomBox()
    {
        int roll = UnityEngine.Random.Range(0, 100);
        GameAttribute.gameAttribute.GetItemNum++;
        if (roll > 75)
        {
            LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70006)[0];
            int value = Util.Int(itemRow["value"]);
            GameAttribute.gameAttribute.CurRoleHP += value;
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddHp");
            player.PlayEffect("HP", 0.5f);
        }
        else if (roll > 50)
        {
            player.PlayEffect("Shield skills", 0);
            player.hasShield = true;
            FightUIControll.m_instance.AddBuff(70022, 0);
        }
        else if (roll > 25)
        {
            LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70012)[0];
            int value = Util.Int(itemRow["value"]);
            player.Magnet(value);
            player.PlayEffect("magnet", value);
        }
        else
        {
            LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70010)[0];
            int value = Util.Int(itemRow["value"]);
            player.Sprint(GameAttribute.gameAttribute.moveSpeed + 10, value);
        }
        HideObj();
    }

    /// <summary>
    /// Same value × m_rate rule as HitGoldBar, plus a hit effect and a sound.
    /// </summary>
    private void HitCoin()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int coinRate = Util.Int(localPlayerInfo["m_rate"]);
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddCoin", value * coinRate);
        initEffect(effectHit);
        SoundManager.Instance.PlayEffect("getcoin");
        HideObj();
    }
    /// <summary>
    /// Takes the amount from DataItem rather than the Lua table, and adds it to OtherScore with no
    /// rate applied.
    /// </summary>
    private void HitScore()
    {
        DataItem itemData = new DataItem(m_itemId);
        GameAttribute.gameAttribute.OtherScore += itemData.Value;
        initEffect(effectHit);
        SoundManager.Instance.PlayEffect("getscore");
        HideObj();
    }
    /// <summary>
    /// Same speed rule as HitSprint (moveSpeed + 10), but it calls SpeedUp instead of Sprint.
    /// </summary>
    private void HitItemSpeed()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        GameAttribute.gameAttribute.GetItemNum++;
        player.SpeedUp(GameAttribute.gameAttribute.moveSpeed + 10, value);
    }

    /// <summary>
    /// The sprint speed is always the current moveSpeed + 10. The table value is passed as the
    /// second argument.
    /// </summary>
    private void HitSprint()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        GameAttribute.gameAttribute.GetItemNum++;
        player.Sprint(GameAttribute.gameAttribute.moveSpeed + 10, value);
        HideObj();
    }

    /// <summary>
    /// The same table value goes both to Magnet and as the second argument of the magnet effect.
    /// </summary>
    private void HitMagnet()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        GameAttribute.gameAttribute.GetItemNum++;
        player.Magnet(value);
        player.PlayEffect("magnet", value);
        HideObj();
    }

    private void HitHp()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        initEffect(effectHit);
        GameAttribute.gameAttribute.CurRoleHP += value;
        GameAttribute.gameAttribute.GetItemNum++;
        SoundManager.Instance.PlayEffect("gethp");
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddHp");
        HideObj();
    }
    /// <summary>
    /// Msg_AddMp is posted with 0 as its argument rather than the amount added.
    /// </summary>
    private void HitMp()
    {
        LuaTable itemRow = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", m_itemId)[0];
        int value = Util.Int(itemRow["value"]);
        GameAttribute.gameAttribute.RoleMp += value;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddMp", 0);
        HideObj();
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so calling HideObj first does not stop the
    /// bomb launch that follows.
    /// </summary>
    private void HitSuperBomb()
    {
        HideObj();
        player.LanuchSuperBomb();
    }
    /// <summary>
    /// Checks protections in order: the UnDead plugin flag, then god mode, remove the item with no
    /// damage; sprint flings it away; the shield, then the Tianxin cover, are used up in that
    /// order, so a player holding both loses only the shield. Otherwise damage = Attack +
    /// AttackGrow × current role level. For example, 10 + 2 × 5 = 20 HP.
    /// </summary>
    private void HitObstacle()
    {
        if (GamePlugin.UnDead)
        {
            HideObj();
            return;
        }
        if (player.isGod)
        {
            HideObj();
            return;
        }
        if (player.isSprint)
        {
            ItemMove();
            return;
        }
        if (player.hasShield)
        {
            player.DestroyEffect("Shield skills");
            player.PlayEffect("shield", 1);
            player.hasShield = false;
            HideObj();
            return;
        }
        if (player.hasTianxin)
        {
            player.DestroyEffect("The red cover");
            player.hasTianxin = false;
            FightUIControll.m_instance.StartSecondCD();
            HideObj();
            return;
        }
        CameraFollow.instance.ActiveShake();
        player.PlayEffect("impact", 0);
        LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"]
                                        .getTable("LocalPlayerInfo");
        // The level comes from the ld_role row of the role currently chosen in LocalPlayerInfo.
        int roleId = Util.Int(playerInfo["m_CurRoleId"]);
        LuaTable roleLuaTable = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", roleId)[0];
        int level = Util.Int(roleLuaTable["level"]);

        DataObstacle obstacleData = new DataObstacle(m_itemId);
        GameAttribute.gameAttribute.CurRoleHP -= obstacleData.Attack + obstacleData.AttackGrow * level;
        GameAttribute.gameAttribute.isIntact = false;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
        HideObj();
    }



    /// <summary>
    /// Destroys the whole GameObject at the end of the frame, so code after a call in the same
    /// handler still runs.
    /// </summary>
    public void HideObj()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Each frame moves the item a fraction 20 × smoothDeltaTime of the remaining gap toward
    /// targetObj. At 60 fps that is about a third; below 20 fps Lerp clamps to 1 and the item
    /// snaps. Within 0.6 units it collects itself as a coin, gold bar or score; other types simply
    /// stop.
    /// </summary>
    public IEnumerator UseAbsorb(GameObject targetObj)
    {
        bool isLoop = true;
        useAbsorb = true;
        while (isLoop)
        {
            transform.position = Vector3.Lerp(transform.position, targetObj.transform.position, 20 * Time.smoothDeltaTime);
            if (Vector3.Distance(transform.position, targetObj.transform.position) < 0.6f)
            {
                isLoop = false;
                if (itemType == ItemType.Coin)
                {
                    HitCoin();
                }
                else if (itemType == ItemType.GoldBar)
                {
                    HitGoldBar();
                }
                else if (itemType == ItemType.Score)
                {
                    HitScore();
                }
            }
            // Waits one frame between movement steps.
            yield return 0;
        }
        useAbsorb = false;
        StopCoroutine("UseAbsorb");
        yield return 0;
    }

    /// <summary>
    /// The effect is parented to the player so it follows them. It is raised 0.7 and moved back 0.5
    /// in the player's local space, and given the player's world rotation as its local rotation.
    /// </summary>
    private void initEffect(GameObject effect)
    {
        GameObject effectObj = (GameObject)Instantiate(effect,
            player.transform.position, Quaternion.identity);
        effectObj.transform.parent = player.transform;
        effectObj.transform.localPosition = new Vector3(effectObj.transform.localPosition.x, effectObj.transform.localPosition.y + 0.7f, effectObj.transform.localPosition.z - 0.5f);
        effectObj.transform.localEulerAngles = player.transform.eulerAngles;
    }

    public void GetWind()
    {
        HideObj();
        // The coroutine is started on the player because coroutines stop when their host object is
        // destroyed, and this object is being destroyed.
        player.StartCoroutine(player.FlyUp());
    }

    private void HitRocket()
    {
        GameAttribute.gameAttribute.GetItemNum++;
        player.HitRocket();
        SoundManager.Instance.PlayEffect("fly");
    }

    /// <summary>
    /// The god-mode amount passed to GodMode is the DataItem Value for this item.
    /// </summary>
    private void HitItemGod()
    {
        DataItem itemData = new DataItem(m_itemId);
        player.GodMode(itemData.Value);
    }

    /// <summary>
    /// Counts the hit before any protection check, so protected hits count too. If the stage's
    /// monster_id is 0, HitMonsterNum goes up; if it matches this item's id,
    /// ImpactSpecificMonsterNum goes up; any other id counts nothing. A sprinting player passes
    /// through and the monster stays. A MonsterControl component is required on this object.
    /// </summary>
    private void HitMonster()
    {
        LuaTable stageLuaTable = (LuaTable)LuaManager.callFunction("xlsdata/ld_stage", "LuaData_stage.getValueTable", GameAttribute.StageId)[0];
        int monsterId = Util.Int(stageLuaTable["monster_id"]);
        if (monsterId == 0)
        {
            GameAttribute.gameAttribute.HitMonsterNum++;
        }
        else if (monsterId == m_itemId)
        {
            GameAttribute.gameAttribute.ImpactSpecificMonsterNum++;
        }

        if (GamePlugin.UnDead)
        {
            HideObj();
            return;
        }
        if (player.isGod)
        {
            HideObj();
            return;
        }
        if (player.isSprint)
        {
            return;
        }
        if (player.hasShield)
        {
            player.DestroyEffect("Shield skills");
            player.PlayEffect("shield", 1);
            player.hasShield = false;
            HideObj();
            return;
        }
        if (player.hasTianxin)
        {
            player.DestroyEffect("The red cover");
            player.hasTianxin = false;
            FightUIControll.m_instance.StartSecondCD();
            HideObj();
            return;
        }
        MonsterControl monster = gameObject.GetComponent<MonsterControl>();

        // An already dead monster does no damage. The damage is whatever monster.getAttack()
        // returns.
        if (!monster.IsDead())
        {
            monster.getAttack();
            string appName = AppConst.AppName;
            // The impact effect depends on AppConst.AppName; names other than the two checked play
            // no effect.
            if (appName == "happyrun")
            {
                player.PlayEffect("impact", 0);
            }
            else if (appName == "doulong")
            {
                player.PlayEffect("Role by the critical point", 0);
            }
            GameAttribute.gameAttribute.CurRoleHP -= monster.getAttack();
            GameAttribute.gameAttribute.isIntact = false;
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
        }
    }

    /// <summary>
    /// Sprint is not checked here, so a sprinting player is still hit. The damage comes from the
    /// BossControl singleton.
    /// </summary>
    private void HitBossBullet()
    {
        if (GamePlugin.UnDead)
        {
            HideObj();
            return;
        }
        if (player.isGod)
        {
            HideObj();
            return;
        }
        if (player.hasShield)
        {
            player.DestroyEffect("Shield skills");
            player.PlayEffect("shield", 1);
            player.hasShield = false;
            HideObj();
            return;
        }
        if (player.hasTianxin)
        {
            player.DestroyEffect("The red cover");
            player.hasTianxin = false;
            FightUIControll.m_instance.StartSecondCD();
            HideObj();
            return;
        }
        player.ChangePlayerColor();
        BossControl boss = BossControl.getInstance();
        HideObj();
        GameAttribute.gameAttribute.CurRoleHP -= boss.getBossAttack();
        GameAttribute.gameAttribute.isIntact = false;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
    }

    /// <summary>
    /// No UnDead check here, and god mode returns without removing the cover. The shield is checked
    /// before sprint, so a shielded sprinting player still loses the shield. Otherwise the player
    /// drops and HP is set to 0.
    /// </summary>
    private void HitManholeCovers()
    {
        if (player.isGod)
        {
            return;
        }
        if (player.hasShield)
        {
            player.DestroyEffect("Shield skills");
            player.PlayEffect("shield", 1);
            player.hasShield = false;
            HideObj();
            return;
        }
        if (player.isSprint)
        {
            return;
        }
        if (player.hasTianxin)
        {
            player.DestroyEffect("The red cover");
            player.hasTianxin = false;
            FightUIControll.m_instance.StartSecondCD();
            HideObj();
            return;
        }
        string appName = AppConst.AppName;
        if (appName == "happyrun")
        {
            // Both objects are found by exact name and flattened to zero width on x, so they must
            // be active in the scene.
            GameObject go_cover_left = GameObject.Find("obstacle_03_cover_Left");
            GameObject go_cover_right = GameObject.Find("obstacle_03_cover_Right");
            go_cover_left.transform.localScale = new Vector3(0, 1, 1);
            go_cover_right.transform.localScale = new Vector3(0, 1, 1);
        }
        else if (appName == "doulong")
        {

        }
        player.Drop();
        GameAttribute.gameAttribute.CurRoleHP = 0;
        GameAttribute.gameAttribute.isIntact = false;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_SubHp");
    }

    /// <summary>
    /// Builds a Resources-style path from id, e.g. 3 gives "Prefabs/skill/skill_explosion_3", and
    /// spawns that prefab at the player's position.
    /// </summary>
    private void PlayBomb(int id)
    {
        string name = string.Format("skill_explosion_{0}", id);
        UnityEngine.Object prefab = AssetsManager.Load(
            string.Format("Prefabs/skill/{0}", name));
        Instantiate(prefab, player.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Picks a fling target: 100–109 units forward (the int Range excludes its max), 0–4 sideways,
    /// 3–10 up, and a spin between -0.3 and 0.3. From the left lane the item flies left and from
    /// the right lane it flies right. From the middle, n in 1–99 picks left for 49 of the 99
    /// values. In any other position nothing moves.
    /// </summary>
    private void ItemMove()
    {
        int z = UnityEngine.Random.Range(100, 110);
        float x = UnityEngine.Random.Range(0f, 4f);
        float y = UnityEngine.Random.Range(3f, 10f);
        float spin = UnityEngine.Random.Range(-0.3f, 0.3f);
        if (player.positionStand == playerControl.Position.Left)
        {
            Vector3 direction = player.transform.TransformDirection(Vector3.left);
            Vector3 forward = player.transform.TransformDirection(Vector3.forward);
            // Height is added along world y, while the sideways and forward offsets follow the
            // player's orientation.
            Vector3 position = new Vector3(transform.position.x, transform.position.y + y, transform.position.z);
            position += direction * x;
            position += forward * z;
            MoveByHit(position, spin);
        }
        else if (player.positionStand == playerControl.Position.Middle)
        {
            Vector3 direction;
            int n = UnityEngine.Random.Range(1, 100);
            if (n < 50)
            {
                direction = player.transform.TransformDirection(Vector3.left);
            }
            else
            {
                direction = player.transform.TransformDirection(Vector3.right);
            }
            Vector3 forward = player.transform.TransformDirection(Vector3.forward);
            Vector3 position = new Vector3(transform.position.x, transform.position.y + y, transform.position.z);
            position += direction * x;
            position += forward * z;
            MoveByHit(position, spin);
        }
        else if (player.positionStand == playerControl.Position.Right)
        {
            Vector3 direction = player.transform.TransformDirection(Vector3.right);
            Vector3 forward = player.transform.TransformDirection(Vector3.forward);
            Vector3 position = new Vector3(transform.position.x, transform.position.y + y, transform.position.z);
            position += direction * x;
            position += forward * z;
            MoveByHit(position, spin);
        }
    }

    private void MoveByHit(Vector3 pos, float value)
    {
        // A 0.5 s ease-out move. iTween calls OniTweenFinish by name when it completes, and that
        // destroys the item.
        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.easeOutCirc, "oncomplete", "OniTweenFinish"));
        iTween.RotateBy(gameObject, iTween.Hash("amount", player.transform.TransformDirection(Vector3.forward) * value));
    }
    /// <summary>
    /// Found by iTween through its method name string, so renaming it breaks the cleanup after a
    /// fling.
    /// </summary>
    private void OniTweenFinish()
    {
        HideObj();
    }

    private void RotateItem(int value)
    {
        // Transform.Rotate reads these as degrees around the player's forward axis, scaled by
        // value.
        transform.Rotate(player.transform.TransformDirection(Vector3.forward) * value);
    }
}
