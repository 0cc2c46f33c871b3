// Stand-in for the HTTP time source DateManager asks (a web API whose only use here is its "Date" response
// header): a tiny HTTP/1.1 server on loopback, a TcpListener answering every GET with 200, a Date header in
// the RFC 1123 form "Day, DD Mon YYYY HH:MM:SS GMT" and a short JSON body. Host and port come from the
// game's config timeUrl (see ServerConfig) or the caller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed class TimeServer : IDisposable
    {
        TcpListener m_listener;
        volatile bool m_stopping;

        public string Host { get; private set; }
        public int Port { get; private set; }
        /// <summary>The clock the Date header shows (UTC); the machine's by default.</summary>
        public Func<DateTime> Now = () => DateTime.UtcNow;
        /// <summary>Paths requested, for tests.</summary>
        public readonly List<string> Requests = new List<string>();

        public TimeServer(string host, int port) { Host = host; Port = port; }

        public static TimeServer Start(string host, int port)
        {
            TimeServer s = new TimeServer(host, port);
            s.Start();
            return s;
        }

        /// <summary>Started on the host and port of a URL such as the config's timeUrl.</summary>
        public static TimeServer StartAt(string url)
        {
            Uri u = new Uri(url);
            return Start(u.Host, u.Port);
        }

        public void Start()
        {
            IPAddress addr;
            if (!IPAddress.TryParse(Host, out addr)) addr = IPAddress.Loopback;
            m_listener = new TcpListener(addr, Port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "time server" }.Start();
        }

        public void Stop()
        {
            m_stopping = true;
            try { if (m_listener != null) m_listener.Stop(); } catch (Exception) { }
        }

        public void Dispose() { Stop(); }

        void AcceptLoop()
        {
            while (!m_stopping)
            {
                TcpClient c;
                try { c = m_listener.AcceptTcpClient(); }
                catch (Exception) { break; }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            try
            {
                using (c)
                {
                    NetworkStream s = c.GetStream();
                    s.ReadTimeout = 5000;
                    StreamReader r = new StreamReader(s, Encoding.ASCII);
                    string requestLine = r.ReadLine();
                    if (requestLine == null) return;
                    string line;
                    while ((line = r.ReadLine()) != null && line.Length > 0) { }
                    string[] parts = requestLine.Split(' ');
                    lock (Requests) Requests.Add(parts.Length > 1 ? parts[1] : "");
                    string date = Now().ToUniversalTime().ToString("r", CultureInfo.InvariantCulture);
                    Console.WriteLine("[time] " + requestLine + " -> Date: " + date);
                    byte[] body = Encoding.UTF8.GetBytes("{\"errNum\":0,\"errMsg\":\"success\"}");
                    string head = "HTTP/1.1 200 OK\r\n" +
                                  "Date: " + date + "\r\n" +
                                  "Content-Type: application/json; charset=utf-8\r\n" +
                                  "Content-Length: " + body.Length + "\r\n" +
                                  "Connection: close\r\n\r\n";
                    byte[] h = Encoding.ASCII.GetBytes(head);
                    s.Write(h, 0, h.Length);
                    if (parts[0] != "HEAD") s.Write(body, 0, body.Length);
                    s.Flush();
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>The server addresses from the game's config (assets/lua/config/config.lua): serverHost,
    /// serverPort and timeUrl, read from the file's text as the device would ship it.</summary>
    public sealed class ServerConfig
    {
        public string Host;
        public int Port;
        public string TimeUrl;
        /// <summary>The host name the game's code asks the time of (config timeHost), served at TimeUrl.</summary>
        public string TimeHost;

        public static ServerConfig Read(string projectRoot)
        {
            string file = Path.Combine(projectRoot, "assets", "lua", "config", "config.lua");
            string text = File.ReadAllText(file);
            ServerConfig c = new ServerConfig();
            c.Host = Value(text, "serverHost");
            string port = Value(text, "serverPort");
            c.TimeUrl = Value(text, "timeUrl");
            c.TimeHost = Value(text, "timeHost");
            if (c.Host == null || port == null) throw new InvalidDataException("config.lua has no serverHost/serverPort");
            c.Port = int.Parse(port, CultureInfo.InvariantCulture);
            return c;
        }

        static string Value(string text, string key)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(text,
                @"(?<![\w.])" + key + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|(-?\d+))");
            if (!m.Success) return null;
            for (int i = 1; i <= 3; i++) if (m.Groups[i].Success) return m.Groups[i].Value;
            return null;
        }
    }
}
