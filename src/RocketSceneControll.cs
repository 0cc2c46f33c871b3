using UnityEngine;
using SimpleFramework;

//------------------------------
//  火箭场景部分物件移动状态控制
//------------------------------
public class RocketSceneControll : MonoBehaviour
{

	private Transform m_parent;
	private int   m_angleY;
	private Vector3 m_pos;
	// Use this for initialization
	void Start()
	{
	}
	
	void OnEnable()
	{
		// Needs a parent; a root object throws here.
		m_parent = transform.parent.transform;
		
		// 获取物体的初始位置
		m_pos = transform.position;
		
		// 获取父物体y方向的旋转
		// World yaw, as m_pos is a world position; rounded so float noise still matches a case.
		m_angleY = Mathf.RoundToInt(m_parent.eulerAngles.y);
		
		// 修正 m_angleY 到0-360之间
		m_angleY += 360;
		m_angleY %= 360;
	}
	
	void OnDisable()
	{
	}
	
	void updatePosition()
	{
		// 设置最终坐标
		Vector3 nowPos = transform.position;
		Vector3 targetPos = nowPos;
		// At 0 and 180 degrees x goes back to its start value; at 90 and 270 it is z. Other axes
		// keep their current value.
		switch (m_angleY)
		{
	        case 0:
	            targetPos = new Vector3(m_pos.x,
	                                  nowPos.y,
	                                  nowPos.z);
	            break;
	        case 90:
	            targetPos = new Vector3(nowPos.x,
	                                  nowPos.y,
	                                  m_pos.z);
	            break;
	        case 180:
	            targetPos = new Vector3(m_pos.x,
	                                  nowPos.y,
	                                  nowPos.z);
	            break;
	        case 270:
	            targetPos = new Vector3(nowPos.x,
	                                  nowPos.y,
	                                  m_pos.z);
	            break;
		}
		// 使用差值函数，平滑修改位置,根据 Time.deltaTime * 2f 微调游戏难度
		transform.position = Vector3.Lerp(nowPos, targetPos, Time.deltaTime * 2f);
	}
	void Update()
	{
		 updatePosition();
	}
}
