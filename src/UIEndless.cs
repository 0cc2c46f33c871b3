/*
 * Drives the endless-mode screen: a TableView of supply items bought with coins or diamonds, a
 * fight button that spends one power and starts a random endless stage, and a high-score button.
 * Item ids and rows come from the ld_supple Lua data. Balances, item counts and the user id live
 * in the LocalPlayerInfo and LocalItemList Lua tables, which purchases and network steps read and
 * update through LuaManager. The high-score path chains connectNetwork, connectCallback, SendData
 * and NetworkCallback. A player with no user id is registered first; on success SendData runs
 * again to request the rank list, which is handed to endlessmode/ui_highscore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;

/////////////////////////////////////////////////////
//
//	无尽模式截面
//
/////////////////////////////////////////////////////
public class UIEndless : UIBase{
    //当前章节所有补给的Id
    public List<int> Ids;
    //Tableview的脚本
    public TableView script;

	// Use this for initialization
	void Start () {
		// Ids has to be filled before the TableView is set up. The cell count comes from
		// Ids.Count, and both the click and refresh callbacks index into it by cell index, so cell
		// i always shows Ids[i].
		Ids = initDataIds();

         GameObject itemList = GameObject.Find("list_item");
        script = itemList.GetComponent<TableView>();

        script.setCellNumber(Ids.Count);
        script.OnTouch = onTableViewClick;              //Cell点击回调
        script.UpdateCell = UpdateCellDelegate;         //Cell刷新回调

        script.Reload();
	}

    public void onTableViewClick(int cellIndex,string buttonName)
    {
        // The clicked cell's row and both balances are read up front. Type picks which balance
        // pays: 2 for coins, 1 for diamonds. The mom field is the price in that currency. After
        // either branch, and for any other Type, the cell is refreshed so its owned count is
        // redrawn.
        LuaTable dataTable = getDataById(Ids[cellIndex]);

        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int coin = Util.Int(localInfo["m_Coin"]);
        int diamond = Util.Int(localInfo["m_Diamond"]);

        //金币购买
        if (Util.Int(dataTable["Type"]) == 2)
        {
            // With 100 coins and a mom of 150 the notice panel opens and nothing changes. With
            // exactly 150 the purchase goes through and leaves 0, since the check is strictly
            // less-than.
            if (coin < Util.Int(dataTable["mom"]))
            {
                // The panel's callback is gotoshop, which leaves the panel for the shop/ui_buy
                // screen.
                UINoticeCoin noticeCoinPanel = (UINoticeCoin)UIController.pushUI("homepage/ui_noticecoin");   
                noticeCoinPanel.setCallBack(gotoshop); 
            }
            else
            {
                //欧耶，够钱了
                //add item
                //扣钱
                //扣数据上限
                //弹框成功
                int itemId = Util.Int(dataTable["itemid"]);
                int num = Util.Int(dataTable["num"]);
                // A purchase adds num units of itemid and deducts the price. It also adds 1 to the
                // daily task's m_itemBuyCount, reports success and logs the item name to
                // analytics.
                LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange",itemId,num);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -Util.Int(dataTable["mom"]));
                LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_itemBuyCount", 1);
                UITiplayer.Show("购买成功");
                PluginUmeng.Event("WJbujiNum", dataTable["name"].ToString());
            }
        }
        //钻石购买
        if (Util.Int(dataTable["Type"]) == 1)
        {
            if (diamond < Util.Int(dataTable["mom"])) 
            {
                //弹框失败
                //跳转购买界面
                UIMessagebox.Show("钻石不足,请充值",string.Empty,string.Empty);
                // messageboxCallback1 handles the box's buttons; only the first one leads to the
                // pay screen.
                UIMessagebox.setCallBack(messageboxCallback1);
            }
            else
            {
                int itemId = Util.Int(dataTable["itemid"]);
                int num = Util.Int(dataTable["num"]);
                LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", itemId, num);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -Util.Int(dataTable["mom"]));
                LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_itemBuyCount", 1);
                UITiplayer.Show("购买成功");
                PluginUmeng.Event("WJbujiNum", dataTable["name"].ToString());
                // Diamond purchases also log a Buy event with quantity 1, which coin purchases do
                // not.
                PluginUmeng.Buy(dataTable["name"].ToString(), 1);
            }
        }


        //刷新当前cell
        script.UpdateCellAtIndex(cellIndex);
    }

    //去购买
    public bool messageboxCallback1(int buttonIndex)
    {
        // Button 0 closes the box, switches to the shop/ui_pay screen and returns false. Any other
        // button returns true without navigating.
        if (buttonIndex == 0)
        {
            //退出messagebox
            UIController.popUI();
            //进入购买界面
            UIController.runUI("shop/ui_pay");
            return false;
        }
        else
        {
            return true;
        }
    }

    //去购买
    public bool gotoshop(int buttonIndex)
    {
        //退出messagebox
        UIController.popUI();
        //进入购买界面
        UIController.pushUI("shop/ui_buy");
        // buttonIndex is never checked, so every button pops the notice and pushes shop/ui_buy on
        // top of this screen before returning false.
        return false;
    }

    public override void onButtonClick(GameObject button)
    {

        // Button names come from the clicked GameObject; unknown names fall through with no
        // effect.
        if (button.name == "Button_fight")
        {
            //刷新体力
            LuaTable data = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int powerNum = Util.Int(data["m_Power"]);
            // Zero or negative power blocks the run, and messageboxCallback2 offers the shop.
            if (powerNum <= 0)
            {
                //体力不足
                UIMessagebox.Show("体力不足，请去商城购买体力",string.Empty,string.Empty);
                UIMessagebox.setCallBack(messageboxCallback2);
            }
            else
            {
                // The daily-task counter and the one-point power cost are applied first. StageId
                // is then assigned from DataStage.RandomEndlessId before replaceScene is called.
                LuaManager.callFunction("localdata/localdailytask", "LocalDailyTask.setValue", "m_endlessCount", 1);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangePower", -1, false);
                //跳转到战斗场景
                //随机出一个id
                GameAttribute.StageId = DataStage.RandomEndlessId();
                SceneController.replaceScene(ENUM_SCENE_TYPE.GAME);
                //打点
                PluginUmeng.Event("WJopenNum");
                PluginUmeng.Event("GKClickLayerNum", "无尽战斗界面");
            }
        }
        else if (button.name == "Button_highscore")
        {
            // This starts the asynchronous chain that ends in NetworkCallback. The analytics event
            // is logged right away, whether or not the connection succeeds.
            connectNetwork();
            PluginUmeng.Event("GKClickLayerNum", "无尽最高积分排行榜界面");
        }
        else if (button.name == "Button_close")
        {
            UIController.popUI();
        }
    }

    private void connectNetwork()
    {
        NetworkManager nMgr = NetworkManager.getInstance();
        nMgr.ConnectNetwork(connectCallback);
    }

    //网络连接成功回调
    private void connectCallback(int ret)
    {
        // A result of 1 continues to SendData. -1 and -2 each show a one-button message box. Any
        // other code is ignored.
        if (ret == 1)
        {
            //网络连接成功
            print("网络连接成功！");
            SendData();
        }
        else if (ret == -1)
        {
            UIMessagebox.Show("网络连接超时！", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);
            print("网络连接超时！");
        }
        else if (ret == -2)
        {
            UIMessagebox.Show("网络连接失败！", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);
            print("网络连接失败！");
        }
    }

    private void SendData()
    {
        LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int id = Util.Int(localInfo["m_userId"]);

        string protoName = string.Empty;
        byte[] data = null;
        // A user id of 0 or less means no account yet, so Register is sent with the local name.
        // Otherwise RankList carries the id and the local best score. The proto name chosen here
        // also gives the proto id looked up below.
        if (id <= 0)
        {
            string name = localInfo["m_name"].ToString();
            protoName = "Register";
            data = LuaManager.getLuaSendData(protoName,name);
        }
        else
        {
            protoName = "RankList";
            int score = Util.Int(localInfo["m_MaxScore"]);
            data = LuaManager.getLuaSendData(protoName, id,score);
        }


        int protoId = LuaManager.getProtoId(protoName);

        NetworkManager nMgr = NetworkManager.getInstance();
        // NetworkCallback receives the reply and maps the proto number back to its name to tell
        // the two requests apart.
        nMgr.SendMessage(protoId, data, NetworkCallback);
    }

    //网络请求回调
    public void NetworkCallback(int protoNum, byte[] data)
    {
        string protoName = LuaManager.getProtoName(protoNum);

        LuaTable resultTable = LuaManager.getLuaReceiveData(protoName, data);
        LuaTable extraTable = (LuaTable)resultTable["res"];
        // Every reply is expected to carry a res table with a succeed flag; it is read before the
        // switch for both request types.
        bool succeed = Util.Bool(extraTable["succeed"]);

        switch (protoName)
        {
            case "Register":
                if (succeed)
                {
                    int new_id = Util.Int(resultTable["userid"]);
                    LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                    // The new id is stored and saved before SendData runs again, so that second
                    // call takes the RankList branch when the server returns a positive id.
                    localInfo["m_userId"] = new_id;
                    LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                    //存储数据成功,再次进行请求
                    SendData();
                }
                else
                {
                    //网络连接失败危险！！
                    //关闭连接
                    NetworkManager nMgr = NetworkManager.getInstance();
                    // A failed registration closes the connection and ends the chain with a
                    // message.
                    nMgr.CloseNetwork();
                    UIMessagebox.Show("角色名创建失败.",string.Empty,string.Empty);
                }
                break;
            case "RankList":
                //网络连接成功了
                //关闭网络连接
                NetworkManager.getInstance().CloseNetwork();

                // The connection has already been closed by this point, so it is released on
                // success and failure alike. On success the whole reply table goes to the
                // high-score screen, which reads it as its first data item.
                if (succeed)
                {
                    //跳转排行榜界面
                    UIController.pushUI("endlessmode/ui_highscore", resultTable);
                }
                else
                {
                    UIMessagebox.Show("排行榜获取失败.", string.Empty, string.Empty);
                }
                break;
            default:
                break;
        }
    }

    public bool messageboxCallback2(int buttonIndex)
    {

        // Button 0 switches to shop/ui_buy without popping the box first; any other button returns
        // true.
        if (buttonIndex == 0)
        {
            //进入购买界面
            UIController.runUI("shop/ui_buy");
            return false;
        }
        else
        {
            return true;
        }
    }



    //cell刷新
    public void UpdateCellDelegate(int index)
    {
        Transform cell = script.getCellAtIndex(index);

        Transform bg = cell.FindChild("Sprite_bg");

        Transform icon = bg.FindChild("Sprite/cardhead");
        Transform Sprite_num = bg.FindChild("Sprite/Sprite_num");
        Transform ownedCountLabel = bg.FindChild("Sprite/Sprite_num/Label_num");
        Transform name = bg.FindChild("text1");
        Transform desc = bg.FindChild("text2");

        Transform priceIcon = null;
        Transform priceLabel = null;


        string AppName = AppConst.AppName;

        // The price icon and label sit at different paths in the two app layouts: nested under
        // Button/Sprite for happyrun, directly under Button for doulong.
        if (AppName.Equals("happyrun"))
        {
            priceIcon = bg.FindChild("Button/Sprite/Sprite_icon");
            priceLabel = bg.FindChild("Button/Sprite/Label_count");
        }
        else if (AppName.Equals("doulong"))
        {
            priceIcon = bg.FindChild("Button/Sprite_icon");
            priceLabel = bg.FindChild("Button/Label_count");
        }

        LuaTable dataTable = getDataById(Ids[index]);

        int item_id = Util.Int(dataTable["itemid"]);
        // The owned count is the first value LocalItemList.getItemNum returns. It is what this
        // refresh shows after a purchase.
        int cur_num = Util.Int(LuaManager.callFunction("localdata/localitemlist", "LocalItemList.getItemNum", item_id)[0]);


        ownedCountLabel.GetComponent<UILabel>().text = cur_num.ToString();
        // The title joins name, an x and num with no spaces, so a row named Shield with num 3
        // reads Shieldx3.
        name.GetComponent<UILabel>().text = dataTable["name"].ToString() + "x" + dataTable["num"].ToString();
        desc.GetComponent<UILabel>().text = dataTable["explain"].ToString();
        priceLabel.GetComponent<UILabel>().text = dataTable["mom"].ToString();



        // Type 1 shows the diamond icon and Type 2 the coin icon, matching the currency
        // onTableViewClick charges. Other types keep whatever sprite the icon already had.
        if (Util.Int(dataTable["Type"]) == 1)
        {
             //钻石购买
            UISprite priceIconSprite = priceIcon.GetComponent<UISprite>();
            priceIconSprite.spriteName = "common_diamond";   
        }
        else if (Util.Int(dataTable["Type"]) == 2)
        {
            //金币购买
            UISprite priceIconSprite = priceIcon.GetComponent<UISprite>();
            priceIconSprite.spriteName = "common_coin";
        }

        // The item id also picks the card head image.
        CardHead.setHead(icon.gameObject, Util.Int(dataTable["itemid"]), false);
    }
    /// <summary>
    /// 获取item列表
    /// </summary>
    private List<int> initDataIds()
    {
        List<int> tempList = new List<int>();

        // Each value returned by getIds is turned to text and parsed. A value that is not integer
        // text throws FormatException. The list keeps the order of the Lua result.
        object[] result = LuaManager.callFunction("xlsdata/ld_supple", "LuaData_supple.getIds");
        foreach (var key in result)
        {
            tempList.Add(int.Parse(key.ToString()));
        }
        return tempList;
    }

    private LuaTable getDataById(int id)
    {
        object[] results = LuaManager.callFunction("xlsdata/ld_supple", "LuaData_supple.getValueTable", id);
        // Only the first return value is used, cast to LuaTable. Callers read its fields by name:
        // Type, mom, itemid, num, name and explain.
        return (LuaTable)results[0];
    }
} 
