/*
 * Handles a house door trigger whose behaviour depends on AppConst.AppName. Under the first app
 * name, the player entering plays house_open once, guarded by the bOpen animator flag. The player
 * leaving only the object named back_door posts Msg_Settlement. Under the second app name,
 * entering does nothing and the player leaving any such trigger posts Msg_Settlement.
 */
using UnityEngine;
using SimpleFramework;

public class ZhaiHomeController : ObjectBase
{
	void Start () {
	
	}
	
    void OnTriggerEnter(Collider col)
    {
        string appName = AppConst.AppName;
        if (appName == "happyrun")
        {
            if (col.gameObject.name == "Player")
            {
                Animator animator = GetComponent<Animator>();
                bool isOpen = animator.GetBool("bOpen");
                if (!isOpen)
                {
                    animator.Play("house_open");
                    animator.SetBool("bOpen", true);
                }
            }
        }
        else if (appName == "doulong")
        {

        }
    }

    void OnTriggerExit(Collider col)
    {
        string appName = AppConst.AppName;
        if (appName == "happyrun")
        {
            if (this.gameObject.name != "back_door")
            {
                return;
            }
            if (col.gameObject.name == "Player")
            {
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_Settlement");
            }
        }
        else if (appName == "doulong")
        {
            if (col.gameObject.name == "Player")
            {
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_Settlement");
            }
        }
    }
}
