// The home scene: UIHome's first entry (the player's values, stamina countdown), browsing and transforming roles,
// buying a role, its navigation buttons and the licence refusal; and UIController's screen stack (push, pop, run).
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class HomeTests
{
    /// <summary>
    /// RoleName reads the role label under the home screen's bottom anchor. Each browse, transform
    /// or buy below is checked against the name it shows.
    /// </summary>
    static string RoleName { get { return Text("ui_home/root1/Anchor_bottom/role/UI Root/Offset/Label"); } }
    /// <summary>
    /// InitValue calls the init data's seekValue with 1 and the key, then converts element 1 of the
    /// returned table to an int. The expected start values therefore come from the same data the
    /// game boots from, not from literals.
    /// </summary>
    static int InitValue(string key) { return Util.Int(((LuaTable)LuaManager.callFunction("xlsdata/ld_init", "LuaData_init.seekValue", 1, key)[0])[1]); }

    [Fact]
    public void FirstEntryShowsTheNewPlayersCoinsDiamondsAndStaminaAndCountsDownWhenStaminaIsSpent()
    {
        GameHost.BootToHome();
        Assert.Equal(InitValue("coin").ToString(), Text("ui_home/Anchor_top/Sprite_bg/Label_jinbi"));
        Assert.Equal(InitValue("Diamond").ToString(), Text("ui_home/Anchor_righttop/Sprite_bg/Label_zuanshi"));
        // The stamina label has the form "current / max", with a space on each side of the slash.
        Assert.Equal(InitValue("vitality") + " / " + InitValue("vitmax"), Text("ui_home/Anchor_lefttop/Sprite_bg/Label_tili"));
        Assert.Equal(InitValue("role_id"), Util.Int(Player()["m_CurRoleId"]));
        Assert.NotEqual("", Player()["m_name"].ToString());
        // The first entry must already have written all three save sections under these keys:
        // player info, achievements and daily tasks.
        Assert.True(LocalDataManager.haveKey("LocalPlayerInfo") && LocalDataManager.haveKey("LocalAchievementData") && LocalDataManager.haveKey("LocalDailyTask"));
        Assert.Equal("小飞侠", RoleName);

        // The amounts are negative, so both calls spend: 1000 coins, then 5 stamina. The 30 frames
        // after them give the home labels time to show the new values.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", -1000, true);
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangePower", -5, true);
        Engine.RunFrames(30);
        Assert.Equal((InitValue("coin") - 1000).ToString(), Text("ui_home/Anchor_top/Sprite_bg/Label_jinbi"));
        Assert.Equal((InitValue("vitality") - 5) + " / " + InitValue("vitmax"), Text("ui_home/Anchor_lefttop/Sprite_bg/Label_tili"));
        // The countdown reads mm:ss with minutes 00 to 05, so "04:59" passes. The next assert
        // rejects "00:00", so a countdown must be running once stamina is below its maximum.
        Assert.Matches(@"^0[0-5]:[0-5]\d$", Text("ui_home/Anchor_lefttop/Sprite_bg/Sprite_timebg/Label_time"));
        Assert.NotEqual("00:00", Text("ui_home/Anchor_lefttop/Sprite_bg/Sprite_timebg/Label_time"));
        // The timer's background is fully visible (alpha 1) while stamina is being refilled.
        Assert.Equal(1f, GameObject.Find("ui_home/Anchor_lefttop/Sprite_bg/Sprite_timebg").GetComponent<UISprite>().alpha);
    }

    [Fact]
    public void BrowsingByButtonAndDragChangesTheRoleAndEachBaseRoleTransformsAndBack()
    {
        GameHost.BootToHome();
        Click("Button_right", 60);
        Assert.Equal("红盾侠", RoleName);
        // Browsing sets the saved current role id at once, so the choice is more than a change on
        // screen.
        Assert.Equal(10010, Util.Int(Player()["m_CurRoleId"]));
        // After a switch, no object named oldrole is left, so the previous role's model has been
        // removed.
        Assert.Null(GameObject.Find("oldrole"));
        // A role that is still locked shows its price in the description. The buy test depends on
        // that price being 2000.
        Assert.Equal("自带天心护罩2000金币解锁。", Text("ui_home/root1/Anchor_bottom/Sprite/Label_mandes"));
        // Drags start on Button_qiehuan. One move of 30 is below the switch distance, while two
        // moves of 30 in the same drag are past it.
        GameObject dragArea = GameObject.Find("Button_qiehuan");
        UICamera.Drag(dragArea, new Vector2(30, 0));                      // too short: stays
        Engine.RunFrames(60);
        Assert.Equal("红盾侠", RoleName);
        UICamera.Drag(dragArea, new Vector2(30, 0), new Vector2(30, 0));  // back to the first role
        Engine.RunFrames(60);
        Assert.Equal("小飞侠", RoleName);

        // Transforming changes the shown name to the transformed role's name.
        Click("Button_bianshen", 100);
        Assert.Equal("超级飞侠", RoleName);
        Assert.Null(GameObject.Find("oldrole"));
        // another base role still transforms while the first is transformed
        Click("Button_right", 60);
        Click("Button_bianshen", 100);
        Assert.Equal("超级红盾", RoleName);
        // A second transform click returns the role to its base form. The saved id is still the
        // base id 10010, so transforming never changes the current role id.
        Click("Button_bianshen", 100);
        Assert.Equal("红盾侠", RoleName);
        Assert.Null(GameObject.Find("oldrole"));
        Assert.Equal(10010, Util.Int(Player()["m_CurRoleId"]));
    }

    [Fact]
    public void ACoinRoleIsBoughtOnlyWithEnoughCoins()
    {
        GameHost.BootToHome();
        Click("Button_right", 60);
        // The change is 1999 minus the current coins, which leaves exactly 1999: one coin short of
        // the 2000 price.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", 1999 - Coins(), true);
        Click("Button_buy");
        Assert.Equal("金币不足，等不及就到商店买金币吧", Text("ui_tiplayer/Anchor_center/Label_info"));
        // The refused purchase shows the tip and gives no level-up button, which only an owned
        // role has.
        Assert.Null(GameObject.Find("Button_levelup"));

        // One more coin makes exactly 2000. The purchase spends all of it, so the coin label must
        // read 0.
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", 1, true);
        Click("Button_buy");
        Assert.Equal("0", Text("ui_home/Anchor_top/Sprite_bg/Label_jinbi"));
        // Straight after the purchase the lock sprite is still on screen. The 200 frames below let
        // it and the tip layer both disappear.
        Assert.NotNull(GameObject.Find("root1/Anchor_center/Sprite_lock"));
        Assert.NotNull(GameObject.Find("Button_levelup"));
        Assert.Null(GameObject.Find("Button_buy"));
        // Once the role is owned, its description no longer has the price part.
        Assert.Equal("自带天心护罩", Text("ui_home/root1/Anchor_bottom/Sprite/Label_mandes"));
        Engine.RunFrames(200);
        Assert.Null(GameObject.Find("root1/Anchor_center/Sprite_lock"));
        Assert.Null(GameObject.Find("ui_tiplayer"));
    }

    [Fact]
    public void ANavigationButtonOpensItsScreenWhoseCloseReturnsHomeUnlessTheLicenceWasRefused()
    {
        GameHost.BootToHome();
        Click("Button_duihuan");
        Assert.NotNull(GameObject.Find("ui_exchangecode"));
        // The click result is false because the exchange screen covers home.
        Assert.False(UICamera.Click(GameObject.Find("Button_shop")));   // covered home: its buttons take no touch
        Click("ui_exchangecode/Anchor_center/Button_close");
        Assert.Null(GameObject.Find("ui_exchangecode"));
        Click("Button_mode2");
        // The second mode button is refused with a tip until stage 5 has been passed.
        Assert.Equal("无尽模式在第5关后开启！", Text("ui_tiplayer/Anchor_center/Label_info"));

        // With bDisableGame set to 1, the same button shows a message box in place of its screen.
        UpdateManager.bDisableGame = 1;                  // what a refused PackageSign leaves
        Click("Button_duihuan");
        Assert.Null(GameObject.Find("ui_exchangecode"));
        Assert.Equal("支持正版游戏，请到合法渠道上下载！", Text("ui_messagebox/Anchor_center/Label_info"));
        // Submitting the box only closes it; no screen opens behind it.
        Click("ui_messagebox/Anchor_center/Button_submit2");
        Assert.Null(GameObject.Find("ui_messagebox"));
    }

    [Fact]
    public void PushMasksTheScreenBelowRunReplacesTheTopAndPopUncoversIt()
    {
        GameObject home = GameHost.BootToHome();
        List<string> changes = new List<string>();
        // Each Msg_UIChange is recorded as "from>to:flag". The list checked at the end shows flag
        // 1 when a screen goes over home and 0 when control returns to home.
        UNotificationEventHandler onChange = (name, args) => changes.Add(args[0] + ">" + args[1] + ":" + args[2]);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_UIChange", onChange);
        // The extra arguments 7 and "x" end up in the new screen's Data, in order.
        UIBase about = UIController.pushUI("homepage/ui_guanyu", 7, "x");
        Engine.RunFrames(2);
        Assert.Equal(new object[] { 7, "x" }, about.Data.ToArray());
        // The pushed panel is at depth 5. The home mask above it is at 100, and home's buttons
        // take no touch.
        Assert.Equal(5, about.GetComponent<UIPanel>().depth);
        Transform mask = home.transform.FindChild("ui_mask");
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal(100, mask.GetComponent<UISprite>().depth);
        GameObject renwu = home.transform.FindChild("root1/Anchor_right/Button_renwu").gameObject;
        Assert.False(UICamera.Click(renwu));

        // runUI replaces the top screen. Called with no arguments it leaves Data null, and the new
        // screen gets the same depth 5. It posts two changes: the old screen back to home (0),
        // then home to the new screen (1).
        UIController.runUI("exchangecode/ui_exchangecode");
        UIBase code = GameObject.Find("ui_exchangecode").GetComponent<UIBase>();
        Engine.RunFrames(2);
        Assert.Null(GameObject.Find("ui_guanyu"));
        Assert.Null(code.Data);
        Assert.Equal(5, code.GetComponent<UIPanel>().depth);
        Assert.False(UICamera.Click(renwu));

        UIController.popUI();
        Engine.RunFrames(2);
        Assert.Null(GameObject.Find("ui_exchangecode"));
        Assert.False(mask.gameObject.activeSelf);
        // Pop hides the mask and keeps it: the same Transform is found again, so the mask is not
        // destroyed and rebuilt.
        Assert.Same(mask, home.transform.FindChild("ui_mask"));
        Assert.Equal(new[] { "ui_home>ui_guanyu:1", "ui_guanyu>ui_home:0", "ui_home>ui_exchangecode:1", "ui_exchangecode>ui_home:0" }, changes.ToArray());
        Assert.True(UICamera.Click(renwu));
    }
}
