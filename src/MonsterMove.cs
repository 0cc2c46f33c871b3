/*
 * Controls a monster that can wait on the road and then start moving. With move type 1, Start
 * turns off its colliders and subscribes to road-enter, pause-all and resume-all messages.
 * setMovement builds an iTween move, pauses it straight away and stores m_speed. When a
 * Msg_RoadEnter parameter is one less than RoadIndex, SetStartPosition turns the colliders back
 * on, picks an animation, shifts the monster relative to the player using m_speed, and resumes the
 * tween. On contact with the player, Id 70013 and Id 70025 toggle the shared rocket state; 70013
 * first waits for an animator callback message.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMove : ObjectBase {
    public int Id;
    public int m_MoveType = 0;
    public int RoadIndex = 0;
	public float m_speed = 0.0f;
    /// <summary>
    /// Set by OnEnable and cleared by OnDisable. While it is false, MsgCallback ignores every
    /// message except Msg_AnimatorCallback.
    /// </summary>
    private bool bEnable = false;
    private static Dictionary<string, int> kf;

    static float m_rotationY = 0;
    void Start() {
        // Only move type 1 subscribes to these messages, so other types never start from a road
        // message, although OnDestroy still unsubscribes all three.
        if (m_MoveType == 1) {
            if (transform.GetComponent<Collider>() != null) {
                transform.GetComponent<Collider>().enabled = false;
            }
            if (transform.GetComponent<BoxCollider>() != null) {
                transform.GetComponent<BoxCollider>().enabled = false;
            }
            UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RoadEnter", MsgCallback);
            UNotificationCenter.sharedNotificationCenter().addObserver("Msg_PauseAllMonster", MsgCallback);
            UNotificationCenter.sharedNotificationCenter().addObserver("Msg_ResumeAllMonster", MsgCallback);
        }
    }
    void OnDestroy() {
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RoadEnter", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_PauseAllMonster", MsgCallback);
        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_ResumeAllMonster", MsgCallback);
    }
    void OnEnable() {
        bEnable = true;
    }
    void OnDisable() {
        bEnable = false;
    }

    void SetStartPosition() {
        // Child 0 is turned back on here because setMovement hides it when it gets a negative y
        // speed.
        transform.GetChild(0).gameObject.SetActive(true);
        if (transform.GetComponent<Collider>() != null) {
            transform.GetComponent<Collider>().enabled = true;
        }
        if (transform.GetComponent<BoxCollider>() != null) {
            transform.GetComponent<BoxCollider>().enabled = true;
        }
        if (transform.GetComponent<MonsterControl>() != null) {
            // Child 1 is shown only when getProgressActive returns true, and it is never hidden
            // here.
            bool hasProgress = transform.GetComponent<MonsterControl>().getProgressActive();
            if (hasProgress)
                transform.GetChild(1).gameObject.SetActive(true);

            Animation animation = transform.FindChild("guaiwu").GetComponent<Animation>();
            DataMonster.MonsterType type = transform.GetComponent<MonsterControl>().GetMonsterData().MType;
            int id = transform.GetComponent<MonsterBehave>().MonsterId;
            switch (type)
            {
                // Plain monsters switch to Run, except MonsterId 30005, which keeps whatever
                // animation it is playing.
                case DataMonster.MonsterType.E_Monster:
                    if (id != 30005)
                        animation.Play("Run");
                    break;
                case DataMonster.MonsterType.E_Escape:
                    animation.Play("Run");
                    break;
                case DataMonster.MonsterType.E_StayAttack:
                    animation.Play("Idle");
                    break;
                case DataMonster.MonsterType.E_StayEscape:
                    animation.Play("Idle");
                    break;
                case DataMonster.MonsterType.E_Forward:
                    animation.Play("Run");
                    // The 180 degree turn is added to the current angles, so each call flips child
                    // 0 again.
                    transform.GetChild(0).localEulerAngles += new Vector3(0, 180, 0);
                    break;

            }
            

            
        }

        Transform player = GameObject.Find("Player").transform;
        // Player yaw is rounded to a whole number of degrees in 0..359; only 0, 90, 180 or 270
        // match a case, any other angle leaves the offset at zero.
        int playerYaw = Mathf.RoundToInt(player.eulerAngles.y);
        // Adding 360 before the modulo folds a rounded 360 into 0. For example, 359.7 rounds to
        // 360, and (360 + 360) % 360 gives 0, which then matches the forward case.
        playerYaw = (playerYaw + 360) % 360;
        Vector3 monsterPos = transform.position;//怪物坐标
        Vector3 playerPos = player.transform.position;
        
        // Example facing 0: a monster 45 units ahead in z gives speedValue 45 / 15 = 3, and with
        // m_speed 4 it moves 12 units along local z.
        int distance = 15;    //走到玩家脚下距离   控制速度
        float speedValue = 0.0f;
        switch (playerYaw)
        {
            case 0://正前
                speedValue = (monsterPos.z - (playerPos.z)) / distance;
                break;
            case 90://左
                speedValue = (monsterPos.x - playerPos.x) / distance;
                break;
            case 180://后
                speedValue = (playerPos.z - monsterPos.z) / distance;
                break;
            case 270://右
                speedValue = (playerPos.x - monsterPos.x) / distance;
                break;
        }
        // m_speed is only set by setMovement; if that never ran it stays 0 and there is no shift.
        transform.localPosition += new Vector3(0, 0, speedValue * m_speed);
    }

    void OnTriggerEnter(Collider e) {
        // A trigger with this tag passes the move type to the Animator's state parameter on the
        // first child of animation_base, for any move type above zero.
        if (e.CompareTag("TiggerMoving")) {
            if (m_MoveType > 0) {
                Transform tran = transform.FindChild("animation_base");
                if (tran != null) {
                    Animator animator = tran.GetChild(0).GetComponent<Animator>();
                    animator.SetInteger("state", m_MoveType);
                }
            }
        }
        if (e.CompareTag("Player")) {
            switch (Id) {
                // Hides the model, plays an effect on the player and announces the hit. It then
                // subscribes once to the animator callback, which toggles the rocket state, and
                // Msg_RocketPrepare follows 0.5 s later.
                case 70013:
                    transform.FindChild("animation_base").gameObject.SetActive(false);
                    playerControl player = e.GetComponent<playerControl>();
                    player.PlayEffect("portal_02",0);
                    UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RocketHit");
                    UNotificationCenter.sharedNotificationCenter().addObserver("Msg_AnimatorCallback", MsgCallback);
                    Invoke("RoadCallback", 0.5f);
                    break;
                case 70025:
                    // This Id toggles the rocket state at once.
                    effectCallback();
                    break;
                default:
                    break;
            }
        }
    }
    public void setMovement(Vector3 posSpeed, Vector3 rotationSpeed) {
        if (posSpeed != Vector3.zero) {
            // Each axis with a non-zero speed moves a fixed distance in the sign of that speed.
            // For example, a unit count of 5 and posSpeed (0, 0, -3) give amount (0, 0, -10).
            float moveLength = DataBarriers.getUnitCount() * 2;
            Vector3 amount = Vector3.zero;
            amount.x = posSpeed.x != 0 ? posSpeed.x / Mathf.Abs(posSpeed.x) * moveLength : 0;
            amount.y = posSpeed.y != 0 ? posSpeed.y / Mathf.Abs(posSpeed.y) * moveLength : 0;
            amount.z = posSpeed.z != 0 ? posSpeed.z / Mathf.Abs(posSpeed.z) * moveLength : 0;

            if (posSpeed.y < 0) //是否加跳
            {
                // A negative y speed drops the monster by its whole local height so it ends at
                // local y 0, and hides child 0 until SetStartPosition shows it again.
                amount.y = -transform.localPosition.y;
                transform.GetChild(0).gameObject.SetActive(false);
            }

            // The tween speed is the largest absolute component, so (2, -6, 1) gives 6. The same
            // value becomes m_speed for the later start shift.
            float speedValue = Mathf.Max(Mathf.Abs(posSpeed.x), Mathf.Abs(posSpeed.y), Mathf.Abs(posSpeed.z));
            m_speed = speedValue;
                iTween.MoveBy(this.gameObject, iTween.Hash("amount", amount,
                                "speed", speedValue,
                                "easetype", iTween.EaseType.linear));
                // Paused at once, so the monster waits until its road message or a resume-all
                // broadcast arrives. A zero posSpeed creates no tween at all.
                iTween.Pause(this.gameObject);
        }
    }
    void RoadCallback() 
    {
        
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RocketPrepare");
    }
    void effectCallback() {
        // RocketState flips between 0 and 1 and posts the matching start or end message; any other
        // value posts nothing and is left unchanged.
        int rocketState = GameAttribute.gameAttribute.RocketState;
        if (rocketState == 0) {
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RocketTime");
            GameAttribute.gameAttribute.RocketState = 1;
        }
        else if (rocketState == 1) {
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RocketTimeEnd");
            GameAttribute.gameAttribute.RocketState = 0;
        }
    }
    void MsgCallback(string msg, params object[] param) {
        // The animator callback skips the enabled check, so a 70013 monster that is disabled after
        // the hit still completes its rocket toggle.
        if (!bEnable && msg != "Msg_AnimatorCallback") {
            return;
        }

        switch (msg) {
            case "Msg_AnimatorCallback":
                // Unsubscribing first means each 70013 hit triggers the toggle only once.
                UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_AnimatorCallback", MsgCallback);
                effectCallback();
                break;
            case "Msg_RoadEnter":
                // param[0] must be a boxed int. Entering road n starts monsters whose RoadIndex is
                // n + 1; for example, road 2 starts RoadIndex 3.
                int v = (int)param[0] + 1;
                if (RoadIndex == v) {
                    SetStartPosition();
                    iTween.Resume(this.gameObject);
                }
                break;
            case "Msg_PauseAllMonster":
                iTween.Pause(this.gameObject);
                break;
            case "Msg_ResumeAllMonster":
                iTween.Resume(this.gameObject);
                break;
        }
    }
}
