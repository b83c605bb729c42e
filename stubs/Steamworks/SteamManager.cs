// Stand-in for Steamworks.NET's SteamManager script (the Steam client is not available here):
// Initialized is a flag the host or a test sets (false by default and after UnityStandIn.Reset);
// while one is in the scene and Steam is initialised, it runs the Steam callbacks every frame.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static bool initialized;

    static SteamManager() { UnityStandIn.WorldReset += () => initialized = false; }

    public static bool Initialized { get { return initialized; } }

    /// <summary>Stand-in: says whether Steam started (the real script sets this from SteamAPI.Init).</summary>
    public static void StandInSetInitialized(bool value) { initialized = value; }

    void Update()
    {
        if (initialized) Steamworks.SteamAPI.RunCallbacks();
    }
}
