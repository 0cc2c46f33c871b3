/*
 * When an item with m_itemId in 30000 to 30999 touches this trigger, spawns the daoju_70002 prefab
 * at that item's position and destroys the item.
 */
using UnityEngine;

//复活障碍物特殊处理 将各种怪物障碍物转成金钱
public class ReviveClearObstacle :  ObjectBase 
{

    
    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Item")
        {
            Item itemScript = col.GetComponent<Item>();

			if (itemScript.m_itemId >= 30000 && itemScript.m_itemId < 31000)
            {
                Vector3 pos = col.transform.position;
				string modelpath = "Prefabs/daoju/daoju_70002";
				Object obj = AssetsManager.Load(modelpath);
				Instantiate(obj, pos, Quaternion.identity);
                Destroy(col.gameObject);
            }
        }
    }
}
