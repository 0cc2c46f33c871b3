// Test helper: starts the engine stand-in on the test run's data folder, as the example does.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameHost
{
    /// <summary>The device's storage for the whole test run (the game caches its save path in statics).</summary>
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public static string Root
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Resources", "index.txt"))) return d.FullName;
            throw new DirectoryNotFoundException("Resources/index.txt");
        }
    }

    /// <summary>A new engine with scene 0 loaded and run for the given frames; a new player unless keepData.</summary>
    public static string Boot(int frames = 1, bool keepData = false)
    {
        if (!keepData && Directory.Exists(Data)) Directory.Delete(Data, true);
        Engine.Init(Root, Data);
        Engine.LoadScene(0);
        Engine.RunFrames(frames);
        return Data;
    }

    /// <summary>Boots and runs until LuaLoader has unpacked the scripts and main has loaded every module.</summary>
    public static void BootLua(bool keepData = false)
    {
        Boot(1, keepData);
        for (int i = 0; i < 600 && (LuaManager.Instance == null || LuaManager.Instance["main"] == null); i++) Engine.Frame(1f / 60f);
        Assert.NotNull(LuaManager.Instance["main"]);
    }
}
