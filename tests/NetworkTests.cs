// NetworkManager with the game server stand-in: connect answers, a message round trip through the real Lua
// protocol helper, and the network error a lost connection posts. Callbacks arrive on the main thread, from
// the frames the test runs.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using LuaInterface;
using SimpleFramework;
using SimpleFramework.Manager;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>A fresh engine with the game's Lua tree unpacked and loaded (filelist, config, main, the protocol
/// helper), and the game server stand-in on a free loopback port written into the Lua config.</summary>
public static class NetHost
{
    /// <summary>
    /// Clears state as a new process would (storage emptied), copies every .lua file under
    /// Root/assets/lua into Util.LuaPath() keeping its relative path, then starts a new LuaManager
    /// and runs filelist, config/config and main in that order; the assertion checks that by then
    /// the protocol helper module is loaded.
    /// </summary>
    public static void StartLua()
    {
        // as a new process, on the run's device storage (the game keeps its save path in statics), emptied: a new player
        GameHost.NewProcess();
        string src = Path.Combine(GameHost.Root, "assets", "lua");
        foreach (string f in Directory.GetFiles(src, "*.lua", SearchOption.AllDirectories))
        {
            string dst = Util.LuaPath() + Path.GetRelativePath(src, f).Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(dst));
            File.Copy(f, dst);
        }
        LuaManager.newInstance();
        LuaScriptMgr mgr = LuaManager.Instance.getMgr();
        mgr.DoFile("filelist");
        mgr.DoFile("config/config");
        mgr.DoFile("main");
        Assert.NotNull(LuaManager.Instance["protocol/protocolhelper"]);
    }

    /// <summary>Lua up and a server listening; the config's serverPort is the server's.</summary>
    public static Server StartLuaAndServer()
    {
        // StartServer writes the server's port into the Config table; reading it back as a string
        // through getConfigData confirms that the game side sees that same port.
        StartLua();
        Server s = GameHost.StartServer();
        Assert.Equal(s.Port.ToString(), LuaManager.getConfigData("serverPort"));
        return s;
    }

    public static void SetServerPort(int port)
    {
        // Writes into the table returned by main's getConfigTable, then reads the port back the
        // way the game reads it, so a mismatch fails here rather than at connect time.
        GameHost.LuaConfig()["serverPort"] = port;
        Assert.Equal(port.ToString(), LuaManager.getConfigData("serverPort"));
    }

    public static int FreePort()
    {
        // Binding port 0 lets the OS pick a free loopback port; the listener is stopped before
        // returning, so nothing is listening there when the caller connects.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>The server stopped and the Lua state ended.</summary>
    public static void Stop(Server s)
    {
        // The game's connection is closed before the server stops, and the Lua state is destroyed
        // last, only if one exists.
        GameHost.StopServer(s);
        if (LuaManager.Instance != null) LuaManager.Instance.Destroy();
    }
}

public class NetworkTests
{
    [Fact]
    public void AMessageMakesTheRoundTripThroughTheLuaHelperNetworkManagerAndTheServer()
    {
        Server server = NetHost.StartLuaAndServer();
        try
        {
            // Kept to check that the connect callback runs on the test's own thread, from the
            // frames RunUntil runs.
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            NetworkManager nm = NetworkManager.getInstance();
            Assert.Same(nm, GameObject.Find(ManagerName.Network).GetComponent<NetworkManager>());
            int ret = 0, thread = 0;
            // ret stays 0 until the callback runs, so RunUntil waits on that; 1 means connected.
            nm.ConnectNetwork(r => { ret = r; thread = Thread.CurrentThread.ManagedThreadId; });
            RunUntil(() => ret != 0);
            Assert.Equal(1, ret);
            Assert.Equal(mainThread, thread);

            List<KeyValuePair<string, LuaTable>> replies = new List<KeyValuePair<string, LuaTable>>();
            // Each reply's proto id is turned back into its name, and the body is decoded by the
            // Lua helper under that name.
            NetworkManager.NetworkMessageCB onReply = (proto, body) =>
            {
                string name = LuaManager.getProtoName(proto);
                replies.Add(new KeyValuePair<string, LuaTable>(name, LuaManager.getLuaReceiveData(name, body)));
            };
            // Two registrations, the first with extra fields; replies arrive in send order, so
            // replies[0] is the first user and both ids must be positive and distinct.
            nm.SendMessage(LuaManager.getProtoId("Register"), LuaManager.getLuaSendData("Register", "王小明", "test", "1"), onReply);
            nm.SendMessage(LuaManager.getProtoId("Register"), LuaManager.getLuaSendData("Register", "李大壮"), onReply);
            RunUntil(() => replies.Count == 2);
            Assert.Equal("Register", replies[0].Key);
            Assert.Equal(true, ((LuaTable)replies[0].Value["res"])["succeed"]);
            int me = Util.Int(replies[0].Value["userid"]), other = Util.Int(replies[1].Value["userid"]);
            Assert.True(me > 0 && other > 0 && me != other);

            // The other user posts 900, then this user posts 1200; the fourth reply, to the 1200
            // post, ranks this user first out of 2 entries, with the other second.
            nm.SendMessage(LuaManager.getProtoId("RankList"), LuaManager.getLuaSendData("RankList", other, 900), onReply);
            nm.SendMessage(LuaManager.getProtoId("RankList"), LuaManager.getLuaSendData("RankList", me, 1200), onReply);
            RunUntil(() => replies.Count == 4);
            LuaTable rankList = replies[3].Value;
            Assert.Equal("RankList", replies[3].Key);
            Assert.Equal(1, Util.Int(rankList["myrank"]));
            LuaTable rank = (LuaTable)rankList["rank"];
            Assert.Equal(2, LuaManager.getTableArrayCount(rank));
            Assert.Equal("王小明", ((LuaTable)rank[1])["name"]);
            Assert.Equal(1200, Util.Int(((LuaTable)rank[1])["value"]));
            Assert.Equal(2, Util.Int(((LuaTable)rank[2])["rank"]));
            // The server records each request's name in the order received.
            Assert.Equal(new[] { "Register", "Register", "RankList", "RankList" }, server.Requests.ToArray());
        }
        finally { NetHost.Stop(server); }
    }

    [Fact]
    public void ConnectingWithNoServerAnswersMinusTwo()
    {
        NetHost.StartLua();
        try
        {
            // Nothing listens on a port just freed, so the connect attempt is refused and the
            // callback gets -2.
            NetHost.SetServerPort(NetHost.FreePort());
            NetworkManager nm = NetworkManager.getInstance();
            nm.CloseNetwork();   // safe when not connected
            int ret = 0;
            nm.ConnectNetwork(r => ret = r);
            RunUntil(() => ret != 0);
            Assert.Equal(-2, ret);
        }
        finally { LuaManager.Instance.Destroy(); }
    }

    [Fact]
    public void ALostConnectionPostsMsgNetworkError()
    {
        Server server = NetHost.StartLuaAndServer();
        List<string> errors = new List<string>();
        UNotificationEventHandler onError = (name, args) => errors.Add(name);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_NetworkError", onError);
        try
        {
            NetworkManager nm = NetworkManager.getInstance();
            int ret = 0;
            nm.ConnectNetwork(r => ret = r);
            RunUntil(() => ret != 0);
            Assert.Equal(1, ret);
            bool answered = false;
            // Connections are dropped before the send, so the send fails: exactly one
            // Msg_NetworkError is expected after three more frames, and the reply callback never
            // runs.
            server.DropConnections();
            nm.SendMessage(LuaManager.getProtoId("ServerTime"), LuaManager.getLuaSendData("ServerTime"), (p, b) => answered = true);
            RunUntil(() => errors.Count > 0);
            Engine.RunFrames(3);
            Assert.Single(errors);
            Assert.False(answered);

            // sending with no connection is an error too
            nm.SendMessage(LuaManager.getProtoId("ServerTime"), LuaManager.getLuaSendData("ServerTime"), (p, b) => answered = true);
            // The send after the drop finds no connection and posts a second error.
            Engine.RunFrames(2);
            Assert.Equal(2, errors.Count);
        }
        finally { NetHost.Stop(server); }
    }
}
