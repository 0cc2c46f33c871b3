/*
 * Keeps one TCP connection to the game server: a background thread does the blocking connect and
 * the reads, and Update on Unity's main thread does the rest. The thread only leaves its connect
 * result, the received messages and a lost flag in fields guarded by m_lock. Update takes them out
 * and calls the connect callback, then each reply's callback, then reports a lost connection. A
 * thread whose connection is no longer m_conn throws its results away.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace SimpleFramework.Manager
{
    /// <summary>
    /// The socket to the game server (serverHost / serverPort of the Lua config), one connection at a time.
    /// A message is [4-byte big-endian body length][4-byte big-endian proto id][body]; replies come back in
    /// the order of the requests. One thread connects and reads; Update hands what it got to the callbacks.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        //ret 1:连接成功, -1:超时, -2:连接失败
        public delegate void NetworkConnectCB(int ret);
        public delegate void NetworkMessageCB(int protoNum, byte[] data);

        const int CONNECT_OK = 1;
        const int CONNECT_TIMEOUT = -1;
        const int CONNECT_ERROR = -2;
        const int ConnectTimeout = 5000;    // 毫秒

        class Connection
        {
            public Socket socket;
            public string host;
            public int port;
        }

        static NetworkManager m_instance;

        NetworkConnectCB m_connectCallback;
        /// <summary>
        /// Callbacks of sent requests, oldest first. Only the main thread touches this queue, so it
        /// is not under m_lock. Update pairs each received message with the callback at its head,
        /// so replies must come one per request and in order.
        /// </summary>
        Queue<NetworkMessageCB> m_callbacks = new Queue<NetworkMessageCB>();

        // shared with the connection's thread
        object m_lock = new object();
        Connection m_conn;
        int m_connectRet;
        Queue<KeyValuePair<int, byte[]>> m_messages = new Queue<KeyValuePair<int, byte[]>>();
        bool m_lost;

        public static NetworkManager getInstance()
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject(ManagerName.Network);
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<NetworkManager>();
            }
            return m_instance;
        }

        public void ConnectNetwork(NetworkConnectCB cb)
        {
            // Closes any previous connection first, so its socket, queued callbacks and messages
            // are gone before the new connection becomes current.
            CloseNetwork();
            Connection conn = new Connection();
            conn.host = LuaManager.getConfigData("serverHost");
            conn.port = Util.Int(LuaManager.getConfigData("serverPort"));
            conn.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            Debug.Log(string.Format("NetworkManager connect {0}:{1}", conn.host, conn.port));
            lock (m_lock)
            {
                m_conn = conn;
            }
            m_connectCallback = cb;
            Thread thread = new Thread(new ParameterizedThreadStart(SocketThread));
            thread.IsBackground = true;
            thread.Start(conn);
        }

        public void SendMessage(int protoNum, byte[] data, NetworkMessageCB callback)
        {
            Connection conn = m_conn;
            // If not yet connected or already closed, no frame is sent and no callback is queued.
            // The lost flag makes the next Update close the connection and post Msg_NetworkError.
            if (conn == null || !conn.socket.Connected)
            {
                lock (m_lock)
                {
                    m_lost = true;
                }
                return;
            }
            // The frame is a 4-byte body length, a 4-byte proto id, then the body, both numbers
            // big-endian. For proto 1001 and a 3-byte body the 11 bytes are 00 00 00 03, 00 00 03
            // E9, then the body.
            byte[] buffer = new byte[8 + data.Length];
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length)).CopyTo(buffer, 0);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(protoNum)).CopyTo(buffer, 4);
            data.CopyTo(buffer, 8);
            m_callbacks.Enqueue(callback);
            try
            {
                conn.socket.Send(buffer);
            }
            catch (Exception e)
            {
                Debug.Log("NetworkManager send failed: " + e.Message);
                lock (m_lock)
                {
                    m_lost = true;
                }
            }
        }

        /// <summary>
        /// Drops the connection; nothing more of it reaches a callback.
        /// </summary>
        public void CloseNetwork()
        {
            Connection conn;
            lock (m_lock)
            {
                conn = m_conn;
                m_conn = null;
                m_connectRet = 0;
                m_messages.Clear();
                m_lost = false;
            }
            m_connectCallback = null;
            m_callbacks.Clear();
            if (conn != null)
            {
                // Closing the socket makes a Receive blocked in SocketThread fail. The thread's
                // catch swallows the error, and because its connection is no longer current it
                // sets no lost flag.
                conn.socket.Close();
            }
        }

        void SocketThread(object obj)
        {
            Connection conn = (Connection)obj;
            int ret = CONNECT_OK;
            try
            {
                // The begin/wait pair puts a time limit on the connect, and EndConnect rethrows a
                // failed connect as CONNECT_ERROR. After a timeout the socket is left to
                // CloseNetwork, which Update calls for any result other than CONNECT_OK.
                IAsyncResult ar = conn.socket.BeginConnect(conn.host, conn.port, null, null);
                if (ar.AsyncWaitHandle.WaitOne(ConnectTimeout, false))
                {
                    conn.socket.EndConnect(ar);
                }
                else
                {
                    ret = CONNECT_TIMEOUT;
                }
            }
            catch (Exception)
            {
                ret = CONNECT_ERROR;
            }
            lock (m_lock)
            {
                // If ConnectNetwork or CloseNetwork ran meanwhile, this connection is stale and
                // nothing of it may reach Update.
                if (conn != m_conn)
                {
                    return;
                }
                m_connectRet = ret;
            }
            if (ret != CONNECT_OK)
            {
                return;
            }
            try
            {
                byte[] head = new byte[8];
                // Each pass reads one message. For example, header 00 00 00 05 00 00 03 E9 gives a
                // 5-byte body for proto 1001. A zero length reads nothing and queues an empty
                // body. A negative length makes the array allocation throw, which ends the loop
                // like a read error.
                while (Receive(conn.socket, head))
                {
                    byte[] body = new byte[IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 0))];
                    if (!Receive(conn.socket, body))
                    {
                        break;
                    }
                    lock (m_lock)
                    {
                        if (conn != m_conn)
                        {
                            return;
                        }
                        m_messages.Enqueue(new KeyValuePair<int, byte[]>(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 4)), body));
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (m_lock)
            {
                if (conn == m_conn)
                {
                    m_lost = true;
                }
            }
        }

        /// <summary>
        /// Socket.Receive may return fewer bytes than asked, so this loops until the buffer is
        /// full. A return of 0 means the peer closed, giving false; an empty buffer gives true at
        /// once.
        /// </summary>
        static bool Receive(Socket socket, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int len = socket.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
                if (len <= 0)
                {
                    return false;
                }
                offset += len;
            }
            return true;
        }

        void Update()
        {
            int ret;
            lock (m_lock)
            {
                ret = m_connectRet;
                m_connectRet = 0;
            }
            if (ret != 0)
            {
                NetworkConnectCB cb = m_connectCallback;
                // The field is cleared before the call, so a callback that calls ConnectNetwork
                // keeps the new callback it sets.
                m_connectCallback = null;
                if (ret != CONNECT_OK)
                {
                    CloseNetwork();
                }
                cb(ret);
            }

            while (true)
            {
                KeyValuePair<int, byte[]> msg;
                // The lock is held only for the dequeue, so callbacks run unlocked and may call
                // SendMessage or CloseNetwork. CloseNetwork empties m_messages, which ends this
                // loop.
                lock (m_lock)
                {
                    if (m_messages.Count == 0)
                    {
                        break;
                    }
                    msg = m_messages.Dequeue();
                }
                m_callbacks.Dequeue()(msg.Key, msg.Value);
            }

            bool lost;
            lock (m_lock)
            {
                lost = m_lost;
                m_lost = false;
            }
            if (lost)
            {
                Debug.Log("NetworkManager: network error");
                CloseNetwork();
                UNotificationCenter.sharedNotificationCenter().postNotification("Msg_NetworkError");
            }
        }

        void OnDestroy()
        {
            CloseNetwork();
        }
    }
}
