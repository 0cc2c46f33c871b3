using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SimpleFramework.Manager
{
    /// <summary>
    /// The socket to the game server. One connection at a time: ConnectNetwork opens it (host and port
    /// from the Lua config, serverHost / serverPort), SendMessage writes one framed message and remembers
    /// who waits for the reply, CloseNetwork drops it. Replies come back in request order with their proto
    /// id. A frame is [4-byte big-endian body length][4-byte big-endian proto id][body]; the body is the
    /// protobuf bytes of protocol/protocolhelper.lua.
    /// Socket work runs on background threads; every callback and notification is delivered from Update on
    /// the main thread. Lives on the "NetworkManager" object (ManagerName.Network), kept across scenes.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>1 connected, -1 timed out, -2 failed.</summary>
        public delegate void NetworkConnectCB(int ret);
        /// <summary>A reply: its proto id and its body.</summary>
        public delegate void NetworkMessageCB(int protoNum, byte[] data);

        public const int CONNECT_OK = 1;
        public const int CONNECT_TIMEOUT = -1;
        public const int CONNECT_ERROR = -2;

        /// <summary>Seconds (real time) a connect may take before it counts as timed out.</summary>
        public static float ConnectTimeout = 5f;
        /// <summary>Seconds (real time) a request may wait for its reply before the connection counts as lost.</summary>
        public static float ReplyTimeout = 10f;

        const int MaxBody = 1 << 20;

        /// <summary>One socket and everything waiting on it; a closed one delivers nothing more.</summary>
        class Connection
        {
            public TcpClient client;
            public NetworkStream stream;
            public volatile bool closed;
            public readonly Queue<NetworkMessageCB> waiting = new Queue<NetworkMessageCB>();
            public readonly Stopwatch sinceRequest = new Stopwatch();
        }

        static NetworkManager m_instance;

        readonly object m_lock = new object();
        readonly Queue<Action> m_mainThread = new Queue<Action>();
        Connection m_conn;

        public static NetworkManager getInstance()
        {
            // the instance is the one on the scene's NetworkManager object
            if (m_instance == null || GameObject.Find(ManagerName.Network) != m_instance.gameObject)
            {
                GameObject go = GameObject.Find(ManagerName.Network);
                if (go == null)
                {
                    go = new GameObject(ManagerName.Network);
                    DontDestroyOnLoad(go);
                }
                NetworkManager mgr = go.GetComponent<NetworkManager>();
                m_instance = mgr != null ? mgr : go.AddComponent<NetworkManager>();
            }
            return m_instance;
        }

        void Awake()
        {
            m_instance = this;
        }

        /// <summary>True while a connection is open.</summary>
        public bool IsConnected
        {
            get { Connection c = m_conn; return c != null && !c.closed && c.stream != null; }
        }

        /// <summary>Opens a new connection (dropping any open one) and answers cb with 1, -1 or -2.</summary>
        public void ConnectNetwork(NetworkConnectCB cb)
        {
            CloseNetwork();
            string host;
            int port;
            try
            {
                host = LuaManager.getConfigData("serverHost");
                port = Util.Int(LuaManager.getConfigData("serverPort"));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                host = string.Empty;
                port = 0;
            }
            if (string.IsNullOrEmpty(host) || port <= 0)
            {
                Debug.LogError("NetworkManager: no serverHost/serverPort in the config");
                Post(() => { if (cb != null) cb(CONNECT_ERROR); });
                return;
            }

            Connection conn = new Connection();
            conn.client = new TcpClient();
            m_conn = conn;
            Debug.Log(string.Format("NetworkManager connect {0}:{1}", host, port));
            int timeoutMs = (int)(ConnectTimeout * 1000);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                int ret;
                try
                {
                    if (conn.client.ConnectAsync(host, port).Wait(timeoutMs))
                    {
                        conn.stream = conn.client.GetStream();
                        ret = CONNECT_OK;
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
                if (ret != CONNECT_OK)
                {
                    Shut(conn);
                }
                else
                {
                    Thread reader = new Thread(() => ReadLoop(conn));
                    reader.IsBackground = true;
                    reader.Name = "NetworkManager reader";
                    reader.Start();
                }
                Post(() =>
                {
                    if (conn != m_conn)
                    {
                        return;
                    }
                    if (ret != CONNECT_OK)
                    {
                        m_conn = null;
                    }
                    if (cb != null)
                    {
                        cb(ret);
                    }
                });
            });
        }

        /// <summary>Sends one message; callback gets the reply. Without a connection it is a network error.</summary>
        public void SendMessage(int protoNum, byte[] data, NetworkMessageCB callback)
        {
            Connection conn = m_conn;
            if (conn == null || conn.stream == null)
            {
                Debug.LogError("NetworkManager: SendMessage " + protoNum + " without a connection");
                Post(() => NetworkError(null));
                return;
            }
            if (conn.closed)
            {
                // lost a moment ago: its network error is already on the way
                return;
            }
            data = data ?? new byte[0];
            byte[] frame = new byte[8 + data.Length];
            WriteInt(frame, 0, data.Length);
            WriteInt(frame, 4, protoNum);
            Buffer.BlockCopy(data, 0, frame, 8, data.Length);
            try
            {
                lock (conn.waiting)
                {
                    conn.waiting.Enqueue(callback);
                    if (!conn.sinceRequest.IsRunning)
                    {
                        conn.sinceRequest.Restart();
                    }
                }
                conn.stream.Write(frame, 0, frame.Length);
                conn.stream.Flush();
            }
            catch (Exception e)
            {
                Debug.Log("NetworkManager send failed: " + e.Message);
                Lost(conn);
            }
        }

        /// <summary>Drops the connection, if any; nothing more is delivered from it.</summary>
        public void CloseNetwork()
        {
            Connection conn = m_conn;
            m_conn = null;
            if (conn != null)
            {
                Shut(conn);
            }
        }

        static void Shut(Connection conn)
        {
            conn.closed = true;
            try
            {
                conn.client.Close();
            }
            catch (Exception)
            {
            }
        }

        void ReadLoop(Connection conn)
        {
            try
            {
                byte[] head = new byte[8];
                while (!conn.closed)
                {
                    if (!ReadFully(conn.stream, head, 8))
                    {
                        break;
                    }
                    int len = ReadInt(head, 0);
                    int proto = ReadInt(head, 4);
                    if (len < 0 || len > MaxBody)
                    {
                        throw new InvalidDataException("bad frame length " + len);
                    }
                    byte[] body = new byte[len];
                    if (!ReadFully(conn.stream, body, len))
                    {
                        break;
                    }
                    Post(() => Deliver(conn, proto, body));
                }
            }
            catch (Exception e)
            {
                if (!conn.closed)
                {
                    Debug.Log("NetworkManager read failed: " + e.Message);
                }
            }
            Lost(conn);
        }

        /// <summary>The connection ended without CloseNetwork: a network error once, on the main thread.</summary>
        void Lost(Connection conn)
        {
            if (conn.closed)
            {
                return;
            }
            Shut(conn);
            Post(() => NetworkError(conn));
        }

        void NetworkError(Connection conn)
        {
            if (conn != null && conn != m_conn)
            {
                return;
            }
            if (conn != null)
            {
                m_conn = null;
            }
            Debug.Log("NetworkManager: connection lost");
            UNotificationCenter.sharedNotificationCenter().postNotification("Msg_NetworkError");
        }

        void Deliver(Connection conn, int proto, byte[] body)
        {
            if (conn.closed || conn != m_conn)
            {
                return;
            }
            NetworkMessageCB cb = null;
            lock (conn.waiting)
            {
                if (conn.waiting.Count > 0)
                {
                    cb = conn.waiting.Dequeue();
                }
                if (conn.waiting.Count > 0)
                {
                    conn.sinceRequest.Restart();
                }
                else
                {
                    conn.sinceRequest.Reset();
                }
            }
            if (cb == null)
            {
                Debug.LogWarning("NetworkManager: reply " + proto + " that nobody waits for");
                return;
            }
            cb(proto, body);
        }

        void Post(Action a)
        {
            lock (m_lock)
            {
                m_mainThread.Enqueue(a);
            }
        }

        void Update()
        {
            while (true)
            {
                Action a;
                lock (m_lock)
                {
                    if (m_mainThread.Count == 0)
                    {
                        break;
                    }
                    a = m_mainThread.Dequeue();
                }
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            Connection conn = m_conn;
            if (conn != null && !conn.closed && conn.sinceRequest.IsRunning && conn.sinceRequest.Elapsed.TotalSeconds > ReplyTimeout)
            {
                Debug.Log("NetworkManager: no reply in " + ReplyTimeout + " s");
                Shut(conn);
                NetworkError(conn);
            }
        }

        void OnDestroy()
        {
            CloseNetwork();
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        static bool ReadFully(NetworkStream s, byte[] b, int n)
        {
            int got = 0;
            while (got < n)
            {
                int r = s.Read(b, got, n - got);
                if (r <= 0)
                {
                    return false;
                }
                got += r;
            }
            return true;
        }

        static void WriteInt(byte[] b, int off, int v)
        {
            b[off] = (byte)(v >> 24);
            b[off + 1] = (byte)(v >> 16);
            b[off + 2] = (byte)(v >> 8);
            b[off + 3] = (byte)v;
        }

        static int ReadInt(byte[] b, int off)
        {
            return (b[off] << 24) | (b[off + 1] << 16) | (b[off + 2] << 8) | b[off + 3];
        }
    }
}
