// The host's part: points the Unity stand-in at Assets/ and a persistent-data folder, creates the
// first scene's start object, and runs frames, printing each service's state as it changes and
// when GameLoaded went out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIBEVAN;
using UnityEngine;

/// <summary>
/// Runs the game headless frame by frame and reports the GameLoaded outcome through its exit code.
/// </summary>
public static class Program
{
    /// <summary>
    /// Returns 0 once FinishedPulse is seen, and 1 when 600 frames pass without it.
    /// </summary>
    public static int Main(string[] args)
    {
        string root = FindRoot();
        string persistent = Path.Combine(Path.GetTempPath(), "game-example-data");
        Directory.CreateDirectory(persistent);
        UnityStandIn.Reset(Path.Combine(root, "Assets"), persistent);

        new GameObject("Start").AddComponent<GameStarter>();

        // Holds the last printed state of each service. A service not yet seen reads null, so its
        // first state is always printed.
        var states = new Dictionary<IService, ServiceState?>();
        bool announced = false;
        for (int frame = 1; frame <= 600; frame++)
        {
            // Services are looked up every frame, so ones created during loading are picked up
            // when they appear.
            foreach (IService service in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<IService>())
            {
                ServiceState? last;
                states.TryGetValue(service, out last);
                if (last != service.State)
                {
                    Console.WriteLine("frame " + frame + ": " + service.GetType().Name + " " + service.State);
                    states[service] = service.State;
                }
            }
            // Checked before RunFrame, so the printed frame is the one in which FinishedPulse was
            // first seen.
            if (!announced && ServiceManager.HasInstance(false) && ServiceManager.Instance.FinishedPulse)
            {
                // Prints True only when every service seen had Setup as its last printed state.
                Console.WriteLine("frame " + frame + ": GameLoaded went out; " + states.Count + " services set up: " + states.Values.All(s => s == ServiceState.Setup));
                announced = true;
                break;
            }
            UnityStandIn.RunFrame();
        }
        if (!announced) Console.WriteLine("GameLoaded did not go out within 600 frames");
        return announced ? 0 : 1;
    }

    /// <summary>
    /// Walks up from the build output to the folder holding Game.sln, and falls back to the current
    /// directory when none is found.
    /// </summary>
    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
        return dir ?? Directory.GetCurrentDirectory();
    }
}
