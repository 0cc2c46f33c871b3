/*
 * Shows a chest screen with a spinning background. Its button grants one reward picked at random
 * from a fixed list of reward ids, closing the screen first.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleFramework;

/// <summary>
/// ui_baoxiang
/// </summary>
public class UIBaoxiang : UIBase
{
   
    // Use this for initialization
    void Start()
    {
        initLayer();
    }

    public void initLayer()
    {
        GameObject ui_baoxiang = GameObject.Find("ui_baoxiang");
        Transform anchor_center = ui_baoxiang.transform.FindChild("Anchor_center");
        Transform Sprite_bg = anchor_center.FindChild("Sprite_bg");
        Transform Sprite_finger = anchor_center.FindChild("Sprite_finger");

        // iTween turns the background a full 360 degrees around z at speed 30.
        iTween.RotateBy(Sprite_bg.gameObject, iTween.Hash("amount", new Vector3(0, 0, 360), "speed", 30f));
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "Button")
        {
            UITask.script.Reload();
            List<int> ids = new List<int>();
            ids.Add(5005);
			ids.Add(5006);
            ids.Add(5007);
            ids.Add(5008);
            ids.Add(5009);
            ids.Add(5010);
            ids.Add(5011);
            ids.Add(5012);
			ids.Add(5030);
			ids.Add(5031);
			ids.Add(5016);
			ids.Add(5020);
            ids.Add(5022);
			

            // The random result is used directly as a list index, so it must fall within
            // 0..Count-1.
            int index = GamePlugin.Random(0, ids.Count);
            // popUI runs before getReward, so the reward display opens after this screen is gone.
            UIController.popUI();
            UIRewardLayer.getReward(ids[index]);
        }
    }
}
