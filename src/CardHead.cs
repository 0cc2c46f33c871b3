/*
 * Builds UI card-head objects for a numeric id. The id's object type picks one of four prefabs,
 * and the image id read from that type's Lua data table picks the sprite. create instantiates the
 * prefab under a parent and sets its sprite. setHead swaps an existing card object for a newly
 * created one that keeps the old name, scale, position and depth. The prefab paths live in a
 * static dictionary that is built on first use and shared by all calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardHead : ObjectBase
{
    /// <summary>
    /// Maps each supported object type to its prefab path. It stays null until getLoadPath first
    /// runs, and is then filled once with four entries.
    /// </summary>
    protected static Dictionary<XlsDataBase.ObjectType, string> m_loadPaths;

    public static GameObject create(int id, Transform parent, bool isSnap)
    {
        XlsDataBase.ObjectType type = CardHead.getCardType(id);
        string loadPath = CardHead.getLoadPath(type);
        // An empty path means the type has no prefab, so create returns null without loading
        // anything.
        if (loadPath != string.Empty)
        {
            UnityEngine.Object prefab = AssetsManager.Load(loadPath);
            GameObject card = Instantiate(prefab) as GameObject;
            card.transform.parent = parent;
            card.transform.localPosition = Vector3.zero;
            card.transform.localScale = new Vector3(1, 1, 1);

            int headId = CardHead.getCardImageId(id);
			// Sprite names are card plus the image id, e.g. image id 12 gives card12. The
			// GameObject keeps that name even when the sprite falls back below.
			string cardName = string.Format("card{0}", headId);
            card.name = cardName;
            UISprite cardUi = card.GetComponent<UISprite>();
            UISpriteData spriteData = cardUi.atlas.GetSprite(cardName);
            // When the atlas has no sprite of that name, the generic card0 sprite is shown
            // instead.
            if (spriteData == null)
            {
                cardName = "card0";
            }
            cardUi.spriteName = cardName;
            if (isSnap)
            {
                // Only snapped cards are resized to the sprite's native pixel size; otherwise the
                // prefab's own size stays.
                cardUi.MakePixelPerfect();
            }
            return card;
        }

        return null;
    }

    public static GameObject setHead(GameObject card, int id, bool isSnap = false)
    {
        string name = card.name;
        // The new head is created under the same parent. It then copies the old card's scale,
        // position, name and sprite depth before the old card is destroyed, so from here on
        // callers must use the returned object.
        GameObject head = CardHead.create(id, card.transform.parent, isSnap);
        head.transform.localScale = card.transform.localScale;
        head.transform.localPosition = card.transform.localPosition;
        head.name = name;
        head.GetComponent<UISprite>().depth = card.GetComponent<UISprite>().depth;
        GameObject.Destroy(card);

        return head;
    }

    public static XlsDataBase.ObjectType getCardType(int id)
    {
        return XlsDataBase.getObjectType(id);
    }

    public static int getCardImageId(int id)
    {
        XlsDataBase.ObjectType type = CardHead.getCardType(id);
        int headId = 0;
        // Each supported type reads its image column from its own Lua data table (skills use
        // imgid), and the first returned value is parsed as an integer. An unsupported type or an
        // empty result leaves the id at 0, which create turns into the sprite name card0.
        switch (type)
        {
            case XlsDataBase.ObjectType.E_Item:
                {
                    string methodName = "LuaData_item.seekValue";
                    List<string> values = DataManager.getLuaValue(DataItem.LUANAME, methodName, id, "image");
                    if (values.Count > 0)
                    {
                        headId = Convert.ToInt32(values[0]);
                    }
                }
                break;
            case XlsDataBase.ObjectType.E_Monster:
                {
                    string methodName = "LuaData_monster.seekValue";
                    List<string> values = DataManager.getLuaValue(DataMonster.LUANAME, methodName, id, "image");
                    if (values.Count > 0)
                    {
                        headId = Convert.ToInt32(values[0]);
                    }
                }
                break;
            case XlsDataBase.ObjectType.E_Skill:
                {
                    string methodName = "LuaData_skill.seekValue";
                    List<string> values = DataManager.getLuaValue(DataSkill.LUANAME, methodName, id, "imgid");
                    if (values.Count > 0)
                    {
                        headId = Convert.ToInt32(values[0]);
                    }
                }
                break;
            case XlsDataBase.ObjectType.E_Role:
                {
                    string methodName = "LuaData_role.seekValue";
                    List<string> values = DataManager.getLuaValue(DataRole.LUANAME, methodName, id, "image");
                    if (values.Count > 0)
                    {
                        headId = Convert.ToInt32(values[0]);
                    }
                }
                break;
        }
        

        return headId;
    }

    protected static string getLoadPath(XlsDataBase.ObjectType cardType)
    {
        // Built lazily on the first call; the monster, item, skill and role types each map to a
        // prefab in the same folder.
        if (m_loadPaths == null)
        {
            string prefix = "Prefabs/ui/cardhead/";
            m_loadPaths = new Dictionary<XlsDataBase.ObjectType, string>();
            m_loadPaths.Add(XlsDataBase.ObjectType.E_Monster, prefix + "cardhead_monster");
            m_loadPaths.Add(XlsDataBase.ObjectType.E_Item, prefix + "cardhead_prop");
            m_loadPaths.Add(XlsDataBase.ObjectType.E_Skill, prefix + "cardhead_skill");
            m_loadPaths.Add(XlsDataBase.ObjectType.E_Role, prefix + "cardhead_role");
        }
        if (m_loadPaths.ContainsKey(cardType))
        {
            return m_loadPaths[cardType];
        }

        // Any other type gets an empty string, which create treats as having no card.
        return string.Empty;
    }
}
