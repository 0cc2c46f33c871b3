/*
 * Shows the shop's item list in a TableView and sells each row for coins, diamonds or a platform
 * payment, depending on the row's Type field. Start reads the visible store ids from the Lua store
 * table into Ids, then wires onTableViewClick and UpdateCellDelegate into the table before
 * reloading it. Ids must therefore be filled before any cell is drawn or clicked. Coin and diamond
 * purchases change Lua-side player data directly and redraw one cell. A paid row stores its index
 * in payCellIndex, and callback finishes that purchase: it grants the drop, raises m_shopBuyCoin
 * and rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using UnityEngine;

public class UIBuy : UIBase
{
	/// <summary>
	/// Store ids in display order; a table cell index is a position in this list, so it must stay
	/// in step with the count passed to setCellNumber.
	/// </summary>
	public List<int> Ids;
	public TableView script;

	/// <summary>
	/// Row whose payment is in flight; set just before Purchase and read back when callback fires,
	/// so only the most recently started payment is tracked.
	/// </summary>
	protected int payCellIndex = 0;
	public UIBuy()
		: base()
	{
	}
	/// <summary>
	/// Ids is built and assigned before Reload because Reload draws cells through
	/// UpdateCellDelegate, which indexes Ids.
	/// </summary>
	void Start()
	{
		isShow();
		CheckUIButton();

		Ids = initDataIds();
		GameObject obj = GameObject.Find("list_buy");
		script = obj.GetComponent<TableView>();
		script.setCellNumber(Ids.Count);
		script.OnTouch = onTableViewClick;
		script.UpdateCell = UpdateCellDelegate;
		script.Reload();
	}

	/// <summary>
	/// When Data is present, its first element is a bool that turns the center anchor's Animator on
	/// or off; with no Data the animator stays enabled.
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
	/// Hides the gift button when the Lua config lacks the bGiftUI key; the button sits at a
	/// different child path for each AppName.
	/// </summary>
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
	/// buttonName is never read, so any button in a cell counts as a buy tap. Type 2 pays with
	/// m_Coin, Type 1 with m_Diamond, and Type 3 goes to the payment service; in the two local
	/// cases the cost is the row's mom field.
	/// </summary>
	public void onTableViewClick(int cellIndex,string buttonName)
	{
		LuaTable tb =  getDataById(Ids[cellIndex]);
		LuaTable infoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
		int coin = Util.Int(infoTable["m_Coin"]);
		int diamond= Util.Int(infoTable["m_Diamond"]);

		if(Util.Int(tb["Type"]) == 2)
		{
			if(coin < Util.Int(tb["mom"]) )
			{
				// On a coin shortfall a notice screen is pushed, and its callback closes this
				// screen through closeUI.
				UINoticeCoin noticeCoin = (UINoticeCoin)UIController.pushUI("homepage/ui_noticecoin");
				noticeCoin.setCallBack(closeUI);
			}
			else 
			{
					//调用购买接口
						int getItemId = Util.Int(tb["itemid"]);
						int getItemNum = Util.Int(tb["num"]);
						// Grants num of itemid, then deducts mom coins and adds 1 to the daily
						// m_itemBuyCount value; each step is its own Lua call.
						LuaManager.callFunction("localdata/localitemlist","LocalItemList.ItemChange", new object[]{getItemId,getItemNum});
						LuaManager.callFunction("localdata/localplayerinfo","LocalPlayerInfo.ChangeCoin", new object[]{-Util.Int(tb["mom"])});
						LuaManager.callFunction("localdata/localdailytask","LocalDailyTask.setValue", new object[]{"m_itemBuyCount",1});

						UITiplayer.Show("购买成功");
						
						PluginUmeng.Event("SDbugNum",tb["name"].ToString());
			}

		}

		else if(Util.Int(tb["Type"]) == 1)
		{
			if(diamond < Util.Int(tb["mom"]))
			{
				// What happens after the message is closed is decided in messageboxCallback.
				UIMessagebox.Show("钻石不足,请充值",string.Empty,string.Empty);
				UIMessagebox.setCallBack(messageboxCallback);

			}
			else 
			{
				int getItemId = Util.Int(tb["itemid"]);

				if(getItemId == 70023)  //体力
				{
					// This item is refused when m_Power has already reached PowerUp, and the early
					// return means no diamonds are spent and the cell is not redrawn.
					LuaTable table =  LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
					int power = Util.Int(table["m_Power"].ToString());
					int powerUp = Util.Int(table["PowerUp"].ToString());
					if(power >= powerUp)
					{
						UITiplayer.Show("体力已经达到上限了.");
						return;
					}
				}
				int getItemNum = Util.Int(tb["num"]);
				LuaManager.callFunction("localdata/localitemlist","LocalItemList.ItemChange", new object[]{getItemId,getItemNum});
				LuaManager.callFunction("localdata/localplayerinfo","LocalPlayerInfo.ChangeDiamond",new object[]{-Util.Int(tb["mom"])});
				LuaManager.callFunction("localdata/localdailytask","LocalDailyTask.setValue", new object[]{"m_itemBuyCount",1});

				UITiplayer.Show("购买成功");
				
				PluginUmeng.Event("SDbugNum",tb["name"].ToString());
				PluginUmeng.Buy(tb["name"].ToString(),1);
			}
		}

		else if(Util.Int(tb["Type"]) == 3)
		{
			//支付服务
			payCellIndex = cellIndex;
			// Returns without redrawing because the result arrives later in callback, which
			// reloads the whole list.
			IAPPayment.getInstance().Purchase(Util.Int(tb["payid"].ToString()), 1, callback);
			return;
		}

		// Redraws only the tapped row so its owned-count label shows the new amount; this also
		// runs after a coin or diamond shortfall, where nothing changed.
		script.UpdateCellAtIndex(cellIndex);
	}

	/// <summary>
	/// On Success, takes the row saved in payCellIndex, maps its payid to a recharge index through
	/// Payment.getPayIndex, and grants only the first item of that recharge row's drop. Every other
	/// result only shows a message, and NoNotice only prints.
	/// </summary>
	private void callback(IAPPayment.PayRes state, Dictionary<string, string> info)
	{
		switch (state)
		{
			case IAPPayment.PayRes.Success:

			// payCellIndex is a position in Ids, so this relies on Ids still being the list that
			// was shown when Purchase started.
			LuaTable tb =  getDataById(Ids[payCellIndex]);
			int payId = Util.Int(tb["payid"]);
			int payIndex = Util.Int(LuaManager.callFunction("config/payment","Payment.getPayIndex", new object[]{payId})[0]);
			int dropId = Util.Int(LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex",new object[]{payIndex,"drop"})[0].ToString());
			DataDrops drops = new DataDrops(dropId);
			int itemId = drops.getItemAtIndex(0).Id;
			int number = drops.getItemAtIndex(0).Number;
			
			string price = LuaManager.callFunction("xlsdata/ld_recharge","LuaData_recharge.getValueFieldByIndex",new object[]{payIndex,"price"})[0].ToString();

			LuaManager.callFunction("localdata/localitemlist","LocalItemList.ItemChange", new object[]{itemId,number});
			LuaManager.callFunction("localdata/localdailytask","LocalDailyTask.setValue", new object[]{"m_itemBuyCount",1});

			UITiplayer.Show("购买成功");

			PluginUmeng.Pay(Util.Float(price),tb["name"].ToString(),1);

			PluginUmeng.Event("SDbugNum",tb["name"].ToString());

			LuaTable infoTable1 = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
			// Counts successful paid purchases. initDataIds reads this in-memory value to hide
			// exhausted paid rows, and Save then persists it.
			infoTable1["m_shopBuyCoin"] = Util.Int(infoTable1["m_shopBuyCoin"].ToString())+ 1;
			LuaManager.callFunction("localdata/localplayerinfo","LocalPlayerInfo.Save", new object[]{});

			// The whole list is rebuilt because the paid row may now be filtered out, which
			// changes the cell count and every later index.
			Ids =initDataIds();
			script.setCellNumber(Ids.Count);
			script.Reload();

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
	/// Button 0 closes this screen and opens the pay screen, returning false; any other button
	/// returns true. The result goes back to UIMessagebox.
	/// </summary>
	public bool messageboxCallback(int buttonIndex)
	{
		if (buttonIndex == 0)
		{
				UIController.popUI();
				UIController.runUI("shop/ui_pay",new object[] {});
				return false;
		}

		return true;
	}

	/// <summary>
	/// Used as the coin notice callback: it pops the top screen for any button and always returns
	/// false.
	/// </summary>
	public bool closeUI(int buttonIndex)	
	{
		UIController.popUI();
		return false;

	}
	
	/// <summary>
	/// Dispatches on the GameObject name; names not listed are ignored.
	/// </summary>
	public override void onButtonClick(GameObject button)
	{
		if(button.name == "Button_pay")
		{
			UIController.runUI("shop/ui_pay",new object[] { false });
		}
		else if(button.name == "Button_libao")
		{
			UIController.runUI("shop/ui_libaomenu",new object[] { false });
		}

		else if(button.name == "Button_close")
		{
			UIController.popUI();
		}
	}


	/// <summary>
	/// Fills one cell from the store row at Ids[index]: "name x num", the explain text, the
	/// player's current count of itemid from LocalItemList, and mom as the price. The price icons
	/// and label are looked up at different child paths for each AppName.
	/// </summary>
	public void UpdateCellDelegate(int index)
	{
		GameObject tableview = GameObject.Find("ui_buy/Anchor_center");

		Transform trans = script.getCellAtIndex(index);
		
		Transform Sprite_bg = trans.FindChild("Sprite_bg");
		
		Transform Sprite_bg2 = Sprite_bg.FindChild("Sprite_bg2");
		Transform Sprite_text = Sprite_bg2.FindChild("Sprite_text");
		
		//==============Sprite
		Transform Sprite = Sprite_bg.FindChild("Sprite/cardhead");
		//==============Sprite_num
		Transform Sprite_num = Sprite_bg.FindChild("Sprite/Sprite_num");
		//==============Label_num
		Transform Label_num = Sprite_bg.FindChild("Sprite/Sprite_num/Label_num");
		//==============Label_desc1
		Transform Label_desc1= Sprite_bg.FindChild("Label_desc1");
		//==============Label_desc2
		Transform Label_desc2 = Sprite_bg.FindChild("Label_desc2");
		//==============Button
		Transform Button = Sprite_bg.FindChild("Button");

		Transform Sprite_icon1 = null;
		Transform Sprite_icon2 = null;
		Transform Label_need = null;

		string appName = AppConst.AppName;

		if(appName == "happyrun")
		{
			//==============Button/Sprite_icon1
			Sprite_icon1 = Sprite_bg.FindChild("Button/Sprite/Sprite_icon1");
			//==============Button/Sprite_icon2
			Sprite_icon2 = Sprite_bg.FindChild("Button/Sprite/Sprite_icon2");
			//==============Button/Label_need
			Label_need = Sprite_bg.FindChild("Button/Sprite/Label_need");
		}
		else if(appName == "doulong")
		{
			//==============Button/Sprite_icon1
			Sprite_icon1 = Sprite_bg.FindChild("Button/Sprite_icon");
			//==============Button/Sprite_icon2
			Sprite_icon2 = Sprite_bg.FindChild("Button/Label_icon");
			//==============Button/Label_need
			Label_need = Sprite_bg.FindChild("Button/Label_count");

		}


		
		LuaTable tb = getDataById(Ids[index]);
		
		int itemId = Util.Int(tb["itemid"]);
		int itemCount = Util.Int(LuaManager.callFunction("localdata/localitemlist","LocalItemList.getItemNum",new object[]{itemId})[0]);
		
		Label_desc1.GetComponent<UILabel>().text= tb["name"].ToString() + "x" +tb["num"].ToString();
		Label_desc2.GetComponent<UILabel>().text= tb["explain"].ToString();
		Label_num.GetComponent<UILabel>().text = itemCount.ToString();
		Label_need.GetComponent<UILabel>().text= tb["mom"].ToString();
		
		// Some item ids hide the owned-count badge. For 70018 the cell also shows Sprite_bg2, and
		// when m_rate is not 1 it hides the buy button and shows Sprite_text instead.
		switch(Util.Int(tb["itemid"]))
		{
		case 70000:
			Sprite_num.gameObject.SetActive(false);
			break;
		case 70018:
			Sprite_num.gameObject.SetActive(false);
			Sprite_bg2.gameObject.SetActive(true);
			LuaTable infoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
			int bXuyuan = Util.Int(infoTable["m_rate"]);
			if(bXuyuan != 1)
			{
				Button.gameObject.SetActive(false);
				Sprite_text.gameObject.SetActive(true);
			}
			else
			{
				Sprite_text.gameObject.SetActive(false);
			}
			break;
		case 70023:
			Sprite_num.gameObject.SetActive(false);
			break;
		}
		
		
		// Type picks the price icon: 1 shows common_diamond and 2 shows common_coin. The doulong
		// layout also hides its Label_icon in both cases.
		if(Util.Int(tb["Type"]) == 1)
		{

			if(appName == "happyrun")
			{
			}
			else if(appName == "doulong")
			{
				Sprite_icon2.gameObject.SetActive(false);
			}
			
			Sprite_icon1.gameObject.SetActive(true);
			UISprite sprite = Sprite_icon1.GetComponent<UISprite>();
			sprite.spriteName = "common_diamond";
		}
		else if(Util.Int(tb["Type"]) == 2)
		{
			if(appName == "happyrun")
			{
			}
			else if(appName == "doulong")
			{
				Sprite_icon2.gameObject.SetActive(false);
			}
			Sprite_icon1.gameObject.SetActive(true);
			UISprite sprite = Sprite_icon1.GetComponent<UISprite>();
			sprite.spriteName = "common_coin";
		}
		else if(Util.Int(tb["Type"]) == 3)
		{
			//获取充值表数据
			Sprite_icon1.gameObject.SetActive(false);


			if(appName == "happyrun")
			{
			}
			else if(appName == "doulong")
			{
				Sprite_icon2.gameObject.SetActive(true);
			}

			// For paid rows, price and amount come from the recharge table instead of the store
			// row. The label shows the recharge price with a 元 suffix, and the title uses the
			// first drop item's number in place of num.
			int payId = Util.Int(tb["payid"]) ;
			int payIndex = Util.Int(LuaManager.callFunction("config/payment","Payment.getPayIndex", new object[]{payId})[0]);

			string price = LuaManager.callFunction("xlsdata/ld_recharge","LuaData_recharge.getValueFieldByIndex",new object[]{payIndex,"price"})[0].ToString();
			Label_need.GetComponent<UILabel>().text= price + "元";
			
			int dropId = Util.Int(LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex",new object[]{payIndex,"drop"})[0].ToString());
			DataDrops drops = new DataDrops(dropId);
			int number = drops.getItemAtIndex(0).Number;
			Label_desc1.GetComponent<UILabel>().text= tb["name"].ToString() + "x" +number.ToString();
		}

		// Runs after every Type branch and sets the head picture from itemid.
		CardHead.setHead(Sprite.gameObject, Util.Int(tb["itemid"]), false);
	}
	
	/// <summary>
	/// Walks every id from LuaData_store.getIds in the order returned and keeps all non-paid rows.
	/// A Type 3 row is kept only while m_shopBuyCoin is below its payment's times field. Example:
	/// with times 1, the row shows while m_shopBuyCoin is 0 and disappears once the first
	/// successful paid buy raises it to 1.
	/// </summary>
	List<int> initDataIds()
	{
		List<int>tableIds =new List<int>();
		object[] items = LuaManager.callFunction("xlsdata/ld_store", "LuaData_store.getIds");

		LuaTable infoTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");

		int m_shopBuyCoin = Util.Int(infoTable["m_shopBuyCoin"].ToString());
		foreach (object id in items)
		{
			LuaTable tb1 =  getDataById(Util.Int(id));
			int Type =Util.Int( tb1["Type"].ToString());

			if(Type == 3 )
			{
				 int payId = Util.Int(tb1["payid"].ToString());

				int times = Util.Int(LuaManager.callFunction("config/payment", "Payment.getPayFieldByPayId",new object[]{payId,"times"})[0]);
				if(m_shopBuyCoin >= times)
				{
					continue;
				}
			}
			tableIds.Add(int.Parse(id.ToString()));
		}
		return tableIds;
	}
	
	/// <summary>
	/// Takes a store id, not a list position, and returns the first value of
	/// LuaData_store.getValueTable cast to a LuaTable.
	/// </summary>
	LuaTable getDataById(int id) {
		
		object[] obj = LuaManager.callFunction("xlsdata/ld_store", "LuaData_store.getValueTable", new object[] { id });
		
		LuaTable tb = (LuaTable)obj[0];
		
		return tb;
	}
}
