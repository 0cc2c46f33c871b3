// The shop (coins and diamonds for items), BuyCoinTip, the pay screen, the gift packs, the team pack and buying a
// role on home, played from the home screen through clicks. The device's payment SDK never pays unless a test's
// own code says so (Device.PaySucceedsForTest).
using System;
using GameServer;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class ShopTests : IDisposable
{
    /// <summary>
    /// Only the unpaid-bill test sets this. Every other test leaves it null, and Dispose then has
    /// nothing to stop.
    /// </summary>
    Server m_server;

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so a server started by
    /// one test is stopped before the next test runs.
    /// </summary>
    public void Dispose()
    {
        if (m_server != null) m_server.Stop();
    }

    /// <summary>
    /// Tests compare this value before and after an action instead of against a fixed amount, so
    /// the starting balance of a new player doesn't matter.
    /// </summary>
    static int Diamonds() { return Util.Int(Player()["m_Diamond"]); }
    /// <summary>
    /// This holds whatever tip was shown last, so a tip check must come right after the action that
    /// raised it.
    /// </summary>
    static string Tip() { return Text("ui_tiplayer/Anchor_center/Label_info"); }
    /// <summary>
    /// It walks the Lua role list from 1 to Count, as Lua arrays are 1-based, and matches on
    /// m_ObjectId. An empty list skips the loop and returns false.
    /// </summary>
    static bool Owns(int roleId)
    {
        LuaTable roles = (LuaTable)LuaManager.callFunction("localdata/localrolelist", "LocalRoleList.getRoles")[0];
        for (int i = 1; i <= roles.Count; i++) if (Util.Int(((LuaTable)roles[i])["m_ObjectId"]) == roleId) return true;
        return false;
    }

    /// <summary>Home as a new process reaches it, then half a second.</summary>
    static void Home(bool keepData = false)
    {
        // Passing keepData: true is how the first test checks that a purchase survives a restart.
        GameHost.BootToHome(keepData);
        Engine.RunFrames(30);
    }

    /// <summary>The shop's gift tab (home hides its own gift buttons while the config's bGiftUI is on).</summary>
    static void GiftMenu()
    {
        // The gift tab is reached through the shop, so ui_buy is opened first.
        Click("ui_home/root1/Anchor_right/Button_shop");
        Click("ui_buy/Anchor_center/Sprite_bg3/Button_libao");
    }

    [Fact]
    public void BuyingAnItemWithCoinsLowersTheCoinsAndRaisesTheItemOnScreenAndAfterARestart()
    {
        Home();
        int coins = Coins();
        Click("ui_home/root1/Anchor_right/Button_shop");
        Click("ui_buy/Anchor_center/list_buy/Grid/item1/Sprite_bg/Button");   // store row 2: 生命药水 for 500 coins

        // The 500-coin price is checked in four places: the coin count, the item count, the row's
        // number label and home's top coin label. A purchase that changes the data but doesn't
        // refresh both screens fails here.
        Assert.Equal(coins - 500, Coins());
        Assert.Equal(1, ItemNum(70006));
        Assert.Equal("1", Text("ui_buy/Anchor_center/list_buy/Grid/item1/Sprite_bg/Sprite/Sprite_num/Label_num"));
        Assert.Equal((coins - 500).ToString(), Text("ui_home/Anchor_top/Sprite_bg/Label_jinbi"));
        Assert.Equal("购买成功", Tip());

        // The second boot keeps the saved data, so these two checks read what was persisted, not
        // what was held in memory.
        Home(keepData: true);
        Assert.Equal(coins - 500, Coins());
        Assert.Equal(1, ItemNum(70006));
    }

    [Fact]
    public void WithTooFewCoinsTheShopShowsTheCoinNoticeAndChangesNothing()
    {
        Home();
        // ChangeCoin takes a change, not a total, so this sets coins to exactly 300, below the 500
        // price. For example, 1200 coins gives a change of -900.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", 300 - Coins());
        Click("ui_home/root1/Anchor_right/Button_shop");
        Click("ui_buy/Anchor_center/list_buy/Grid/item1/Sprite_bg/Button");

        Assert.NotNull(GameObject.Find("ui_noticecoin"));
        Assert.Equal(300, Coins());
        Assert.Equal(0, ItemNum(70006));
        Click("ui_noticecoin/Anchor_center/Button_submit");
        // Closing the notice must leave the shop open underneath it.
        Assert.Null(GameObject.Find("ui_noticecoin"));
        Assert.NotNull(GameObject.Find("ui_buy"));
    }

    [Fact]
    public void WithTooFewDiamondsTheShopOffersThePayScreen()
    {
        Home();
        // Adding the negative of the current diamonds brings the balance to 0, below the 5-diamond
        // price.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", -Diamonds());
        Click("ui_home/root1/Anchor_right/Button_shop");
        Click("ui_buy/Anchor_center/list_buy/Grid/item4/Sprite_bg/Button");   // store row 5: 超级炸弹 for 5 diamonds

        Assert.Equal("钻石不足,请充值", Text("ui_messagebox/Anchor_center/Label_info"));
        // Confirming the message box swaps the shop for the pay screen, and the item count shows
        // nothing was bought.
        Click("ui_messagebox/Anchor_center/Button_submit");
        Assert.Null(GameObject.Find("ui_messagebox"));
        Assert.Null(GameObject.Find("ui_buy"));
        Assert.NotNull(GameObject.Find("ui_pay"));
        Assert.Equal(0, ItemNum(70011));
    }

    [Fact]
    public void BuyCoinTipTurnsDiamondsIntoCoinsAtTheStoreRate()
    {
        Home();
        int coins = Coins(), diamonds = Diamonds();
        // The tip is pushed directly instead of reached by clicks, and two frames let it build
        // before its label is read.
        UIController.pushUI("CharacterLevelUp/ui_BuyCoinTip");
        Engine.RunFrames(2);
        Assert.Equal("花费10钻石购买1000金币", Text("ui_BuyCoinTip/Anchor_center/Label_tip"));

        Click("ui_BuyCoinTip/Anchor_center/ButtonBuy");
        // One click trades 10 diamonds for 1000 coins.
        Assert.Equal(coins + 1000, Coins());
        Assert.Equal(diamonds - 10, Diamonds());

        // This sets diamonds to exactly 5, under the 10-diamond cost, so the second click must
        // leave coins at the level the first purchase reached.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeDiamond", 5 - Diamonds());
        Click("ui_BuyCoinTip/Anchor_center/ButtonBuy");
        Assert.Equal(coins + 1000, Coins());
        Assert.Equal("钻石不足,请充值", Text("ui_messagebox/Anchor_center/Label_info"));
    }

    [Fact]
    public void TheSameMoneyPurchasePaidGrantsItsDiamonds()
    {
        Home();
        int diamonds = Diamonds();
        Device.PaySucceedsForTest = true;
        Click("ui_home/Anchor_righttop/Button_addgold");
        Click("ui_pay/Anchor_center/PayItem1/Button1");   // ld_recharge 1: drop 301, 60 diamonds

        // Only the 60-diamond grant and the success tip are checked. Coins are not read in this
        // test.
        Assert.Equal(diamonds + 60, Diamonds());
        Assert.Equal("购买成功", Tip());
    }

    [Fact]
    public void APaidShopOfferGrantsTheFirstItemOfItsDrop()
    {
        Home();
        int coins = Coins();
        Device.PaySucceedsForTest = true;
        Click("ui_home/root1/Anchor_right/Button_shop");
        Click("ui_buy/Anchor_center/list_buy/Grid/item8/Sprite_bg/Button");   // store row 9: pay id 11, drop 310

        // The drop gives 5 of item 70006 while coins stay the same, which shows the offer is paid
        // with money, not coins. After this single purchase m_shopBuyCoin is expected to be 1.
        Assert.Equal(5, ItemNum(70006));
        Assert.Equal(coins, Coins());
        Assert.Equal(1, Util.Int(Player()["m_shopBuyCoin"]));
    }

    [Fact]
    public void APaidGiftPackGrantsItsDropAndTheNextPackComesUp()
    {
        Home();
        int coins = Coins();
        Device.PaySucceedsForTest = true;
        GiftMenu();
        Click("ui_libaomenu/Anchor_center/Button_daoju");   // m_libaoId 1: the first-charge pack, drop 501
        Click("ui_libao/Anchor_center/Button_next");
        Assert.Equal("超值礼包", Text("ui_libao/Anchor_center/Sprite_title/Label_title"));
        // The sequence shown here holds two packs: next goes from pack 1 to pack 2 and then back
        // to pack 1.
        Click("ui_libao/Anchor_center/Button_next");   // wraps round to the first pack of the sequence
        Assert.Equal("新手礼包", Text("ui_libao/Anchor_center/Sprite_title/Label_title"));
        Assert.Equal("1元购买", Text("ui_libao/Anchor_center/Button_buy/Label"));
        Click("ui_libao/Anchor_center/Button_buy");

        // Buying pack 1 closes the pack screen and opens a reward screen. It grants 2000 coins and
        // 3 of item 70010, sets m_shouchonglibao to 1 and moves m_libaoId on to 2.
        Assert.Null(GameObject.Find("ui_libao"));
        Assert.NotNull(GameObject.Find("ui_daojureward"));
        Assert.Equal(coins + 2000, Coins());
        Assert.Equal(3, ItemNum(70010));
        Assert.Equal(1, Util.Int(Player()["m_shouchonglibao"]));
        Assert.Equal(2, Util.Int(Player()["m_libaoId"]));
    }

    [Fact]
    public void BuyingTheSecondPackOfTheSequenceLeavesTheFirstChargePackOnOffer()
    {
        Home();
        Device.PaySucceedsForTest = true;
        GiftMenu();
        Click("ui_libaomenu/Anchor_center/Button_shouchong");   // the first-charge pack 1
        Click("ui_libao/Anchor_center/Button_next");
        Assert.Equal("超值礼包", Text("ui_libao/Anchor_center/Sprite_title/Label_title"));
        int diamonds = Diamonds();
        Click("ui_libao/Anchor_center/Button_buy");   // pack 2: drop 502, 100 diamonds

        Assert.Equal(diamonds + 100, Diamonds());
        // Buying pack 2 grants its diamonds but leaves m_shouchonglibao at 0, so pack 1 is still
        // offered.
        Assert.Equal(0, Util.Int(Player()["m_shouchonglibao"]));
    }

    [Fact]
    public void TheGuidesFreePackIsClaimedWithoutAPurchaseAndThePaidPackFollows()
    {
        Home();   // the guide on its sign-in step
        int coins = Coins(), purchases = Device.Purchases.Count;
        // Stages 150000 and 150001 are passed through the same Lua call the game uses, giving the
        // two passed stages the check below requires.
        for (int id = 150000; id <= 150001; id++) LuaManager.callFunction("localdata/localstagedata", "LocalStageData.StagePass", id, 1, 0, 0, 0);
        UIHome.CheckShouchongShow();   // as a reward screen's close does: two stages passed, no first charge yet
        Engine.RunFrames(2);
        // The guide index goes from 3 to 4 to 5 as the free pack is shown, its reward is closed
        // and the paid pack is closed.
        Assert.Equal(3, GuideIndex());
        Assert.Equal("免费礼包", Text("ui_libao/Anchor_center/Sprite_title/Label_title"));
        Assert.Equal("免费领取", Text("ui_libao/Anchor_center/Button_buy/Label"));
        Click("ui_libao/Anchor_center/Button_buy");

        // An unchanged purchase count shows the free pack never reaches the device's payment SDK.
        Assert.Equal(purchases, Device.Purchases.Count);
        Assert.Equal(coins + 500, Coins());
        Assert.Equal(1, ItemNum(70010));
        // At the rate implied by Home's 30-frame half second, 60 frames is one second.
        Engine.RunFrames(60);   // the reward's close takes a touch after a second
        Click("ui_daojureward/Anchor_center/Button_close");
        Assert.Equal(4, GuideIndex());
        Assert.Equal("新手礼包", Text("ui_libao/Anchor_center/Sprite_title/Label_title"));
        Click("ui_libao/Anchor_center/Button_close");
        Assert.Equal(5, GuideIndex());
        Assert.Null(GameObject.Find("ui_libao"));
    }

    [Fact]
    public void APaidTeamPackUnlocksItsRolesAndMarksTheTeamBought()
    {
        Home();
        Device.PaySucceedsForTest = true;
        GiftMenu();
        Click("ui_libaomenu/Anchor_center/Button_zhandui");   // SuperteamType.BUY: package 3, drop 600
        Assert.Equal("超人小队", Text("ui_superteam/Anchor_center/Sprite/Label"));
        Click("ui_superteam/Anchor_center/Button_buy");

        // m_chaorenzhandui stores the SuperteamType value as an int, so it is compared against the
        // cast enum.
        Assert.Equal((int)SuperteamType.BUY, Util.Int(Player()["m_chaorenzhandui"]));
        // One pack purchase must unlock both roles 10010 and 10020.
        Assert.True(Owns(10010) && Owns(10020));
        Assert.NotNull(GameObject.Find("ui_rolereward"));
    }

    [Fact]
    public void ARoleIsBoughtOnHomeWithCoinsOrDiamondsAndAMoneyRoleStaysLockedUnpaid()
    {
        Home();
        int coins = Coins();
        Click("ui_home/root1/Anchor_right/Button_right");   // 红盾侠: 2000 coins
        // Each role switch is followed by 60 frames before the buy button is pressed.
        Engine.RunFrames(60);
        Click("ui_home/root1/Anchor_bottom/Sprite/Button_buy");
        Assert.Equal(coins - 2000, Coins());
        Assert.True(Owns(10010));
        // After the unlock, the buy button is gone and the level-up button is shown in its place.
        Assert.NotNull(GameObject.Find("ui_home/root1/Anchor_center/Sprite_lock"));   // 解锁成功
        Assert.Null(GameObject.Find("ui_home/root1/Anchor_bottom/Sprite/Button_buy"));
        Assert.NotNull(GameObject.Find("ui_home/root1/Anchor_bottom/Sprite/Button_levelup"));

        Click("ui_home/root1/Anchor_right/Button_right");   // 治愈侠: pay id 7
        Engine.RunFrames(60);
        Click("ui_home/root1/Anchor_bottom/Sprite/Button_buy");
        // PaySucceedsForTest is not set in this test, so the money role fails to pay. It stays
        // locked and the earlier coin balance is unchanged.
        Assert.Equal("付费失败", Tip());
        Assert.False(Owns(10020));
        Assert.Equal(coins - 2000, Coins());

        int diamonds = Diamonds();
        Click("ui_home/root1/Anchor_right/Button_right");   // back to 小飞侠, whose transformed form costs 100 diamonds
        Engine.RunFrames(60);
        // Switching to the transformed form, then waiting 120 frames, makes the buy button charge
        // 100 diamonds and unlock role 10110.
        Click("ui_home/root1/Anchor_bottom/Sprite/Button_bianshen");
        Engine.RunFrames(120);
        Click("ui_home/root1/Anchor_bottom/Sprite/Button_buy");
        Assert.Equal(diamonds - 100, Diamonds());
        Assert.True(Owns(10110));
    }

    [Fact]
    public void ABillWhoseResultNeverComesIsKeptForALaterRetry()
    {
        Home();
        m_server = StartServer();
        // With a limit of 0, every price is above it, so the purchase is billed through the game
        // server started above.
        LuaConfig()["limitmoney"] = "0";   // every price above the limit: billed through the game server
        Device.NetworkAvailable = true;
        Device.PaySucceedsForTest = true;
        int diamonds = Diamonds();
        Click("ui_home/Anchor_righttop/Button_addgold");
        // A frame count of 0 lets the connections be dropped before the bill result is asked for.
        Click("ui_pay/Anchor_center/PayItem1/Button1", 0);   // no frame here: the purchase is seen in its own frame, so the drop below comes before the bill result is asked
        // This waits until the latest device purchase record begins with P001|1|.
        RunUntil(() => Device.Purchases.Count > 0 && Device.Purchases[Device.Purchases.Count - 1].StartsWith("P001|1|"));
        // With the connections dropped, the result query can never get an answer.
        m_server.DropConnections();
        // This waits until one unsettled bill has been stored locally.
        RunUntil(() => Util.Int(LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.getBillCount")[0]) == 1);

        object[] bill = LuaManager.callFunction("localdata/localsystemdata", "LocalBillInfo.getBillInfo");
        Assert.Equal(301, Util.Int(bill[0]));   // the drop of pay id 1
        // No result arrived, so no diamonds were granted and a timeout tip is shown.
        Assert.Equal(diamonds, Diamonds());
        Assert.Equal("请求支付结果超时，请去设置界面重新发起请求", Tip());
    }
}
