/*
 * Runs each enemy's per-frame behaviour, choosing a path by MonsterId. Id 30005 turns to face the
 * player and attacks, and id 30010 becomes a lane-switching flyer that drops projectiles and later
 * removes itself. Ids 40049 to 40054 only switch on their Animator, and every other id reads the
 * sibling MonsterControl's data to attack, flee or mark itself as forward. Init is deferred
 * through a zero-delay Invoke on every enable and caches the player transform, the Animation and
 * the MonsterControl. Distances follow the player's heading and only count at the four right-angle
 * yaws.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleFramework;
using LuaInterface;
using PathologicalGames;

public class MonsterBehave : ObjectBase
{
    /// <summary>
    /// Chooses the branch taken in Init and Update; any id not listed there takes the default
    /// branch, which needs a MonsterControl and a child named "guaiwu".
    /// </summary>
    public int MonsterId;

    [HideInInspector]
    public Animation						m_animation;

    [HideInInspector]
    public Transform m_player;

    [HideInInspector]
    public Vector3 m_basePos;

    [HideInInspector]
    public MonsterControl MC;

    /// <summary>
    /// Set once the 30010 flyer has been triggered; from then on Update calls UpdateUFOpos every
    /// frame.
    /// </summary>
    [HideInInspector]
    public bool b_30010;
    /// <summary>
    /// Distance the flyer must travel along the player's heading from m_basePos before ToDestroy
    /// returns true.
    /// </summary>
    [HideInInspector]
    public int part_distance;
    /// <summary>
    /// Lead distance ahead of the player, scaled by disNum in UpdateUFOpos: 50 * 1 = 50 units while
    /// attacking, 50 * 3 = 150 once leaving.
    /// </summary>
    [HideInInspector]
    public float distance_30010;
    [HideInInspector]
    public int disNum = 1;

    /// <summary>
    /// Latches the default branch of Update; once true that branch does nothing until OnDisable
    /// clears it.
    /// </summary>
    [HideInInspector]
    public bool changeState;
    /// <summary>
    /// True after Escape turned the model around; OnDisable undoes the turn, and MonsterControl
    /// checks this flag to let obstacles kill a fleeing enemy.
    /// </summary>
    [HideInInspector]
    public bool isEscape;

    /// <summary>
    /// Three lateral lane offsets built by setPossideData and indexed by stateid.
    /// </summary>
    protected List<float> posside;
    protected BossControl.Direction Dir;

    /// <summary>
    /// Current lane index of the flyer, used in posside and in the projectile lane tables; Init
    /// starts it at 1, the centre lane.
    /// </summary>
    protected int stateid;

	public MonsterBehave()
    {
	}

    void OnEnable()
    {
        Invoke("Init", 0.0f);
    }

    void OnDisable()
    {
        // Turning the Animator off and zeroing the rotation means ids 40049 to 40054 wait for the
        // distance check in Update again on their next enable.
        Animator animator = this.transform.GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = false;
            this.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        if (isEscape)
        {
            // Reverses the 180 degree turn that Escape added to the model child.
            this.transform.GetChild(0).localEulerAngles += new Vector3(0, 180, 0);
            isEscape = false;
        }
        // The escape and forward branches may fire again on the next use.
        changeState = false;
    }


    void Init()
    {
        // Looked up by name on every enable.
        m_player = GameObject.Find("Player").transform;
        switch(MonsterId)
        {
            case 30005:
                m_animation = transform.FindChild("guaiwu").GetComponent<Animation>();
                m_animation["Attack"].speed = 3f;
                MC = transform.GetComponent<MonsterControl>();
                break;
            case 30010:
                // Unparented so the flyer moves in world space; m_basePos keeps its spawn point,
                // which is the reference for lanes and for ToDestroy.
                transform.parent = null;
                m_basePos = transform.position;

                // The visible child stays hidden until Update triggers the flyer.
                transform.GetChild(0).gameObject.SetActive(false);
                b_30010 = false;

                distance_30010 = 50.0f;

                stateid = 1;
                // The yaw is rounded to whole degrees; adding 360 and taking the remainder maps a
                // negative yaw to 0..359. Only 0, 90, 180 and 270 match a case; any other yaw
                // leaves Dir at its default and oppo at 1.
                int y=Mathf.RoundToInt(transform.localEulerAngles.y);
                y += 360;
                y %= 360;
                float oppo = 1.0f;
                switch(y)
                {
                    case 0:
                        Dir = BossControl.Direction.E_UP;
                        m_basePos.x = transform.position.x;
                        break;
                    case 90:
                        Dir = BossControl.Direction.E_RIGHT;
                        m_basePos.z = transform.position.z;
                        break;
                    case 180:
                        Dir = BossControl.Direction.E_DOWN;
                        m_basePos.x = transform.position.x;
                        // A facing of 180 or 270 negates the lane offsets, so index 0 lands on the
                        // opposite world side.
                        oppo = -1.0f;
                        break;
                    case 270:
                        Dir = BossControl.Direction.E_LEFT;
                        m_basePos.z = transform.position.z;
                        oppo = -1.0f;
                        break;
                }
                setPossideData(oppo);
                break;
            case 40049:
			case 40050:
			case 40051:
			case 40052:
            case 40053:
            case 40054:
                // These ids need no setup; Update only enables their Animator.
                break;
            default:
                m_animation = transform.FindChild("guaiwu").GetComponent<Animation>();
                MC = transform.GetComponent<MonsterControl>();
                break;
        }
    }

    void Update()
    {
        // All behaviour stops once the role's HP is zero or below.
        if (GameAttribute.gameAttribute.CurRoleHP <= 0)
        {
            return;
        }
        if (m_player == null)
        {
            m_player = GameObject.Find("Player").transform;
            if (m_player == null)
            {
                return;
            }
        }

        switch(MonsterId)
        {
            case 30005:
                transform.LookAt(m_player);

                // Also true when the enemy is behind the player, because CheckPosition then
                // returns a negative value.
                if (CheckPosition() < 5.0f)
                {
                    m_animation.Play("Attack");
                }

                break;
            case 30010:
                // The flyer triggers only after the player has passed it by more than 15 units
                // along the heading.
                if (CheckPosition() < -15.0f)
                {
                    b_30010 = true;
                    transform.GetChild(0).gameObject.SetActive(true);
                    // The IsInvoking check starts the repeats only once; after 2 s the flyer
                    // attacks every 0.4 s and rolls for a lane change every 0.5 s.
                    if (!IsInvoking("UFOAttack"))
					{
                        SoundManager.Instance.PlayEffect("UFO");
						InvokeRepeating("UFOAttack", 2.0f, 0.4f);
						InvokeRepeating("UFOMove", 2.0f, 0.5f);
					}
                }

                if (b_30010)
                {
                    UpdateUFOpos();
                }

                // Once the flyer has travelled part_distance, tripling disNum pushes it 150 units
                // ahead. The repeats are cancelled and it is destroyed 1.5 s later, and the
                // IsInvoking check stops this from being rescheduled every frame.
                if (ToDestroy())
				{
                    disNum = 3;
					if (!IsInvoking("DestroyUFO"))
					{
						CancelInvoke("UFOAttack");
						CancelInvoke("UFOMove");
						Invoke("DestroyUFO", 1.5f);
					}
				}

                break;
            case 40049:
			case 40050:
			case 40051:
			case 40052:
            case 40053:
            case 40054:
                // Only starts the Animator, once the player is within 40 units; OnDisable turns it
                // off again.
                if (CheckPosition() < 40.0f)
                {
                    transform.GetComponent<Animator>().enabled = true;
                }
                break;

            default:
                // The enemy must be alive, within 35 units ahead, and not already latched by
                // changeState.
                if (!MC.IsDead()&&CheckPosition() < 35.0f&&!changeState)
                {
                    DataMonster.MonsterType type = MC.GetMonsterData().MType;

                    switch (type)
                    {
                        case DataMonster.MonsterType.E_Monster:
                            if (CheckPosition() < 20f)
                            {
                                m_animation.Play("Attack");
                            }

                            break;
                        case DataMonster.MonsterType.E_Escape:

                            // Tweens are stopped before the escape begins. AnimationState.length
                            // is the clip length at normal speed, so at 1.5x a 1.0 s clip ends
                            // near 0.67 s, while Escape runs at 0.8 s.
                            changeState = true;
                            iTween.Stop(gameObject);
                            m_animation["Escape"].speed = 1.5f;
                            m_animation.Play("Escape");
                            float t1 = m_animation["Escape"].length;
                            Invoke("Escape", t1 * 0.8f);
                            break;
                        case DataMonster.MonsterType.E_StayAttack:
                            if (CheckPosition() < 10f)
                            {
                                m_animation.Play("Attack");
                            }
                            break;
                        case DataMonster.MonsterType.E_StayEscape:
                            // Same as E_Escape except that running tweens are left alone.
                            changeState = true;
                            m_animation["Escape"].speed = 1.5f;
                            m_animation.Play("Escape");
                            float t2 = m_animation["Escape"].length;
                            Invoke("Escape", t2 * 0.8f);
                            break;
                        case DataMonster.MonsterType.E_Forward:

                            // Only latches the state; no animation or movement starts here.
                            changeState = true;
                            break;
                    }
                }
                break;
        }
   }

    void Escape()
    {
        isEscape = true;
        string name = AppConst.AppName;
        // The behaviour depends on the application name; any other name does nothing.
        if (name.Equals("happyrun"))
        {
            // In this app, id 30004 is removed outright instead of running away.
            if (MonsterId == 30004)
            {
                Destroy(gameObject);
            }
            else
            {
                transform.GetChild(0).localEulerAngles += new Vector3(0, 180, 0);
                m_animation.Play("Run");
                // Run length is five units per barrier unit; for example, 10 units gives a 50-unit
                // move at speed 40, which takes 1.25 s.
                float runDistance = DataBarriers.getUnitCount() * 5;
                iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, runDistance), "speed", 40f, "easetype", iTween.EaseType.linear));
            }
        }
        else if (name.Equals("doulong"))
        {
            transform.GetChild(0).localEulerAngles += new Vector3(0, 180, 0);
            m_animation.Play("Run");
            float runDistance = DataBarriers.getUnitCount() * 5;
            iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, runDistance), "speed", 40f, "easetype", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// Returns the signed distance from the player to this enemy along the player's heading,
    /// positive ahead and negative behind. For example, at yaw 0 with the player at z 10 and the
    /// enemy at z 30, the result is 20; at any other yaw it is 0.
    /// </summary>
    float CheckPosition()
    {
        float dis = 0f;
        Vector3 pos = this.transform.position;
        Vector3 playerPos = m_player.position;

        int roty = (Mathf.RoundToInt(m_player.eulerAngles.y) + 360) % 360;

        switch (roty)
        {
            case 0:
                dis = pos.z - playerPos.z;
                break;
            case 90:
                dis = pos.x - playerPos.x;
                break;
            case 180:
                dis = playerPos.z - pos.z;
                break;
            case 270:
                dis = playerPos.x - pos.x;
                break;
        }

        return dis;

    }

    void setPossideData(float opposite)
    {
        // Each lane is a third of the road width plus 0.2; a road width of 6 gives offsets of
        // -2.2, 0 and 2.2 when opposite is 1. float.Parse throws if the constant is not numeric.
        float laneOffset = float.Parse(DataConst.getConstValue("road_width")) / 3 + 0.2f;
        posside = new List<float>();
        posside.Add(-laneOffset * opposite);
        posside.Add(0);
        posside.Add(laneOffset * opposite);
    }

    void UFOMove()
	{
        int chance = GamePlugin.Random(0, 100);
        // On a roll of at most 70 the flyer changes lane, rerolling until the new index differs
        // from the current one; otherwise it stays put.
        if (chance <= 70)
        {
            int newLane = 0;
            do
            {
                newLane = GamePlugin.Random(0, 3);
            } while (newLane == stateid);
            stateid = newLane;
        }
	}

    void UpdateUFOpos()
    {
        Vector3 pos = transform.position;

        Vector3 dir = m_player.transform.TransformDirection(Vector3.forward);

        // The target is the point lead units ahead of the player; its lateral coordinate is then
        // replaced by the spawn line plus the current lane offset.
        Vector3 target = m_player.transform.position + (dir * distance_30010 * disNum);

        int roty = (Mathf.RoundToInt(m_player.eulerAngles.y) + 360) % 360;

        float side = posside[stateid];

        switch (roty)
        {
            case 0:
                target.x = m_basePos.x + side;
                break;
            case 90:
                target.z = m_basePos.z + side;
                break;
            case 180:
                target.x = m_basePos.x + side;
                break;
            case 270:
                target.z = m_basePos.z + side;
                break;
        }

        // The flyer keeps its own height, so only horizontal position is chased.
        target.y = pos.y;

        // Each frame moves a fraction deltaTime * 2 of the remaining gap, about 3.3 percent at 60
        // fps, so the flyer eases toward lanes instead of snapping.
        transform.position = Vector3.Lerp(pos, target, Time.deltaTime * 2);
    }

    void UFOAttack()
    {
        SoundManager.Instance.PlayEffect("matong");

        // A projectile is spawned at the flyer's position with a BossBullet attached, then its
        // lateral coordinate is snapped to the current lane.
        Object prefab = AssetsManager.Load("Prefabs/daoju/daoju_40006");
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.name = "daoju_40006";
        go.transform.position = transform.position;
        go.AddComponent<BossBullet>();

        // These offsets are road_width / 3 without the extra 0.2 used in setPossideData.
        float[] sidearr = new float[3];
        float roadwidth = float.Parse(DataConst.getConstValue("road_width"));
        sidearr[0] = -roadwidth / 3;
        sidearr[1] = 0.0f;
        sidearr[2] = roadwidth / 3;

        switch (Dir)
        {
            case BossControl.Direction.E_UP:
                go.transform.position = new Vector3(m_basePos.x + sidearr[stateid], transform.position.y, go.transform.position.z);
                break;
            case BossControl.Direction.E_LEFT:
                // LEFT and DOWN index with 2 - stateid, matching the negated posside for those
                // facings. For example, DOWN with stateid 0 puts the flyer at +2.2 and the
                // projectile at +2.0 for a road width of 6.
                go.transform.position = new Vector3(go.transform.position.x, transform.position.y, m_basePos.z + sidearr[2 - stateid]);
                break;
            case BossControl.Direction.E_DOWN:
                go.transform.position = new Vector3(m_basePos.x + sidearr[2 -stateid], transform.position.y, go.transform.position.z);
                break;
            case BossControl.Direction.E_RIGHT:
                go.transform.position = new Vector3(go.transform.position.x, transform.position.y, m_basePos.z + sidearr[stateid]);
                break;
        }
    }

    void DestroyUFO()
    {
        Destroy(gameObject);
    }

    bool ToDestroy()
    {
        // Measures how far the flyer has moved from m_basePos along the player's heading; at a yaw
        // that is not a right angle it never reports true.
        Vector3 my_pos = transform.position;
        int roty = (Mathf.RoundToInt(m_player.eulerAngles.y) + 360) % 360;

        switch (roty)
        {
            case 0:
                if (my_pos.z - m_basePos.z >= part_distance)
                {
                    return true;
                }
                break;
            case 90:
                if (my_pos.x - m_basePos.x >= part_distance)
                {
                    return true;
                }
                break;
            case 180:
                if (m_basePos.z - my_pos.z >= part_distance)
                {
                    return true;
                }
                break;
            case 270:
                if (m_basePos.x - my_pos.x >= part_distance)
                {
                    return true;
                }
                break;
        }

        return false;
    }
}
