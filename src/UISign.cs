/*
 * Shows a seven-day sign-in reward panel and, when the claim button is pressed, records the
 * sign-in in the Lua player data and grants that day's reward. Start reads the day number from
 * Data[0], fetches the ordered reward row ids from the Lua seven-day table, and then builds the
 * seven item slots. The claim path in onButtonClick reuses the same id list and day number to look
 * up the claimed row, and writes Data[1] as the sign-in time. A claim also moves the guide pointer
 * one step forward when it currently sits at the step stored under "qiandao".
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;

public class UISign : UIBase
{
	/// <summary>
	/// Row ids in the order the Lua getIds call returns them. Slot i (0-based) uses Ids[i], so
	/// InitLayer needs at least seven.
	/// </summary>
	public List<int> Ids;
	/// <summary>
	/// Today's 1-based day number. For example, 3 highlights the third slot and claims the row at
	/// Ids[2].
	/// </summary>
	public int daycount;

	void Start()
	{
		// Both daycount and Ids are set before InitLayer, because it reads Ids and compares every
		// slot against daycount.
		daycount = (int)Data[0];

		Ids = initDataIds ();

		InitLayer ();
	}

	public override void onButtonClick(GameObject button)
	{
		if (button.name == "Button_sign") {

			// Day number and time go into the Lua LocalPlayerInfo table first, and the Save call
			// then persists them.
			LuaTable playerinfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
			playerinfo["m_signId"] = (int)Data[0];
			playerinfo["m_signTime"] = (string)Data[1];
			LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

			// daycount is 1-based and the list is 0-based, hence the -1.
			LuaTable signTable = getDataById(Ids[daycount-1]);
			UIHome.SignState = 2;
			UIController.popUI();

			UIRewardLayer.getReward(new object[]{Util.Int(signTable["reward"])});

			PluginUmeng.Event("MRQDClickGetNum",daycount.ToString());

			// 检测是否需要因为该点击而使得记录指针++
			object[] guideObjs = LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.getGuideIndex");
			// The pointer advances only while the current guide index equals the "qiandao" entry.
			// After one advance they differ, so a later claim leaves the pointer alone.
			int cur_guideindex = Util.Int(guideObjs[0].ToString());
			object[] guideTableobjs = LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.getGuideTable");
			LuaTable guidetable = (LuaTable)guideTableobjs[0];
			if(cur_guideindex == (Util.Int(guidetable["qiandao"].ToString()))){
				LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.setGuideIndex",cur_guideindex+1);
			}

		}

		else if (button.name == "Button_close") {
			UIController.popUI();
		}
	}

	void InitLayer ()
	{
		Transform bg2 = transform.FindChild ("Anchor_center/Sprite_bg2");

		// There are always seven slots, named Sprite_item1 to Sprite_item7, each filled from
		// Ids[i].
		for (int i = 0; i < 7; i ++) {

			LuaTable signTable = getDataById(Ids[i]);
			DataDrops drops = new DataDrops(Util.Int(signTable["reward"]));
			// Only the first drop of the reward's drop list is shown.
			DataDrop drop = drops.getItemAtIndex(0);

			Transform spriteItem = bg2.FindChild("Sprite_item"+(i+1));

			Transform day = spriteItem.FindChild("Label_day");
			Transform cardHead = spriteItem.FindChild("cardhead");
			Transform count = spriteItem.FindChild("Label_count");

			Transform mask = null;
			Transform gou = null;
			// Only "doulong" looks up the mask and check-mark children. Under "happyrun" they stay
			// null and no branch for that app touches them.
			string game = AppConst.AppName;
			if(game == "happyrun")
			{

			}
			else if(game == "doulong")
			{
				mask = spriteItem.FindChild("Sprite_mask");
				gou = spriteItem.FindChild("Sprite_gou");
			}


			day.GetComponent<UILabel>().text = string.Format("第 {0} 天",(i+1).ToString());

			// Role rewards get the role-style head (flag true); every other type gets false.
			XlsDataBase.ObjectType type = CardHead.getCardType(drop.Id);
			if(type == XlsDataBase.ObjectType.E_Role)
			{
				CardHead.setHead(cardHead.gameObject,drop.Id,true);
			}
			else
			{
				CardHead.setHead(cardHead.gameObject,drop.Id,false);
			}

			count.GetComponent<UILabel>().text = "x" + drop.Number.ToString();

			// Today's slot gets the highlight look. Earlier days keep the prefab look under
			// "happyrun" but show the check mark and warm colours under "doulong". Later days are
			// left unchanged.
			if(daycount == (i+1))
			{
				if(game == "happyrun")
				{
					spriteItem.GetComponent<UISprite>().spriteName = "qiandao_bg1";
					day.GetComponent<UILabel>().color = new Color(1f,253/255f,215/255f);
					day.GetComponent<UILabel>().effectColor = new Color(1f,57/255f,3/255f);
					count.GetComponent<UILabel>().color = new Color(1f,253/255f,215/255f);
					count.GetComponent<UILabel>().effectColor = new Color(1f,57/255f,3/255f);
				}
				else if(game == "doulong")
				{
					spriteItem.GetComponent<UISprite>().spriteName = "qiandao_bg4";
					day.GetComponent<UILabel>().color = new Color(1f,1f,1f);
					day.GetComponent<UILabel>().effectColor = new Color(1f,55/255f,15/255f);
					count.GetComponent<UILabel>().color = new Color(1f,1f,1f);
					count.GetComponent<UILabel>().effectColor = new Color(1f,55/255f,15/255f);

					mask.gameObject.SetActive(false);
				}
				// Resizes the sprite to fit the newly assigned image.
				spriteItem.GetComponent<UISprite>().MakePixelPerfect();
			}
			else if(daycount > (i+1))
			{
				if(game == "happyrun")
				{
					continue;
				}
				else if(game == "doulong")
				{
					gou.gameObject.SetActive(true);
					spriteItem.GetComponent<UISprite>().spriteName = "qiandao_bg1";
					day.GetComponent<UILabel>().color = new Color(1f,253/255f,215/255f);
					day.GetComponent<UILabel>().effectColor = new Color(1f,57/255f,3/255f);
					count.GetComponent<UILabel>().color = new Color(1f,253/255f,215/255f);
					count.GetComponent<UILabel>().effectColor = new Color(1f,57/255f,3/255f);
				}
			}
		}
	}

	private List<int> initDataIds()
	{
		List<int> list = new List<int>();

		object[] objs = LuaManager.callFunction("xlsdata/ld_sevenday", "LuaData_sevenday.getIds");

		foreach(object o in objs)
		{
			// Each Lua return value is turned into an int through its string form, keeping Lua's
			// order.
			list.Add(int.Parse(o.ToString()));
		}
		return list;
	}

	private LuaTable getDataById(int id)
	{
		object[] objs = LuaManager.callFunction("xlsdata/ld_sevenday", "LuaData_sevenday.getValueTable", id);
		// The first Lua return value is the row table for that id.
		return (LuaTable)objs[0];
	}
}
