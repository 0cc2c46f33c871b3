/*
 * Keeps a single registry of loaded Lua scripts: newInstance creates the LuaManager with its
 * LuaScriptMgr, and each script name maps to a LuaData that caches that script's functions and
 * tables. Static helpers look a script up through Instance and call a cached function. The
 * protocol helpers use this path to route message encoding, decoding and name to id lookup through
 * protocol/protocolhelper. Instance is null before newInstance and after Destroy, so every static
 * helper needs the manager to exist and the named script and function to be registered.
 */
using System;
using UnityEngine;

using LuaInterface;
using SLua;
using SimpleFramework;
using System.Collections.Generic;


public class LuaManager {
    
    protected  LuaScriptMgr mgr;

    protected Dictionary<string, LuaData> m_data;

    
    protected LuaManager() {
        m_data = new Dictionary<string, LuaData>();
        mgr = new LuaScriptMgr();
    }

    /// <summary>
    /// Backing field for Instance; set only by newInstance and cleared by Destroy.
    /// </summary>
    protected static LuaManager m_manager = null;

    public static LuaManager Instance {
        get {
            return m_manager;
        }
    }

    
    [NoToLua]
    static public void newInstance() {
        m_manager = new LuaManager();
    }

    [NoToLua]
    public void Destroy()
    {
        mgr.Destroy();
        mgr = null;
        // After this, Instance is null and newInstance must run again before any helper is used.
        m_manager = null;
    }

    [NoToLua]
    public LuaScriptMgr getMgr()
    {
        return mgr;
    }

    static public void addSearchPath(string relativePath)
    {
        LuaScriptMgr.addSearchPath(relativePath);
    }

    [NoToLua]
    static public byte[] getLuaSendData(string protoName, params object[] param) {
        LuaFunction func = m_manager["protocol/protocolhelper"].getFunction("ProtoHelper.getSendPbData");
        // With parameters, the whole param array goes to the Lua function as one second argument
        // after protoName.
        if (param != null && param.Length > 0)
        {
            func.Call(protoName, param);
        }
        else
        {
            func.Call(protoName);
        }

        // The encoded bytes are taken from LuaHelper.StringBuffer after the call, not from
        // func.Call's return values.
        return LuaHelper.StringBuffer;

    }

    [NoToLua]
    static public LuaTable getLuaReceiveData(string protoName, byte[] msg)
    {
        LuaFunction func = m_manager["protocol/protocolhelper"].getFunction("ProtoHelper.getReceiveMsgData");
        // The raw bytes go to Lua wrapped in a LuaStringBuffer, and the first result must be a
        // table or the cast throws.
        LuaStringBuffer sb = new LuaStringBuffer(msg);
        return (LuaTable)func.Call(protoName, sb)[0];
    }

    static public int getProtoId(string protoName)
    {
        LuaFunction func = m_manager["protocol/protocolhelper"].getFunction("ProtoHelper.getProtoId");
        int msgId = Util.Int(func.Call(protoName)[0]);
        return msgId;
    }

    static public int getTableArrayCount(LuaTable table)
    {
        return Util.Int(LuaManager.callFunction("main", "getTableArrayCount", table)[0]);
    }

    static public string getProtoName(int protoId)
    {
        // Reverse of getProtoId: maps a message id back to its name.
        LuaFunction func = m_manager["protocol/protocolhelper"].getFunction("ProtoHelper.getProtoName");
        string protoName = func.Call(protoId)[0].ToString();
        return protoName;
    }

    static public string getConfigData(string key)
    {
        object data = LuaManager.callFunction("config/config", "getConfigData", key)[0];
       
        string str = String.Empty;
        // A null first result from Lua is returned as an empty string.
        if(data != null)
			str = data.ToString();
        return str;
    }

    static public bool ConfigHaveKey(string key)
    {
        // Asks the Lua function ConfigHaveSwitch and converts its first result with Util.Bool.
        object data = LuaManager.callFunction("config/config", "ConfigHaveSwitch", key)[0];
        return Util.Bool(data);
    }

    public LuaData this[string luaName]
    {
        get
        {
            // Unknown names read as null rather than throwing.
            if (!m_data.ContainsKey(luaName))
                return null;
            return m_data[luaName];
        }
        set
        {
            // Assigning a LuaData adds or replaces the entry, assigning null removes it, and null
            // for an absent name changes nothing.
            if (!m_data.ContainsKey(luaName))
            {
                if (value != null)
                {
                    m_data.Add(luaName, value);
                }
            }
            else
            {
                if (value == null)
                {
                    m_data.Remove(luaName);
                }
                else
                {
                    m_data[luaName] = value;
                }
            }
        }
    }

    [NoToLua]
    public bool isFunctionInCache(string luaName, string funcName)
    {
        // True only when the script is registered and has a cached function of that name.
        if (!m_data.ContainsKey(luaName))
        {
            return false;
        }
        LuaData data = m_data[luaName];
        if(data.getFunction(funcName) == null)
        {
            return false;
        }
        return true;
    }
        
    static public object[] callFunction(string luaName, string funcName, params object[] param)
    {
        // An unregistered luaName gives null here and the next line throws; an unregistered
        // funcName makes LuaData log an error and return null, so callers that index the result
        // throw.
        LuaData data = Instance[luaName];
        return data.callFunction(funcName, param);
    }
    static public object callFunctionWithOneParam(string luaName, string funcName, params object[] param)
    {

        LuaData data = Instance[luaName];
        object[] ret = data.callFunction(funcName, param);
        // Returns only the first Lua result; ret is null when the function is not registered, and
        // this index then throws.
        return ret[0];
    }
}

/// <summary>
/// Per-script cache of Lua functions and tables by name; setFunction and setTable follow the same
/// add, replace or remove-on-null rule as the LuaManager indexer.
/// </summary>
public class LuaData {
    public LuaData(string luaName) {
        Name = luaName;
        m_luaFunc = new Dictionary<string, LuaFunction>();
        m_luaTable = new Dictionary<string, LuaTable>();
    }

    public string Name
    {
        get;
        private set;
    }

    protected Dictionary<string, LuaFunction> m_luaFunc;
    public void setFunction(string funcName, LuaFunction func)
    {
        if (!m_luaFunc.ContainsKey(funcName)) {
            if (func != null) {
                m_luaFunc.Add(funcName, func);
            }
        }  else  {
            if (func == null) {
                m_luaFunc.Remove(funcName);
            }  else  {
                m_luaFunc[funcName] = func;
            }
        }
    }

    public LuaFunction getFunction(string funcName) {
        if (!m_luaFunc.ContainsKey(funcName))
            return null;
        return m_luaFunc[funcName];
    }

    public object[] callFunction(string funcName, params object[] param)
    {
        if (!m_luaFunc.ContainsKey(funcName))
        {
            // A missing function is logged and yields null rather than an exception.
            Debug.LogError(string.Format("LuaManager callFunction function null:{0}", funcName));
            return null;
        }
        LuaFunction func = m_luaFunc[funcName];
        return func.Call(param);
    }


    protected Dictionary<string, LuaTable> m_luaTable;
    public void setTable(string tableName, LuaTable table)
    {
        if (!m_luaTable.ContainsKey(tableName))
        {
            if (table != null)
            {
                m_luaTable.Add(tableName, table);
            }
        }
        else
        {
            if (table == null)
            {
                m_luaTable.Remove(tableName);
            }
            else
            {
                m_luaTable[tableName] = table;

            }
        }
    }

    public LuaTable getTable(string tableName)
    {
        if (!m_luaTable.ContainsKey(tableName))
            return null;
        return m_luaTable[tableName];
    }
}
