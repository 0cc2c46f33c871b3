/*
 * Destroys its object either m_time seconds after Start, when m_time is positive, or when a
 * countdown set by SetDestroyTime reaches zero.
 */
using UnityEngine;
using System.Collections;

public class DestroyEffect : MonoBehaviour {
	public float m_time;
	[HideInInspector]
	public float m_destroyTime;
	// Use this for initialization
	void Start () {
		if(m_time > 0)
		{
			Destroy(gameObject, m_time);
		}
	}
	
	public void SetDestroyTime(float time)
	{
		m_destroyTime = time;
		StartCoroutine(StartDestroy());
	}
	
	IEnumerator StartDestroy()
	{
		// A time of 0 or less destroys the object on the coroutine's first step.
		while (m_destroyTime > 0)
		{
			m_destroyTime -= Time.deltaTime;
			yield return 0;
		}
		Destroy(gameObject);
		yield return 0;
	}
}
