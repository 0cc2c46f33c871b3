/*
 * Shows a purchasable package in one of three layouts chosen by layerSign: 1 and 2 are bundles
 * bought through IAPPayment, and 3 is a role package bought with diamonds or coins. Start reads
 * layerSign from Data[0], switches to layout 2 when layout 1 is already bought, starts the star
 * effect and calls initLayer. initLayer loads the DataPackage and rebuilds the labels, prices and
 * visible nodes. A purchase goes through checkMoney for layout 3 or through the payment callback
 * otherwise; both close the screen and grant the package reward. Closing the screen may advance a
 * Lua-side guide step.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using SimpleFramework;

public class UISuperTeam : UIBase
{

    /// <summary>
    /// Package currently shown; it is replaced every time initLayer runs.
    /// </summary>
    public DataPackage data;
    /// <summary>
    /// Layout selector: 1 and 2 are the IAP bundles toggled by Button_all, and 3 is a role package
    /// whose id comes from Data[1].
    /// </summary>
    protected int layerSign;
    /// <summary>
    /// Star nodes collected by bgstarAnimation; filled only for the doulong app.
    /// </summary>
    protected Transform[] stars;
    // Use this for initialization
    void Start()
    {
        layerSign = Util.Int(Data[0]);
        LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        // callback sets m_chaorenzhandui to 1 or 2 after a successful purchase. A value of 1 here
        // means layout 1's package was bought, so layout 2 is shown instead.
        int isBuy = Util.Int(localPlayerInfo["m_chaorenzhandui"].ToString());
        if (layerSign == 1 && isBuy == 1)
        {
            layerSign = 2;
        }
        bgstarAnimation();
        initLayer();
    }

    void bgstarAnimation()
    {
        string appName = AppConst.AppName;
        if (appName == "happyrun")
        {
        }
        else if (appName == "doulong")
        {
            Transform node = transform.FindChild("Anchor_center/Node_star");
            int count = node.childCount;
            stars = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                stars[i] = node.FindChild("star" + i.ToString());
            }
            // starShow is invoked by name, so renaming it breaks this call; it first fires after
            // 0.5 s and then repeats every 0.1 s.
            InvokeRepeating("starShow", 0.5f, 0.1f);
        }
    }
    void starShow()
    {
        // Picks one star at random on each tick. stars is filled only in the doulong branch, which
        // is also the only place this method is scheduled.
        int index = GamePlugin.Random(0, stars.Length);
        Animator anim = stars[index].GetComponent<Animator>();
        anim.enabled = true;
        anim.Play("bg_star_idle");
        anim.Play("bg_star");
    }

    void initLayer()
    {
        // Layouts 1 and 2 use fixed package ids; layout 3 reads its id from Data[1], which must be
        // a boxed int.
        if (layerSign == 1)
        {
            data = new DataPackage(4);
        }
        else if (layerSign == 2)
        {
            data = new DataPackage(3);
        }
        else if (layerSign == 3)
        {
            int dataId = (int)Data[1];
            data = new DataPackage(dataId);
        }
        // Every call sends a PackageShow event, including re-runs from Button_all.
        PluginUmeng.Event("PackageShow", data.Id.ToString());
     
        Transform anchor_center = transform.FindChild("Anchor_center");
        Transform label = anchor_center.FindChild("Sprite/Label");

        Transform desc = anchor_center.FindChild("Sprite_desc/Label_desc");

        Transform role_10005 = anchor_center.FindChild("role_10005");


        Transform role_10003 = anchor_center.FindChild("role_10003");

        Transform spriteall = anchor_center.FindChild("Sprite_all");

        Transform priceValue = anchor_center.FindChild("Button_buy/Sprite_price");
        Transform priceLabel = priceValue.FindChild("value");

        Transform spritebg1 = anchor_center.FindChild("Sprite_bg1");
        Transform spritebg2 = anchor_center.FindChild("Sprite_bg2");
        Transform spritebg3 = anchor_center.FindChild("Sprite_bg3");
        Transform buy = anchor_center.FindChild("Button_buy");
        Transform all = anchor_center.FindChild("Button_all");
        Transform labelall = all.FindChild("Label");
        label.GetComponent<UILabel>().text = data.Name;
        string title = null;
        // With a Payid, Payment.getPayIndex maps it to a row index, and the recharge table's price
        // at that row is shown and used in the buy-button title. Without a Payid, the package's
        // own Price is shown and title stays null unless layout 3 sets it.
        if (data.Payid != -1)
        {

           int payIndex = Util.Int(LuaManager.callFunction("config/payment", "Payment.getPayIndex", data.Payid)[0]);
           string price = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex", payIndex, "price")[0].ToString();

            priceLabel.GetComponent<UILabel>().text = price;
            title = price + "元购买";
        }
        else
        {
            
            priceLabel.GetComponent<UILabel>().text = data.Price.ToString();
        }
        // Layout 1 shows the two role nodes and backgrounds 2 and 3; the Button_all label text
        // depends on AppConst.AppName.
        if (layerSign == 1)
        {
            role_10005.gameObject.SetActive(true);
            role_10003.gameObject.SetActive(true);
            spriteall.gameObject.SetActive(false);
            spritebg1.gameObject.SetActive(false);
            spritebg2.gameObject.SetActive(true);
            spritebg3.gameObject.SetActive(true);
            string appName = AppConst.AppName;
            if (appName == "happyrun")
            {
              labelall.GetComponent<UILabel>().text = "全部超人";
            }
            else if (appName == "doulong")
            {
              labelall.GetComponent<UILabel>().text = "斗龙全家桶";
            }
        }
        else if (layerSign == 2)
        {
            role_10005.gameObject.SetActive(false);
            role_10003.gameObject.SetActive(false);
            spriteall.gameObject.SetActive(true);
            spritebg1.gameObject.SetActive(true);
            spritebg2.gameObject.SetActive(false);
            spritebg3.gameObject.SetActive(false);

            string appName = AppConst.AppName;
            if (appName == "happyrun")
            {
                labelall.GetComponent<UILabel>().text = "超人小队";
            }
            else if (appName == "doulong")
            {
                labelall.GetComponent<UILabel>().text = "斗龙小队";
            }
            LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int isBuy = Util.Int(localPlayerInfo["m_chaorenzhandui"].ToString());
            // Once layout 1's package is bought (m_chaorenzhandui 1), layout 2 hides Button_all
            // and moves the buy button to the spot layout 3 uses, so switching back is no longer
            // offered.
            if (isBuy == 1)
            {
                buy.localPosition = new Vector3(0, -350f, 0);
                all.gameObject.SetActive(false);
                role_10005.gameObject.SetActive(false);
                role_10003.gameObject.SetActive(false);
                spriteall.gameObject.SetActive(true);
                spritebg1.gameObject.SetActive(true);
                spritebg2.gameObject.SetActive(false);
                spritebg3.gameObject.SetActive(false);
            }
        }
        else if (layerSign == 3)
        {
            role_10005.gameObject.SetActive(false);
            role_10003.gameObject.SetActive(false);

            // The role id equals the package id, and the role's ImageId picks the prefab under
            // Prefabs/rolers.
            DataRole role = new DataRole(data.Id);
            
            Object go = AssetsManager.Load("Prefabs/rolers/role_" + role.ImageId);
            GameObject role_21004 = (GameObject)Instantiate(go);
            Transform role_sign = anchor_center.FindChild("role_sign");
            // The new role copies the parent, scale and position of the role_sign node, so moving
            // that node in the scene moves the role.
            role_21004.transform.parent = role_sign.parent;
            role_21004.transform.localScale = role_sign.localScale;
            role_21004.transform.localPosition = role_sign.localPosition;
            // An effect prefab is parented to the role with a fixed local offset, rotation and a
            // scale of 1000 on each axis.
            go = AssetsManager.Load("Prefabs/effect/Character UI effects");
            GameObject effect = (GameObject)Instantiate(go);
            effect.transform.parent = role_21004.transform;
            effect.transform.localPosition = new Vector3(0, 0, 100);
            effect.transform.localEulerAngles = new Vector3(-90, -180, 0);
            effect.transform.localScale = new Vector3(1000, 1000, 1000);
            buy.localPosition = new Vector3(0, -350f, 0);
            all.gameObject.SetActive(false);
            Transform icon1 = priceValue.FindChild("icon1");
            Transform icon2 = priceValue.FindChild("icon2");
            icon1.gameObject.SetActive(false);
            icon2.gameObject.SetActive(true);

            UISprite sp = icon2.GetComponent<UISprite>();
            // ValueType 1 prices in diamonds and 2 in coins, the same codes checkMoney uses; any
            // other value leaves the icon sprite and title unchanged.
            if (data.ValueType == 1)
            {
                sp.spriteName = "common_diamond";
                title = "仅售" + data.Price.ToString() + "钻石";
            }
            else if (data.ValueType == 2)
            {
                sp.spriteName = "common_coin";
                title = "仅售" + data.Price.ToString() + "金币";
            }
            spritebg1.gameObject.SetActive(true);
            spritebg2.gameObject.SetActive(false);
            spritebg3.gameObject.SetActive(false);
        }

        desc.GetComponent<UILabel>().text = data.Description;
        Transform labelbuy = buy.FindChild("Label");

        labelbuy.GetComponent<UILabel>().text = title;
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "Button_buy")
        {
            PluginUmeng.Event("JSBugchaorenNum", data.Name);
            // Layout 3 spends in-game currency through checkMoney; layouts 1 and 2 go through
            // IAPPayment, and callback handles the result.
            if (layerSign == 3)
            {

                
                checkMoney();
            }
            else
            {
                IAPPayment.getInstance().Purchase(data.Payid,1, callback);
            }
        }
        else if (button.name == "Button_all")
        {
            // Button_all flips between the two bundle layouts and rebuilds the screen for the new
            // package.
            if (layerSign == 1)
            {
                layerSign = 2;
            }
            else if (layerSign == 2)
            {
                layerSign = 1;
            }
            initLayer();
        }
        else if (button.name == "Button_close")
        {
			object[] shoufeilibaoData =      LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.getGuideIndex");
			int currentGuide = Util.Int(shoufeilibaoData[0].ToString());
			LuaTable guide = (LuaTable)LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.getGuideTable")[0];
			// If the guide is at the step stored under "shoufeilibao", closing clears the do-next
			// flag and advances the guide index by one before the screen is popped.
			if(currentGuide == Util.Int(guide["shoufeilibao"].ToString()))
			{
				LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.setGuideDonext",0);
				LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.setGuideIndex",currentGuide + 1);
			}
            UIController.popUI();
        }
		
    }
	/// <summary>
	/// Registered with UIRoleReward after a successful IAP purchase; it sets the guide index to the
	/// step after "shoufeilibao" and starts that guide step.
	/// </summary>
	public  bool  roleCallback(int buttonIndex)
	{
		LuaTable guide = (LuaTable)LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.getGuideTable")[0];
		LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.setGuideIndex",Util.Int(guide["shoufeilibao"].ToString()) + 1);
		LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.GuideByIndex",Util.Int(guide["shoufeilibao"].ToString()) + 1);
		return true ;
	}
	
    /// <summary>
    /// Callback for the not-enough-coins notice: closes this screen and opens shop/ui_buy.
    /// </summary>
    public bool closeUI(int buttonIndex)
    {
        UIController.popUI();
        UIController.runUI("shop/ui_buy");
        return false;
    }

    public bool messageboxCallback(int buttonIndex)
    {
        // Button 0 closes this screen and opens the payment shop; any other button just returns
        // true.
        if (buttonIndex == 0)
        {
            UIController.popUI();
            UIController.runUI("shop/ui_pay");
            return false;
        }

        return true;
    }

    void checkMoney()
    {
        LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int coin = Util.Int(localPlayerInfo["m_Coin"]);
        int dm = Util.Int(localPlayerInfo["m_Diamond"]);
        // Compares the balance with Price in the currency given by ValueType; e.g. with 50
        // diamonds and a Price of 80, the message box appears and nothing is spent.
        if (data.ValueType == 1)
        {
            if (dm < data.Price)
            {
                UIMessagebox.Show("钻石不足,请充值", string.Empty, string.Empty);
                UIMessagebox.setCallBack(messageboxCallback);
            }
            else
            {
                // Package 10100 also sets m_shouchonglibao to "1" and saves player info before the
                // purchase is applied.
                if (data.Id == 10100)
                {
                    LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                    localInfo["m_shouchonglibao"] = "1";
                    LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                    
                }
                PluginUmeng.Event("JSBugchaorenSuccess", data.Id.ToString());
                // The screen is popped before the currency change and reward; passing the negative
                // Price to ChangeDiamond deducts it.
                UIController.popUI();
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -data.Price);
                UIRewardLayer.getReward(data.RewardId);
              
            }
        }
        else if (data.ValueType == 2)
        {
            if (coin < data.Price)
            {
                // pushUI's result is cast to UINoticeCoin, so the pushed screen must carry that
                // component or the cast throws.
                UINoticeCoin noticeUI = (UINoticeCoin)UIController.pushUI("homepage/ui_noticecoin");
                noticeUI.setCallBack(this.closeUI);
            }
            else
            {
                PluginUmeng.Event("JSBugchaorenSuccess", data.Id.ToString());
                UIController.popUI();
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -data.Price);
                UIRewardLayer.getReward(data.RewardId);
            }
        }
        
    }
    void callback(IAPPayment.PayRes state, Dictionary<string, string> info)
    {
        LuaTable localPlayerInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        switch (state)
        {
            case IAPPayment.PayRes.Success:
                {
                    // Records which bundle was bought (1 or 2) in m_chaorenzhandui and saves it at
                    // once; Start and initLayer read this value to skip or collapse layout 1.
                    if (layerSign == 1)
                    {
                        localPlayerInfo["m_chaorenzhandui"] = 1;
                    }
                    else if (layerSign == 2)
                    {
                        localPlayerInfo["m_chaorenzhandui"] = 2;
                        
                    }
                    LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                    PluginUmeng.Event("JSBugchaorenSuccess", data.Id.ToString());
                    PluginUmeng.Pay((double)data.Price, data.Name,1);
                    UIController.popUI();
                    UIRewardLayer.getReward(data.RewardId);
                    // The role reward callback is set to roleCallback right after the reward is
                    // granted, which moves the guide on.
                    UIRoleReward.setCallBack(roleCallback);
                }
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
            // NoNotice only logs and shows nothing to the player; any result not listed falls to
            // default and shows the failure tip.
            case IAPPayment.PayRes.NoNotice:
                print("IAPPayment PayRes NoNotice");
                break;
            default:
                UITiplayer.Show("付费失败");
                break;
        }
    }
}
