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
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("commands: frames N | key NAME | quit");
                    break;
            }
        }
        return 0;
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
