/*
 * Runs a boss that appears ahead of the player, switches among three lanes, fires skills, shows
 * weak points and dies when its hit points run out. Start hides it 100 units down, scales its
 * stats by Grade and subscribes to two messages; entering the road at RoadIndex schedules the
 * entry effect at 1.5 s and the reveal at 3 s. Update then keeps it ahead of the player in the
 * current lane while repeating invokes drive lane changes, stage-based attack patterns and weak
 * points. Damage lowers hit points, raises the stage at 70% and 30%, and at zero starts the death
 * sequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossControl : ObjectBase
{
    /// <summary>
    /// Difficulty level; stats grow linearly from it, so Grade 1 uses the base values and each step
    /// above adds one Grow amount.
    /// </summary>
    public int Grade = 0;

    /// <summary>
    /// Tint pushed to ModelBend during the hit flash; green and blue dip toward 0 and climb back to
    /// 1 while red stays 1.
    /// </summary>
    protected Color localcolor = new Color(1.0f, 1.0f, 1.0f);

    protected GameObject m_player;

    /// <summary>
    /// How far ahead of the player, along the player's forward, the boss is held each frame; Start
    /// sets it to 36.
    /// </summary>
    protected float distance;

    /// <summary>
    /// Sideways lane offsets indexed by stateid, with their sign flipped for the headings 180 and
    /// 270.
    /// </summary>
    protected List<float> posside;

    /// <summary>
    /// Current lane, 0..2, starting at the centre lane 1; indexes posside and the bullet offset
    /// tables.
    /// </summary>
    protected int stateid;

    protected Animation animation;

    /// <summary>
    /// Monster data shared through the static GetBossData; cleared on death and in OnDestroy so the
    /// next boss loads it again.
    /// </summary>
    protected static DataMonster m_BossData = null;

    /// <summary>
    /// Suffix used to build per-boss asset paths for the entry, cast, skill and death effects.
    /// </summary>
    protected static int m_BossImageId = 0;

    protected int m_BossHp = 0;

    protected int m_BossMaxHp = 0;

    protected int m_BossAttack = 0;

    protected int m_BossScore = 0;

    /// <summary>
    /// Attack stage 1..3 derived from remaining health and passed to BossAttackMode.
    /// </summary>
    protected int m_BossStage = 0;

    /// <summary>
    /// Road number whose Msg_RoadEnter triggers this boss's appearance.
    /// </summary>
    public int RoadIndex = 0;

    /// <summary>
    /// True from Start until BossAppear; while set, Update and BossWeakpoint return at once.
    /// </summary>
    protected bool m_bLock;

    /// <summary>
    /// Set by a weak point tap and cleared 5 s later in AfterWeaked; the skills and BossAttackMode
    /// return early while it is set.
    /// </summary>
    public bool m_isStun;

    public bool m_isDead;

    public static BossControl m_instance;

    /// <summary>
    /// Heading taken from the boss's own local yaw at Start; picks which world axis counts as
    /// forward and which as sideways.
    /// </summary>
    private Direction Dir;

    /// <summary>
    /// World coordinate of the road centre on the sideways axis: x for the z headings, z for the x
    /// headings.
    /// </summary>
    private float m_basePos;

    /// <summary>
    /// Hit flash phase: 0 while darkening, 1 while brightening.
    /// </summary>
    protected int state;

    public bool IsStun()
    {
        return m_isStun;
    }


    public static BossControl getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new BossControl();
        }
        return m_instance;
    }

    public GameObject getBoss()
    {
        return this.gameObject;
    }

    public int getBossAttack()
    {
        return m_BossAttack;
    }

    // Use this for initialization
    void Start()
    {
        // Registers itself so getInstance returns this live boss.
        BossControl.m_instance = this;

        // The model and the health bar stay hidden until BossAppear turns them back on.
        var bossModel = this.transform.FindChild("boss");

        this.animation = bossModel.GetComponent<Animation>();
        bossModel.gameObject.SetActive(false);
        transform.FindChild("boss_progress").gameObject.SetActive(false);

        // Unparented so the boss no longer moves with the object it was spawned under; it is then
        // dropped 100 units out of sight, and BossAppear raises it by the same 100.
        this.transform.parent = null;
        Vector3 position = transform.position;
        position.y -= 100.0f;
        transform.position = position;
        m_BossData = GetBossData();

        // Stats grow linearly with Grade; for example HP 1000, HPGrow 200 and Grade 3 give 1000 +
        // 200 * 2 = 1400.
        m_BossHp = m_BossData.HP + m_BossData.HPGrow * (Grade - 1);
        m_BossMaxHp = m_BossHp;
        m_BossAttack = m_BossData.Attack + m_BossData.AttackGrow * (Grade - 1);
        m_BossScore = m_BossData.Score + m_BossData.ScoreAdd * (Grade - 1);
        m_BossStage = 1;

        m_player = GameObject.Find("Player");
        distance = 36.0f;
        stateid = 1;

        // Starts with the hit particle hidden.
        setEffectDisable();
            
        // Reads the boss's own yaw, rounded and wrapped into 0..359; only right angles set Dir,
        // otherwise Dir stays E_UP and m_basePos 0.
        int iAngle = Mathf.RoundToInt(transform.localEulerAngles.y);
        iAngle += 360;
        iAngle %= 360;
        // Headings 180 and 270 pass -1, mirroring the lane order along the sideways axis.
        float invertValue = 1f;
        switch (iAngle)
        {
            case 0:
                Dir = Direction.E_UP;
                m_basePos = transform.position.x;
                break;

            case 90:
                Dir = Direction.E_RIGHT;
                m_basePos = transform.position.z;
                break;

            case 180:
                Dir = Direction.E_DOWN;
                m_basePos = transform.position.x;
                invertValue = -1;
                break;

            case 270:
                Dir = Direction.E_LEFT;
                m_basePos = transform.position.z;
                invertValue = -1;
                break;
        }

        setPossideData(invertValue);

        // Both subscriptions are removed in OnDestroy with the same callback.
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RoadEnter", BossMsgCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_AttackBossWeakness", BossMsgCallback);

        m_bLock = true;
        m_isStun = false;
        m_isDead = false;
    }

    private void setPossideData(float opposite)
    {
        // Lane spacing is a third of road_width plus 0.2; with road_width 9 the offsets are -3.2,
        // 0, 3.2, or 3.2, 0, -3.2 when opposite is -1.
        float position = float.Parse(DataConst.getConstValue("road_width")) / 3.0f + 0.2f;
        this.posside = new List<float>();
        posside.Add(-position * opposite);
        posside.Add(0.0f);
        posside.Add(position * opposite);
    }

	/// <summary>
	/// Both messages carry an int as param[0]: the road index for Msg_RoadEnter, the damage for
	/// Msg_AttackBossWeakness.
	/// </summary>
	public void BossMsgCallback(string msg,params object[] param)
    {
        switch (msg)
        {
            case "Msg_RoadEnter":
                {
                    int index = (int)param[0];
                    // Only the boss whose RoadIndex matches reacts; the entry effect and the
                    // reveal run later through Invoke by method name.
                    if (index == RoadIndex)
                    {
                        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_BossAppear");
                        Invoke("BossAppearEffect", 1.5f);
                        Invoke("BossAppear", 3.0f);
                    }
                }
                break;

            case "Msg_AttackBossWeakness":
                BossChangeHp((int)param[0]);
                break;
        }
	}

    /// <summary>
    /// Spawns the entry effect at ground height, 40 units ahead of the player along the boss's
    /// heading and centred on the road; the asset depends on AppName, and one app name picks it by
    /// m_BossImageId.
    /// </summary>
    private void BossAppearEffect()
    {
        UnityEngine.Object obj = null;
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            obj = AssetsManager.Load("Prefabs/effect/His special effects");
        }
        else if (AppName == "doulong")
        {
            string path = "Prefabs/effect/monster/chuchang_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        GameObject boss_appear_effect = (GameObject)Instantiate(obj);
        boss_appear_effect.name = "Boss_AppearEffect";
        // E_UP adds 40 to the player's z and E_DOWN subtracts it, while E_RIGHT and E_LEFT do the
        // same on x; the sideways coordinate is always m_basePos.
        switch (Dir)
        {
            case Direction.E_UP:
                boss_appear_effect.transform.position = new Vector3(m_basePos, 0.0f, m_player.transform.position.z + 40.0f);
                break;
            case Direction.E_DOWN:
                boss_appear_effect.transform.position = new Vector3(m_basePos, 0.0f, m_player.transform.position.z - 40.0f);
                break;
            case Direction.E_RIGHT:
                boss_appear_effect.transform.position = new Vector3(m_player.transform.position.x + 40.0f, 0.0f, m_basePos);
                break;
            case Direction.E_LEFT:
                boss_appear_effect.transform.position = new Vector3(m_player.transform.position.x - 40.0f, 0.0f, m_basePos);
                break;
        }
    }

    /// <summary>
    /// Reveals the boss and starts its loops: lane changes every 1.5 s after 3 s, the stage
    /// pattern, and weak points every 10 s; for one app name it also refreshes the ModelBend angle
    /// every 3 s.
    /// </summary>
    private void BossAppear()
    {
        var bossModel = this.transform.FindChild("boss");
        bossModel.gameObject.SetActive(true);  // 显示BOSS
        transform.FindChild("boss_progress").gameObject.SetActive(true);
        // Undoes the 100-unit drop made in Start.
        Vector3 position = transform.position;
        position.y += 100.0f;
        transform.position = position;

        // 打开BOSS动作
        CancelInvoke("BossAppear");
        animation.Play("Chuchang");
        SoundManager.Instance.PlayEffect("boss_bellow");
        // The stage-1 pattern starts at once with its first round.
        BossAttackMode(m_BossStage);
        InvokeRepeating("BossMove", 3.0f, 1.5f);
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            InvokeRepeating("updateBossAngle", 3.0f, 3.0f);
        }
        else if (AppName == "doulong")
        {
            // doulong not add here
        }
        InvokeRepeating("BossWeakpoint", 10.0f, 10.0f);

        // Clearing the lock lets Update and BossWeakpoint start working.
        m_bLock = false;
    }

    /// <summary>
    /// Any collider named Bullet deals PlayerBullet's current attack and is destroyed.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (col.name == "Bullet")
        {
            if (this.gameObject != null)
            {
                BossChangeHp(PlayerBullet.getInstance().GetAttack());
                Destroy(col.gameObject);
            }
            else
            {
                // boss被销毁了，那么删掉子弹
                Destroy(col.gameObject);
            }
        }
    }

    /// <summary>
    /// Subtracts the damage, plays hit feedback, updates the health bar and stage, and on reaching
    /// zero runs the death sequence.
    /// </summary>
    private void BossChangeHp(int damage)
    {
        m_BossHp -= damage;

        BossHitedEffect();

        // hit effect
        SoundManager.Instance.PlayEffect("hit");

        // Health fraction for the bar; 650 of 1000 gives 0.65, which is at or below 0.7, so the
        // stage becomes 2, while 0.3 or lower gives 3.
        float percent = m_BossHp * 1.0f / m_BossMaxHp;
        transform.FindChild("boss_progress").GetComponent<NPCBlood>().setPercent(percent);

        // Neither test lowers the stage, and both run, so a single large hit can jump straight
        // from 1 to 3.
        if (percent <= 0.7f)
        {
            m_BossStage = 2;
        }

        if (percent <= 0.3f)
        {
            m_BossStage = 3;
        }

        // BossAttackMode leaves an already running pattern alone, so calling it on every hit
        // restarts nothing unless the stage changed.
        BossAttackMode(m_BossStage);

        // The flash starts only if one is not already running; each 0.01 s tick moves green and
        // blue by 0.15.
        if (!IsInvoking("BossColorChange"))
        {
            InvokeRepeating("BossColorChange", 0.0f, 0.01f);
        }

        if (m_BossHp <= 0)
        {
            // Death is marked before BossDeadAnimation, so skills already scheduled and BossMove
            // do nothing from here on; dropping the cached data makes the next GetBossData load it
            // again.
            m_isDead = true;
            m_BossData = null;

            BossDeadAnimation();
            SoundManager.Instance.PlayEffect("boss_die");

            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_BossDead",
                patternsystem.BossId,//bossID: 标识哪个boss
                Grade,//boss难度
                m_BossScore//boss分数
                );
        }
    }

    /// <summary>
    /// From white, green and blue fall by 0.15 per tick until at or below 0, about 7 ticks, then
    /// climb back until at or above 1, and the repeat is cancelled.
    /// </summary>
    private void BossColorChange()
    {
        if (state == 0)
        {
            localcolor.g -= 0.15f;
            localcolor.b -= 0.15f;
            gameObject.GetComponent<ModelBend>().setColor(localcolor);
            if (localcolor.g <= 0)
            {
                state = 1;
            }
        }
        else if (state == 1)
        {
            localcolor.g += 0.15f;
            localcolor.b += 0.15f;
            gameObject.GetComponent<ModelBend>().setColor(localcolor);
            if (localcolor.g >= 1)
            {
                state = 0;
                CancelInvoke("BossColorChange");
            }
        }
    }

    /// <summary>
    /// Returns the cached monster data for patternsystem.BossId, creating it on first use;
    /// m_BossImageId is refreshed from a fresh lookup on every call.
    /// </summary>
    public static DataMonster GetBossData()
    {
        m_BossImageId= new DataMonster(patternsystem.BossId).ImageId;
        if (m_BossData != null)
        {
            return m_BossData;
        }
        m_BossData = new DataMonster(patternsystem.BossId);

        return m_BossData;
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing before the reveal, once the player's HP reaches zero, or after death.
        if (m_bLock || GameAttribute.gameAttribute.CurRoleHP <= 0.0f || m_isDead)
        {
            return;
        }
        updateBossPosition();
        CheckBossWeakpoint();

        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            // happyrun not add here
        }
        else if (AppName == "doulong")
        {
            CheckAnimation();
        }
    }

    /// <summary>
    /// Falls back to Idle whenever no clip is playing and the model has an Idle clip.
    /// </summary>
    private void CheckAnimation()
    {
        if (!animation.isPlaying && animation["Idle"] != null)
        {
            animation.Play("Idle");
        }
    }

    /// <summary>
    /// On a left click or tap, casts a ray from the main camera through every collider and looks
    /// for a weak point by name.
    /// </summary>
    private void CheckBossWeakpoint()
    {
        // 检查boss弱点
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hitInfo = Physics.RaycastAll(ray);
            if (hitInfo.Length > 0)
            {
                for (int i = 0; i < hitInfo.Length; i++)
                {
                    if (hitInfo[i].collider.name == "Boss_Weakpoint")
                    {
                        // Destroys the tapped weak point while its parent still has children;
                        // otherwise the scan stops.
                        if (hitInfo[i].collider.transform.parent.childCount > 0)
                        {
                            Destroy(hitInfo[i].collider.transform.gameObject);
                        }
                        else
                        {
                            break;
                        }
                        // Only a tap while not stunned stuns; weak points hit during a stun are
                        // just destroyed.
                        if (!m_isStun)
                        {
                            // Cancels the slow motion set by AfterCompleteEffect, and the one
                            // still to come.
                            Time.timeScale = 1.0f;
                            CancelInvoke("AfterCompleteEffect");
                            m_isStun = true;
                            BossWeaked();

                            // 播放效果
                            BossStunEffect();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops lane changes and new weak points and schedules recovery in 5 s; attacks that come due
    /// meanwhile are skipped by the m_isStun checks in the skills.
    /// </summary>
    private void BossWeaked()
    {
        CancelInvoke("BossMove");
        BossAttackMode(0);
        CancelInvoke("BossWeakpoint");
        Invoke("AfterWeaked", 5.0f);
    }

    /// <summary>
    /// If the boss died while stunned, only the flag is cleared; otherwise lane changes resume
    /// after 0.5 s, weak points return every 10 s, and the stun flag is cleared.
    /// </summary>
    private void AfterWeaked()
    {
        if (m_isDead)
        {
            m_isStun = false;
        }
        else
        {
            InvokeRepeating("BossMove", 0.5f, 1.5f);
            BossAttackMode(m_BossStage);
            InvokeRepeating("BossWeakpoint", 10.0f, 10.0f);

            m_isStun = false;
        }
    }

    /// <summary>
    /// Holds the boss `distance` units along the player's forward: it takes the target's forward
    /// coordinate at once and only eases sideways toward m_basePos plus the lane offset.
    /// </summary>
    private void updateBossPosition()
    {
        if (m_player == null)
        {
            m_player = GameObject.Find("Player");
        }

        if (m_player != null)
        {
            Vector3 pos = this.transform.position;
            Vector3 forward = m_player.transform.TransformDirection(Vector3.forward);
            Vector3 targetPos = m_player.transform.position + forward * distance;
            // Keeps the boss's own height.
            targetPos.y = pos.y;
            float laneOffset = posside[stateid];
            switch (Dir)
            {
                case Direction.E_UP:
                    targetPos.x = m_basePos + laneOffset;
                    pos.z = targetPos.z;
                    break;

                case Direction.E_DOWN:
                    targetPos.x = m_basePos + laneOffset;
                    pos.z = targetPos.z;
                    break;

                case Direction.E_RIGHT:
                    targetPos.z = m_basePos + laneOffset;
                    pos.x = targetPos.x;
                    break;

                case Direction.E_LEFT:
                    targetPos.z = m_basePos + laneOffset;
                    pos.x = targetPos.x;
                    break;
            }
            // At 60 fps the factor is about 2/60 ≈ 0.033, so each frame closes about 3% of the
            // remaining sideways gap.
            this.transform.position = Vector3.Lerp(pos, targetPos, Time.deltaTime * 2.0f);
        }
    }

    /// <summary>
    /// Copies ModelBend's shared BlendAngle into this model's bend offset.
    /// </summary>
    private void updateBossAngle()
    {
        gameObject.GetComponent<ModelBend>().setBlendOffset(ModelBend.BlendAngle);
    }

    /// <summary>
    /// Runs every 1.5 s; when the roll is 60 or less, it draws lanes until one differs from the
    /// current lane, plays the turn clip and switches, and Update then eases the boss over.
    /// </summary>
    private void BossMove()
    {
        if (!m_isDead)
        {
            int iBehavior = GamePlugin.Random(0, 100);
            if (iBehavior <= 60)
            {
                int newLane = 0;
                do
                {
                    newLane = GamePlugin.Random(0, 3);
                } while (newLane == stateid);

                // A higher lane index plays TurnRight, a lower one TurnLeft.
                if (newLane > stateid) //右移
                {
                    animation.Play("TurnRight");
                }
                else if (newLane < stateid) //左移
                {
                    animation.Play("TurnLeft");
                }

                stateid = newLane;
            }
        }
    }

    /// <summary>
    /// Skips while stunned or dead; plays the attack clip, shows a cast effect if the asset loads
    /// and fires the bullet 0.7 s later, or 0.1 s later without an effect.
    /// </summary>
    private void BossSkill1()
    {
        if (m_isStun) return;
        if (m_isDead) return;

        if (animation["Attack"] != null)
        {
            animation.Play("Attack");
        }
        UnityEngine.Object obj = null;
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            obj = AssetsManager.Load("Prefabs/effect/sing1");
        }
        else if (AppName == "doulong")
        {
            string path = "Prefabs/effect/monster/shifa1_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        if (obj)
        {
            GameObject castEffect = (GameObject)Instantiate(obj);
            castEffect.name = "Boss_AttackEffect";
            castEffect.transform.parent = this.transform;
            // The cast effect sits 4 up and 4.5 back in the boss's local space and moves with it.
            castEffect.transform.localPosition = new Vector3(0.0f, 4.0f, -4.5f);

            Invoke("BossSkill1Bullet", 0.7f);
        }
        else
        {
            Invoke("BossSkill1Bullet", 0.1f);
        }
    }

    /// <summary>
    /// Spawns the projectile at the boss and names it Boss_bullet so BossBullet tweens it toward
    /// the player, then moves it onto the boss's lane at ground height.
    /// </summary>
    private void BossSkill1Bullet()
    {
        UnityEngine.Object obj = null;
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            obj = AssetsManager.Load("Prefabs/skill/skill_21000");
        }
        else if (AppName == "doulong")
        {
            string path = "Prefabs/skill/skill1_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        if (obj)
        {
            GameObject bullet = (GameObject)Instantiate(obj);
            bullet.name = "Boss_bullet";
            bullet.transform.position = transform.position;
            bullet.AddComponent<BossBullet>();
            // These offsets are a third of road_width without posside's extra 0.2; for road_width
            // 9, lane 0 gives -3 against the boss's -3.2.
            float[] addx = new float[3];
            float roadWidth = float.Parse(DataConst.getConstValue("road_width"));
            addx[0] = -roadWidth / 3.0f;
            addx[1] = 0.0f;
            addx[2] = roadWidth / 3.0f;

            // E_LEFT and E_DOWN read the table reversed (2 - stateid), matching the sign flip
            // posside got for those headings; lane 0 at E_DOWN uses addx[2].
            switch (Dir)
            {
                case Direction.E_UP:
                    bullet.transform.position = new Vector3(m_basePos + addx[stateid], 0.0f, bullet.transform.position.z);
                    break;
                case Direction.E_LEFT:
                    bullet.transform.position = new Vector3(bullet.transform.position.x, 0.0f, m_basePos + addx[2 - stateid]);
                    break;
                case Direction.E_DOWN:
                    bullet.transform.position = new Vector3(m_basePos + addx[2 - stateid], 0.0f, bullet.transform.position.z);
                    break;
                case Direction.E_RIGHT:
                    bullet.transform.position = new Vector3(bullet.transform.position.x, 0.0f, m_basePos + addx[stateid]);
                    break;
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Prefers Attack2 and falls back to Attack; one app name loads no cast effect, so its bullet
    /// follows after 0.1 s.
    /// </summary>
    private void BossSkill2()
    {
        if (m_isStun) return;
        if (m_isDead) return;

        if (animation["Attack2"] != null)
        {
            animation.Play("Attack2");
        }
        else if (animation["Attack"] != null)
        {
            animation.Play("Attack");
        }

        UnityEngine.Object obj = null;
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            //not add here
        }
        else if (AppName == "doulong")
        {
            string path = "Prefabs/effect/monster/shifa2_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        if (obj)
        {
            GameObject castEffect = (GameObject)Instantiate(obj);
            castEffect.name = "Boss_AttackEffect";
            castEffect.transform.parent = this.transform;
            castEffect.transform.localPosition = new Vector3(0.0f, 4.0f, -4.5f);

            Invoke("BossSkill2Bullet", 0.7f);
        }else
        {
            Invoke("BossSkill2Bullet", 0.1f);
        }
    }

    /// <summary>
    /// Named Boss_Skill2, which BossBullet's Start does not tween, so the component only adds the
    /// behind-the-player cleanup.
    /// </summary>
    private void BossSkill2Bullet()
    {
        UnityEngine.Object obj = null;
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            obj = AssetsManager.Load("Prefabs/skill/skill_21002");
        }
        else if (AppName == "doulong")
        {
            string path = "Prefabs/skill/skill2_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        if (obj)
        {
            GameObject bullet = (GameObject)Instantiate(obj);
            bullet.name = "Boss_Skill2";
            bullet.transform.position = transform.position;
            // Copies the boss's world rotation into the projectile.
            bullet.transform.localEulerAngles = transform.eulerAngles;
            bullet.AddComponent<BossBullet>();
            float[] addx = new float[3];
            float roadWidth = float.Parse(DataConst.getConstValue("road_width"));
            addx[0] = -roadWidth / 3.0f;
            addx[1] = 0.0f;
            addx[2] = roadWidth / 3.0f;

            switch (Dir)
            {
                case Direction.E_UP:
                    bullet.transform.position = new Vector3(m_basePos + addx[stateid], 0.0f, bullet.transform.position.z);
                    break;
                case Direction.E_LEFT:
                    bullet.transform.position = new Vector3(bullet.transform.position.x, 0.0f, m_basePos + addx[2 - stateid]);
                    break;
                case Direction.E_DOWN:
                    bullet.transform.position = new Vector3(m_basePos + addx[2 - stateid], 0.0f, bullet.transform.position.z);
                    break;
                case Direction.E_RIGHT:
                    bullet.transform.position = new Vector3(bullet.transform.position.x, 0.0f, m_basePos + addx[stateid]);
                    break;
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Spawns its projectile at once, with no cast delay.
    /// </summary>
    private void BossSkill3()
    {
        if (m_isStun) return;
        if (m_isDead) return;

        if (animation["Attack"] != null)
        {
            animation.Play("Attack");
        }

        UnityEngine.Object obj = null;
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            obj = AssetsManager.Load("Prefabs/skill/skill_21001");
        }
        else if (AppName == "doulong")
        {
            string path = "Prefabs/skill/skill3_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        if (obj)
        {
            GameObject bullet = (GameObject)Instantiate(obj);
            bullet.name = "Boss_Skill3";
            bullet.transform.position = transform.position;
            bullet.transform.localEulerAngles = transform.eulerAngles;
            bullet.AddComponent<BossBullet>();
            // Fixed offsets instead of road_width thirds, indexed the same way as in the other
            // skills.
            float[] addx = new float[3];
            addx[0] = -1.9f;
            addx[1] = 1.1f;
            addx[2] = 1.1f;

            switch (Dir)
            {
                case Direction.E_UP:
                    bullet.transform.position = new Vector3(m_basePos + addx[stateid], 0.0f, bullet.transform.position.z);
                    break;
                case Direction.E_LEFT:
                    bullet.transform.position = new Vector3(bullet.transform.position.x, 0.0f, m_basePos + addx[2 - stateid]);
                    break;
                case Direction.E_DOWN:
                    bullet.transform.position = new Vector3(m_basePos + addx[2 - stateid], 0.0f, bullet.transform.position.z);
                    break;
                case Direction.E_RIGHT:
                    bullet.transform.position = new Vector3(bullet.transform.position.x, 0.0f, m_basePos + addx[stateid]);
                    break;
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Plays the death clip, stops lane changes, weak points and one app name's angle refresh,
    /// hides the health bar, disables the collider and attaches the death effect; ToDesctroy
    /// removes the object 2.5 s later.
    /// </summary>
    private void BossDeadAnimation()
    {
        animation.Play("Siwang");

        CancelInvoke("BossMove");
        BossAttackMode(0);
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            CancelInvoke("updateBossAngle");
        }
        else if (AppName == "doulong")
        {
            // doulong not add here
        }
        CancelInvoke("BossWeakpoint");
        Invoke("ToDesctroy", 2.5f);

        transform.FindChild("boss_progress").gameObject.SetActive(false);

        UnityEngine.Object obj = null;
        if (AppName == "happyrun")
        {
            // Disabling the collider stops further Bullet triggers.
            GetComponent<CapsuleCollider>().enabled = false;
            obj = AssetsManager.Load("Prefabs/effect/boss_deadeffect");
        }
        else if (AppName == "doulong")
        {
            GetComponent<BoxCollider>().enabled = false;
            string path = "Prefabs/effect/monster/siwang_" + m_BossImageId;
            obj = AssetsManager.Load(path);
        }
        GameObject boss_deadEffect = (GameObject)Instantiate(obj);
        boss_deadEffect.name = "Boss_deadEffect";
        boss_deadEffect.transform.parent = transform;
        boss_deadEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
    }

    private void ToDesctroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Replays the hit particle and pushes its hiding back to 1 s after the latest hit, so rapid
    /// hits keep it visible.
    /// </summary>
    private void BossHitedEffect()
    {
        if (animation["Hit"] != null)
        {
            animation.Play("Hit");
        }

        var hit_effect = transform.FindChild("boss_beaten/hit");
        hit_effect.gameObject.SetActive(true);
        ParticleSystem particle = hit_effect.GetComponent<ParticleSystem>();
        particle.Play();

        string func = "setEffectDisable";
        if(IsInvoking(func))
        {
            CancelInvoke(func);
        }
        Invoke(func, 1.0f);
    }

    private void setEffectDisable()
    {
        var hit_effect = transform.FindChild("boss_beaten/hit");
        hit_effect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Repeats every 10 s from BossAppear; each run spawns one weak point at a random spot inside
    /// boss_weakpointsize.
    /// </summary>
    private void BossWeakpoint()
    {
        if (m_bLock || GameAttribute.gameAttribute.CurRoleHP <= 0.0f || m_isDead)
        {
            return;
        }
        // Weak point appears, then time slows to 0.3 after 1 s and returns to 1 after 2 s unless a
        // tap already restored it; a tap within the first second cancels the slowdown.
        Invoke("AfterCompleteEffect", 1.0f);
        Invoke("DesctroyEffect", 2.0f);
        
        UnityEngine.Object obj = AssetsManager.Load("Prefabs/effect/boss_weakpoint");
        GameObject weakpoint = (GameObject)Instantiate(obj);
        weakpoint.name = "Boss_Weakpoint";
        // Parented to the area, so the local position from RandomWeakpointPos is relative to it.
        weakpoint.transform.parent = transform.FindChild("boss_weakpointsize");
        weakpoint.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        weakpoint.transform.localPosition = RandomWeakpointPos();
    }

    private void AfterCompleteEffect()
    {
        Time.timeScale = 0.3f;
    }

    private void DesctroyEffect()
    {
        // Only restores a slowed scale and leaves a scale of 1 or more untouched.
        if (Time.timeScale < 1.0f)
        {
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Random point in the box's x-y extent around the area's local origin; a 4 by 2 box gives x in
    /// -2..2 and y in -1..1, and the collider's center is not used.
    /// </summary>
    private Vector3 RandomWeakpointPos()
    {
        var weakpointArea = transform.FindChild("boss_weakpointsize");
        BoxCollider box = weakpointArea.GetComponent<BoxCollider>();
        float offsetX = box.size.x / 2.0f;
        float offsetY = box.size.y / 2.0f;
        float x = Random.Range(-offsetX, offsetX);
        float y = Random.Range(-offsetY, offsetY);
        return new Vector3(x, y, 0);
    }

    /// <summary>
    /// Attaches the stun effect below the health bar: 3 units down for one app name, 1 for the
    /// other.
    /// </summary>
    private void BossStunEffect()
    {
        UnityEngine.Object obj = AssetsManager.Load("Prefabs/effect/boss_faint");
        GameObject boss_stunEffect = (GameObject)Instantiate(obj);
        boss_stunEffect.name = "Boss_StunEffect";
        boss_stunEffect.transform.parent = transform;
        boss_stunEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        string AppName = SimpleFramework.AppConst.AppName;
        if (AppName == "happyrun")
        {
            boss_stunEffect.transform.localPosition =
                transform.FindChild("boss_progress").transform.localPosition + new Vector3(0.0f, -3.0f, 0.0f);
        }
        else if (AppName == "doulong")
        {
            boss_stunEffect.transform.localPosition =
                transform.FindChild("boss_progress").transform.localPosition + new Vector3(0.0f, -1.0f, 0.0f);
        }
    }

    /// <summary>
    /// Keeps one attack pattern repeating for the stage: every 5 s for stages 1 and 2, every 3 s
    /// for stage 3, and any other value cancels all three; it returns early while stunned or dead,
    /// and leaves an already running pattern untouched so its timer is not reset.
    /// </summary>
    private void BossAttackMode(int stage)
    {
        if (m_isStun || m_isDead)
        {
            return;
        }

        switch (stage)
        {
            case 1:
                CancelInvoke("AttackMode2");
                CancelInvoke("AttackMode3");
                if(!IsInvoking("AttackMode1"))
                {
                    InvokeRepeating("AttackMode1", 0.0f, 5.0f);
                }
                break;

            case 2:
                CancelInvoke("AttackMode1");
                CancelInvoke("AttackMode3");
                if(!IsInvoking("AttackMode2"))
                {
                    InvokeRepeating("AttackMode2", 0.0f, 5.0f);
                }
                break;

            case 3:
                CancelInvoke("AttackMode1");
                CancelInvoke("AttackMode2");
                if(!IsInvoking("AttackMode3"))
                {
                    InvokeRepeating("AttackMode3", 0.0f, 3.0f);
                }
                break;

            default:
                CancelInvoke("AttackMode1");
                CancelInvoke("AttackMode2");
                CancelInvoke("AttackMode3");
                break;
        }
    }

    /// <summary>
    /// Each round fires skill 2 after 2 s and skill 3 after 4 s.
    /// </summary>
    private void AttackMode1()
    {
        Invoke("BossSkill2", 2.0f);
        Invoke("BossSkill3", 4.0f);
    }

    /// <summary>
    /// Skill 1 after 2 s, then skill 2 or 3 after 4 s by the roll; a roll of neither 2 nor 3 adds
    /// no second skill.
    /// </summary>
    private void AttackMode2()
    {
        Invoke("BossSkill1", 2.0f);
        int iWhichOne = GamePlugin.Random(2, 4);
        if (iWhichOne == 2)
        {
            Invoke("BossSkill2", 4.0f);
        }
        else if (iWhichOne == 3)
        {
            Invoke("BossSkill3", 4.0f);
        }
    }

    private void AttackMode3()
    {
        // One of the three skills after 1 s, chosen by a roll of 1, 2 or 3; any other roll fires
        // none.
        int iWhichOne = GamePlugin.Random(1, 4);
        if (iWhichOne == 1)
        {
            Invoke("BossSkill1", 1.0f);
        }
        else if (iWhichOne == 2)
        {
            Invoke("BossSkill2", 1.0f);
        }
        else if (iWhichOne == 3)
        {
            Invoke("BossSkill3", 1.0f);
        }
    }

    /// <summary>
    /// Clears the shared data and unsubscribes, so the messages no longer reach a destroyed boss.
    /// </summary>
    private void OnDestroy()
    {
        m_BossData = null;
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RoadEnter", BossMsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_AttackBossWeakness", BossMsgCallback);
    }

    /// <summary>
    /// Set in Start from the yaw: 0 gives E_UP, 90 gives E_RIGHT, 180 gives E_DOWN and 270 gives
    /// E_LEFT.
    /// </summary>
    public enum Direction
    {
        E_UP = 0,
        E_LEFT = 1,
        E_DOWN = 2,
        E_RIGHT = 3
    }
}
