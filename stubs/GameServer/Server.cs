// Stand-in for the game's own server (the one NetworkManager talks to): a TcpListener on loopback, on the
// host and port of the game's config (assets/lua/config/config.lua serverHost/serverPort, see ServerConfig),
// speaking the framing and wire format of Wire.cs. Every answer is computed from the request:
//   PackageSign  licence check of the package signature: this stand-in always refuses (succeed=false, no signs)
//   GiftSwitch   succeed, giftstate = GiftState
//   CheckVersion sent version >= CurrentVersion: succeed; below MinVersion: extra 2 (forced); else extra 1 (optional)
//   SDKLogin     result 0 and a user id stable per uin (result 1 for an empty uin)
//   Register     a user id stable per name (fails for an empty name)
//   Login        succeed when the user id is known
//   RankList     records the user's best score and answers his rank and the top of the board, sorted by score
//   ServerTime   the time now, unix seconds
//   ChangeName   extra 0 unknown user / 1 longer than MaxNameLength / 2 same as the current name; else renames
//   ReqBill      a new bill id per request
//   BillResult   the billing side: a bill it gave out is unpaid (succeed=false) unless a test's own call set it
//                paid (PayBillForTest)
// State lives in memory for the life of the Server object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        class User { public int Id; public string Name; public int Best = -1; public long Stamp; }

        readonly object m_lock = new object();
        readonly Dictionary<string, int> m_byName = new Dictionary<string, int>();
        readonly Dictionary<string, int> m_byUin = new Dictionary<string, int>();
        readonly Dictionary<int, User> m_users = new Dictionary<int, User>();
        readonly Dictionary<string, int> m_bills = new Dictionary<string, int>();
        readonly HashSet<string> m_paidBills = new HashSet<string>();
        readonly List<TcpClient> m_clients = new List<TcpClient>();
        int m_nextUser = 10001, m_nextBill = 1;
        long m_stamp;
        TcpListener m_listener;
        Thread m_acceptThread;
        volatile bool m_stopping;

        public string Host { get; private set; }
        /// <summary>The port listened on (the one asked for, or the one the system gave for 0).</summary>
        public int Port { get; private set; }
        /// <summary>Whether it listens now (Start, until Stop).</summary>
        public bool Running { get; private set; }

        // ---- server settings ----
        /// <summary>The current app version (integer); older clients are told to update.</summary>
        public int CurrentVersion = 1;
        /// <summary>Clients below this version must update (CheckVersion extra 2).</summary>
        public int MinVersion = 1;
        /// <summary>The gift-pack switch GiftSwitch answers.</summary>
        public int GiftState = 1;
        /// <summary>Longest name ChangeName accepts.</summary>
        public int MaxNameLength = 8;
        /// <summary>How many entries of the top of the board RankList sends.</summary>
        public int RankTop = 20;
        /// <summary>Where the server's log lines go.</summary>
        public Action<string> Log = s => Console.WriteLine("[server] " + s);

        /// <summary>Every request seen, by proto name, for tests.</summary>
        public readonly List<string> Requests = new List<string>();

        public Server(string host, int port) { Host = host; Port = port; }

        public static Server Start(string host, int port)
        {
            Server s = new Server(host, port);
            s.Start();
            return s;
        }

        public void Start()
        {
            IPAddress addr;
            if (!IPAddress.TryParse(Host, out addr)) addr = Dns.GetHostAddresses(Host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            m_listener = new TcpListener(addr, Port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_stopping = false;
            Running = true;
            m_acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "game server" };
            m_acceptThread.Start();
            Log("listening on " + Host + ":" + Port);
        }

        public void Stop()
        {
            m_stopping = true;
            Running = false;
            try { if (m_listener != null) m_listener.Stop(); } catch (Exception) { }
            lock (m_clients)
            {
                foreach (TcpClient c in m_clients) try { c.Close(); } catch (Exception) { }
                m_clients.Clear();
            }
        }

        public void Dispose() { Stop(); }

        /// <summary>Drops every open connection (as a server restart or a network cut would).</summary>
        public void DropConnections()
        {
            lock (m_clients)
            {
                foreach (TcpClient c in m_clients) try { c.Client.Shutdown(SocketShutdown.Both); c.Close(); } catch (Exception) { }
                m_clients.Clear();
            }
        }

        void AcceptLoop()
        {
            while (!m_stopping)
            {
                TcpClient c;
                try { c = m_listener.AcceptTcpClient(); }
                catch (Exception) { break; }
                lock (m_clients) m_clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true, Name = "game server client" }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            try
            {
                NetworkStream s = c.GetStream();
                Frame f;
                while (!m_stopping && (f = Frame.Read(s)) != null)
                {
                    byte[] reply = Answer(f.ProtoId, f.Body);
                    if (reply == null) continue;
                    byte[] frame = Frame.Encode(f.ProtoId, reply);
                    s.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception e)
            {
                if (!m_stopping && !(e is IOException) && !(e is ObjectDisposedException)) Log("connection error: " + e.Message);
            }
            finally
            {
                lock (m_clients) m_clients.Remove(c);
                try { c.Close(); } catch (Exception) { }
            }
        }

        static WireWriter Res(bool succeed, int extra = 0) { return new WireWriter().Bool(1, succeed).Int(2, extra); }

        /// <summary>The reply body for one request (null = no reply). Public so tests can ask without a socket.</summary>
        public byte[] Answer(int protoId, byte[] body)
        {
            WireMessage q = WireMessage.Decode(body);
            string name = Protocol.Name(protoId);
            lock (m_lock)
            {
                Requests.Add(name);
                switch (protoId)
                {
                    case Protocol.PackageSign:
                        Log("PackageSign channel=" + q.Str(1) + ": refused");
                        return new WireWriter().Message(1, Res(false)).ToArray();

                    case Protocol.GiftSwitch:
                        return new WireWriter().Message(1, Res(true)).Int(2, GiftState).ToArray();

                    case Protocol.CheckVersion:
                        {
                            int v;
                            if (!int.TryParse(q.Str(2).Trim(), out v)) v = 0;
                            int extra = v >= CurrentVersion ? 0 : v < MinVersion ? 2 : 1;
                            Log("CheckVersion " + v + " (current " + CurrentVersion + "): " + (extra == 0 ? "up to date" : extra == 1 ? "optional update" : "forced update"));
                            return new WireWriter().Message(1, Res(extra == 0, extra)).ToArray();
                        }

                    case Protocol.SDKLogin:
                        {
                            string uin = q.Str(2);
                            if (uin.Length == 0) return new WireWriter().Int(1, 1).Str(2, "no uin").Long(3, 0).ToArray();
                            int id;
                            if (!m_byUin.TryGetValue(uin, out id)) m_byUin[uin] = id = NewUser("uin" + uin).Id;
                            return new WireWriter().Int(1, 0).Str(2, "").Long(3, id).ToArray();
                        }

                    case Protocol.Register:
                        {
                            string n = q.Str(1);
                            if (n.Length == 0) return new WireWriter().Message(1, Res(false)).Int(2, 0).ToArray();
                            int id;
                            if (!m_byName.TryGetValue(n, out id)) m_byName[n] = id = NewUser(n).Id;
                            Log("Register " + n + " -> " + id);
                            return new WireWriter().Message(1, Res(true)).Int(2, id).ToArray();
                        }

                    case Protocol.Login:
                        return new WireWriter().Message(1, Res(m_users.ContainsKey(q.Int(1)))).ToArray();

                    case Protocol.RankList:
                        return RankList(q.Int(1), q.Int(2));

                    case Protocol.ServerTime:
                        return new WireWriter().Message(1, Res(true)).Long(2, DateTimeOffset.UtcNow.ToUnixTimeSeconds()).ToArray();

                    case Protocol.ChangeName:
                        {
                            User u;
                            string n = q.Str(2);
                            int extra = -1;
                            if (!m_users.TryGetValue(q.Int(1), out u)) extra = 0;
                            else if (n.Length > MaxNameLength) extra = 1;
                            else if (n == u.Name) extra = 2;
                            if (extra < 0)
                            {
                                if (m_byName.ContainsKey(u.Name) && m_byName[u.Name] == u.Id) m_byName.Remove(u.Name);
                                u.Name = n;
                                if (!m_byName.ContainsKey(n)) m_byName[n] = u.Id;
                                return new WireWriter().Message(1, Res(true)).ToArray();
                            }
                            return new WireWriter().Message(1, Res(false, extra)).ToArray();
                        }

                    case Protocol.ReqBill:
                        {
                            string bill = string.Format("{0:yyyyMMdd}{1:D6}", DateTime.UtcNow, m_nextBill++);
                            m_bills[bill] = q.Int(1);
                            Log("ReqBill payid=" + q.Int(1) + " fee=" + q.Int(3) + " user=" + q.Int(4) + " -> " + bill);
                            return new WireWriter().Message(1, Res(true)).Str(2, bill).ToArray();
                        }

                    case Protocol.BillResult:
                        {
                            string bill = q.Str(1);
                            bool paid = m_bills.ContainsKey(bill) && m_paidBills.Contains(bill);
                            Log("BillResult " + bill + ": " + (paid ? "paid" : "unpaid"));
                            return new WireWriter().Message(1, Res(paid)).ToArray();
                        }

                    default:
                        Log("unknown proto " + protoId);
                        return new WireWriter().Message(1, Res(false)).ToArray();
                }
            }
        }

        /// <summary>Sets a bill as paid. Nobody pays here: only a test's own code may call this (internal: no host,
        /// setting or config can).</summary>
        internal void PayBillForTest(string billId)
        {
            lock (m_lock) m_paidBills.Add(billId);
        }

        User NewUser(string name)
        {
            User u = new User { Id = m_nextUser++, Name = name };
            m_users[u.Id] = u;
            return u;
        }

        byte[] RankList(int userId, int score)
        {
            User me;
            if (userId <= 0) return new WireWriter().Message(1, Res(false)).Int(2, 0).ToArray();
            if (!m_users.TryGetValue(userId, out me))
            {
                me = new User { Id = userId, Name = "player" + userId };
                m_users[userId] = me;
            }
            if (score > me.Best) { me.Best = score; me.Stamp = ++m_stamp; }
            List<User> board = m_users.Values.Where(u => u.Best >= 0).OrderByDescending(u => u.Best).ThenBy(u => u.Stamp).ToList();
            int myRank = board.IndexOf(me) + 1;
            WireWriter w = new WireWriter().Message(1, Res(true)).Int(2, myRank);
            for (int i = 0; i < board.Count; i++)
            {
                int rank = i + 1;
                // the top of the board, then the player just above and the player himself
                if (rank > RankTop && rank != myRank && rank != myRank - 1) continue;
                User u = board[i];
                w.Message(3, new WireWriter().Int(1, rank).Str(2, u.Name).Int(3, u.Best));
            }
            return w.ToArray();
        }
    }
}
