/*
 * Builds the display record for one game object from its id. The constructor asks getObjectType
 * for the object's kind, then copies the name, the image and one speed out of the matching item,
 * obstacle or monster record. Both speed vectors start at zero, so items only fill RotationSpeed
 * and obstacles and monsters only fill MoveSpeed. Bosses are read through the same monster path as
 * monsters. setPosOffset can be called afterwards to set where the model is drawn.
 */
using System;
using UnityEngine;
using LuaInterface;

/// <summary>
/// 游戏物品数据
/// </summary>
public class DataProp : XlsDataBase
{
    /// <summary>
    /// 移动速度
    /// </summary>
    public Vector3 MoveSpeed;

    /// <summary>
    /// 显示需要的偏移位置
    /// </summary>
    public Vector3 PosOffset;

    /// <summary>
    /// 旋转速度
    /// </summary>
    public Vector3 RotationSpeed;

    /// <summary>
    /// 构造函数，根据ID解析数据
    /// </summary>
    /// <param name="id"></param>
    public DataProp(int id)
    {
        Id = id;
        Type = getObjectType(Id);
        MoveSpeed = Vector3.zero;
        RotationSpeed = Vector3.zero;
        // An id of zero or less stops here, after the speeds are zeroed, and leaves Name, ImageId
        // and PosOffset at their defaults.
        if (Id <=  0)
        {
            return;
        }
        PosOffset = Vector3.zero;
        switch (Type)
        {
            case ObjectType.E_Item:
                parseItem();
                break;
            case ObjectType.E_Obstacle:
                parseObstacle();
                break;
            case ObjectType.E_Monster:
                parseMonster();
                break;
            case ObjectType.E_Boss:
                parseMonster();
                break;
            // Any other object type keeps only its id, its type and the zero vectors.
            default:
                break;
        }
    }

    /// <summary>
    /// 道具需要显示的偏移位置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void setPosOffset(double x, double y, double z)
    {
        PosOffset = new Vector3((float)x, (float)y, (float)z);
    }

    /// <summary>
    /// 道具解析
    /// </summary>
    protected void parseItem()
    {
        DataItem di = new DataItem(Id);
        Name = di.Name;
        ImageId = di.ImageId;
        RotationSpeed = di.RotationSpeed;
    }

    /// <summary>
    /// 障碍物解析
    /// </summary>
    protected void parseObstacle()
    {
        DataObstacle dob = new DataObstacle(Id);
        Name = dob.Name;
        ImageId = dob.ImageId;
        MoveSpeed = dob.MoveSpeed;
    }

    /// <summary>
    /// 怪物解析
    /// </summary>
    protected void parseMonster()
    {
        DataMonster dm = new DataMonster(Id);
        MoveSpeed = dm.MoveSpeed;
        Name = dm.Name;
        ImageId = dm.ImageId;
    }
}
