/*
 * Keeps a static stack of UI prefab paths and finds the live screen for each entry by GameObject
 * name. pushUI turns off touch on the current top screen and masks it, then instantiates the new
 * prefab from Prefabs/ui, names it after the last path segment, copies the parameters into
 * UIBase.Data and sets panel depths from the stack size. popUI destroys the top screen and turns
 * touch back on for the one below. Both post Msg_UIChange with the old and new names and 1 for
 * push or 0 for pop. clear only empties the list and destroys nothing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIController : ObjectBase 
{
    /// <summary>
    /// Entries are paths as given to pushUI. Lookups use only the last segment, so two screens with
    /// the same final name resolve to one object.
    /// </summary>
    protected static List<string> m_uiNames = new List<string>();
	void Start()  
	{  	
     
	}
    
    // 跳转到新界面到参数
    public static UIBase pushUI(string UIPath,params object[] param)
    {
        bool bMask = false;  // 界面到掩码
        int iStackUICount = m_uiNames.Count;

        string oldUIName = string.Empty;
        if (iStackUICount > 0)
        {
            int iTopUIIndex = iStackUICount - 1;
            // 隐藏当前顶层到界面
            string sTopUIName = getUIName(m_uiNames[iTopUIIndex]);
            // The current top screen must exist and carry a UIBase; otherwise the calls below
            // throw NullReferenceException.
            GameObject oldTopUI = GameObject.Find(sTopUIName);
            oldUIName = sTopUIName;

            //处理顶层页面时间与键盘事件
            UIBase old = oldTopUI.GetComponent<UIBase>();
            old.unregisterTouchHandler();
            old.AddMaskLayer();
            bMask = true;

            List<TableView> oldTVs = UIBase.getTableviews(oldTopUI.transform);
            foreach(TableView item in oldTVs)
            {
                item.unregisterTouchHandler();
            }
        }
        
         // 压入新到界面
        m_uiNames.Add(UIPath);
        // 加载新界面
        string resPath = getUIPath(UIPath);
        var prefab = AssetsManager.Load(resPath);
        GameObject newUI = (GameObject)GameObject.Instantiate(prefab);
        newUI.name = getUIName(UIPath);
        PluginUmeng.PageBegin(newUI.name);
        UIBase uiBase = newUI.GetComponent<UIBase>();
        if (param != null && param.Length > 0)
        {
            uiBase.Data = new ArrayList();
            for(int i=0;i<param.Length;i++)
            {
                uiBase.Data.Add(param[i]);
            }
        }


        // With a screen underneath, the new screen's Camera child is switched off entirely. For
        // the first screen only its AudioListener is disabled.
        Transform newCamera = newUI.transform.FindChild("Camera");

        //处理摄像机冲突问题
        if (bMask)
        {            
            if (newCamera!=null)
                newCamera.gameObject.SetActive(false);
        }
        else
        {
            if (newCamera != null)
            {
                AudioListener newListener = newCamera.GetComponent<AudioListener>();
                if (newListener != null)
                    newListener.enabled = false;
            }
        }

        //处理ngui原理性错误 重新设置子界面的深度
        List<UIScrollView> allscrollviews = UIBase.getScrollviews(newUI.transform);
        UIPanel panel = newUI.GetComponent<UIPanel>();
        // Depth is the stack size before the push times 5, plus 1 for scroll view panels. With two
        // screens open, the new panel gets 10 and its scroll panels 11, above the earlier 0/1 and
        // 5/6.
        panel.depth = iStackUICount * 5;
        foreach (UIScrollView item in allscrollviews)
        {
            UIPanel subPanel = item.GetComponent<UIPanel>();
            subPanel.depth = iStackUICount * 5 + 1;
        }
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_UIChange", oldUIName, newUI.name, 1);
        return uiBase;
    }


    // 退回原来的界面
    public static void popUI()
    {
        int iStackUICount = m_uiNames.Count;
        string oldUIName = string.Empty;
        if(iStackUICount>0)  // 弹出当前界面
        {

            int iTopUIIndex = iStackUICount - 1;
            // 隐藏当前顶层到界面
            string sTopUIName = getUIName(m_uiNames[iTopUIIndex]);
            oldUIName = sTopUIName;
            PluginUmeng.PageEnd(sTopUIName);
            GameObject oldTopUI = GameObject.Find(sTopUIName);
            // A missing object is tolerated, and its name is still removed from the stack.
            if (oldTopUI)
            {
                GameObject.Destroy(oldTopUI);
            }
            m_uiNames.RemoveAt(iStackUICount - 1);
        }

        iStackUICount = m_uiNames.Count;
        // Nothing is posted when the stack is now empty or the new top object is not found.
        if(iStackUICount>0)  // 使能新的当前界面
        {
            int iTopUIIndex = iStackUICount - 1;

            // 重新显示当前顶层到界面
            string sNewTopUIName = getUIName(m_uiNames[iTopUIIndex]);
            GameObject newTopUI = GameObject.Find(sNewTopUIName);
            if(newTopUI)
            {
                //处理被遮住的界面监听时间
                UIBase ui = newTopUI.GetComponent<UIBase>();
                ui.registerTouchHandler();
                ui.RemoveMaskLayer();

                //处理原界面的tableview初始化监听时间
                List<TableView> tvs = UIBase.getTableviews(newTopUI.transform);
                foreach (TableView item in tvs)
                {
                    item.registerTouchHandler();
                }
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_UIChange", oldUIName, newTopUI.name, 0);
            }

        }
    }

    /// <summary>
    /// Replaces the top screen. The pop re-enables the screen below, and the push then disables and
    /// masks it again.
    /// </summary>
    public static void runUI(string UIPath, params object[] param)
    {
        popUI();
        pushUI(UIPath, param);
    }

    public static void clear()
    {
        // Ends page tracking for every stacked name before emptying the list. The GameObjects are
        // left in place, and replaceScene loads a new scene right after.
        foreach (var item in m_uiNames)
        {
            string uiname = getUIName(item);
            PluginUmeng.PageEnd(uiname);
        }
        m_uiNames.Clear();
    }
    public static string getUIPath(string resName)
    {
        string basepath = "Prefabs/ui";
        return basepath + "/" + resName;
    }

    public static string getUIName(string uiPath)
    {
        // For example, "home/UIShop" gives "UIShop". Without a '/', LastIndexOf returns -1, so the
        // whole string is returned.
        int index = uiPath.LastIndexOf("/");
        return uiPath.Substring(index + 1);
    }

    
}
