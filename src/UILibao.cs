/*
 * Shows one pack from the Lua package table: its name, explanation and price, plus the items of
 * its drop list. Drop 0 is shown either as a role model or in the large Item0 cell, and the
 * remaining drops go into a grid. Start reads the pack id from Data[0], collects every id whose
 * Type is 2 into the sorted Ids list, and loads that pack into data. Button_next moves through Ids
 * as a ring and rebuilds the panel through initLayer. A free pack pops the panel and grants its
 * drop at once, while a paid pack goes through IAPPayment, and callback grants the drop on
 * success. The buy and close buttons also advance the Lua guide when its index sits at the
 * "mianfeilibao" or "shoufeilibao" step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleFramework;
using SimpleFramework.Manager;
using LuaInterface;
using Assets.CsScript;

/// <summary>
/// 礼包界面
/// </summary>
public class UILibao : UIBase {
    //礼包数据
    public LuaTable data = null;
    //所有礼包的ids
    public List<int> Ids=null;
    /// <summary>
    /// Collected only for the "doulong" app in bgstarAnimation and read by starShow; it stays null
    /// for other apps.
    /// </summary>
    protected Transform[] stars;
    //礼包角色模型
    protected GameObject roleModel;

    public UILibao() {
        
    }

    // Use this for initialization
    void Start() {
        // Data[0] is read as the id of the pack to show first.
        int id = Util.Int(Data[0].ToString());

        // Ids must be filled before any click, since Button_next and updateLocaldata both search
        // it for the current id.
        Ids = getAllIds();
        data = getDataById(id);

        // Reports a PackageShow event with the pack id each time the panel starts.
        PluginUmeng.Event("PackageShow",data["id"].ToString()); //进入包id

        bgstarAnimation();
        initLayer();
    }

    /// <summary>
    /// The same star setup is used as in the reward panel: only "doulong" collects the Node_star
    /// children and repeats starShow every 0.1 s after 0.5 s.
    /// </summary>
    void bgstarAnimation() {
        string app = SimpleFramework.AppConst.AppName;
        switch(app) {
            case "happyrun":
                break;
            case "doulong":
                Transform starnode = this.transform.FindChild("Anchor_center/Node_star");
                int count = starnode.childCount;
                stars = new Transform[count];
                for(int i=0;i<count;i++) {
                    stars[i] = starnode.FindChild("star"+i.ToString());
                }
                InvokeRepeating("starShow", 0.5f, 0.1f);
                break;
        }
    }

    void starShow() {
        int index = GamePlugin.Random(0, stars.Length);
        Animator ani=stars[index].GetComponent<Animator>();
        ani.enabled=true;
        ani.Play("bg_star_idle");
        ani.Play("bg_star");
    }

    /// <summary>
    /// Builds the panel from whatever table data currently holds. It is called from Start and again
    /// after Button_next swaps data, so most parts set their visibility both ways instead of only
    /// hiding.
    /// </summary>
    void initLayer() {
        Transform center = this.transform.FindChild("Anchor_center");
        Transform title = center.FindChild("Sprite_title/Label_title");
        Transform desc = center.FindChild("Sprite_desc/Label_desc");
        Transform price = center.FindChild("Button_buy/Sprite_price/value");
        Transform button_buy = center.FindChild("Button_buy");
        Transform button_next = center.FindChild("Button_next");

        //如果不是连续显示礼包 则隐藏下一个按钮
        if(Util.Int(data["Type"].ToString()) != 2) {
            // A pack whose Type isn't 2 gets no Button_next, and the buy button moves to world x =
            // 0 while keeping its height.
            button_buy.position = new Vector3(0, button_buy.position.y, 0);
            button_next.gameObject.SetActive(false);
        }

        title.GetComponent<UILabel>().text = data["name"].ToString();
        // A payid above 0 takes the price from the recharge table: Payment.getPayIndex maps the
        // payid to a row index, and that row's price field is read. With a payid of 0 or less, the
        // pack's own price field is used.
        int payId = Util.Int(data["payid"]);
        int payIndex = 0;
        string strPrice = null;
        if(payId>0) {
            payIndex = Util.Int(LuaManager.callFunction("config/payment","Payment.getPayIndex",payId)[0]);
            strPrice = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex", payIndex, "price")[0].ToString();
        } else {
            strPrice = data["price"].ToString();
        }
        desc.GetComponent<UILabel>().text = data["explain"].ToString();
        price.GetComponent<UILabel>().text = (strPrice + "元");
        Transform buttonlabel = center.FindChild("Button_buy/Label");
        buttonlabel.GetComponent<UILabel>().text = (strPrice + "元购买");

        // A parsed price of 0 or less makes the pack free. The price sprite and close button hide,
        // the buy label is replaced with the free-claim text, and for "happyrun" the libao_button
        // under the buy button hides too.
        int lPrice = Util.Int(strPrice);

        if(lPrice <= 0) {
            Transform button_sprice = center.FindChild("Button_buy/Sprite_price");
            button_sprice.gameObject.SetActive(false);
            buttonlabel.GetComponent<UILabel>().text = "免费领取";

            string app = SimpleFramework.AppConst.AppName;
            switch(app) {
                case "happyrun":
                    Transform libao_button = center.FindChild("Button_buy/libao_button");
                    libao_button.gameObject.SetActive(false);
                    break;
                case "doulong":
                    break;
            }

            Transform close_button = center.FindChild("Button_close");
            close_button.gameObject.SetActive(false);

            desc.GetComponent<UILabel>().text = data["explain"].ToString();
        } else {
            // A paid pack reached by Button_next after a free one shows them again.
            center.FindChild("Button_buy/Sprite_price").gameObject.SetActive(true);
            center.FindChild("Button_close").gameObject.SetActive(true);
            if(SimpleFramework.AppConst.AppName == "happyrun") {
                center.FindChild("Button_buy/libao_button").gameObject.SetActive(true);
            }
        }

        Transform Grid = center.FindChild("Grid");
        UIGrid grid = Grid.GetComponent<UIGrid>();
        Transform item = grid.GetChild(0);
        // Builds the drop list from the pack's drop id; getItemCount gives how many drops it
        // holds.
        DataDrops dropinfo = new DataDrops(Util.Int(data["drop"]));
        // Grows the grid until it has itemCount-1 cells, since item 0 is shown separately; cells
        // left from a pack with more items are hidden below.
        for(int i = 1; i < dropinfo.getItemCount(); i++) {
            // The check stops growth once the grid has count-1 cells. With 4 drops and a single
            // template cell, passes 1 and 2 each add a clone and pass 3 adds none, which leaves 3
            // cells for drops 1 to 3.
            if(dropinfo.getItemCount()-1 > grid.GetChildList().Count) {
                // Each clone copies grid cell 0, keeps its name and scale, and is placed at local
                // y = 0. The grid never shrinks, so unused cells are hidden further down.
                GameObject clone = (GameObject)GameObject.Instantiate(item.gameObject);
                clone.name = item.name;
                grid.AddChild(clone.transform);
                clone.transform.localScale = item.localScale;
                clone.transform.localPosition = new Vector3(clone.transform.localPosition.x, 0,0);
            }
        }
        for(int i = 0; i < dropinfo.getItemCount(); i++) {
            DataDrop drop = dropinfo.getItemAtIndex(i);
            if(i == 0) {
                // Item0 at the center holds the first drop, unless that drop is a role.
                Transform item1 = center.FindChild("Item" + i.ToString());
                // The role model of the pack shown before Button_next is removed.
                if(roleModel != null) {
                    Destroy(roleModel);
                }
                // Ids from 10000 up to 19999 are treated as roles. The role's prefab is loaded by
                // its ImageId and placed at the role_10005 placeholder's spot under the same
                // parent. It gets a Character UI effects child at z 100, rotated and scaled by
                // 1000, and Item0 is hidden.
                if(drop.Id >= 10000 && drop.Id<20000) {
                    //礼包功能换人头 ，目前只是修改人物 不包括武器
                    Transform role = center.FindChild("role_10005");
                    DataRole dr = new DataRole(drop.Id);
                    UnityEngine.Object roles = AssetsManager.Load("Prefabs/rolers/role_" + dr.ImageId);
                    GameObject obj = (GameObject)GameObject.Instantiate(roles);
                    roleModel = obj;
                    obj.transform.parent = role.parent;
                    obj.transform.localScale = role.localScale;
                    obj.transform.localPosition = role.localPosition;

                    roles = AssetsManager.Load("Prefabs/effect/Character UI effects");
                    GameObject bg = (GameObject)GameObject.Instantiate(roles);
                    bg.transform.parent = obj.transform;
                    bg.transform.localPosition = new Vector3(0, 0, 100);
                    bg.transform.localEulerAngles = new Vector3(-90, -180, 0);
                    bg.transform.localScale = new Vector3(1000,1000,1000);

                    Transform sprite=center.FindChild("Sprite");
                    sprite.gameObject.SetActive(true);

                    item1.gameObject.SetActive(false);
                } else {
                    item1.gameObject.SetActive(true);
                    // Sprite is hidden for a plain item, so it doesn't stay visible after a role
                    // shown before Button_next.
                    center.FindChild("Sprite").gameObject.SetActive(false);
                    Transform iconPosition1 = item1.FindChild("cardhead");
                    Transform count1 = item1.FindChild("Label_count");
                    CardHead.setHead(iconPosition1.gameObject, drop.Id);
                    count1.GetComponent<UILabel>().text = "x" + drop.Number.ToString();
                    Transform text1 = item1.FindChild("Label_name");
                    text1.GetComponent<UILabel>().text=drop.Name;
                }
            } else {
                // Drop i goes into grid cell i-1 because drop 0 sits outside the grid, so drop 1
                // lands in cell 0.
                Transform itemVar = grid.GetChild(i-1);
                itemVar.gameObject.SetActive(true);
                Transform iconPosition = itemVar.transform.FindChild("cardhead");
                Transform count = itemVar.transform.FindChild("Label_count");
                CardHead.setHead(iconPosition.gameObject, drop.Id);
                count.GetComponent<UILabel>().text = ("x" + drop.Number.ToString());

                Transform text1 = itemVar.transform.FindChild("Label_name");
                text1.GetComponent<UILabel>().text = drop.Name;
            }
        }
        // Hides the cells the current pack doesn't use. With 3 drops and 5 cells, cells 2, 3 and 4
        // hide; with no drops, Max keeps the start at 0 so every cell hides.
        for(int i = Mathf.Max(dropinfo.getItemCount() - 1, 0); i < grid.GetChildList().Count; i++) {
            grid.GetChild(i).gameObject.SetActive(false);
        }
        
    }

    public override void onButtonClick(GameObject button) {
        // The guide index and table are read from Lua on every click, whichever button was
        // pressed.
        int guideindex = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex", 0)[0].ToString());
        LuaTable table = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable", 0)[0];
        if(button.name == "Button_buy") {
            // Only the table's price field decides free or paid here, and payid is used only for
            // the paid purchase.
            int l_price = Util.Int(data["price"].ToString());
            //免费礼包
            if(l_price <= 0) {
                int l_drop = Util.Int(data["drop"]);

                // At the "mianfeilibao" guide step, the index advances by one and setGuideDonext
                // gets -1 before the panel pops and the drop is granted.
                if(guideindex == Util.Int(table["mianfeilibao"].ToString())) {
                    LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideIndex", guideindex + 1);
                    LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideDonext", -1);
                }
                UIController.popUI();
                UIRewardLayer.getReward(l_drop);
                // Registered after getReward, only at the "mianfeilibao" guide step; when the
                // reward is closed, daojuCallback sends the guide to the "shoufeilibao" step.
                if(guideindex == Util.Int(table["mianfeilibao"].ToString())) {
                    UIDaojuReward.setCallBack(new UIDaojuReward.DaojuRewardCallback(daojuCallback));
                }
            } else {
                // Purchase gets the payid, a quantity of 1 and callback. At the "shoufeilibao"
                // step, the guide index advances right after the request, without waiting for the
                // result.
                IAPPayment.getInstance().Purchase(Util.Int(data["payid"]), 1, callback);
                if(guideindex == Util.Int(table["shoufeilibao"].ToString())) {
                    LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideIndex", guideindex + 1);
                }
            }
            // Runs for free and paid packs alike as soon as the click is handled, not from the
            // payment result.
            updateLocaldata();
        } else if(button.name == "Button_next") {
            // Finds the current id in Ids and takes the one after it, wrapping to the start. With
            // Ids [1, 2, 5] and current 5, the next id is 1; if the current id isn't in Ids, id
            // stays 0.
            int id = 0;
            int curId = Util.Int(data["id"].ToString());
            for(int i = 0; i < Ids.Count; i++) {
                if(curId == Ids[i]) {
                    if(i + 1 >= Ids.Count) {
                        id = Ids[0];
                    } else {
                        id = Ids[i + 1];
                    }
                }
            }
            data = getDataById(id);
            initLayer();
        } else if(button.name == "Button_close") {
            // At the "mianfeilibao" step, the close button does nothing. At "shoufeilibao", the
            // guide advances one step and setGuideDonext gets 0 before the panel pops.
            if(guideindex == Util.Int(table["mianfeilibao"].ToString())) {
                return;
            }
            if(guideindex == Util.Int(table["shoufeilibao"].ToString())) {
                LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideDonext", 0);
                LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideIndex", guideindex+1);
            }
            UIController.popUI();
        }
    }

    /// <summary>
    /// Runs when the reward panel opened by a free pack at the "mianfeilibao" step is closed. It
    /// sets the guide index to the "shoufeilibao" step and starts that step through GuideByIndex.
    /// The returned true is ignored by UIDaojuReward.
    /// </summary>
    public bool daojuCallback(int buttonIndex) {
        LuaTable table = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable", 0)[0];
        LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideIndex", Util.Int(table["shoufeilibao"].ToString()));
        LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.GuideByIndex", Util.Int(table["shoufeilibao"].ToString()));

        return true;
    }

    /// <summary>
    /// Handles the purchase result, and only Success changes state. NoNotice only logs, and every
    /// other result shows a tip through UITiplayer.
    /// </summary>
    void callback(IAPPayment.PayRes state, Dictionary<string, string> info) {
        switch(state) {
            case IAPPayment.PayRes.Success:                
                #region c#
                LuaTable local_playerinfo_table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
                // For the pack with id 1, m_shouchonglibao and m_firstPassStage3 are set to "1"
                // and saved. The home screen's button check then runs if an object named ui_home
                // exists.
                if(Util.Int(data["id"].ToString())==1) {
                    local_playerinfo_table["m_shouchonglibao"] = "1";
                    local_playerinfo_table["m_firstPassStage3"] = "1";
                    LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
                    GameObject ahomeui = GameObject.Find("ui_home");
                    if(ahomeui != null) {
                        ahomeui.GetComponent<UIHome>().CheckShouchongButtonShow();
                    }
                }
                //通关引导
                LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideDonext", -1);
                UIController.popUI();
                //获得包裹礼物
                int l_drop = Util.Int(data["drop"]);
                UIRewardLayer.getReward(l_drop);

                // The payment report uses the table's price field, not the payid-based price shown
                // on the panel.
                PluginUmeng.Pay(Util.Int(data["price"]),data["name"].ToString(),1);
                PluginUmeng.Event("LBbugdaojuNum",data["id"].ToString());
                #endregion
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
            case IAPPayment.PayRes.SimIllegal://支付异常，请检查SIM卡和飞行模式设置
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
                Debug.Log("IAPPayment PayRes NoNotice");
                break;
            default:
                UITiplayer.Show("付费失败");
                break;
        }

    }

    /// <summary>
    /// Applies only to Type 2 packs. It stores in m_libaoId the id after the current one in Ids,
    /// wrapping to the first, and saves LocalPlayerInfo. With Ids [1, 2, 5] and current 2 it stores
    /// 5; an id missing from Ids stores 0.
    /// </summary>
    void updateLocaldata() {
        if(Util.Int(data["Type"].ToString())==2) {
            int id = 0;
            for(int i = 0; i < Ids.Count; i++) {
                if(Util.Int(data["id"].ToString()) == Ids[i]) {
                    if(i + 1 >= Ids.Count) {
                        id = Ids[0];
                    } else {
                        id = Ids[i + 1];
                    }
                    break;
                }
            }
            LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            table["m_libaoId"] = id;
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");
        }
    }

    /// <summary>
    /// Looks up the pack's Type first, but either way returns the getValueTable result for id.
    /// </summary>
    LuaTable getDataById(int id) {
        object[] isShow = LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.quickseekValue", id, "Type");
        if(Util.Int(isShow[0].ToString())!=2) {
            object[] newdata1 = LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.getValueTable", id);
            LuaTable dd1 = (LuaTable)newdata1[0];
            return dd1;
        }
        object[] newdata = LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.getValueTable", id);
        LuaTable dd = (LuaTable)newdata[0];
        return dd;
    }

    /// <summary>
    /// Asks Lua for every pack id, keeps those whose Type is 2, and sorts them ascending, so the
    /// Button_next ring and updateLocaldata follow id order. Each id costs one extra Lua call to
    /// read its Type.
    /// </summary>
    List<int> getAllIds() {
        List<int> l = new List<int>();
        object[] values = LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.getIds");
        for(int i = 0; i < values.Length;i++) {
            object[] isShow = LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.quickseekValue", Util.Int(values[i].ToString()), "Type");
            if(Util.Int(isShow[0].ToString())==2) {
                l.Add(Util.Int(values[i].ToString()));
            }
        }
        l.Sort();
        return l;
    }

    /// <summary>
    /// 显示随机礼包
    /// </summary>
    public static void ShowRandomPackage() {
        // Returns at once when the config has a bGiftUI key, or when m_chaorenzhandui equals
        // SuperteamType.BUY.
        bool bGiftUI = LuaManager.ConfigHaveKey("bGiftUI");
        if(bGiftUI) {
            return;
        }
        LuaTable table = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        int chaorenzhandui = Util.Int(table["m_chaorenzhandui"]);
        if(chaorenzhandui == (int)SuperteamType.BUY) {
            return;
        }

        // Set before any push, so a UIDaojuReward that starts while it is true closes itself
        // without building.
        UIDaojuReward.isAutoShowlibao = true;
        List<int> packageIds = new List<int>();
        if(!bGiftUI) {
            packageIds.Add(3);
        } else {
            packageIds.Add(3);
        }
        // One id is picked from packageIds through GamePlugin.Random. A pack of Type 2 opens this
        // panel with that id, while id 3 or 4 of another type opens ui_superteam with BUY or
        // GETUSE.
        int nums = packageIds.Count;
        int rnd = GamePlugin.Random(0, nums);
        DataPackage packageData = new DataPackage(packageIds[rnd]);
        if(packageData.PackageType == 2) {
            UIController.pushUI("libao/ui_libao", packageIds[rnd]);
        } else if(packageIds[rnd] == 3) {
            UIController.pushUI("superteam/ui_superteam", (int)SuperteamType.BUY);
        } else if(packageIds[rnd] == 4) {
            UIController.pushUI("superteam/ui_superteam", (int)SuperteamType.GETUSE);
        }
    }
}
