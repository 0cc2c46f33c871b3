/*
 * Shows the achievement list from a Lua-side table and lets the player claim rewards. Start loads
 * the table, either by reading saved data or by running the Lua init function. It then sizes the
 * TableView by the number of entries and hooks UpdateCellDelegate to fill each row and
 * onTableViewClick to claim. A claim edits the same Lua table in place, asks Lua to save it,
 * redraws the row and grants the reward. getHongbiaoNum re-reads the table and counts the entries
 * that can be claimed.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleFramework;

public class UIAchievement : UIBase
{

    /// <summary>
    /// Lua table holding the saved achievement state; its "m_achieves" array has one entry per row,
    /// each with m_id, m_value and m_state fields.
    /// </summary>
    public LuaTable data_achieve;
    public TableView script;
    // Use this for initialization
    void Start()
    {
        isShow();
        data_achieve = getAchieveData();

        GameObject list_achievement = GameObject.Find("list_achievement");
        script = list_achievement.GetComponent<TableView>();
        // The row count and both callbacks are set before Reload, so the table is built with them
        // already in place.
        script.setCellNumber(((LuaTable)data_achieve["m_achieves"]).Count);
        script.OnTouch = onTableViewClick;
        script.UpdateCell = UpdateCellDelegate;
        script.Reload();
    }

    void isShow()
    {
        bool show = true;
        // With no Data passed in, the animation stays enabled; otherwise Data[0] must be a bool or
        // the cast throws.
        if (Data != null)
        {
            show = (bool)Data[0];
        }
        Transform anchor_center = transform.FindChild("Anchor_center");
        Animator anim = anchor_center.GetComponent<Animator>();
        anim.enabled = show;
    }

    public void onTableViewClick(int cellIndex, string buttonName)
    {
        print(string.Format("cell button touch = {0},{1}", cellIndex, buttonName));

        LuaTable achieves = (LuaTable)data_achieve["m_achieves"];
        // Lua arrays start at 1, so table row 0 reads entry 1; the same shift is used in
        // UpdateCellDelegate and getHongbiaoNum.
        LuaTable achieve = (LuaTable)achieves[cellIndex + 1];

        DataAchievement dataAchievement = new DataAchievement(Util.Int(achieve["m_id"]));
        int nextId = dataAchievement.NextId;
       
        // If a next tier exists, its id replaces m_id (stored as a string), so the same row now
        // shows the next achievement against the current m_value. Only the last tier gets m_state
        // "1", which UpdateCellDelegate shows as finished and getHongbiaoNum no longer counts.
        if (nextId != -1)
        {
            achieve["m_id"] = nextId.ToString();
        }
        else
        {
            achieve["m_state"] = "1";
        }

        // The save runs after the in-place edit, so the new m_id or m_state is what gets
        // persisted.
        LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.Save");

        script.UpdateCellAtIndex(cellIndex);

        //领取奖励
        List<DataDrop> drops = new DataDrops(dataAchievement.RewardId).Random();

        // Only the first drop's Number is reported in this event.
        PluginUmeng.EventWithAttributes("JBchengjiuNum", new string[2] { "coin", drops[0].Number.ToString() });
        UIRewardLayer.getReward(dataAchievement.RewardId);
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "Button_task")
        {
            UIController.runUI("task/ui_task",false);
        }
        else if (button.name == "Button_close")
        {
            UIController.popUI();
        }
    }

    public void UpdateCellDelegate(int index)
    {
        Transform cell = script.getCellAtIndex(index);

        Transform sprite_bg = cell.FindChild("Sprite");
        Transform Sprite_Head = sprite_bg.FindChild("Sprite/cardhead");
        Transform label_desc = sprite_bg.FindChild("Label_desc");
        Transform label_reward = sprite_bg.FindChild("Sprite/Label_reward");
        Transform label_pro = sprite_bg.FindChild("Progress Bar/Label_pro");
        Transform progressbar = sprite_bg.FindChild("Progress Bar");

        LuaTable achieves = (LuaTable)data_achieve["m_achieves"];
        LuaTable achieve = (LuaTable)achieves[index + 1];

        DataAchievement dataAchievement = new DataAchievement(Util.Int(achieve["m_id"]));
        DataDrops drops = new DataDrops(dataAchievement.RewardId);
        label_desc.GetComponent<UILabel>().text = dataAchievement.Name;
        CardHead.setHead(Sprite_Head.gameObject, drops.getItemAtIndex(0).Id, false);
        label_reward.GetComponent<UILabel>().text = "x" + drops.getItemAtIndex(0).Number.ToString();
        label_pro.GetComponent<UILabel>().text = achieve["m_value"].ToString() + "/" + dataAchievement.Value.ToString();
        // Progress fraction, e.g. m_value 3 against Value 5 gives 0.6 and the label "3/5"; the
        // 1.0f factor forces float division so the result is not truncated to 0.
        progressbar.GetComponent<UIProgressBar>().value = 1.0f * Util.Int(achieve["m_value"]) / dataAchievement.Value;


        // The claim button shows once progress reaches 1 and either the entry is unclaimed
        // (m_state -1) or a further tier exists. A finished last tier shows the completed text
        // instead, and progress under 1 shows the in-progress text.
        if (progressbar.GetComponent<UIProgressBar>().value >= 1)
        {

            if (Util.Int(achieve["m_state"]) == -1)
            {
                sprite_bg.FindChild("Button").gameObject.SetActive(true);
                sprite_bg.FindChild("Label_ing").gameObject.SetActive(false);

            }
            else
            {
                if (dataAchievement.NextId != -1)
                {
                    sprite_bg.FindChild("Button").gameObject.SetActive(true);
                    sprite_bg.FindChild("Label_ing").gameObject.SetActive(false);

                }
                else
                {
                    sprite_bg.FindChild("Button").gameObject.SetActive(false);
                    sprite_bg.FindChild("Label_ing").gameObject.SetActive(true);
                    sprite_bg.FindChild("Label_ing").GetComponent<UILabel>().text = "已达成";
                }
            }

        }
        else
        {
            sprite_bg.FindChild("Button").gameObject.SetActive(false);
            sprite_bg.FindChild("Label_ing").gameObject.SetActive(true);
            sprite_bg.FindChild("Label_ing").GetComponent<UILabel>().text = "进行中";
        }
    }

    /// <summary>
    /// Both branches run a Lua function first and then fetch the same global LocalAchievementData
    /// table. readData runs when the local-data key exists; InitData runs otherwise.
    /// </summary>
    public LuaTable getAchieveData()
    {
        if (LocalDataManager.haveKey("LocalAchievementData"))
        {
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.readData");
            return LuaManager.Instance["localdata/localachievementdata"].getTable("LocalAchievementData");
        }
        else
        {
            LuaManager.callFunction("localdata/localachievementdata", "LocalAchievementData.InitData");
            return LuaManager.Instance["localdata/localachievementdata"].getTable("LocalAchievementData");
        }

    }

    public int getHongbiaoNum()
    {
        int count = 0;
        // Reloads data_achieve, overwriting the field, so the count reflects the current saved
        // state.
        data_achieve = getAchieveData();


        LuaTable achieves = (LuaTable)data_achieve["m_achieves"];
        for (int i = 0; i < achieves.Count; i++)
        {
            LuaTable achieve = (LuaTable)achieves[i + 1];
            DataAchievement dataAchievement = new DataAchievement(Util.Int(achieve["m_id"]));

            float baifenbi = 1.0f * Util.Int(achieve["m_value"]) / dataAchievement.Value;
            int state = Util.Int(achieve["m_state"]);


            // Counts entries at or past their target whose m_state is 0 or below, e.g. -1 for
            // unclaimed; an entry set to "1" after its last tier is skipped.
            if (baifenbi >= 1 && state <= 0)
            {
                count++;
            }

        }

        return count;
    }
}
