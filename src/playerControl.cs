using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LuaInterface;
using SimpleFramework;

/// <summary>
/// The runner on the object "Player" (Prefabs/player/player_&lt;image&gt;, with AnimationManager,
/// a legacy Animation, a trigger collider, tag "Player"). It runs forward along its heading at
/// GameAttribute.moveSpeed, keeps one of three lanes, jumps, rolls, turns 90° at the corners that
/// tigger reports (GameAttribute.Dir / RoadPos), touches track items (Item.ItemGet), shoots, carries
/// effects and power-ups, posts Msg_GameOver when HP reaches zero and Msg_StageFinish at a normal
/// stage's length. The move loop is the coroutine "UpdateAction", so FightUIControll.StageWin can
/// stop it by name.
/// </summary>
public class playerControl : ObjectBase
{
    /// <summary>
    /// World heading: yaw 0 = +z (Up), 90 = +x (Right), 180 = −z (Down), 270 = −x (Left).
    /// </summary>
    public enum WorldDirection
    {
        Up,
        Left,
        Right,
        Down
    }

    /// <summary>
    /// 当前所在的跑道
    /// </summary>
    public enum Position
    {
        Left,
        Middle,
        Right
    }

    /// <summary>
    /// One pending swipe. The tutorial writes Left/Right/Null from FightUIControll; the player's own
    /// touch handling writes all four. UpdateAction consumes it and sets it back to Null.
    /// </summary>
    public enum DirectionInput
    {
        Left,
        Right,
        Up,
        Down,
        Null
    }

    /// <summary>
    /// The live player. Set in Awake, so a replacement spawned by a revive or the tutorial takes
    /// over at once, while the old one is still read just before it is destroyed.
    /// </summary>
    public static playerControl instance;

    public float gravity = 25;              //跳跃的重力加速度
    public float jumpSpeed = 10;            //起跳速度，落地前最高约 jumpSpeed²/(2*gravity)
    public float laneChangeSpeed = 10;      //换道速度（单位/秒）
    public float swipeDistance = 20;        //滑动判定的最小像素
    public float flyHeight = 4;             //飞行高度（风、火箭）
    public float windFlyTime = 3;           //风道具的飞行时间
    public float rocketTime = 5;            //火箭道具的飞行时间
    public float rocketFlyHeight = 2;       //火箭时间（传送门到终点门）的飞行高度，空中金币在 2.5
    public float reviveClearTime = 3;       //复活后清除障碍的时间
    /// <summary>
    /// Fractional bonus on monster kill score (0.25 gives +25%), read by MonsterControl.
    /// </summary>
    public float MonsterScoreAdd = 0;

    [HideInInspector]
    public AnimationManager animationManager;
    [HideInInspector]
    public WorldDirection curDirection = WorldDirection.Up;
    [HideInInspector]
    public Position positionStand = Position.Middle;
    [HideInInspector]
    public DirectionInput directInput = DirectionInput.Null;

    [HideInInspector]
    public bool hasShield;                  //道具护盾
    [HideInInspector]
    public bool hasTianxin;                 //天心护罩（二技能），挡一次伤害
    [HideInInspector]
    public bool isSprint;
    [HideInInspector]
    public bool isGod;
    [HideInInspector]
    public bool isRoll;
    [HideInInspector]
    public bool beHitFly;                   //被致命障碍撞飞，死亡走 DieFly

    private int m_yaw;                      //0/90/180/270
    private int m_lane;                     //-1 左, 0 中, 1 右
    private float m_laneWidth = 0.63f;
    private float m_verticalSpeed;
    private bool m_isGround = true;
    private int m_jumpCount;
    private bool m_canTwoJump;
    private bool m_isFly;
    private bool m_isDrop;
    private bool m_canMove = true;
    private bool m_touchEnable;
    private bool m_touchDown;
    private bool m_swiped;
    private Vector3 m_touchStart;
    private bool m_isDead;
    private bool m_dieMessageSent;
    private Vector3 m_turnedRoadPos;        //已经转过弯的路口
    private GameObject m_magnet;
    private GameObject m_reviveClear;
    private Transform m_attackBar;
    private int m_stageLength;              //普通关卡的长度（其它模式为 0）
    private bool m_rocketFlight;            //火箭时间
    private int m_lastDistance;
    private Dictionary<string, GameObject> m_effects = new Dictionary<string, GameObject>();

    void Awake()
    {
        // ObjectBase.Awake binds the Lua hooks; it is hidden here, so call it.
        bindLuaFunc();
        instance = this;
        // The runner runs in the frame of the chase camera (GamerunCamera), which turns with it at the
        // corners: CameraFollow places the camera at the runner's local position plus its offset.
        transform.parent = GameObject.Find("GamerunCamera").transform;
        animationManager = GetComponent<AnimationManager>();
        Magnet[] magnets = GetComponentsInChildren<Magnet>(true);
        if (magnets.Length > 0 && magnets[0].gameObject != gameObject)
        {
            m_magnet = magnets[0].gameObject;
        }
        ReviveClearObstacle[] clears = GetComponentsInChildren<ReviveClearObstacle>(true);
        if (clears.Length > 0 && clears[0].gameObject != gameObject)
        {
            m_reviveClear = clears[0].gameObject;
        }
        m_attackBar = transform.FindChild("AttackProgress");
    }

    /// <summary>
    /// A first spawn stands at the prefab position heading +z in the middle lane and waits for the
    /// camera intro (CameraFollow → Prepare → SetTouchEnabled). A replacement (GameAttribute
    /// isChangePlayer, set by the baton revive and the tutorial transform) takes the old player's
    /// position and heading and goes on at once.
    /// </summary>
    void Start()
    {
        GameAttribute ga = GameAttribute.gameAttribute;
        float roadWidth = float.Parse(DataConst.getConstValue("road_width"), CultureInfo.InvariantCulture);
        // 与 patternsystem 的道具槽位一致：±(路宽/3 - 0.2)
        m_laneWidth = roadWidth / 3 - 0.2f;

        LuaTable role = (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", GetRoleId())[0];
        m_canTwoJump = Util.Int(role["twojump"]) == 1;

        if (m_magnet != null)
        {
            m_magnet.SetActive(false);
        }
        if (m_reviveClear != null)
        {
            m_reviveClear.SetActive(false);
        }
        SetAttackProgressVisible(false);

        if (ga.isChangePlayer)
        {
            m_yaw = DirectionToYaw(ga.direction);
            curDirection = ga.direction;
            transform.eulerAngles = new Vector3(0, m_yaw, 0);
            Vector3 pos = ga.position;
            pos.y = 0;
            transform.position = pos;
            m_lane = Mathf.Clamp(Mathf.RoundToInt(Vector3.Dot(pos - ga.RoadPos, Right()) / m_laneWidth), -1, 1);
            positionStand = LaneToPosition(m_lane);

            // 接力棒复活没有回血：按新角色重新计算血量
            if (ga.CurRoleHP <= 0)
            {
                ResetRoleHp(role);
            }
            if (!ga.isTeachMode)
            {
                SetTouchEnabled(true);
                // 复活才清障碍；教学的变身不清（变身后的技能教学要打前面的怪）
                StartReborn();
            }
            Invoke("ChangedPlayerRun", 0);
        }
        else
        {
            m_yaw = 0;
            curDirection = WorldDirection.Up;
            transform.eulerAngles = Vector3.zero;
            m_lane = 0;
            positionStand = Position.Middle;
        }

        // A corner already reported but not yet reached (the old player died just before it) is
        // still to be taken; any other RoadPos counts as done.
        m_turnedRoadPos = ga.RoadPos;
        if (ga.Dir != GameAttribute.TurnDir.E_Forward && Vector3.Dot(ga.RoadPos - transform.position, Forward()) > 0)
        {
            m_turnedRoadPos = new Vector3(float.MaxValue, 0, 0);
        }

        DataStage stage = new DataStage(GameAttribute.StageId);
        m_stageLength = stage.SType == DataStage.StageType.E_Stage ? stage.Length : 0;
        m_lastDistance = GameAttribute.Distance;

        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTime", RocketCallback);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketTimeEnd", RocketCallback);
        StartCoroutine("UpdateAction");
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTime", RocketCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketTimeEnd", RocketCallback);
    }

    /// <summary>
    /// Tutorial roles come from GameAttribute.TeachRoleId once the transform has happened,
    /// otherwise the saved current role.
    /// </summary>
    private int GetRoleId()
    {
        GameAttribute ga = GameAttribute.gameAttribute;
        if (ga.isTeachMode && ga.TeachRoleId != 0)
        {
            return ga.TeachRoleId;
        }
        LuaTable playerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        return Util.Int(playerInfo["m_CurRoleId"]);
    }

    /// <summary>
    /// Same HP rule as GameAttribute.Start: role HP plus value% per owned item 70033.
    /// </summary>
    private void ResetRoleHp(LuaTable role)
    {
        float maxHp = Util.Int(role["HP"]);
        int hpItemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", 70033)[0]);
        if (hpItemCount > 0)
        {
            LuaTable item = (LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", 70033)[0];
            int value = Util.Int(item["value"]);
            maxHp = (int)(maxHp * (1 + value / 100f * hpItemCount));
        }
        GameAttribute.gameAttribute.MaxRoleHp = maxHp;
        GameAttribute.gameAttribute.CurRoleHP = maxHp;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddHp");
    }

    /// <summary>
    /// Runs after AnimationManager.Start, which would otherwise put the state back to Idle.
    /// </summary>
    private void ChangedPlayerRun()
    {
        if (GameAttribute.gameAttribute.moveSpeed > 0)
        {
            animationManager.animationState = animationManager.Run;
        }
        else
        {
            animationManager.animationState = animationManager.Idle;
        }
    }

    #region 主循环
    /// <summary>
    /// The action loop, one pass per frame (also while Time.timeScale is 0, so a tutorial swipe made
    /// in frozen time is taken): death check, touch, the pending input, forward run, corner turn,
    /// lane slide, stage length, then gravity.
    /// </summary>
    IEnumerator UpdateAction()
    {
        while (true)
        {
            if (!m_isDead)
            {
                if (GameAttribute.gameAttribute.CurRoleHP <= 0)
                {
                    PlayerDie();
                }
                else
                {
                    CheckTouchInput();
                    DoDirectInput();
                    MoveForward();
                    CheckTurn();
                    MoveLane();
                    CheckStageFinish();
                }
            }
            UpdateVertical();
            yield return 0;
        }
    }

    /// <summary>
    /// A normal stage is run once the distance (GameAttribute.Distance, kept by the fight screen)
    /// passes its length: Msg_StageFinish lets the track (DataLevels) bring the home, and leaving
    /// the home's back door ends the stage.
    /// </summary>
    private void CheckStageFinish()
    {
        int distance = GameAttribute.Distance;
        if (m_stageLength > 0 && m_lastDistance < m_stageLength && distance >= m_stageLength)
        {
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_StageFinish");
        }
        m_lastDistance = distance;
    }

    /// <summary>
    /// A press that moves more than swipeDistance pixels is one swipe (the larger axis decides);
    /// a press released without a swipe is a tap, which attacks through FightUIControll.Attack.
    /// </summary>
    private void CheckTouchInput()
    {
        if (!m_touchEnable || Time.timeScale == 0 || FightUIControll.m_isGamePaused)
        {
            m_touchDown = false;
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            m_touchStart = Input.mousePosition;
            m_touchDown = true;
            m_swiped = false;
        }
        if (m_touchDown && !m_swiped)
        {
            Vector3 delta = Input.mousePosition - m_touchStart;
            if (Mathf.Abs(delta.x) > swipeDistance || Mathf.Abs(delta.y) > swipeDistance)
            {
                m_swiped = true;
                if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                {
                    directInput = delta.x > 0 ? DirectionInput.Right : DirectionInput.Left;
                }
                else
                {
                    directInput = delta.y > 0 ? DirectionInput.Up : DirectionInput.Down;
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (m_touchDown && !m_swiped && FightUIControll.m_instance != null)
            {
                FightUIControll.m_instance.Attack();
            }
            m_touchDown = false;
        }
    }

    private void DoDirectInput()
    {
        switch (directInput)
        {
            case DirectionInput.Left:
                ChangeLane(-1);
                break;
            case DirectionInput.Right:
                ChangeLane(1);
                break;
            case DirectionInput.Up:
                if (IsGround())
                {
                    Jump();
                }
                else if (m_canTwoJump)
                {
                    JumpSecond();
                }
                break;
            case DirectionInput.Down:
                Roll();
                break;
            default:
                break;
        }
        directInput = DirectionInput.Null;
    }

    private void ChangeLane(int step)
    {
        int lane = Mathf.Clamp(m_lane + step, -1, 1);
        if (lane == m_lane)
        {
            return;
        }
        m_lane = lane;
        positionStand = LaneToPosition(m_lane);
        print("playerControl lane " + positionStand);
        if (IsGround() && !isRoll)
        {
            animationManager.animationState = step < 0 ? (AnimationManager.AnimationHandle)animationManager.TurnLeft : animationManager.TurnRight;
        }
    }

    private void MoveForward()
    {
        if (!m_canMove)
        {
            return;
        }
        transform.position += Forward() * GameAttribute.gameAttribute.moveSpeed * Time.deltaTime;
    }

    /// <summary>
    /// tigger sets Dir and RoadPos when the runner enters the next road piece. RoadPos is that
    /// piece's origin: on the current centre line and, after a 90° piece, the corner. Once the runner
    /// reaches it, the heading turns (the runner's frame with it, so the chase camera comes round
    /// behind) and the runner is put on the new centre line in the same lane.
    /// </summary>
    private void CheckTurn()
    {
        GameAttribute ga = GameAttribute.gameAttribute;
        if (ga.Dir == GameAttribute.TurnDir.E_Forward || ga.RoadPos == m_turnedRoadPos)
        {
            return;
        }
        Vector3 toCorner = ga.RoadPos - transform.position;
        toCorner.y = 0;
        float ahead = Vector3.Dot(toCorner, Forward());
        if (ahead > 0)
        {
            return;
        }
        m_turnedRoadPos = ga.RoadPos;
        m_yaw = (m_yaw + (ga.Dir == GameAttribute.TurnDir.E_Right ? 90 : 270)) % 360;
        curDirection = YawToDirection(m_yaw);
        transform.parent.eulerAngles = new Vector3(0, m_yaw, 0);
        transform.eulerAngles = new Vector3(0, m_yaw, 0);
        print("playerControl turn " + ga.Dir + ", heading " + curDirection);

        Vector3 pos = ga.RoadPos + Forward() * (-ahead) + Right() * (m_lane * m_laneWidth);
        pos.y = transform.position.y;
        transform.position = pos;
    }

    /// <summary>
    /// Slides sideways toward the lane, measured from the centre line through GameAttribute.RoadPos.
    /// </summary>
    private void MoveLane()
    {
        Vector3 right = Right();
        float lateral = Vector3.Dot(transform.position - GameAttribute.gameAttribute.RoadPos, right);
        float target = m_lane * m_laneWidth;
        float next = Mathf.MoveTowards(lateral, target, laneChangeSpeed * Time.deltaTime);
        transform.position += right * (next - lateral);
    }

    /// <summary>
    /// Flat ground at y 0. Something else may lift the runner (the tutorial does, with gravity 0),
    /// which counts as being in the air. A drop (manhole) ignores the ground.
    /// </summary>
    private void UpdateVertical()
    {
        if (m_isFly)
        {
            return;
        }
        Vector3 pos = transform.position;
        if (m_isGround)
        {
            if (pos.y > 0.001f)
            {
                m_isGround = false;
            }
            return;
        }
        m_verticalSpeed -= gravity * Time.deltaTime;
        pos.y += m_verticalSpeed * Time.deltaTime;
        if (m_isDrop)
        {
            if (pos.y < -3)
            {
                pos.y = -3;
                m_verticalSpeed = 0;
            }
        }
        else if (pos.y <= 0 && m_verticalSpeed <= 0)
        {
            pos.y = 0;
            m_verticalSpeed = 0;
            m_isGround = true;
            m_jumpCount = 0;
            print("playerControl landed");
        }
        transform.position = pos;
    }
    #endregion

    #region 状态
    public bool IsGround()
    {
        return m_isGround;
    }

    /// <summary>
    /// Stops the forward run and drops a press in progress (death, boss-fight result, win pose). The
    /// speed is zeroed too, because FightUIControll counts distance from it.
    /// </summary>
    public void StopMove()
    {
        m_canMove = false;
        m_touchDown = false;
        GameAttribute.gameAttribute.moveSpeed = 0;
    }

    /// <summary>
    /// Runs on again (after the pause countdown); the speed is set by the caller.
    /// </summary>
    public void Run()
    {
        if (m_isDead)
        {
            return;
        }
        m_canMove = true;
        animationManager.animationState = animationManager.Run;
    }

    public void PlayIdle()
    {
        animationManager.animationState = animationManager.Idle;
    }

    /// <summary>
    /// Win pose: stand, face the camera and let CameraFollow frame the runner from the front.
    /// </summary>
    public void TurnBack()
    {
        StopMove();
        transform.eulerAngles = new Vector3(0, m_yaw + 180, 0);
        animationManager.animationState = animationManager.Win;
        if (CameraFollow.instance != null)
        {
            CameraFollow.instance.isWin = true;
        }
    }

    public void SetTouchEnabled(bool enable)
    {
        m_touchEnable = enable;
        if (!enable)
        {
            m_touchDown = false;
        }
    }

    public void Jump()
    {
        if (m_isDead || !m_isGround)
        {
            return;
        }
        m_verticalSpeed = jumpSpeed;
        m_isGround = false;
        m_jumpCount = 1;
        animationManager.animationState = animationManager.Jump;
        if (CameraFollow.instance != null)
        {
            CameraFollow.instance.isJump = true;
        }
        print("playerControl jump");
    }

    /// <summary>
    /// 二段跳: a second push while in the air (roles with twojump; the tutorial calls it directly).
    /// </summary>
    public void JumpSecond()
    {
        if (m_isDead || m_isGround || m_jumpCount >= 2)
        {
            return;
        }
        m_verticalSpeed = jumpSpeed;
        m_jumpCount = 2;
        animationManager.animationState = animationManager.Jump2;
    }

    /// <summary>
    /// Spring pad: a jump that stays in the air for duration seconds.
    /// </summary>
    public void JumpDouble(float duration)
    {
        if (m_isDead)
        {
            return;
        }
        m_verticalSpeed = duration > 0 ? gravity * duration / 2 : jumpSpeed * 1.5f;
        m_isGround = false;
        m_jumpCount = 1;
        animationManager.animationState = animationManager.Jump;
        if (CameraFollow.instance != null)
        {
            CameraFollow.instance.isJump = true;
        }
    }

    /// <summary>
    /// Roll under rolling obstacles; in the air it first drops fast. AnimationManager clears isRoll
    /// when the clip ends.
    /// </summary>
    public void Roll()
    {
        if (m_isDead)
        {
            return;
        }
        if (!m_isGround && !m_isFly)
        {
            m_verticalSpeed = -jumpSpeed * 2;
        }
        isRoll = true;
        AnimationStateChange();
        animationManager.animationState = animationManager.Roll;
        print("playerControl roll");
    }

    /// <summary>
    /// Rewinds the clips so the state set next starts from its beginning.
    /// </summary>
    public void AnimationStateChange()
    {
        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Stop();
        }
    }

    /// <summary>
    /// HP reached zero: no more input or running; the role leaves GameAttribute.leftRoleId (the
    /// roles a baton revive draws from); the death clip ends in SendPlayerDieMessage
    /// (AnimationManager.Die), the knock-fly clip does not, so it is waited for here.
    /// </summary>
    private void PlayerDie()
    {
        m_isDead = true;
        SetTouchEnabled(false);
        // 最后一个角色留着，接力棒总有角色可换
        if (GameAttribute.gameAttribute.leftRoleId.Count > 1)
        {
            GameAttribute.gameAttribute.RemoveLeftRoleId(GetRoleId());
        }
        m_canMove = false;
        isRoll = false;
        GameAttribute.gameAttribute.moveSpeed = 0;
        CancelInvoke("LanuchSuperBomb");
        AnimationStateChange();
        if (beHitFly)
        {
            animationManager.animationState = animationManager.DieFly;
            StartCoroutine("DieFlyMessage");
        }
        else
        {
            animationManager.animationState = animationManager.Die;
        }
    }

    IEnumerator DieFlyMessage()
    {
        float time = 0;
        yield return 0;
        while (animationManager.animationState != null && time < 3)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        SendPlayerDieMessage();
    }

    /// <summary>
    /// Posts Msg_GameOver once per death (FightUIControll opens the revive screen).
    /// </summary>
    public void SendPlayerDieMessage()
    {
        if (m_dieMessageSent)
        {
            return;
        }
        m_dieMessageSent = true;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_GameOver");
    }

    /// <summary>
    /// Diamond revive (same player): back on the lane at ground level, alive, animating and running.
    /// </summary>
    public void ResetPlayerPosition()
    {
        StopCoroutine("DieFlyMessage");
        m_isDead = false;
        m_dieMessageSent = false;
        beHitFly = false;
        isRoll = false;
        m_isDrop = false;
        m_isFly = false;

        Vector3 roadPos = GameAttribute.gameAttribute.RoadPos;
        float along = Vector3.Dot(transform.position - roadPos, Forward());
        Vector3 pos = roadPos + Forward() * along + Right() * (m_lane * m_laneWidth);
        pos.y = 0;
        transform.position = pos;
        transform.eulerAngles = new Vector3(0, m_yaw, 0);
        m_verticalSpeed = 0;
        m_isGround = true;
        m_jumpCount = 0;
        m_canMove = true;

        animationManager.SetPlayAnimationEnable(true);
        animationManager.animationState = animationManager.Run;
        if (!GameAttribute.gameAttribute.isTeachMode)
        {
            SetTouchEnabled(true);
        }
        StartReborn();
    }

    /// <summary>
    /// 复活后一段时间内把怪物换成金币（ReviveClearObstacle 子节点）
    /// </summary>
    private void StartReborn()
    {
        if (m_reviveClear == null)
        {
            return;
        }
        m_reviveClear.SetActive(true);
        CancelInvoke("ReviveClearEnd");
        Invoke("ReviveClearEnd", reviveClearTime);
    }

    private void ReviveClearEnd()
    {
        m_reviveClear.SetActive(false);
    }
    #endregion

    #region 攻击
    /// <summary>
    /// Normal shot Prefabs/skill/bullet_&lt;image&gt;, named "Bullet". It is spawned unrotated:
    /// PlayerBullet picks the world axis from curDirection.
    /// </summary>
    public void Attack(int imageId, bool isWeakness)
    {
        PlayerBullet bullet = SpawnShot("Prefabs/skill/bullet_" + imageId, "Bullet", Quaternion.identity);
        if (bullet != null)
        {
            bullet.bulletType = PlayerBullet.BulletType.Normal;
            bullet.isWeakness = isWeakness;
        }
    }

    /// <summary>
    /// Skill 1: Prefabs/skill/skill_&lt;skillId&gt;, named "Bullet", facing the run direction (skill
    /// shots fly along their own z). Role Type n uses PlayerBullet.SkillType n-1.
    /// </summary>
    public void CastSkill(int roleType, int skillId, bool isWeakness)
    {
        if (m_isDead)
        {
            return;
        }
        AnimationStateChange();
        animationManager.animationState = animationManager.Attack;
        PlayerBullet bullet = SpawnShot("Prefabs/skill/skill_" + skillId, "Bullet", Quaternion.Euler(0, m_yaw, 0));
        if (bullet != null)
        {
            bullet.bulletType = PlayerBullet.BulletType.Skill;
            int type = Mathf.Clamp(roleType - 1, 0, (int)PlayerBullet.SkillType.S_LeiDiShouLong);
            bullet.skillType = (PlayerBullet.SkillType)type;
            bullet.isWeakness = isWeakness;
        }
    }

    /// <summary>
    /// doulong: the casting pose, 0.4 s before FightUIControll casts the skill.
    /// </summary>
    public void PlayCombatCasting(int imageId)
    {
        if (m_isDead)
        {
            return;
        }
        AnimationStateChange();
        animationManager.animationState = animationManager.Attack;
    }

    /// <summary>
    /// Super bomb button: one bomb now and one every second while the buff lasts (value seconds).
    /// </summary>
    public void SuperBomb(int value)
    {
        CancelInvoke("LanuchSuperBomb");
        InvokeRepeating("LanuchSuperBomb", 0, 1.0f);
        Invoke("SuperBombEnd", value);
    }

    private void SuperBombEnd()
    {
        CancelInvoke("LanuchSuperBomb");
    }

    /// <summary>
    /// One bomb (Prefabs/skill/superbomb, PlayerBullet Bomb) rolling ahead and destroying the
    /// obstacles and monsters it meets.
    /// </summary>
    public void LanuchSuperBomb()
    {
        PlayerBullet bomb = SpawnShot("Prefabs/skill/superbomb", "Bomb", Quaternion.Euler(0, m_yaw, 0));
        if (bomb != null)
        {
            bomb.bulletType = PlayerBullet.BulletType.Bomb;
        }
    }

    private PlayerBullet SpawnShot(string path, string name, Quaternion rotation)
    {
        Object obj = AssetsManager.Load(path);
        if (obj == null)
        {
            Debug.LogWarning("playerControl: no prefab " + path);
            return null;
        }
        Vector3 pos = transform.position + Vector3.up + Forward();
        GameObject shot = (GameObject)Instantiate(obj, pos, rotation);
        shot.name = name;
        return shot.GetComponent<PlayerBullet>();
    }

    public void SetAttackProgressVisible(bool visible)
    {
        if (m_attackBar != null)
        {
            m_attackBar.gameObject.SetActive(visible);
        }
    }

    public void SetAttackProgress(float progress)
    {
        if (m_attackBar != null)
        {
            UIProgressBar bar = m_attackBar.GetComponent<UIProgressBar>();
            if (bar != null)
            {
                bar.value = progress;
            }
        }
    }
    #endregion

    #region 特效与道具
    /// <summary>
    /// Attaches Prefabs/effect/&lt;name&gt; to the player, keeping the prefab's offset. One effect per
    /// name: a new one replaces the old. seconds 0 keeps it until DestroyEffect (or its own timer).
    /// </summary>
    public void PlayEffect(string name, float seconds)
    {
        DestroyEffect(name);
        Object obj = AssetsManager.Load("Prefabs/effect/" + name);
        if (obj == null)
        {
            Debug.LogWarning("playerControl: no effect " + name);
            return;
        }
        GameObject effect = (GameObject)Instantiate(obj);
        Vector3 localPos = effect.transform.localPosition;
        Quaternion localRot = effect.transform.localRotation;
        effect.name = name;
        effect.transform.parent = transform;
        effect.transform.localPosition = localPos;
        effect.transform.localRotation = localRot;
        m_effects[name] = effect;
        if (seconds > 0)
        {
            Destroy(effect, seconds);
        }
    }

    public void DestroyEffect(string name)
    {
        GameObject effect;
        if (m_effects.TryGetValue(name, out effect))
        {
            if (effect != null)
            {
                Destroy(effect);
            }
            m_effects.Remove(name);
        }
    }

    /// <summary>
    /// Turns on the coin magnet (the child with Magnet and a trigger collider) for seconds.
    /// </summary>
    public void Magnet(int seconds)
    {
        if (m_magnet == null)
        {
            Debug.LogWarning("playerControl: no Magnet child");
            return;
        }
        m_magnet.SetActive(true);
        CancelInvoke("MagnetEnd");
        Invoke("MagnetEnd", seconds);
    }

    private void MagnetEnd()
    {
        m_magnet.SetActive(false);
    }

    /// <summary>
    /// Sprint: runs at speed for seconds; obstacles are knocked away and monsters die on contact
    /// (Item, MonsterControl), and FightUIControll.SetMoveSpeed waits until it ends.
    /// </summary>
    public void Sprint(int speed, int seconds)
    {
        if (m_isDead)
        {
            return;
        }
        isSprint = true;
        GameAttribute.gameAttribute.moveSpeed = speed;
        CancelInvoke("SprintEnd");
        Invoke("SprintEnd", seconds);
    }

    private void SprintEnd()
    {
        isSprint = false;
        if (!m_isDead && FightUIControll.m_instance != null)
        {
            FightUIControll.m_instance.SetMoveSpeed();
        }
    }

    /// <summary>
    /// Speed pad: faster for seconds, with no protection.
    /// </summary>
    public void SpeedUp(int speed, int seconds)
    {
        if (m_isDead || isSprint)
        {
            return;
        }
        GameAttribute.gameAttribute.moveSpeed = speed;
        CancelInvoke("SpeedUpEnd");
        Invoke("SpeedUpEnd", seconds);
    }

    private void SpeedUpEnd()
    {
        if (!m_isDead && FightUIControll.m_instance != null)
        {
            FightUIControll.m_instance.SetMoveSpeed();
        }
    }

    public void GodMode(int seconds)
    {
        isGod = true;
        CancelInvoke("GodModeEnd");
        Invoke("GodModeEnd", seconds);
    }

    private void GodModeEnd()
    {
        isGod = false;
    }

    /// <summary>
    /// Wind: rise to flyHeight, fly windFlyTime seconds, then fall back.
    /// </summary>
    public IEnumerator FlyUp()
    {
        return Fly(windFlyTime);
    }

    /// <summary>
    /// Rocket: a sprinting flight of rocketTime seconds.
    /// </summary>
    public void HitRocket()
    {
        if (m_isDead || m_isFly)
        {
            return;
        }
        GameAttribute.gameAttribute.AirshipCount++;
        Sprint(GameAttribute.gameAttribute.moveSpeed + 10, (int)rocketTime);
        StartCoroutine(Fly(rocketTime));
    }

    private IEnumerator Fly(float seconds)
    {
        if (m_isFly || m_isDead)
        {
            yield break;
        }
        m_isFly = true;
        m_isGround = false;
        m_verticalSpeed = 0;
        animationManager.animationState = animationManager.Fly;
        while (!m_isDead && transform.position.y < flyHeight)
        {
            Vector3 pos = transform.position;
            pos.y = Mathf.MoveTowards(pos.y, flyHeight, jumpSpeed * Time.deltaTime);
            transform.position = pos;
            yield return 0;
        }
        float time = seconds;
        while (!m_isDead && time > 0)
        {
            time -= Time.deltaTime;
            yield return 0;
        }
        m_isFly = false;
        if (!m_isDead)
        {
            animationManager.animationState = animationManager.Jump;
        }
    }

    /// <summary>
    /// Rocket time, from the portal (70013, whose effect "portal_02" ends in Msg_RocketTime) to the
    /// gate (70025, Msg_RocketTimeEnd): the runner flies at rocketFlyHeight over the rocket pieces,
    /// whose floors are hidden, through their coins, and comes down after the gate.
    /// </summary>
    private void RocketCallback(string msg, params object[] param)
    {
        if (msg == "Msg_RocketTime")
        {
            m_rocketFlight = true;
            StartCoroutine(RocketFlight());
        }
        else
        {
            m_rocketFlight = false;
            DestroyEffect("portal_02");
        }
    }

    private IEnumerator RocketFlight()
    {
        m_isFly = true;
        m_isGround = false;
        m_verticalSpeed = 0;
        animationManager.animationState = animationManager.Fly;
        while (!m_isDead && m_rocketFlight)
        {
            Vector3 pos = transform.position;
            pos.y = Mathf.MoveTowards(pos.y, rocketFlyHeight, jumpSpeed * Time.deltaTime);
            transform.position = pos;
            yield return 0;
        }
        m_isFly = false;
        if (!m_isDead)
        {
            animationManager.animationState = animationManager.Jump;
        }
    }

    /// <summary>
    /// Manhole: the ground gives way; Item sets HP to 0, so the death follows.
    /// </summary>
    public void Drop()
    {
        m_isDrop = true;
        m_isGround = false;
        m_isFly = false;
        m_verticalSpeed = 0;
        SetTouchEnabled(false);
    }

    /// <summary>
    /// Hit flash (boss bullet): the renderers blink a few times.
    /// </summary>
    public void ChangePlayerColor()
    {
        StopCoroutine("HitFlash");
        StartCoroutine("HitFlash");
    }

    IEnumerator HitFlash()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < 3; i++)
        {
            SetRenderersEnabled(renderers, false);
            yield return new WaitForSeconds(0.05f);
            SetRenderersEnabled(renderers, true);
            yield return new WaitForSeconds(0.05f);
        }
    }

    private void SetRenderersEnabled(Renderer[] renderers, bool enable)
    {
        foreach (Renderer r in renderers)
        {
            if (r != null)
            {
                r.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Touching a track item (tag "Item") applies it: coin, obstacle, monster, power-up... Contacts
    /// of child triggers (magnet, revive clearer) also arrive here through the rigidbody, so only
    /// what touches the player's own collider counts.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (m_isDead)
        {
            return;
        }
        Collider own = GetComponent<Collider>();
        if (own != null && !own.bounds.Intersects(col.bounds))
        {
            return;
        }
        if (col.tag == "Item")
        {
            Item item = col.GetComponent<Item>();
            if (item != null)
            {
                item.ItemGet();
            }
        }
    }
    #endregion

    #region 方向
    private Vector3 Forward()
    {
        return Quaternion.Euler(0, m_yaw, 0) * Vector3.forward;
    }

    private Vector3 Right()
    {
        return Quaternion.Euler(0, m_yaw, 0) * Vector3.right;
    }

    private static int DirectionToYaw(WorldDirection direction)
    {
        switch (direction)
        {
            case WorldDirection.Right:
                return 90;
            case WorldDirection.Down:
                return 180;
            case WorldDirection.Left:
                return 270;
            default:
                return 0;
        }
    }

    private static WorldDirection YawToDirection(int yaw)
    {
        switch (yaw)
        {
            case 90:
                return WorldDirection.Right;
            case 180:
                return WorldDirection.Down;
            case 270:
                return WorldDirection.Left;
            default:
                return WorldDirection.Up;
        }
    }

    private static Position LaneToPosition(int lane)
    {
        if (lane < 0)
        {
            return Position.Left;
        }
        if (lane > 0)
        {
            return Position.Right;
        }
        return Position.Middle;
    }
    #endregion
}
