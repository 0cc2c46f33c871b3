/*
 * When an object tagged Player enters this trigger, sets the integer State of the parent's
 * Animator to 1.
 */
using UnityEngine;

public class CoverController : ObjectBase {
	// Use this for initialization
	void Start () {
	}

	void Update () {
	}

	void OnTriggerEnter(Collider col){
		if(col.gameObject.tag == "Player")
		{
			Animator animator = transform.parent.GetComponent<Animator>();
			animator.SetInteger("State", 1);
		}
	}
}
