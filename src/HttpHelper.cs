/*
 * Runs one HTTP request at a time with Unity's WWW and hands the result to either a C# delegate or
 * a Lua function. Request stores a RequestData and starts the requestData coroutine. That
 * coroutine waits for the download, stores a ReceiveData and schedules receiveCallback 0.1 seconds
 * later. receiveCallback calls back, disposes the WWW and clears both fields. A non-null
 * m_requestData marks the helper busy, so a second Request made before the callback has run is
 * rejected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using SLua;

public class HttpHelper : ObjectBase
{
    protected RequestData m_requestData;
    protected ReceiveData m_receiveData;

    public delegate void HttpCallback(bool state, WWW www);

    public class RequestData
    {
        public string Url;
        public HttpCallback Callback;
        public LuaFunction LuaCallback;
        /// <summary>
        /// 1 selects Callback and 2 selects LuaCallback in receiveCallback; each constructor sets
        /// the matching value.
        /// </summary>
        public int callbackType;
        public RequestData(string url, HttpCallback callback)
        {
            Url = url;
            Callback = callback;
            LuaCallback = null;
            callbackType = 1;
        }
        public RequestData(string url, LuaFunction callback)
        {
            Url = url;
            Callback = null;
            LuaCallback = callback;
            callbackType = 2;
        }
    }

    public class ReceiveData
    {
        public WWW www;
        public ReceiveData(WWW w)
        {
            www = w;
        }
    }
    
    /// <summary>
    /// Set in Start; null until this component has started.
    /// </summary>
    public static HttpHelper Instance = null;

    [NoToLua]
    public void Request(string url, HttpCallback callback)
    {
        if (m_requestData != null)
        {
            print("HttpHelper Request is busy!");
            return;
        }
        m_requestData = new RequestData(url, callback);
        StartCoroutine("requestData");
    }
    public void Request(string url, LuaFunction callback)
    {
        if (m_requestData != null)
        {
            print("HttpHelper Request is busy!");
            // The rejected Lua function is released and never called, so the Lua caller gets no
            // reply for this request.
            callback.Dispose();
            return;
        }
        m_requestData = new RequestData(url, callback);
        StartCoroutine("requestData");
    }

    [NoToLua]
    IEnumerator requestData() {
        WWW www = new WWW(m_requestData.Url);
        yield return www;

        m_receiveData = new ReceiveData(www);

        StopCoroutine("requestData");

        // Invoke finds receiveCallback by name; it runs on the main thread 0.1 seconds after the
        // download finishes.
        Invoke("receiveCallback", 0.1f);
    }

    [NoToLua]
    void receiveCallback()
    {
        WWW www = m_receiveData.www;
        bool state = true;
        if (www.error != null)
        {
            state = false;
        }
        if (m_requestData.callbackType == 1)
        {
            HttpCallback cb = m_requestData.Callback;
            if (cb != null)
            {
                cb(state, www);
            }
        }
        else if (m_requestData.callbackType == 2)
        {
            LuaFunction cb = m_requestData.LuaCallback;
            // The Lua callback gets state and one table whose text entry holds the body and whose
            // other entries are the response headers by name.
            Dictionary<string, string> headerDic = www.responseHeaders;
            string text = www.text;
            LuaTable table = (LuaTable)LuaManager.callFunction("main", "NewTable")[0];
            table["text"] = text;
            foreach (KeyValuePair<string, string> de in headerDic)
            {
                table[de.Key] = de.Value;
            }
            cb.Call(state, table);
            // Each Lua callback is disposed right after its single call.
            cb.Dispose();
            table.Dispose();
        }
        // The WWW's buffers are released; clearing both fields lets the next Request start.
        www.Dispose();
        m_requestData = null;
        m_receiveData = null;
    }

    void Start()
    {
        Instance = this;
        m_requestData = null;
        m_receiveData = null;
    }

}
