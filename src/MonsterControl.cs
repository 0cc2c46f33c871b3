/*
 * Holds an enemy's combat state. On each enable it derives HP, attack and score from DataMonster
 * scaled by Grade, fills the health bar, and shows bar updates only when HP exceeds the current
 * role's attack, which is read from Lua data. Trigger contacts with bullets or area colliders
 * reduce HP, a sprinting player kills outright, and obstacles kill only while MonsterBehave
 * reports an escape. checkMonsterState handles a kill by playing effects and sounds, posting the
 * kill notification and spawning the flying score. m_isDead gates every hit branch, and
 * m_MonsterData is cleared on death.
 */
using UnityEngine;
using LuaInterface;
using SimpleFramework;

public class MonsterControl : ObjectBase
{
    /// <summary>
    /// Keys the DataMonster lookup and the wanted-monster comparison.
    /// </summary>
    public int 			MonsterId;
    /// <summary>
    /// Level used to scale stats; Grade 1 gives the base values.
    /// </summary>
    public int 			Grade;

    protected GameObject m_player;

    protected DataMonster m_MonsterData;

    protected int m_MonsterHp;
    protected int m_MonsterMaxHp;
    protected int m_MonsterAttack;
    protected int m_MonsterScore;

    /// <summary>
    /// False when one bullet at the role's attack kills the enemy; checkMonsterState then skips
    /// health bar updates.
    /// </summary>
    protected bool progressActive;

    protected Transform monster_progress;

    protected Color localcolor = new Color(1, 1, 1);

    protected bool m_isDead;

    /// <summary>
    /// Set in the "doulong" app when this id is the stage's target; sent with the kill
    /// notification.
    /// </summary>
    protected bool IsWantedMonster;

    protected GameObject m_MonsterScoreObj;

    protected int state;

	public MonsterControl()
    {
	}

    public int getHp()
    {
        return m_MonsterHp;
    }

    public int getAttack()
    {
        return m_MonsterAttack;
    }

    public int getScore()
    {
        return m_MonsterScore;
    }

    public bool getProgressActive()
    {
        return progressActive;
    }

    public bool IsDead()
    {
        return m_isDead;
    }


    void OnEnable()
    {
        Invoke("Init", 0.0f);
    }

    void Init()
    {
        // Cleared on every enable so the hit branches in OnTriggerEnter work again.
        m_isDead = false;

        m_player = GameObject.Find("Player");

        m_MonsterData = GetMonsterData();

        // For example, HP 100, HPGrow 20 and Grade 3 give 100 + 20 * 2 = 140; the maximum is kept
        // for the bar ratio.
        m_MonsterHp = m_MonsterData.HP + m_MonsterData.HPGrow * (Grade - 1);
        m_MonsterMaxHp = m_MonsterHp;
        m_MonsterAttack = m_MonsterData.Attack + m_MonsterData.AttackGrow * (Grade - 1);
        m_MonsterScore = m_MonsterData.Score + m_MonsterData.ScoreAdd * (Grade - 1);

        float scoreBonus = m_player.GetComponent<playerControl>().MonsterScoreAdd;
        // The player's bonus is a fraction; a bonus of 0.2 turns 140 into 168, and the cast
        // truncates any remainder.
        m_MonsterScore = (int)(m_MonsterScore * (1.0f + scoreBonus));

        monster_progress = transform.FindChild("monster_progress");
        Transform blood_ui = monster_progress.FindChild("UI Root");
        Transform NameImage = blood_ui.FindChild("Sprite");
        Transform NameText = blood_ui.FindChild("Sprite/Label");
        Transform blood = blood_ui.FindChild("Progress Bar");
        blood.GetComponent<UIProgressBar>().value = 1.0f;
        // The label under the name sprite shows the grade.
        NameText.GetComponent<UILabel>().text = Grade.ToString();

        string name = AppConst.AppName;
        if (name.Equals("happyrun"))
        {

        }
        else if (name.Equals("doulong"))
        {
            DataStage stage = new DataStage(GameAttribute.StageId);

            // The third child is an indicator shown only on the stage's wanted monster.
            if (MonsterId == stage.Monster_id)
            {
                IsWantedMonster = true;
                if (transform.GetChild(2) != null)
                {
                    transform.GetChild(2).gameObject.SetActive(true);
                }
            }
            else
            {
                if (transform.GetChild(2) != null)
                {
                    transform.GetChild(2).gameObject.SetActive(false);
                }
            }
        }


        // The current role id comes from a Lua table, and that role's row supplies the bullet
        // attack used for the bar decision.
        LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int roleId = Util.Int(playerinfo["m_CurRoleId"]);
        LuaTable roledata = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", new object[] { roleId })[0];
        int bulletatk = Util.Int(roledata["attack"]);
        if (m_MonsterHp <= bulletatk)
        {
            progressActive = false;
        }
        else
        {
            progressActive = true;
        }
    }

    /// <summary>
    /// Creates and caches the data on first use; after death clears the cache, the next call builds
    /// it again.
    /// </summary>
    public DataMonster GetMonsterData()
    {
        if (m_MonsterData != null)
        {
            return m_MonsterData;
        }

        m_MonsterData = new DataMonster(MonsterId);

        return m_MonsterData;
    }
    void Ondisable()
    {
        m_MonsterData = null;
    }

    void OnDestroy()
    {
        m_MonsterData = null;
    }

	void OnTriggerEnter (Collider col)
	{
        // Colliders are told apart by GameObject name, so spawned bullets and area objects must
        // keep these exact names.
        if ((col.name.Equals("Bullet") || col.name.Equals("AoeCollider")) && !m_isDead)
        {
            // Bullet hits need the data reference, which checkMonsterState clears on death.
            if (gameObject != null && m_MonsterData != null)
            {
                MonsterHited();
                SoundManager.Instance.PlayEffect("hit");
                if (col.name.Equals("Bullet"))
                {
                    // The bullet is handled first (destroyed, passed through or spawning an area),
                    // then damage is read from the PlayerBullet singleton rather than from this
                    // collider.
                    checkBulletType(col);
                    m_MonsterHp -= PlayerBullet.getInstance().GetAttack();
                }
                else if (col.name.Equals("AoeCollider"))
                {
                    m_MonsterHp -= col.transform.GetComponent<AoeDamage>().GetAttack();
                }
                checkMonsterState(col);
            }
        }
        else if (col.name.Equals("Player") && !m_isDead)
        {
            if (playerControl.instance.isSprint)
            {
                // A sprinting player kills on contact by zeroing HP.
                m_MonsterHp = 0;
                checkMonsterState(col);
            }
        }
        else if (col.tag == "Item" && !m_isDead)
        {
            MonsterBehave behave = transform.GetComponent<MonsterBehave>();
            // Only fleeing enemies die on obstacles, with coin reward but no score; they die once,
            // as in checkMonsterState.
            if (behave.isEscape)
            {
                // Only the four obstacle kinds below kill a fleeing enemy; other item types are
                // ignored.
                Item.ItemType itype = col.GetComponent<Item>().itemType;
                switch (itype)
                {
                    case Item.ItemType.Obstacle:
                    case Item.ItemType.ObstacleRoll:
                    case Item.ItemType.DeadlyObstacle:
                    case Item.ItemType.MovingObstacle:
                        m_isDead = true;
                        iTween.Stop(gameObject);
                        MonsterDeadAnimation();
                        m_MonsterData = null;
                        break;
                }
            }
        }
	}
    void checkBulletType(Collider col)
    {
        // Four skill types pass through, four more also spawn an area collider without destroying
        // the bullet, and every other type, including unlisted ones, is destroyed on hit.
        PlayerBullet pBullet = col.transform.GetComponent<PlayerBullet>();

        switch(pBullet.skillType)
        {
            case PlayerBullet.SkillType.S_KaiXin:
                Destroy(col.gameObject);
                break;
            case PlayerBullet.SkillType.S_TianXin:
                break;
            case PlayerBullet.SkillType.S_ZhaiBoShi:
                Destroy(col.gameObject);
                break;
            case PlayerBullet.SkillType.S_DaDaGuai:
                Destroy(col.gameObject);
                break;
            case PlayerBullet.SkillType.S_HuaXin:
                AoeSkillCreate(col);
                break;
            case PlayerBullet.SkillType.S_KaiXinJiJia:
                AoeSkillCreate(col);
                break;
            case PlayerBullet.SkillType.S_XiaoXin:
                break;
            case PlayerBullet.SkillType.S_TaoZiJieJie:
                Destroy(col.gameObject);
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
                Destroy(col.gameObject);
                break;
            case PlayerBullet.SkillType.S_SenMeiLa:
                Destroy(col.gameObject);
                break;
            case PlayerBullet.SkillType.S_SuoNi:
                AoeSkillCreate(col);
                break;
            case PlayerBullet.SkillType.S_KaWeiLi:
                break;
            case PlayerBullet.SkillType.S_LeiDiShouLong:
                AoeSkillCreate(col);
                break;
            default:
                Destroy(col.gameObject);
                break;
        }
    }

    void AoeSkillCreate(Collider col)
    {
        Object prefab = AssetsManager.Load("Prefabs/skill/AoeCollider");
        // The name "AoeCollider" lets other enemies' OnTriggerEnter recognise and damage from it.
        // It is created without a parent, so setting localPosition places it at the bullet's world
        // position.
        GameObject obj = (GameObject)Object.Instantiate(prefab);
        obj.name = "AoeCollider";
        obj.transform.localPosition = col.transform.position;
    }

    void checkMonsterState(Collider col)
    {
        if (progressActive)
        {
            // Multiplying by 1.0f forces float division; 30 of 120 HP gives 0.25.
            float Percent = 1.0f * m_MonsterHp / m_MonsterMaxHp;

            monster_progress.GetComponent<NPCBlood>().setPercent(Percent);
        }

        if (m_MonsterHp <= 0)
        {
            monster_progress.gameObject.SetActive(false);

            // pBullet is null for area colliders and the player, so the skill-kill count rises
            // only for area kills or skill bullets.
            PlayerBullet pBullet = col.transform.GetComponent<PlayerBullet>();
            if (col.name.Equals("AoeCollider") || (pBullet != null && pBullet.bulletType == PlayerBullet.BulletType.Skill))
            {
                GameAttribute.gameAttribute.SkillKill++;
            }

            m_isDead = true;
            // Pausing tweens stops the enemy where it died while the death animation plays.
            iTween.Pause(gameObject);

            MonsterDeadAnimation();

            // A roll of 1 or 2 picks one of two death sounds; any other value plays none.
            int dieSound = GamePlugin.Random(1, 3);

            if (dieSound == 1)
            {
                SoundManager.Instance.PlayEffect("monster_die");
            }
            else if (dieSound == 2)
            {
                SoundManager.Instance.PlayEffect("monster2_die");
            }
            string name = AppConst.AppName;
            if (name.Equals("happyrun"))
            {
                // The payload differs by app; "doulong" also passes whether this was the wanted
                // monster.
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_KillMonster", m_MonsterScore);
            }
            else if (name.Equals("doulong"))
            {
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_KillMonster", m_MonsterScore, IsWantedMonster);
            }
            MonsterScore();
            // Clearing the data blocks further bullet hits; it must come after
            // MonsterDeadAnimation, which reads RewardId.
            m_MonsterData = null;
        }
    }

    void MonsterScore()
    {
        // Clones the hidden score icon under ui_Fight and places it at a point 1.5 units above the
        // enemy.
        Transform Score_Icon = GameObject.Find("ui_Fight").transform.FindChild("Score_Icon");
        m_MonsterScoreObj = (GameObject)GameObject.Instantiate(Score_Icon.gameObject);
        m_MonsterScoreObj.gameObject.SetActive(true);

        Vector3 viewportPos = Camera.main.WorldToViewportPoint(transform.position + new Vector3(0f, 1.5f, 0f));

        UIRoot root = GameObject.Find("ui_Fight").GetComponent<UIRoot>();
        // Viewport coordinates are centred and scaled to the UI root's manual size; a viewport
        // point of (0.75, 0.5) with width 1280 gives x = 320, y = 0.
        Vector3 result = new Vector3(root.manualWidth * (viewportPos.x - 0.5f), root.manualHeight * (viewportPos.y - 0.5f), 0f);

        m_MonsterScoreObj.transform.position = result;

        m_MonsterScoreObj.AddComponent("ScoreFly");

        float scoreAdd = FightUIControll.getInstance().GetScoreAdd();
        int ComboNum = FightUIControll.getInstance().GetComboNum();

        // The shown score adds the fight UI bonus; 168 with a bonus of 0.5 displays 252.
        m_MonsterScoreObj.GetComponent<ScoreFly>().Score = (int)(m_MonsterScore * (1.0f + scoreAdd));
        m_MonsterScoreObj.GetComponent<ScoreFly>().ComboNum = ComboNum;
    }

    void MonsterHited()
    {
        Object prefab = AssetsManager.Load("Prefabs/effect/boss_beaten");
        GameObject obj = (GameObject)Object.Instantiate(prefab);
        // The hit effect joins the enemy's parent, 1.5 units above the enemy's local position.
        obj.transform.parent = this.transform.parent;
        obj.transform.localPosition = transform.localPosition + new Vector3(0, 1.5f, 0);
        ParticleSystem ps = obj.transform.FindChild("hit").GetComponent<ParticleSystem>();
        ps.Play();
    }

    void MonsterDeadAnimation()
    {
        // Id 30005 is removed at once; every other id plays a death clip on its first child and is
        // destroyed 1.2 s later by name-based Invoke of the parameterless Destroy.
        if (MonsterId != 30005)
        {
            Animation animation = transform.GetChild(0).GetComponent<Animation>();
            string name = AppConst.AppName;
            if (name.Equals("happyrun"))
            {
                animation.Play("Hit");
            }
            else if (name.Equals("doulong"))
            {
                animation.Play("Dead");
            }
            Invoke("Destroy", 1.2f);
        }
        else
        {
            Destroy();
        }

        DataDrops drops = new DataDrops(m_MonsterData.RewardId);
        string goldName;
        // The first drop's count picks the coin effect; counts other than 2, 5 or 10 award no
        // coins but still play the two-coin effect.
        int goldnum = drops.getItemAtIndex(0).Number;
        switch (goldnum)
        {
            case 2:
                goldName = "twogold";
                break;
            case 5:
                goldName = "Eat gold bars";
                break;
            case 10:
                goldName = "Eat gold heap";
                break;
            default:
                goldnum = 0;
                goldName = "twogold";
                break;
        }

        GameObject player = GameObject.Find("Player");
        playerControl pControl = player.GetComponent<playerControl>();
        pControl.PlayEffect(goldName, 1.5f);
        // The coin amount goes out by notification, after the effect has started on the player for
        // 1.5 s.
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddCoin", goldnum);
    }

    void Destroy()
    {
        Destroy(gameObject);
    }
}
