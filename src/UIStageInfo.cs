/*
 * Shows the detail panel for one stage and starts the battle when the player enters it. Start
 * takes the stage id from Data[0], and initData fills in the name, the description and up to three
 * mission rows from DataStage and DataStageMission. Entering costs one power point from the Lua
 * player info. With no power left, a message box appears instead, and its callback can open the
 * shop.
 */
using UnityEngine;
using SimpleFramework;
using LuaInterface;

public class UIStageInfo : UIBase
{
	public int stageId;

    void Start()
	{
		// stageId must be set before initData runs, because initData builds DataStage from it.
		stageId = (int)Data [0];

		initData ();
	}

	public override void onButtonClick(GameObject button)
	{
		if (button.name == "Button_enterfight")
		{
			LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
			int power = Util.Int(localPlayerInfo["m_Power"]);

			// Power of 0 or less blocks entry. messageboxCallback then handles the box's button
			// press.
			if( power <= 0 )
			{ 
				UIMessagebox.Show("体力不足，请去商城购买体力", string.Empty, string.Empty);
				UIMessagebox.setCallBack(messageboxCallback);
			}
			else
			{
				// Power is deducted and the stage id stored in GameAttribute before the scene
				// switch, so the battle scene can read which stage to load.
				LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangePower",-1,false);
				GameAttribute.StageId = stageId;
				SceneController.replaceScene(SceneController.SceneType.SCENE_BATTLE);

				PluginUmeng.Event("GKGoNum",stageId.ToString());
				PluginUmeng.Event("GKClickLayerNum","关卡战斗界面");
			}
		}

		else if (button.name == "Button_close") {
			UIController.popUI();
		}
	}

	public bool messageboxCallback(int buttonIndex)
	{
		// Button index 0 opens the buy shop and returns false. Any other index just returns true.
		if (buttonIndex == 0)
		{ 
			UIController.runUI("shop/ui_buy");
			return false;
		}
		return true;
	}

	public void initData()
	{
		DataStage info = new DataStage (stageId);

		// The panel is found by its scene path, not through this component's transform.
		Transform anchorCenter = GameObject.Find ("ui_stageinfo/Anchor_center").transform;

		Transform text_stagename = anchorCenter.FindChild ("Sprite_bg2/text_stageinfo");
		Transform text_description = anchorCenter.FindChild ("Sprite/text_desc");

		Transform task1 = anchorCenter.FindChild ("Sprite_task1");
		Transform task2 = anchorCenter.FindChild ("Sprite_task2");
		Transform task3 = anchorCenter.FindChild ("Sprite_task3");

		Transform description1 = anchorCenter.FindChild ("Sprite_task1/desc1");
		Transform description2 = anchorCenter.FindChild ("Sprite_task2/desc2");
		Transform description3 = anchorCenter.FindChild ("Sprite_task3/desc3");

		Transform count1 = anchorCenter.FindChild ("Sprite_task1/count1");
		Transform count2 = anchorCenter.FindChild ("Sprite_task2/count2");
		Transform count3 = anchorCenter.FindChild ("Sprite_task3/count3");

		text_stagename.GetComponent<UILabel> ().text = info.Name;
		text_description.GetComponent<UILabel> ().text = info.Description;

		// 通关任务
		if (info.MissionId1 > 0) {
			DataStageMission mission1 = new DataStageMission (info.MissionId1);
			description1.GetComponent<UILabel>().text = string.Format("1.{0}",mission1.Name);
			 
			DataDrops drop1 = new DataDrops(mission1.RewardId);
			count1.GetComponent<UILabel>().text = drop1.getItemAtIndex(0).Number.ToString();
		} else {
			task1.gameObject.SetActive(false);
		}
		if (info.MissionId2 > 0) {
			DataStageMission mission2 = new DataStageMission (info.MissionId2);

			description2.GetComponent<UILabel>().text = string.Format("2.{0}",mission2.Name);

			DataDrops drop2 = new DataDrops(mission2.RewardId);
			count2.GetComponent<UILabel>().text = drop2.getItemAtIndex(0).Number.ToString();
		} else {
			task2.gameObject.SetActive(false);
		}
		if (info.MissionId3 > 0) {
			DataStageMission mission3 = new DataStageMission (info.MissionId3);

			description3.GetComponent<UILabel>().text = string.Format("3.{0}",mission3.Name);

			DataDrops drop3 = new DataDrops(mission3.RewardId);
			count3.GetComponent<UILabel>().text = drop3.getItemAtIndex(0).Number.ToString();
		} else {
			task3.gameObject.SetActive(false);
		}
	}
}
