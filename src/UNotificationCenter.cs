/*
 * Provides one shared publish/subscribe hub. Each observer pairs an event name with either a C#
 * delegate or a Lua function, and all observers live in one list in registration order.
 * postNotification calls the observers for a name in that order with the posted arguments. A
 * name/handler pair is registered at most once; removal works by pair or by name, and purge drops
 * every observer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class UNotificationCenter
{
    //--------------
    //  观察者队列
    //  存放观察单独事件的观察者对象
    //--------------
    protected List<UNotificationObserver> m_observers;

    //----------
    //  单例
    //----------
    protected UNotificationCenter() {}
    protected static UNotificationCenter s_sharedNotifCenter = null;
    public static UNotificationCenter sharedNotificationCenter()
    {
        if (s_sharedNotifCenter == null)
        {
            s_sharedNotifCenter = new UNotificationCenter();
            if (s_sharedNotifCenter.m_observers == null)
            {
                s_sharedNotifCenter.m_observers = new List<UNotificationObserver>();
            }
        }
        return s_sharedNotifCenter;
    }

    //------------------
    //  清除通知中心
    //------------------
    public void purgeNotificationCenter()
    {
        m_observers.Clear();
    }

    //--------------
    //  添加观察者
    //--------------
    [NoToLua]
    public void addObserver(string name, UNotificationEventHandler handler)
    {
        //-------------------------
        //  重复的观察者不再注册
        //-------------------------
        if (observerExisted(name, handler) >= 0)
        {
            return;
        }

        UNotificationObserver observer = new UNotificationObserver(name, handler);
        if (observer == null)
        {
            return;
        }
        m_observers.Add(observer);
    }

    /// <summary>
    /// A Lua handler's duplicate check uses Equals on the stored LuaFunction rather than delegate
    /// equality.
    /// </summary>
    public void addObserver(string name, LuaFunction handler)
    {
        //-------------------------
        //  重复的观察者不再注册
        //-------------------------
        if (observerExisted(name, handler) >= 0)
        {
            return;
        }

        UNotificationObserver observer = new UNotificationObserver(name, handler);
        if (observer == null)
        {
            return;
        }

        m_observers.Add(observer);
    }

    //---------------
    //  删除观察者
    //---------------
    [NoToLua]
    public void removeObserver(string name, UNotificationEventHandler handler)
    {
        if (name == null || handler == null)
        {
            return;
        }

        //---------------------
        //  遍历观察者对象的列表
        //  删除指定观察者
        //---------------------
        int index = observerExisted(name, handler);
        // Only the first matching entry is removed; since adding skips duplicates, that is the
        // only one.
        if (index >= 0)
        {
            m_observers.RemoveAt(index);
        }
    }

    public void removeObserver(string name, LuaFunction handler)
    {
        if (name == null || handler == null)
        {
            return;
        }

        //---------------------
        //  遍历观察者对象的列表
        //  删除指定观察者
        //---------------------
        int index = observerExisted(name, handler);
        if (index >= 0)
        {
            m_observers.RemoveAt(index);
        }
    }

    public void removeObserver(string name)
    {
        if (name == null)
        {
            return;
        }
        // Builds a new list without the name instead of removing in place; a post that is already
        // running walks its own copy and checks membership against the new list.
        List<UNotificationObserver> newObservers = new List<UNotificationObserver>();
        //---------------------
        //  遍历观察者对象的列表
        //  删除指定观察者
        //---------------------
        int count = m_observers.Count;
        for (int i = 0; i < count; i++)
        {
            UNotificationObserver observer = m_observers[i];
            if (observer.getName() != name)
            {
                newObservers.Add(observer);
            }
        }
        m_observers = newObservers;
    }

    //-----------------------
    //  发送指定名称的通知
    //-----------------------
    public void postNotification(string name)
    {
        // The single argument 0 becomes param = {0}, so handlers receive a one-element array, not
        // an empty one.
        postNotification(name, 0);
    }
    
    //-----------------------
    //  发送指定名称的通知
    //-----------------------
    public void postNotification(string name, params object[] param)
    {
        // A copy of the list is walked, so a handler may add or remove observers or purge the hub:
        // observers added during the post are not called, removed ones are not called any more.
        List<UNotificationObserver> observers = new List<UNotificationObserver>(m_observers);
        int count = observers.Count;
        for (int i = 0; i < count; i++)
        {
            UNotificationObserver observer = observers[i];
            // Contains compares by reference, so an observer removed earlier in the same post is
            // skipped even though the copy still holds it.
            if (observer.getName() == name && m_observers.Contains(observer))
            {
                observer.performSelector(param);
            }
        }
    }

    //----------------------------------------------------
    //  对象存在性判别
    //----------------------------------------------------
    protected int observerExisted(string name, UNotificationEventHandler handler)
    {
        // Returns the index of the first observer with this name and delegate, or -1 when there is
        // none.
        int count = m_observers.Count;
        for (int i = 0; i < count; i++)
        {
            UNotificationObserver observer	= m_observers[i];
            if (observer.getName() == name && observer.getHandler() == handler)
            {
                return i;
            }
        }
        return -1;
    }

    protected int observerExisted(string name, LuaFunction handler)
    {
        int count = m_observers.Count;
        for (int i = 0; i < count; i++)
        {
            UNotificationObserver observer	= m_observers[i];
            LuaFunction func				= observer.getLuaHandler();
            // The func != null check skips delegate observers, whose Lua handler is null.
            if (observer.getName() == name && func != null && func.Equals(handler) == true)
            {
                return i;
            }
        }
        return -1;
    }
}
