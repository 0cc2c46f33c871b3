// The engine's part for the game: loads scene 0, runs frames at a fixed step and turns typed commands into input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    const float Step = 1f / 60f;

    public static int Main(string[] args)
    {
        string root = FindRoot();
        string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(root, "example", "data");
        Engine.Init(root, data);
        Console.WriteLine("data folder: " + Application.persistentDataPath);
        // the phone: online unless GAME_NETWORK=off; its app version from GAME_APP_VERSION
        Device.NetworkAvailable = Environment.GetEnvironmentVariable("GAME_NETWORK") != "off";
        Device.AppVersion = Environment.GetEnvironmentVariable("GAME_APP_VERSION") ?? Device.AppVersion;
        // the game's debug obstacle set (GamePlugin.BarriersId) for the first pieces of the next run's track, e.g.
        // GAME_TRACK_SET=190020 (the rocket portal set); once that track is built it draws its own sets again
        int trackSet;
        if (int.TryParse(Environment.GetEnvironmentVariable("GAME_TRACK_SET"), out trackSet))
        {
            GamePlugin.BarriersId = trackSet;
            Engine.BeforeFrame += () => { if (GamePlugin.BarriersId > 0 && GameObject.Find("GameCache") != null) GamePlugin.BarriersId = 0; };
        }
        // the servers are other machines, reachable while the phone has network
        ReadServerConfig(root);
        if (Device.NetworkAvailable) StartServers();
        Engine.LoadScene(0);
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "frames":
                    Engine.RunFrames(arg.Length > 0 ? int.Parse(arg) : 1, Step);
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    Engine.Frame(Step);
                    break;
                case "network":
                    Device.NetworkAvailable = arg != "off";
                    Console.WriteLine("network " + (Device.NetworkAvailable ? "on" : "off"));
                    if (Device.NetworkAvailable) StartServers();
                    else StopServers();
                    break;
                case "answer":
                    Device.AnswerMessageBox(arg);
                    Engine.Frame(Step);
                    break;
                case "click":
                    GameObject target = FindObject(arg);
                    if (target == null) Console.WriteLine("no object " + arg);
                    else if (!UICamera.Click(target)) Console.WriteLine(arg + " does not take a touch now");
                    Engine.RunFrames(2, Step);
                    break;
                case "show":
                    Show(arg);
                    break;
                case "listen":
                    // the speaker: every sound source playing now, with its clip
                    foreach (GameObject go in Engine.AllObjects())
                        foreach (AudioSource a in go.GetComponents<AudioSource>())
                            if (a.isPlaying) Console.WriteLine("playing " + go.name + ": " + a.clip.name + (a.loop ? " (loop)" : ""));
                    Console.WriteLine("listen done");
                    break;
                case "type":
                    // the phone's keyboard: the text typed into an input field (nothing after the path = cleared)
                    string[] pt = arg.Split(new[] { ' ' }, 2);
                    GameObject field = FindObject(pt[0]);
                    UIInput input = field != null ? field.GetComponent<UIInput>() : null;
                    if (input == null) Console.WriteLine("no input field " + pt[0]);
                    else input.value = pt.Length > 1 ? pt[1] : "";
                    Engine.Frame(Step);
                    break;
                case "swipe":
                    Swipe(arg);
                    break;
                case "tap":
                    Input.MouseDown(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                    Engine.Frame(Step);
                    Input.MouseUp(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                    Engine.Frame(Step);
                    break;
                case "pause":
                case "resume":
                    bool paused = words[0] == "pause";
                    foreach (GameObject go in Engine.AllObjects())
                    {
                        go.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
                        go.SendMessage("OnApplicationFocus", !paused, SendMessageOptions.DontRequireReceiver);
                    }
                    Engine.Frame(Step);
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("commands: frames N | click NAME/PATH | show NAME/PATH | listen | type NAME/PATH TEXT | swipe left|right|up|down | tap | key NAME | pause | resume | network on|off | answer 0|1 (the native dialog) | quit");
                    break;
            }
        }
        return 0;
    }

    static GameServer.ServerConfig s_config;
    static GameServer.Server s_server;
    static GameServer.TimeServer s_time;

    /// <summary>The addresses of the game's Lua config; the time host the game's code names (config timeHost) is
    /// pointed at the time stand-in (timeUrl) for the whole run, so no run asks a host outside this machine.</summary>
    static void ReadServerConfig(string root)
    {
        try
        {
            s_config = GameServer.ServerConfig.Read(root);
            if (!string.IsNullOrEmpty(s_config.TimeUrl) && !string.IsNullOrEmpty(s_config.TimeHost)) WWW.HostMap[s_config.TimeHost] = new Uri(s_config.TimeUrl).Authority;
        }
        catch (Exception e)
        {
            Console.WriteLine("no server config: " + e.Message);
        }
    }

    /// <summary>The game server and the HTTP time source, when they are not running. The game server is one machine
    /// for the whole run: it keeps its players, ranks and bills while the phone is offline. GAME_SERVER_VERSION
    /// sets its current app version (older apps down to its minimum version get the optional update).</summary>
    static void StartServers()
    {
        if (s_config == null) return;
        try
        {
            if (s_server == null)
            {
                s_server = new GameServer.Server(s_config.Host, s_config.Port);
                int version;
                if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_VERSION"), out version)) s_server.CurrentVersion = version;
            }
            if (!s_server.Running) s_server.Start();
            if (s_time == null && !string.IsNullOrEmpty(s_config.TimeUrl)) s_time = GameServer.TimeServer.StartAt(s_config.TimeUrl);
        }
        catch (Exception e)
        {
            Console.WriteLine("servers not started: " + e.Message);
        }
    }

    /// <summary>The phone lost its network: the servers can no longer be reached.</summary>
    static void StopServers()
    {
        if (s_server != null && s_server.Running) s_server.Stop();
        if (s_time != null) s_time.Stop();
        s_time = null;
    }

    /// <summary>An active object by name or by a path's end; the newest one when several match (the top screen).</summary>
    static GameObject FindObject(string path)
    {
        string[] parts = path.Trim('/').Split('/');
        GameObject best = null;
        foreach (GameObject go in Engine.AllObjects())
        {
            if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
            Transform t = go.transform;
            bool ok = true;
            for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
            if (ok && (best == null || go.GetInstanceID() > best.GetInstanceID())) best = go;
        }
        return best;
    }

    /// <summary>Prints the text of every active label under an object, with the label's path, then the named sprites, the bars and the sound players.</summary>
    static void Show(string path)
    {
        GameObject root = FindObject(path);
        if (root == null) { Console.WriteLine("no object " + path); return; }
        foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
            Console.WriteLine(PathUnder(label.transform, root) + ": " + label.processedText);
        // sprites the code has named (a toggle's state, an icon) and sound players (the music)
        foreach (UISprite sprite in root.GetComponentsInChildren<UISprite>())
            if (!string.IsNullOrEmpty(sprite.spriteName)) Console.WriteLine(PathUnder(sprite.transform, root) + ": [sprite " + sprite.spriteName + "]");
        // bars and sliders (HP, stage progress, loading)
        foreach (UIProgressBar bar in root.GetComponentsInChildren<UIProgressBar>())
            Console.WriteLine(PathUnder(bar.transform, root) + ": [bar " + bar.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "]");
        foreach (AudioSource audio in root.GetComponentsInChildren<AudioSource>())
            Console.WriteLine(PathUnder(audio.transform, root) + ": [sound " + (audio.isPlaying ? "playing " + audio.clip.name : "stopped") + "]");
    }

    static string PathUnder(Transform t, GameObject root)
    {
        string name = t.name;
        for (Transform p = t.parent; p != null && p != root.transform.parent; p = p.parent) name = p.name + "/" + name;
        return name;
    }

    /// <summary>A finger drawn across the screen over a few frames.</summary>
    static void Swipe(string dir)
    {
        Vector3 from = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // a finger never moves quite straight: a few pixels across the stroke
        Vector3 step = dir == "left" ? new Vector3(-40, 3, 0) : dir == "right" ? new Vector3(40, 3, 0) : dir == "up" ? new Vector3(3, 40, 0) : new Vector3(3, -40, 0);
        Input.MouseDown(from);
        Engine.Frame(Step);
        for (int i = 1; i <= 3; i++) { Input.MouseMove(from + step * i); Engine.Frame(Step); }
        Input.MouseUp(from + step * 3);
        Engine.Frame(Step);
        // on a screen, the finger drags the drag area it crosses (the newest object listening for NGUI drags, not clicks)
        GameObject area = null;
        foreach (GameObject go in Engine.AllObjects())
        {
            UIEventListener[] l = go.activeInHierarchy ? go.GetComponents<UIEventListener>() : new UIEventListener[0];
            if (l.Length > 0 && l[0].onDrag != null && l[0].onClick == null && (area == null || go.GetInstanceID() > area.GetInstanceID())) area = go;
        }
        if (area != null && UICamera.Drag(area, step, step, step)) Engine.RunFrames(2, Step);
    }

    /// <summary>The checkout: the first folder upwards that holds Resources/index.txt.</summary>
    static string FindRoot()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Resources", "index.txt"))) return d.FullName;
        throw new DirectoryNotFoundException("Resources/index.txt not found above " + Directory.GetCurrentDirectory());
    }
}
