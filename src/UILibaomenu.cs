/*
 * A gift menu screen that routes to the buy and pay screens or to specific gift screens, and hides
 * entries the player no longer qualifies for. Start sets the animator from Data and then hides
 * buttons based on flags read from the Lua LocalPlayerInfo table.
 */
using LuaInterface;
using SimpleFramework;
using UnityEngine;

public class UILibaomenu : UIBase
{
	public UILibaomenu()
			: base()
	{
	}
	void Start()
	{
		isShow();

		initLayer();


	}

	/// <summary>
	/// A bool in Data[0] switches the Animator; with no Data it stays on.
	/// </summary>
	void isShow()
	{
		bool visible=true;
		if(Data!=null)
		{
			visible = (bool)Data[0];
		}
		Transform winAnchor = transform.FindChild("Anchor_center");
		Animator anim = winAnchor.GetComponent<Animator>();
		anim.enabled = visible;
	}
	
	/// <summary>
	/// Each gift button pops this screen before pushing its target. Button_daoju passes the stored
	/// m_libaoId, Button_shouchong passes 1, and Button_zhandui opens ui_superteam with 2.
	/// </summary>
	public override void onButtonClick(GameObject button)
	{
		if(button.name == "Button_buy")
		{
			UIController.runUI("shop/ui_buy",new object[] { false });
		}

		else if(button.name == "Button_pay")
		{
			UIController.runUI("shop/ui_pay",new object[] { false });
		}

		else if(button.name == "Button_daoju")
		{
			UIController.popUI();
			PluginUmeng.Event("GKClickLayerNum","道具礼包界面");
			LuaTable infoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
			int libaoId = Util.Int(infoTable["m_libaoId"]);
			UIController.pushUI("libao/ui_libao",new object[]{libaoId});
		}
		else if(button.name == "Button_shouchong")
		{
			UIController.popUI();
			PluginUmeng.Event("GKClickLayerNum","首充礼包界面");
			UIController.pushUI("libao/ui_libao",new object[]{1});
		}

		else if(button.name == "Button_zhandui")
		{
			UIController.popUI();
			PluginUmeng.Event("GKClickLayerNum","超人战队礼包界面");
			UIController.pushUI("superteam/ui_superteam",new object[]{2});
		}

		else if(button.name == "Button_close")
		{
			UIController.popUI();
		}
	}

	void initLayer()
	{
		CheckShouchongButtonShow();

		CheckZhanduiButtonShow();
	}


	/// <summary>
	/// Any nonzero m_shouchonglibao hides this button.
	/// </summary>
	void CheckShouchongButtonShow()
	{
		LuaTable infoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
		int bShouchong = Util.Int(infoTable["m_shouchonglibao"]);
		if(bShouchong != 0)
		{
			transform.FindChild("Anchor_center/Button_shouchong").gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// An m_chaorenzhandui value of 2 or more hides this button; 0 and 1 keep it.
	/// </summary>
	void CheckZhanduiButtonShow()
	{
		LuaTable infoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
		int bZhandui = Util.Int(infoTable["m_chaorenzhandui"]);
		if(bZhandui >= 2)
		{
			transform.FindChild("Anchor_center/Button_zhandui").gameObject.SetActive(false);
		}
	}
}
