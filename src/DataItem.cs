/*
 * Loads one item's type, name, value, cooldown, image and rotation speed from the item Lua table
 * by id. Column positions are read once into the static m_keyinfo and then used to index the row
 * array that getValue returns. Each numeric field is parsed from its string form, so a malformed
 * cell throws from the constructor.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using UnityEngine;

public class DataItem : XlsDataBase
{
    public enum ItemType
    {
        E_Coin = 1, //金币
        E_Score = 2, //分数
        E_HP = 3, //血
        E_MP = 5, //蓝
        E_Sprint = 6, //冲刺
        E_Bomb = 7, //炸弹
        E_Magnet = 8, //磁铁
        E_Airship = 9, //飞艇
        E_Cookies = 10, //防护
        E_Relive = 11, //复活
        E_Diamond = 12, //钻石
        E_Fire = 13, //火焰
        E_CoinDouble = 14,  //金币翻倍
    };
    public static string LUANAME = PREFIX + "ld_item";
    /// <summary>
    /// Column name to row position, shared by all items once the first one is built.
    /// </summary>
    public static Dictionary<string, int> m_keyinfo = null;
    public ItemType IType;
    public int Value;
    public int CD;
    public Vector3 MoveSpeed;
    public Vector3 RotationSpeed;
    public DataItem(int id)
    {
        Id = id;

        if (null == m_keyinfo)
        {
            m_keyinfo = new Dictionary<string, int>();
            object[] keyinfos = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_item", "LuaData_item.getKeysInfo");
            for (int i = 0; i < keyinfos.Length / 2; i++)
            {
                string k = keyinfos[i * 2].ToString();
                int v = Util.Int(keyinfos[i * 2 + 1]);
                m_keyinfo.Add(k, v);
            }
        }
        object[] results = LuaManager.callFunction(XlsDataBase.PREFIX + "ld_item", "LuaData_item.getValue", id);
        MoveSpeed = Vector3.zero;
        RotationSpeed = Vector3.zero;
        int TypeI = m_keyinfo["Type"];
        int nameI = m_keyinfo["name"];
        int valueI = m_keyinfo["value"];
        int cdI = m_keyinfo["cd"];
        int imageI = m_keyinfo["image"];
        int angle_xI = m_keyinfo["angle_x"];
        int angle_yI = m_keyinfo["angle_y"];
        int angle_zI = m_keyinfo["angle_z"];
        // The enum cast does not check the number, so a type value with no named member, such as
        // 4, still gets stored.
        IType = (ItemType)int.Parse(results[TypeI].ToString());
        Name = results[nameI].ToString();
        Value = int.Parse(results[valueI].ToString());
        CD = int.Parse(results[cdI].ToString());
        ImageId = int.Parse(results[imageI].ToString());
        float rotx = float.Parse(results[angle_xI].ToString());
        float roty = float.Parse(results[angle_yI].ToString());
        float rotz = float.Parse(results[angle_zI].ToString());
        RotationSpeed = new Vector3(rotx, roty, rotz);
        // Move speed is not read from the row and is always zero.
        MoveSpeed = new Vector3(0, 0, 0);
    }
}
