/*
 * This scene script drives the run. Start subscribes MsgCallback to the loading-finished
 * notification, starts a page span and runs the loading UI. When that notification arrives,
 * MsgCallback reads the current role id from Lua data and creates the camera and that role's
 * player prefab. It then pops the loading UI and runs the fight UI. OnDestroy ends the span and
 * unregisters the same name and method, so no observer for this scene stays in the shared
 * notification list.
 */
using System;
using SimpleFramework;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;

public class GameRunScene : UIBase
{
    public GameRunScene()
	{
	}
    
    void Start()
    {
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_GameLoadingFinish",MsgCallback);
        
        //-------------------
        //  友盟统计(页面统计)
        //-------------------
        PluginUmeng.PageBegin("scene2");

        UIController.runUI("fightScene/ui_runloading");
    }


    void OnDestroy()
    {
        //-------------------
        //  友盟统计(页面统计)
        //-------------------
        PluginUmeng.PageEnd("scene2");  

        UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_GameLoadingFinish",MsgCallback);
    }


    public void MsgCallback(string msg,params object[] param)
    {
		LuaTable localPlayerInfo	= LuaManager.Instance ["localdata/localplayerinfo"].getTable ("LocalPlayerInfo");
		int CurRoleId 				= Util.Int( localPlayerInfo["m_CurRoleId"] );

        // callFunction returns an array of results; its first element is taken as the role's row
        // table, looked up by the current role id.
        LuaTable roledataValue	= (LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", new object[] { CurRoleId })[0];
        int roleImage			= Util.Int(roledataValue["image"]);
        // The row is a new reference each call; LocalPlayerInfo is LuaManager's cached table and stays.
        roledataValue.Dispose();
        
        // The role's image number selects the prefab; for example, image 10001 gives
        // Prefabs/player/player_10001.
        string imageStringValue	= "Prefabs/player/player_" + roleImage;
        string[] assetsPath		= new string[2] 
        {
            "Prefabs/scene/GamerunCamera", 
            "Prefabs/player/player_10000",
        };
        // The second default path is overwritten with the role's prefab path, so the placeholder
        // entry is never loaded.
        assetsPath[1] = imageStringValue;
        string[] goName			= new string[2] 
        {
        	"GamerunCamera", 
        	"Player"
        };
        
        for (int i = 0, length = assetsPath.Length; i < length; ++i)
        {
            UnityEngine.Object prefab	= AssetsManager.Load(assetsPath[i]);
            GameObject go			= (GameObject)GameObject.Instantiate(prefab);
            go.name = goName[i];
        }

        // The top UI, which after Start is the loading UI, is popped before the fight UI is run.
        UIController.popUI();
        UIController.runUI("fightScene/ui_Fight");
    }

    // Update is called once per frame
    void Update()
    {
    }
    
}
