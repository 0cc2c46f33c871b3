/*
 * Shows a reward panel for up to five items taken from UIRewardLayer.data_daoju, giving each slot
 * a card head and an "x" count. When isAutoShowlibao is set, Start calls UIController.popUI and
 * returns without building anything, and OnDestroy clears the flag again. The close button and its
 * label stay off for the first second, until TouchEnable turns them on. Closing runs the static
 * Callback once. It then asks the Lua guide data whether the guide index has passed the
 * "jiaocheng" step, and only then calls UIHome.CheckShouchongShow.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleFramework;
using SimpleFramework.Manager;
using LuaInterface;
using Assets.CsScript;

/// <summary>
/// 游戏外获得道具界面比如礼包
/// </summary>
public class UIDaojuReward : UIBase {
    /// <summary>
    /// Receives the index of the pressed button; onButtonClick always passes 0 and ignores the
    /// returned bool.
    /// </summary>
    public delegate bool DaojuRewardCallback(int buttonIndex);
    public List<DataDrop> data;
    /// <summary>
    /// Static, so it can be set before this panel exists; it holds one pending callback, and a
    /// later setCallBack replaces an earlier one.
    /// </summary>
    public static DaojuRewardCallback Callback = null;
    /// <summary>
    /// Set by UILibao.ShowRandomPackage before it pushes a panel; while true, Start closes this
    /// panel instead of building it.
    /// </summary>
    public static bool isAutoShowlibao;
    /// <summary>
    /// Filled only for the "doulong" app in bgstarAnimation and read by starShow.
    /// </summary>
    protected Transform[] stars;

    public UIDaojuReward() {
        
    }

    // Use this for initialization
    void Start() {
        if(isAutoShowlibao) {
            UIController.popUI();
            return;
        }
        // The close button's collider and the hint label stay off until the TouchEnable call
        // scheduled one second later runs.
        base.transform.FindChild("Anchor_center/Button_close").GetComponent<BoxCollider>().enabled = false;
        base.transform.FindChild("Anchor_center/Label").gameObject.SetActive(false);
        Invoke("TouchEnable",1f);
        bgstarAnimation();
        initLayer();
    }

    /// <summary>
    /// Only the "doulong" app gets stars: the children named star0, star1 and so on under Node_star
    /// are collected, and starShow then runs every 0.1 s after a 0.5 s delay. Any other app name
    /// does nothing.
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
                for(int i = 0; i < count; i++) {
                    stars[i] = starnode.FindChild("star" + i.ToString());
                }
                InvokeRepeating("starShow", 0.5f, 0.1f);
                break;
        }
    }

    void starShow() {
        int index = GamePlugin.Random(0, stars.Length);
        Animator ani = stars[index].GetComponent<Animator>();
        // The Animator is enabled first, so a star whose animator starts disabled can play.
        ani.enabled = true;
        ani.Play("bg_star_idle");
        ani.Play("bg_star");
    }

    void OnDestroy() {
        isAutoShowlibao = false;
    }

    void TouchEnable() {
        base.transform.FindChild("Anchor_center/Button_close").GetComponent<BoxCollider>().enabled = true;
        base.transform.FindChild("Anchor_center/Label").gameObject.SetActive(true);
    }

    void initLayer() {
        // Reads the drop list that UIRewardLayer holds when Start runs.
        data = UIRewardLayer.data_daoju;

        Transform center = this.transform.FindChild("Anchor_center");
        Transform title = center.FindChild("Sprite_title/Label_title");
        Transform nodereward = center.FindChild("Node_reward");
        int itemCount = data.Count;
        // The prefab has five fixed slots, Sprite0 to Sprite4. Slot i shows only when data has an
        // item at index i; with 3 items, Sprite0 to Sprite2 show and Sprite3 and Sprite4 hide.
        // Items past the fifth are not shown.
        for(int i = 0; i < 5; i++) {
            Transform sprite = nodereward.FindChild("Sprite" + i.ToString());
            if(i <= itemCount -1) {
                sprite.gameObject.SetActive(true) ;
                CardHead.setHead(sprite.FindChild("cardhead").gameObject, data[i].Id, false);
                sprite.FindChild("Label_count").GetComponent<UILabel>().text = "x" + data[i].Number.ToString();
            } else {
                sprite.gameObject.SetActive(false);
            }
        }        
    }

    public static void setCallBack(DaojuRewardCallback callback) {
        Callback = callback;
    }

    public override void onButtonClick(GameObject button) {
        if(button.name == "Button_close") {
            LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideDonext", 0);
            UIController.popUI();
            if(Callback != null) {
                // Cleared before the call, so a callback that registers the next one keeps it.
                DaojuRewardCallback callback = Callback;
                Callback = null;
                callback(0);
            }
            // The Lua calls return object arrays, and element 0 is used. When the guide index is
            // greater than the table's "jiaocheng" entry, CheckShouchongShow runs; at or below it,
            // nothing more happens.
            int index = Util.Int(LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideIndex", 0)[0]);
            LuaTable table = (LuaTable)LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.getGuideTable", 0)[0];
            if(index > Util.Int(table["jiaocheng"].ToString())) {
                UIHome.CheckShouchongShow();
            }
        }
    }
}
