/*
 * Turns drop ids or a Lua id/num list into item and role reward lists, stores them through Lua
 * local-data calls, and opens the reward screens. getReward clears the static lists and fills them
 * by id range, then calls getRewardToLocaldata and checkLayer in that order. UIRoleReward reads
 * the same static lists and flag, so they have to stay unchanged until those screens close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleFramework;

public class UIRewardLayer : UIBase
{
    /// <summary>
    /// Holds drops whose ids fall in 70000–80000 inclusive, rebuilt on each getReward call.
    /// </summary>
    public static List<DataDrop> data_daoju;

    /// <summary>
    /// Holds drops whose ids fall in 10000–20000 inclusive; UIRoleReward shows one entry per
    /// screen.
    /// </summary>
    public static List<DataDrop> data_role = null;

    public static bool showItemsAfterRoles;

    public static void getReward(params System.Object[] param)
    {
        // Reset on every call so the screens never see the previous reward; the flag is set to true
        // only when both lists are filled.
        showItemsAfterRoles = false;
        data_role = new List<DataDrop>();
        data_daoju = new List<DataDrop>();
        // The branch is chosen by the runtime type name of the first argument. A boxed int treats
        // every argument as a drop id, and a LuaTable is read as an array of id/num entries. Any
        // other type leaves both lists empty, so checkLayer reaches its Error branch.
        string type = param[0].GetType().Name;
        DataDrops dataDrops;
        if (type == "Int32")
        {
            //获得奖励数据
            if (param.Length == 1)
            {
                int id = (int)param[0];
                dataDrops = new DataDrops(id);
            }
            else
            {
                // Several ids are merged into the first DataDrops, and Number is summed where Id
                // matches: a first drop {70001 x2} and a second {70001 x3, 10002 x1} become {70001
                // x5, 10002 x1}.
                dataDrops = new DataDrops((int)param[0]);
                for (int i = 1; i < param.Length; i++)
                {
                    DataDrops dDrops = new DataDrops((int)param[i]);
                    for (int j = 0; j < dDrops.Items.Count; j++)
                    {
                        // While the merged list is empty the inner loop cannot run, so the item is
                        // appended here.
                        if (dataDrops.Items.Count == 0)
                        {
                            dataDrops.Items.Add(dDrops.Items[j]);
                            continue;
                        }
                        // The else-if on the last index appends only after every merged entry has
                        // been compared without a match.
                        for (int k = 0; k < dataDrops.Items.Count; k++)
                        {
                            if (dataDrops.Items[k].Id == dDrops.Items[j].Id)
                            {
                                dataDrops.Items[k].Number += dDrops.Items[j].Number;
                                break;
                            }
                            else if (k == dataDrops.Items.Count - 1)
                            {
                                dataDrops.Items.Add(dDrops.Items[j]);
                                break;
                            }
                        }
                    }
                }
            }

            //获得数据转换成道具和人物数据
            for (int i = 0; i < dataDrops.getItemCount(); i++)
            {
                DataDrop item = dataDrops.getItemAtIndex(i);
                // The two ranges are checked separately and include both ends; an id in neither
                // range, such as 50000, is not added to either list.
                if (item.Id >= 70000 && item.Id <= 80000)
                {
                    data_daoju.Add(item);
                }
                if (item.Id >= 10000 && item.Id <= 20000)
                {
                    data_role.Add(item);
                }
            }
        }
        else if (type == "LuaTable")
        {
            
            LuaInterface.LuaTable table = (LuaInterface.LuaTable)param[0];
            // Lua arrays start at 1, hence table[i + 1]; each entry has to carry "id" and "num"
            // fields.
            int maxCount = LuaManager.getTableArrayCount(table);
            for (int i = 0; i < maxCount; i++)
            {
                LuaInterface.LuaTable info = (LuaInterface.LuaTable)table[i + 1];
                int id = Util.Int(info["id"].ToString());
                int num = Util.Int(info["num"].ToString());
                DataDrop item = new DataDrop(id, num, -1, -1, string.Empty);
                if (item.Id >= 70000 && item.Id <= 80000)
                {
                    data_daoju.Add(item);
                }
                if (item.Id >= 10000 && item.Id <= 20000)
                {
                    data_role.Add(item);
                }
            }
        }
        
        //保存数据到local层
        getRewardToLocaldata();
        //界面显示
        checkLayer();
    }
    /// <summary>
    /// 保存数据到local层
    /// </summary>
    static void getRewardToLocaldata()
    {
        //保存道具
        if (data_daoju.Count > 0)
        {
            // Each item drop is passed to LocalItemList.addDrop with its id and count.
            for (int i = 0; i < data_daoju.Count; i++)
            {
                DataDrop drop = data_daoju[i];
                LuaManager.callFunction("localdata/localitemlist", "LocalItemList.addDrop", drop.Id, drop.Number);
            }
            
        }
        //保存角色
        if (data_role.Count > 0)
        {
            // Maps role type to the id of the owned role of that type. Owned roles must have
            // distinct types, since Dictionary.Add throws on a duplicate key.
            Dictionary<int, int> roleInfo = new Dictionary<int, int>();
            int count = Util.Int(LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getCount")[0]);//得到人物信息
            LuaInterface.LuaTable roles = (LuaInterface.LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getRoles")[0];
            for (int i = 0; i < count; i++)
            {
                // The getRoles table is read as a 1-based array of getCount entries.
                LuaInterface.LuaTable roleTable = (LuaInterface.LuaTable)roles[i + 1];
                int roleId = Util.Int(roleTable["m_ObjectId"]);
                int roleType = DataRole.getRoleType(roleId);
                roleInfo.Add(roleType, roleId);
            }
            
            for (int i = 0; i < data_role.Count; i++)
            {
                DataDrop drop = data_role[i];
                int roleType = DataRole.getRoleType(drop.Id);
                // When no roles are owned, roleInfo is empty and the loop below cannot run, so the
                // new character is added here.
                if (roleInfo.Count == 0)
                {
                    LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", drop.Id, true);
                    continue;
                }
                // ContainsKey does not depend on j, so the loop works as one check. If the type is
                // owned, SetRoleMaxLevel runs on the owned id; otherwise addRole runs once, on the
                // last pass. roleInfo is not updated after addRole, so two new drops of one type
                // each reach addRole.
                for (int j = 0; j < roleInfo.Count; j++)
                {
                    if (roleInfo.ContainsKey(roleType))
                    {
                        //角色已存在
                        int oldRoleId = roleInfo[roleType];
                        //提升等级
                        LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.SetRoleMaxLevel", oldRoleId);
                        break;
                    }
                    else if (j == roleInfo.Count - 1)
                    {
                        //不存在类型,创建等级1的角色
                        LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.addRole", drop.Id, true);
                        break;
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Characters are shown first; showItemsAfterRoles tells the last character screen to go on
    /// to the item screen.
    /// </summary>
    static void checkLayer()
    {
        // Both lists empty falls through to the last branch, which only prints.
        if (data_role.Count != 0 && data_daoju.Count != 0)
        {
            showItemsAfterRoles = true;
            UIController.pushUI("rewardlayer/ui_rolereward");
        }
        else if (data_role.Count != 0 && data_daoju.Count == 0)
        {
            UIController.pushUI("rewardlayer/ui_rolereward");
        }
        else if (data_role.Count == 0 && data_daoju.Count != 0)
        {
            UIController.pushUI("rewardlayer/ui_daojureward");
        }
        else
        {
            print("Error");
        }
    }
}
