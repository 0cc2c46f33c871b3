/*
 * Lets the player submit a new display name of at most 8 characters and sends it to the server as
 * a ChangeName request. The click stores the text in newName and opens the connection, and
 * connectCallback sends the request on success. NetworkCallback then either saves the name
 * locally, marks the rename as used and reloads the leaderboard, or shows the server's failure
 * reason. The connection is closed once the reply has been handled.
 */
using UnityEngine;
using SimpleFramework;
using LuaInterface;
using SimpleFramework.Manager;

/// <summary>
/// 输入昵称截面
/// </summary>
public class UIInputname : UIBase
{
    /// <summary>
    /// Holds the name from the last commit click. SendData and NetworkCallback both read it, so it
    /// must stay the same between the click and the reply.
    /// </summary>
    protected string newName = string.Empty;

    public override void onButtonClick(GameObject button)
    {
        if (button.name == "Button_comit")
        {
            //点击输入
            Transform tInput = transform.FindChild("Anchor_center/Input");
            newName = tInput.GetComponent<UIInput>().value;

            // Length counts UTF-16 characters, so eight CJK characters pass while nine Latin
            // letters do not.
            if (newName.Length > 8)
            {
                UIMessagebox.Show("名称太长，请重新输入",string.Empty,string.Empty);
                UIMessagebox.setButtonNum(1);
            }
            else
            {
                //请求输入名字
                NetworkManager nMgr = NetworkManager.getInstance();
                nMgr.ConnectNetwork(connectCallback);
            }


        }
        else if (button.name == "Button_close")
        {
            UIController.popUI();
        }
    }

    private void connectCallback(int ret)
    {

        // A result of 1 continues to SendData. -1 and -2 show a one-button box. Other codes do
        // nothing.
        if (ret == 1)
        {
            //网络连接成功

            print("网络连接成功！");
            SendData();
        }
        else if (ret == -1)
        {
            UIMessagebox.Show("网络连接超时！",string.Empty,string.Empty);
            UIMessagebox.setButtonNum(1);
            print("网络连接超时！");
        }
        else if (ret == -2)
        {
            UIMessagebox.Show("网络连接失败！",string.Empty,string.Empty);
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

        //修改名字，存储至newName
        Transform tInput = transform.FindChild("Anchor_center/Input");
        // The field is set back to the name read and length-checked at the click, which is the
        // one sent and stored.
        tInput.GetComponent<UIInput>().value = newName;

        //通知服务器
        protoName = "ChangeName";
        // The request carries the stored user id and the new name.
        data = LuaManager.getLuaSendData(protoName, id,newName);

        int protoId = LuaManager.getProtoId(protoName);

        NetworkManager nMgr = NetworkManager.getInstance();
        nMgr.SendMessage(protoId, data, NetworkCallback);
    }

    //网络请求回调
    public void NetworkCallback(int protoNum, byte[] data)
    {
        string protoName = LuaManager.getProtoName(protoNum);

        LuaTable resultTable = LuaManager.getLuaReceiveData(protoName, data);
        LuaTable resTable = (LuaTable)resultTable["res"];
        bool succeed = Util.Bool(resTable["succeed"]);

        if (succeed)
        {
            //修改名字成功，存储之
            LuaTable localInfo = LuaManager.Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
            // Local data changes only after the server agrees. Setting m_changenameState to -1
            // hides the change-name button in UIHighscore.
            localInfo["m_name"] = newName;
            localInfo["m_changenameState"] = -1;
            LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

            UIController.popUI();
            UIMessagebox.Show("角色姓名更改成功.", string.Empty, string.Empty);
            UIMessagebox.setButtonNum(1);

            // The high-score screen is found by its object name and its table is reloaded so the
            // player's row shows the new name.
            UIHighscore script = GameObject.Find("ui_highscore").GetComponent<UIHighscore>();
            script.script.Reload();
        }
        else
        {
            //修改名字失败，未存储原名
            int failCode = Util.Int(resTable["extra"]);
            // Codes 0 to 2 each get their own message; any other code shows nothing.
            switch (failCode)
            {
                case 0:
                    UIMessagebox.Show("角色姓名更改失败,角色不存在.", string.Empty, string.Empty);
                    UIMessagebox.setButtonNum(1);
                    break;
                case 1:
                    UIMessagebox.Show("角色姓名更改失败,角色名称过长.", string.Empty, string.Empty);
                    UIMessagebox.setButtonNum(1);
                    break;
                case 2:
                    UIMessagebox.Show("角色姓名更改失败,与原角色名称相同.", string.Empty, string.Empty);
                    UIMessagebox.setButtonNum(1);
                    break;
                default:
                    break;
            }
        }

        //关闭连接
        NetworkManager nMgr = NetworkManager.getInstance();
        // The connection is closed after both outcomes.
        nMgr.CloseNetwork();
    }
} 
