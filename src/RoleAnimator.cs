/*
 * personFly turns off this object's Animator and posts Msg_AnimatorCallback to the notification
 * center, with the state value as the only payload element.
 */
using UnityEngine;

public class RoleAnimator:MonoBehaviour {
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void personFly(int state){
		Animator animator = (Animator)transform.GetComponent(typeof(Animator));
		animator.enabled = false;
		UNotificationCenter.sharedNotificationCenter ().postNotification ("Msg_AnimatorCallback", new object[]{state});
	}
}
