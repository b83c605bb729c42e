// Stand-in for UnityEngine.Application and its enums (the Unity engine is not available here):
// the folders are the ones the host gives UnityStandIn.Reset; the platform is WindowsPlayer.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Hindi = 42, Unknown = 43, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        public static string dataPath { get; internal set; } = "Assets";
        public static string persistentDataPath { get; internal set; } = "PersistentData";
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return persistentDataPath + "/Temp"; } }
        /// <summary>
        /// Settable here, unlike Unity, where platform is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; set; } = true;
        public static bool isMobilePlatform { get { return false; } }
        public static bool isConsolePlatform { get { return false; } }
        public static bool runInBackground { get; set; }
        public static bool isBatchMode { get { return true; } }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "2021.3.0f1"; } }
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string identifier { get; set; } = "com.company.game";
        public static string absoluteURL { get { return ""; } }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return false; } }
        /// <summary>Set when the code asked to quit; the host decides what that means.</summary>
        public static bool QuitRequested { get; private set; }
        public static string LastOpenedURL { get; private set; }

        public static void Quit() { Quit(0); }
        /// <summary>
        /// Unlike Unity, which ends the player and uses exitCode as the process exit code, this
        /// stub ignores exitCode and keeps running: it only sets QuitRequested and raises quitting,
        /// unless wantsToQuit returns false.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null && !wantsToQuit()) return;
            QuitRequested = true;
            if (quitting != null) quitting();
        }
        /// <summary>
        /// Only records the URL in LastOpenedURL and opens nothing, whereas Unity opens it with the
        /// system's default handler.
        /// </summary>
        public static void OpenURL(string url) { LastOpenedURL = url; }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneManagement.SceneManager.IsInBuild(levelName); }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < SceneManagement.SceneManager.sceneCountInBuildSettings; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
            if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(condition, stackTrace, type);
        }
    }
}
