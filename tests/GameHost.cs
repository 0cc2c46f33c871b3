// Test helper: starts the engine stand-in on a fresh data folder, as the example does.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameHost
{
    public static string Root
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Resources", "index.txt"))) return d.FullName;
            throw new DirectoryNotFoundException("Resources/index.txt");
        }
    }

    /// <summary>A new engine on an empty data folder, with scene 0 loaded and run for the given frames.</summary>
    public static string Boot(int frames = 1, string data = null)
    {
        data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Engine.Init(Root, data);
        Engine.LoadScene(0);
        Engine.RunFrames(frames);
        return data;
    }
}
