/*
 * Moves a trigger volume along a chain of road platforms as the player runs through it. A Player
 * collider entering it starts the coroutine, which advances the road index, reparents the trigger
 * onto the next platform, derives the turn direction from the two platforms' yaws, updates
 * GameAttribute and posts road notifications. A rocket hit disables the trigger collider. A reborn
 * begin clears obstacles ahead and opens a reborn window, which PostMessage closes once
 * road_list[1] is the end entry.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;

public class tigger : ObjectBase 
{ 
	    /// <summary>
	    /// Starts at 1 and names the platform this trigger sits on.
	    /// </summary>
	    protected int m_roadIndex;
        /// <summary>
        /// True from Msg_RebronBegin until PostMessage posts Msg_RebronEnd.
        /// </summary>
        protected bool m_rebornTime;
        /// <summary>
        /// Static, so every tigger shares it; only the first instance to see GamePlugin.TragShow
        /// change toggles its renderers.
        /// </summary>
        protected static bool TragShow = false;

        // Use this for initialization
	    void Start ()
        {
              
            m_roadIndex = 1;
            // 设定走向定时加速的位置
            transform.localPosition = new Vector3(0, 0, DataBarriers.getUnitCount());
             
	        // Both messages go to MsgCallback, and OnDestroy removes the same pair.
	        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RocketHit", MsgCallback);
            UNotificationCenter.sharedNotificationCenter().addObserver("Msg_RebronBegin", MsgCallback);
     	}

        public void setRoadIndex(int value)
        {
            m_roadIndex += value;
        }

        public int getRoadIndex()
        {
            return m_roadIndex;
        }

        
        IEnumerator AddRoadCoroutine()
        {
            
            // Incremented before the lookups, so index-1 names the platform just left and index
            // names the next one.
            m_roadIndex = m_roadIndex + 1;
            PostMessage();
            GameObject curroad = GameObject.Find(string.Format("staterplatform[{0}]", m_roadIndex - 1));
            GameObject nextroad = GameObject.Find(string.Format("staterplatform[{0}]", m_roadIndex));
            transform.parent = nextroad.transform;
            transform.localPosition = new Vector3(0, 0, DataBarriers.getUnitCount());
            transform.localEulerAngles = Vector3.zero;
            // Normalised to 0..359. For example, next yaw 0 and current yaw 270 give 360-630 =
            // -270, then +360 = 90, and %360 = 90, so E_Right. Any result other than 0, 90 or 270
            // leaves Dir unchanged.
            int angleY = (int)nextroad.transform.eulerAngles.y + 360 - ((int)curroad.transform.eulerAngles.y + 360);
            angleY += 360;
            angleY %= 360;
            switch (angleY)
            {
                case 0:
                    GameAttribute.gameAttribute.Dir = GameAttribute.TurnDir.E_Forward;
                    break;
                case 90:
                    GameAttribute.gameAttribute.Dir = GameAttribute.TurnDir.E_Right;
                    break;
                case 270:
                    GameAttribute.gameAttribute.Dir = GameAttribute.TurnDir.E_Left;
                    break;
                default:
                    break;
            }
            GameAttribute.gameAttribute.RoadPos = nextroad.transform.position;
            print("tigger RoadCoroutine role tigger road index = " + m_roadIndex);

            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_Addroad");
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RoadEnter", m_roadIndex);
            StopCoroutine("AddRoadCoroutine");           
 
            yield return 0;
        }

        void OnTriggerEnter(Collider e)
        {
            if (e.CompareTag("Player"))
            {
                StartCoroutine("AddRoadCoroutine");
                setLubiaoShow();
            }
        }

        void setLubiaoShow()
        {
            // 获取所有子节点 tigger == GameObject
            if (TragShow == GamePlugin.TragShow)
                return;
            TragShow = GamePlugin.TragShow;
            // GetComponentsInChildren also returns this object's own renderer, which the loop
            // skips.
            MeshRenderer[] renderers = gameObject.transform.GetComponentsInChildren<MeshRenderer>();
            MeshRenderer ownRenderer = gameObject.transform.GetComponent<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in renderers)
            {
                //筛出tigger的Mr
                if (meshRenderer == ownRenderer)
                    continue;
                meshRenderer.enabled = TragShow;
            }
        }

        void PostMessage()
        {
            patternsystem track = gameObject.transform.GetComponent<patternsystem>();

            // Needs a patternsystem on this object with at least two road_list entries. Clearing
            // the flag first means Msg_RebronEnd is posted once per reborn window.
            if (track.road_list[1].isEnd && m_rebornTime)
            {
                // 复活时间结束标志
                m_rebornTime = false;
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_RebronEnd");
            }

        }
        void OnDestroy()
        {
            m_rebornTime = false;
            UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RocketHit", MsgCallback);
            UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_RebronBegin", MsgCallback);
        }

        void MsgCallback(string msg, params object[] param)
        {
            switch (msg)
            {
                case "Msg_RocketHit":
					{
						BoxCollider trigger = GetComponent<BoxCollider>();
						// With the collider off, OnTriggerEnter stops firing and the road stops
						// advancing.
						trigger.enabled = false;
					}
                    break;
                case "Msg_RebronBegin":
                    PlayerReborn();
                    break;
                default:
                    break;
            }
        }

            void PlayerReborn()
            {
                GameObject obj_speedup = GameObject.Find("daoju30010");
                if (obj_speedup != null)
                    Destroy(obj_speedup);

                // 复活时间开始标志
                m_rebornTime = true;		
                patternsystem track = gameObject.transform.GetComponent<patternsystem>();			
                List<patternsystem.Objects> allpatternlist = track.road_list;
                patternsystem.Objects objects;
                // Hides Obstacles on each entry up to and including the first end entry after
                // index 0, because an end entry at index 0 does not stop the loop. If the loop
                // reaches the last entry, it also marks that entry as the end.
                for (int i = 0; i < allpatternlist.Count; i++)
                {
                    objects = allpatternlist[i];
                    if (objects.isEnd == true)
                    {
                        objects.road.transform.FindChild("Obstacles").gameObject.SetActive(false);
                        if (i != 0)
                            break;
                    }
                    else
                    {
                        objects.road.transform.FindChild("Obstacles").gameObject.SetActive(false);
                    }

                    //设置最后一个为结尾
                    if (i == (allpatternlist.Count - 1))
                    {
                        objects.isEnd = true;
                    }
                }

            }

}
