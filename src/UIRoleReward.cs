/*
 * Shows one role reward per screen from UIRewardLayer.data_role, using the index in the screen's
 * Data, or 0 when Data is null. The close button and label stay disabled for one second after
 * Start. Closing the screen opens the same screen with the next index. After the last role it
 * opens the item screen if showItemsAfterRoles is set, and otherwise fires the static callback
 * once. Each close also calls LocalGuideInfo.setGuideDonext, with -1 while another screen follows
 * and 0 at the end.
 */
using UnityEngine;
using System;

public class UIRoleReward : UIBase {

    /// <summary>
    /// Returns a bool; UIRoleReward does not read the return value.
    /// </summary>
    public delegate bool RoleRewardCallback(int buttonIndex);

    /// <summary>
    /// Static, so one callback covers the whole chain of screens; it is cleared after its single
    /// call.
    /// </summary>
    public static RoleRewardCallback Callback = null;

    public DataDrop data;

    protected int currentRoleId;

    protected int rewardIndex;

    protected Transform[] stars;

    void Start()
    {
        if (Data != null)
        {
            rewardIndex = (int)Data[0];
        }
        else 
        {
            rewardIndex = 0;
        }
        transform.FindChild("Anchor_center/Button_close").GetComponent<BoxCollider>().enabled = false;
        transform.FindChild("Anchor_center/Label").gameObject.SetActive(false);
        // TouchEnable turns the collider and label back on after one second, so closing is only
        // possible from then on.
        Invoke("TouchEnable",1);
        bgstarAnimation();
        initLayer();
    }

    void bgstarAnimation()
    {
        string name = SimpleFramework.AppConst.AppName;
        // The "happyrun" app gets no star effect. "doulong" gathers the children of Node_star by
        // the names star0, star1 and so on, one per child.
        if (name == "happyrun")
        {
            
        }
        else if (name == "doulong")
        {
            Transform tfStar = transform.FindChild("Anchor_center/Node_star");
            int num = tfStar.childCount;
            stars = new Transform[num];
            for (int i = 0; i < num; i++)
            {
                stars[i] = tfStar.FindChild("star"+i.ToString());
            }
            // Starting after 0.5 s, starShow restarts the animation on a randomly picked star
            // every 0.1 s.
            InvokeRepeating("starShow", 0.5f, 0.1f);
        }
    }

    void starShow()
    {
        int randomIndex = GamePlugin.Random(0, stars.Length);
        Animator anim = stars[randomIndex].GetComponent<Animator>();
        anim.enabled = true;
        anim.Play("bg_star_idle");
        anim.Play("bg_star");
    }

    public static void setCallBack(RoleRewardCallback callback)
    {
        Callback = callback;
    }

    void TouchEnable() 
    {
        transform.FindChild("Anchor_center/Button_close").GetComponent<BoxCollider>().enabled = true;
        transform.FindChild("Anchor_center/Label").gameObject.SetActive(true);
    }

    private void initLayer()
    {
        // rewardIndex has to be a valid index into the current data_role list.
        data = UIRewardLayer.data_role[rewardIndex];
        currentRoleId = data.Id;
        DataRole dataRole = new DataRole(currentRoleId);

        Transform background = transform.FindChild("Anchor_center");
        Transform title = background.FindChild("Sprite_title/Label_title");

        // Only this node's parent, local scale and local position are used; the new model is
        // placed with them and the node itself is left as is.
        Transform targetTransform = background.FindChild("role_10005");

        // The prefab path is built from DataRole.ImageId.
        UnityEngine.Object newModel = AssetsManager.Load("Prefabs/rolers/role_" + dataRole.ImageId);
        GameObject roleModel = (GameObject)UnityEngine.Object.Instantiate(newModel);

        roleModel.transform.parent = targetTransform.parent;
        roleModel.transform.localScale = targetTransform.localScale;
        roleModel.transform.localPosition = targetTransform.localPosition;
    }

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "Button_close")
        {
            // With three roles, for example, indexes 0 and 1 open the next screen, and index 2
            // moves to items or ends the chain.
            if (rewardIndex < UIRewardLayer.data_role.Count - 1)
            {
                //还有人物没显示
                LuaManager.callFunction("localdata/localguideinfo", "LocalGuideInfo.setGuideDonext", -1);
                UIController.popUI();
                UIController.pushUI("rewardlayer/ui_rolereward", rewardIndex + 1);
            }
            else if (rewardIndex == UIRewardLayer.data_role.Count - 1 && UIRewardLayer.showItemsAfterRoles)
            {
                //道具显示
				LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.setGuideDonext",-1);
                UIController.popUI();
                UIController.pushUI("rewardlayer/ui_daojureward");
            }
            else
            {
                LuaManager.callFunction("localdata/localguideinfo","LocalGuideInfo.setGuideDonext",0);
                UIController.popUI();
                // The callback runs after popUI, and its bool result is ignored.
                if (Callback != null)
                {
                    Callback(0);
                    Callback = null;
                }
            }
        }
    }
}
