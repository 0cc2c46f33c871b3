/*
 * Plays a boss death sequence on this object: explosion prefabs at 0, 1 and 2 seconds, each
 * parented here, then from 3 seconds a check every second that destroys the object once it has no
 * children.
 */
using UnityEngine;

public class BossDeadEffect : ObjectBase {
	void Start () {
		// With a 100 s repeat rate, each explosion fires only once unless the object lives past
		// 100 s.
		InvokeRepeating ("DeadEffect1", 0f, 100f);
		InvokeRepeating ("DeadEffect2", 1f, 100f);
		InvokeRepeating ("DeadEffect3", 2f, 100f);
	}
	void CreateEffect(string path){
		Object explosion = AssetsManager.Load("Prefabs/effect/"+path);
		GameObject e = (GameObject)Instantiate(explosion);
		var pos = e.transform.position;
		e.transform.parent = transform;
		// The prefab's own spawn position is kept as its local offset from this object.
		e.transform.localPosition = pos;
	}
	void DeadEffect1(){
		CreateEffect ("boss_explosion2");
	}
	void DeadEffect2(){
		CreateEffect ("boss_explosion2");
	}
	void DeadEffect3(){
		CreateEffect ("boss_explosion1");
		InvokeRepeating ("DestroySelf", 1f, 1f);
	}
	void DestroySelf(){
		if(transform.childCount == 0)
		{
			Destroy(gameObject);
		}
	}
}
