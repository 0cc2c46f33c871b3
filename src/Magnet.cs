/*
 * Trigger volume: when an Item-tagged collider of type Coin, GoldBar or Score enters, it starts
 * that item's own UseAbsorb coroutine, which pulls the item toward this object.
 */
using UnityEngine;

public class Magnet : ObjectBase
{
    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Item")
        {
            if (col.GetComponent<Item>().itemType == Item.ItemType.Coin
                || col.GetComponent<Item>().itemType == Item.ItemType.GoldBar
                || col.GetComponent<Item>().itemType == Item.ItemType.Score)
            {
                col.GetComponent<Item>().StartCoroutine(col.GetComponent<Item>()
                    .UseAbsorb(gameObject));
            }
        }
    }
}
