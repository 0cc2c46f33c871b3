/*
 * Shows four recharge offers and buys them through IAPPayment, crediting diamonds on success.
 * Start first builds Ids from the recharge table indexes whose appear field is 1 and whose channel
 * matches the config channel. initLayer then fills the four PayItem slots from the first four of
 * those. Button1 to Button4 set Button_Index before starting a purchase, and callback reads it
 * back to find the row whose drop amount is credited.
 */
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using UnityEngine;

public class UIPay : UIBase
{
	public List<int> Ids;

	/// <summary>
	/// Position in Ids of the offer being paid for; reset to -1 on every click and set to 0 through
	/// 3 by the four pay buttons.
	/// </summary>
	protected int Button_Index =0;
	public UIPay()
			: base()
	{
	}
	void Start() {
		isShow();
		CheckUIButton();

		Ids = initDataIds();
		initLayer();
	}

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
	
	
	void CheckUIButton()
	{
		bool bGiftUI =  LuaManager.ConfigHaveKey("bGiftUI");
		if(!bGiftUI)
		{
			string buttonLibaoPath = null;
			
			if(AppConst.AppName == "happyrun")
			{
				buttonLibaoPath = "Anchor_center/Sprite_bg3/Button_libao";
			}
			else if(AppConst.AppName == "doulong")
			{
				buttonLibaoPath = "Anchor_center/Node_button/Button_libao";
			}
			
			transform.FindChild(buttonLibaoPath).gameObject.SetActive(false);
		}
		
	}


	/// <summary>
	/// Button N uses Ids[N-1], takes that recharge row's id field as the payment id, and hands the
	/// result to callback.
	/// </summary>
	public override  void onButtonClick(GameObject button)
	{
		Button_Index = -1;
		if(button.name == "Button_buy")
		{
			UIController.runUI("shop/ui_buy",new object[] { false });
		}
		else if(button.name == "Button_libao")
		{
			UIController.runUI("shop/ui_libaomenu",new object[] { false });
		}

		else if(button.name == "Button_close")
		{
			UIController.popUI();
		}

		else if(button.name == "Button1")
		{
			Button_Index = 0;
			int payId = Util.Int( LuaManager.callFunction("xlsdata/ld_recharge","LuaData_recharge.getValueFieldByIndex",new object[]{Ids[Button_Index],"id"})[0]);
			IAPPayment.getInstance().Purchase(payId, 1, callback);
		}

		else if(button.name == "Button2")
		{
			Button_Index = 1;
			int payId = Util.Int( LuaManager.callFunction("xlsdata/ld_recharge","LuaData_recharge.getValueFieldByIndex",new object[]{Ids[Button_Index],"id"})[0]);
			IAPPayment.getInstance().Purchase(payId, 1, callback);
		}

		else if(button.name == "Button3")
		{
			Button_Index = 2;
			int payId = Util.Int( LuaManager.callFunction("xlsdata/ld_recharge","LuaData_recharge.getValueFieldByIndex",new object[]{Ids[Button_Index],"id"})[0]);
			IAPPayment.getInstance().Purchase(payId, 1, callback);
		}

		else if(button.name == "Button4")
		{
			Button_Index = 3;
			int payId = Util.Int( LuaManager.callFunction("xlsdata/ld_recharge","LuaData_recharge.getValueFieldByIndex",new object[]{Ids[Button_Index],"id"})[0]);
			IAPPayment.getInstance().Purchase(payId, 1, callback);
		}
	}

	/// <summary>
	/// On Success, credits the first drop item's number through ChangeDiamond and reports the row's
	/// price and that amount to PluginUmeng. Every other state only shows a message, and NoNotice
	/// only prints.
	/// </summary>
	private void callback(IAPPayment.PayRes state, Dictionary<string, string> info)
	{
		switch (state)
		{
		case IAPPayment.PayRes.Success:
			LuaTable tb =  getDataById(Ids[Button_Index]);
			DataDrops drops = new DataDrops(Util.Int(tb["drop"].ToString()));
			DataDrop item = drops.getItemAtIndex(0);
			int diamond = item.Number;
			int price = Util.Int(tb["price"]);

			PluginUmeng.Pay(price,diamond);

			PluginUmeng.Event("ZSbugNum",diamond.ToString());


			LuaManager.callFunction("localdata/localplayerinfo","LocalPlayerInfo.ChangeDiamond", new object[]{diamond});
			
			UITiplayer.Show("购买成功");
			break;
		case IAPPayment.PayRes.Fail:
			UITiplayer.Show("付费失败");
			break;
		case IAPPayment.PayRes.Cancel:
			UITiplayer.Show("付费取消");
			break;
		case IAPPayment.PayRes.TimeOut:
			UITiplayer.Show("付费超时");
			break;
		case IAPPayment.PayRes.SimIllegal:
			UITiplayer.Show("支付异常，请检查SIM卡和飞行模式设置");
			break;
		case IAPPayment.PayRes.ChargeIllegal:
			UITiplayer.Show("付费异常");
			break;
		case IAPPayment.PayRes.UnknowOperator:
			UITiplayer.Show("未知运营商！");
			break;
		case IAPPayment.PayRes.NoSimcard:
			UITiplayer.Show("未检测到SIM卡，无法完成支付");
			break;
		case IAPPayment.PayRes.NoNotice:
			print("IAPPayment PayRes NoNotice");
			break;

		default:
			UITiplayer.Show("付费失败");
			break;
		}
	}
	
	/// <summary>
	/// Expects at least four entries in Ids, because slots PayItem1 to PayItem4 are filled from
	/// Ids[0] to Ids[3].
	/// </summary>
	public void initLayer()
	{
		GameObject tableview = GameObject.Find("ui_pay");


		for(int i = 1;i <= 4;i++)
		{
			Transform parent = tableview.transform.FindChild("Anchor_center/PayItem" +i);
			Transform parent1 = parent.FindChild("Sprite_bg/Label_name");
			Transform parent2 = parent.FindChild("Sprite_discount");
			Transform parent3 = parent2.FindChild("Label_discount");

			LuaTable tb =  getDataById(Ids[i-1]);
			int dropId = Util.Int(tb["drop"]);
			DataDrops drops = new DataDrops(dropId);

			// The name label shows the first drop item's count.
			parent1.GetComponent<UILabel>().text = "钻石x"+drops.Items[0].Number;

			string appName = AppConst.AppName;
			if(appName == "happyrun")
			{
				Transform parent4 = parent.FindChild("Button" + i.ToString() + "/Sprite/Label_price");
				parent4.GetComponent<UILabel>().text = tb["price"].ToString()+"元";
			}
			else if(appName == "doulong")
			{
				Transform parent4 = parent.FindChild("Button" + i.ToString() + "/Label_price");
				parent4.GetComponent<UILabel>().text = "￥"+tb["price"].ToString()+".00";
			}

			//优惠
			if(Util.Int(tb["discount"]) == -1)
			{
				// A discount value of -1 hides the discount badge.
				parent2.gameObject.SetActive(false);
			}
			else
			{
				// With a discount, happyrun shows the value with a percent sign. doulong instead
				// lists price times 10 as the amount and shows the real drop count next to a cross
				// sprite. Example: with price 6 and a drop of 66, the name reads 60 and
				// Label_realcount reads 66.
				if(appName == "happyrun")
				{
					parent3.GetComponent<UILabel>().text = tb["discount"].ToString()+"%";
				}
				else if(appName == "doulong")
				{
					parent3.GetComponent<UILabel>().text = "优惠" ;
					parent1.GetComponent<UILabel>().text = "钻石x"+(Util.Int(tb["price"])*10);


					Transform Sprite_bg_Sprite_crosse = parent.FindChild("Sprite_bg/Sprite_crosse"); 
					Transform Sprite_bg_Label_realcount = parent.FindChild("Sprite_bg/Label_realcount");

					Sprite_bg_Sprite_crosse.gameObject.SetActive(true);
					Sprite_bg_Label_realcount.gameObject.SetActive(true);

					Sprite_bg_Label_realcount.GetComponent<UILabel>().text = drops.Items[0].Number.ToString();
					
				}
			}
		}
	}

	/// <summary>
	/// Recharge rows are counted from 1. From getValueByIndex, position 3 is read as the appear
	/// flag and position 7 as the channel string, and the config channel is fetched again for every
	/// row.
	/// </summary>
	List<int> initDataIds()
	{
		List<int>tableIds =new List<int>();

		int count = Util.Int((LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValuesCount"))[0].ToString());
		for(int i = 1; i <= count; i ++)
		{
			object[] objs = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueByIndex",new object[]{Util.Int(i.ToString())});

			int appear = Util.Int(objs[3].ToString());
			string channel = objs[7].ToString();
			string configChannel = LuaManager.callFunction("config/config","getConfigData",new object[]{"channel"})[0].ToString();
			if(appear == 1 && channel == configChannel)
			{
				tableIds.Add(int.Parse(i.ToString()));
			}
		}

		return tableIds;
	}
	
	/// <summary>
	/// Takes a 1-based recharge index as stored in Ids, not a payment id.
	/// </summary>
	LuaTable getDataById(int id) {
		
		object[] obj = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueTableByIndex", new object[] { id });
		
		LuaTable tb = (LuaTable)obj[0];
		
		return tb;
	}
}
