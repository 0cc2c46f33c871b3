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
        if (Device.NetworkAvailable) StartServers(root);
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
                    break;
                case "answer":
                    Device.AnswerMessageBox(arg);
                    Engine.Frame(Step);
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("commands: frames N | key NAME | network on|off | answer 0|1 (the native dialog) | quit");
                    break;
            }
        }
        return 0;
    }

    /// <summary>The game server and the HTTP time source, on the addresses of the game's Lua config.</summary>
    static void StartServers(string root)
    {
        try
        {
            GameServer.ServerConfig c = GameServer.ServerConfig.Read(root);
            GameServer.Server.Start(c.Host, c.Port);
            if (!string.IsNullOrEmpty(c.TimeUrl)) GameServer.TimeServer.StartAt(c.TimeUrl);
        }
        catch (Exception e)
        {
            Console.WriteLine("servers not started: " + e.Message);
        }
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
