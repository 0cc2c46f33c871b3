/*
 * Base behaviour for UI screens. Each time it is enabled, it sets UIRoot fitting for the 640x960
 * design size and registers click handlers that call the Lua function onButtonClick. It remembers
 * each button's enabled state by GameObject name in m_buttonsState. Because of that, unregistering
 * disables buttons without losing their state, and registering again restores it. Static helpers
 * collect TableViews or UIScrollViews under a node, getButtons collects buttons without entering
 * scroll views, and AddMaskLayer and RemoveMaskLayer show or hide a mask child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBase : ObjectBase
{
    public ArrayList Data;
	/// <summary>
	/// Holds the enabled state for each button name; buttons that share a name share one entry. It
	/// is created by registerTouchHandler or unregisterTouchHandler.
	/// </summary>
	protected Dictionary<string, bool> m_buttonsState;

	[NoToLua]
	public void OnEnable()
	{
		base.OnEnable();
		print(string.Format("{0} OnEnable", this.getModName()));
		// Init and registration run on every enable, so a re-enabled screen applies its remembered
		// button states again.
		this.Init();
        this.registerTouchHandler();
	}

	[NoToLua]
	public void OnDestroy()
	{
		base.OnDestroy();
        print(string.Format("{0} OnDestroy", this.getModName()));
	}

	/// <summary>
	/// Uses the tighter axis: if the screen is relatively wider than 640x960 only the height is
	/// fitted, e.g. 1280x960 gives x 2 over y 1. fitHeight is always true.
	/// </summary>
	protected void Init()
	{
		float xRate = Screen.width / designWidth;
		float yRate = Screen.height / designHeight;
		bool fitWidth = true;
		bool fitHeight = true;
		if(xRate > yRate)
		{
			fitWidth = false;
		}
		UIRoot uiRoot = this.GetComponent<UIRoot>();
		if(uiRoot != null)
		{
			uiRoot.fitWidth = fitWidth;
			uiRoot.fitHeight = fitHeight;
		}
	}

	protected float designWidth = 640;
	protected float designHeight = 960;

    protected virtual string getModName()
    {
        return this.ToString();
    }

	// 注册按钮点击事件
	public virtual void registerTouchHandler()
	{
		if (m_buttonsState == null)
		{
			m_buttonsState = new Dictionary<string, bool>();
		}
        List<UIButton> buttons = this.getButtons(this.transform);
        foreach (UIButton button in buttons)
		{
			// 按钮状态要继续保持
			
			bool buttonState = true;
			string buttonName = button.gameObject.name;
			// A button seen before gets its remembered state back. A new one defaults to enabled,
			// and that default is stored.
			if (m_buttonsState.ContainsKey(buttonName))
			{
				buttonState = m_buttonsState[buttonName];
			}
			this.setButtonTouchEnable(button, buttonState, false, false);
            UIEventListener.Get(button.gameObject).onClick = onButtonClick;
            this.registerLuaFunction("onButtonClick");
		}
	}

	// 反注册按钮点击事件
	public virtual void unregisterTouchHandler()
	{
		if (m_buttonsState == null)
		{
			m_buttonsState = new Dictionary<string, bool>();
		}
		List<UIButton> buttons = this.getButtons(this.transform);
		foreach (UIButton button in buttons)
		{
			// 按钮状态要继续保持
			
			bool buttonState = false;
			// Passing bLockState as true leaves the remembered state untouched, so a later
			// registerTouchHandler can restore what the button had before.
			this.setButtonTouchEnable(button, buttonState, true, false);
            UIEventListener.Get(button.gameObject).onClick = null;
		}
	}

	public virtual void registerDragHanler(UIButton button)
	{
		if (button != null)
		{
            UIEventListener.Get(button.gameObject).onDragStart = onButtonDragStart;
			UIEventListener.Get(button.gameObject).onDrag = onButtonDrag;
            UIEventListener.Get(button.gameObject).onDragEnd = onButtonDragEnd;
		}
	}

    public virtual void unregisterDragHanler(UIButton button)
    {
        if (button != null)
        {
            UIEventListener.Get(button.gameObject).onDragStart = null;
            UIEventListener.Get(button.gameObject).onDrag = null;
            UIEventListener.Get(button.gameObject).onDragEnd = null;
        }
    }

    public void AddMaskLayer()
    {
		string layerName = "base/ui_mask";
        string maskLayer = UIController.getUIName(layerName);
        // The mask is looked up by name among direct children. A missing mask is created from the
        // prefab at depth 100; an existing one is only reactivated.
        Transform mask = this.transform.FindChild(maskLayer);
        if (mask == null)
        {
            UnityEngine.Object prefab = AssetsManager.Load(UIController.getUIPath(layerName));
            GameObject maskObject = Instantiate(prefab) as GameObject;
            maskObject.transform.parent = this.transform;
            maskObject.name = maskLayer;
            maskObject.GetComponent<UISprite>().depth = 100;
        }
        else
        {
            mask.gameObject.SetActive(true);
        }
    }

    public void RemoveMaskLayer()
    {
		string layerName = "base/ui_mask";
		string maskLayer = UIController.getUIName(layerName);
        Transform mask = this.transform.FindChild(maskLayer);
        if (mask != null)
        {
            // The mask is hidden, not destroyed, so AddMaskLayer can reuse it.
            mask.gameObject.SetActive(false);
        }
    }

    // 获取tableview子节点下全部的tableview
    public static List<TableView> getTableviews(Transform transform)
    {
        List<TableView> found = new List<TableView>();
        TableView tableview = transform.GetComponent<TableView>();
        // The recursion stops at the first TableView on each branch, so a TableView nested inside
        // another one is not returned.
        if (tableview != null)
        {
            found.Add(tableview);
        }
        else
        {
            int childCount = transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                List<TableView> tableviews = getTableviews(child);
                if (tableviews.Count > 0)
                {
                    found.AddRange(tableviews);
                }
            }
        }
        return found;
    }

	// 获取scrollview子节点下全部的scrollview
	public static List<UIScrollView> getScrollviews(Transform transform)
	{
		List<UIScrollView> found = new List<UIScrollView>();
		UIScrollView scrollview = transform.GetComponent<UIScrollView>();
		// Same walk as getTableviews: the descendants of a scroll view are not searched.
		if (scrollview != null)
		{
			found.Add(scrollview);
		}
		else
		{
			int childCount = transform.childCount;
			for (int i = 0; i < childCount; ++i)
			{
				Transform child = transform.GetChild(i);
				List<UIScrollView> scrollviews = getScrollviews(child);
				if (scrollviews.Count > 0)
				{
					found.AddRange(scrollviews);
				}
			}
		}
		return found;
	}

    // 获取子节点下全部的button
    public virtual List<UIButton> getButtons(Transform transform)
    {
        List<UIButton> buttons = new List<UIButton>();
        UIButton button = transform.GetComponent<UIButton>();
        // A button's own children are not searched, and the walk does not enter a UIScrollView.
        // Buttons inside lists are therefore left to the list's cells or to
        // getButtonsFromTableView.
        if (button != null)
        {
            buttons.Add(button);
        }
        else
        {
			UIScrollView scroll = transform.GetComponent<UIScrollView>();
			if (scroll == null)
			{
				int childCount = transform.childCount;
				for (int i = 0; i < childCount; ++i)
				{
					Transform child = transform.GetChild(i);
					List<UIButton> bts = getButtons(child);
					if (bts.Count > 0)
					{
						buttons.AddRange(bts);
					}
				}
			}
        }
        return buttons;
    }

    // 获取子节点下全部的button
    public virtual List<UIButton> getButtonsFromTableView(Transform tableview)
    {
        List<UIButton> buttons = new List<UIButton>();
        UIScrollView scroll = tableview.GetComponent<UIScrollView>();
        // The search starts below the scroll view itself, where getButtons would otherwise stop. A
        // node that is not a scroll view gives an empty list.
        if (scroll != null)
        {
            int childCount = tableview.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform child = tableview.GetChild(i);
                List<UIButton> bts = this.getButtons(child);
                if (bts.Count > 0)
                {
                    buttons.AddRange(bts);
                }
            }
        }
        return buttons;
    }

    public virtual void onButtonClick(GameObject button)
    {
        this.callLuaFunction("onButtonClick", button);
    }

	public virtual void onButtonDragStart(GameObject button)
	{
		this.callLuaFunction("onButtonDragStart", button);
	}
    public virtual void onButtonDrag(GameObject button, Vector2 delta)
    {
        this.callLuaFunction("onButtonDrag", button, delta.x, delta.y);
    }

	public virtual void onButtonDragEnd(GameObject button)
	{
		this.callLuaFunction("onButtonDragEnd", button);
	}

    // 设置按钮可触摸
    public void setButtonTouchEnable(UIButton button, bool enable, bool bLockState = false, bool bLockColor = false)
    {
        // 按钮状态要继续保持
        if (!bLockState)
        {
            string buttonName = button.gameObject.name;
            // When bLockState is false, the map must already exist; registerTouchHandler and
            // unregisterTouchHandler create it.
            if (!m_buttonsState.ContainsKey(buttonName))
            {
                m_buttonsState.Add(buttonName, enable);
            }
            else 
            {
                m_buttonsState[buttonName] = enable;
			}
		}
		button.isEnabled = enable;
    }

}
