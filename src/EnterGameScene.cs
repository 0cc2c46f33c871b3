/*
 * On Start, this scene script creates the entry camera from its prefab. It then either runs the
 * home UI or pushes each UI path queued in SceneController.NextUI, in list order. It also starts a
 * page-statistics span, which OnDestroy ends, and chooses the background music by
 * AppConst.AppName.
 */
using System;
using System.Collections.Generic;
using SimpleFramework;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;


public class EnterGameScene : UIBase
{
	/************************************
	 *  Constructor 
	 */
	public EnterGameScene ()
	{
	}

    void Start()
    {
        // assetsPath and goName are parallel arrays: the instance loaded from entry i of
        // assetsPath is renamed to entry i of goName, so both arrays must keep the same length.
        string[] assetsPath = new string[1] 
            {
                "Prefabs/scene/EnterGameCamera",
            };
        string[] goName = new string[1] 
            {
                "EnterGameCamera", 
            };
        
        for (int i = 0, length = assetsPath.Length; i < length; ++i)
        {
            UnityEngine.Object prefab = AssetsManager.Load(assetsPath[i]);
            GameObject go = (GameObject)GameObject.Instantiate(prefab );
            go.name = goName[i];
        }

        // A null list means no UI was queued, so the home page is run; an empty, non-null list
        // pushes nothing and runs no UI at all.
        List<string> nextUI = SceneController.NextUI;
        if (nextUI == null)
        {
            UIController.runUI("homepage/ui_home");
        }
        else
        {
            for (int i = 0, length = nextUI.Count; i < length; ++i)
            {
                UIController.pushUI(nextUI[i]);
            }
        }

        //-------------------
        //  友盟统计(页面统计)
        //-------------------
        PluginUmeng.PageBegin("scene1");
        
        //---------------------------------------
        //  欢跑的游戏title屏幕音乐暂时间特别处理
        //  幻微奇谈的游戏需要title帧音乐
        //---------------------------------------
        string projectName = SimpleFramework.AppConst.AppName;
        // Only these two app names are handled; any other name leaves the current music as it was.
        if (projectName == "happyrun")
        {
            SoundManager.Instance.StopBGMusic();
        }
        else if (projectName == "doulong")
        {
            SoundManager.Instance.PlayBGMusic(SoundManager.E_BgMusic.E_EnterGame);
        }
    }
	
	void Update()
	{
		
	}

    void OnDestroy()
    {
        //-------------------
        //  友盟统计(页面统计)
        //-------------------
        PluginUmeng.PageEnd("scene1"); 
    }
	
}
