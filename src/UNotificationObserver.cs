/*
 * Holds one subscription: an event name and either a C# delegate or a Lua function, with FuncType
 * recording which constructor made it. performSelector passes the name and the posted argument
 * array to whichever handler is set. It does nothing when the name is null.
 */
using UnityEngine;
using LuaInterface;

public class UNotificationObserver
{
    protected string						m_name;						// 观察的事件名称
    protected UNotificationEventHandler		m_handler;					// 事件函数
    protected LuaFunction					m_luaHandle;				// lua事件函数
    public int FuncType;												// 调用方式 1为 UNotificationEventHandler 2位 LuaFunction
    
    public UNotificationObserver(string name, UNotificationEventHandler handler)
    {
        m_handler						= handler;
        m_luaHandle						= null;
        m_name							= name;
        FuncType						= 1;
    }
    
    public UNotificationObserver(string name, LuaFunction handler)
    {
        m_handler						= null;
        m_luaHandle						= handler;
        m_name							= name;
        FuncType						= 2;
    }
    
    public void performSelector(object[] param)
    {
        if (m_name == null)
        {
            return;
        }
        if (m_handler != null)
        {
            m_handler(m_name, param);
        }
        if (m_luaHandle != null)
        {
            // Call receives two arguments: the name and the whole argument array as a single
            // value.
            m_luaHandle.Call(m_name, param);
        }
    }
    
    //--------------
    //  外部访问接口
    //--------------
    public UNotificationEventHandler getHandler()
    {
        return m_handler;
    }
    
    public LuaFunction getLuaHandler()
    {
        return m_luaHandle;
    }
    
    public string getName()
    {
        return m_name;
    }
}
