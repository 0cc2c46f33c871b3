/*
 * Shows and runs a diamonds-for-coins purchase built from one store entry in Lua data. Start reads
 * that entry's "num" and "mom" fields and writes them into the label. The buy button reads the
 * entry again along with the player's diamond count. It then either calls Lua to add coins and
 * take diamonds, or opens a message box whose callback leads to the pay screen.
 */
using LuaInterface;
using UnityEngine;
using SimpleFramework;

public class BuyCoinTip : UIBase {

    public GameObject m_BuyCoin;

	void Start () {
        // getValueTable with argument 1 returns a one-element result holding a Lua table; the
        // label format puts "mom" in the diamond slot and "num" in the coin slot.
        LuaInterface.LuaTable dt = (LuaInterface.LuaTable)LuaManager.callFunction("xlsdata/ld_store", "LuaData_store.getValueTable", 1)[0];
        int num = Util.Int(dt["num"]);
        int mod = Util.Int(dt["mom"]);

        UILabel txt = m_BuyCoin.GetComponent<UILabel>();
        string str = string.Format("花费{0}钻石购买{1}金币", mod, num);
        txt.text = str;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "ButtonBuy")
        {
            LuaInterface.LuaTable retTable = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            int diamond = Util.Int(retTable["m_Diamond"]);
            // The entry is read again at click time; the values from Start are not kept in fields.
            LuaInterface.LuaTable dt = (LuaInterface.LuaTable)LuaManager.callFunction("xlsdata/ld_store", "LuaData_store.getValueTable", 1)[0];
            int num = Util.Int(dt["num"]);
            int mod = Util.Int(dt["mom"]);
            // A balance equal to the price is enough, and coins are added before diamonds are
            // taken.
            if (diamond >= mod)
            {
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", num);
                LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -mod);
                UITiplayer.Show("购买成功");
            }
            else
            {
                UIMessagebox.Show("钻石不足,请充值", "", "");
                // The callback is registered after Show.
                UIMessagebox.setCallBack(messageboxCallback);
                
            }
        }
        else if (button.name == "ButtonClose")
        {
            UIController.popUI();
        }
    }

    public bool messageboxCallback(int buttonIndex)
    {
        // Button index 0 closes this tip and opens the pay screen; the returned bool goes back to
        // UIMessagebox.
        if (buttonIndex == 0)
        {
            UIController.popUI();
            UIController.runUI("shop/ui_pay");
            return false;
        }
        return true;
    }
}
