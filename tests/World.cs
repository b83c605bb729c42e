using System;
using System.IO;
using PRIBEVAN;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: a fresh stand-in world over the repository's Assets folder and a
/// persistent-data folder of the test's own, started through the game's start class.
/// </summary>
public static class World
{
    public static readonly string Root = FindRoot();
    public static string PersistentPath { get; private set; }

    /// <summary>Resets the world; the same persistent folder is kept when given, as a restart would.</summary>
    public static void Reset(string persistentPath = null)
    {
        PersistentPath = persistentPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(PersistentPath);
        UnityStandIn.Reset(Path.Combine(Root, "Assets"), PersistentPath);
    }

    /// <summary>Resets the world and starts the game; once the save file has loaded and the services
    /// exist, the scene is built (as the first scene the game loads), and this returns once GameLoaded
    /// went out.</summary>
    public static GameStarter Start(string persistentPath = null, Action scene = null)
    {
        Reset(persistentPath);
        var starter = new GameObject("Start").AddComponent<GameStarter>();
        Assert.True(RunWhileFilesWork(() => ServiceManager.HasInstance(false)), "the save file did not load");
        scene?.Invoke();
        Assert.True(UnityStandIn.RunUntil(() => ServiceManager.Instance.FinishedPulse, 2000), "the game did not load");
        return starter;
    }

    /// <summary>Runs frames, giving the save file's tasks real time, until the condition holds.</summary>
    public static bool RunWhileFilesWork(Func<bool> condition)
    {
        for (int i = 0; i < 2000 && !condition(); i++)
        {
            System.Threading.Thread.Sleep(1);
            UnityStandIn.RunFrame();
        }
        return condition();
    }

    static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string sourceFile = null)
    {
        string dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
        if (dir != null) return dir;
        dir = Path.GetDirectoryName(sourceFile); // built with --artifacts-path: the output is outside the tree
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
