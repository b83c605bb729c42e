// Stand-in for UnityEngine.Screen, Resolution and FullScreenMode (the Unity engine is not
// available here). The display's modes are the host's (SetStandInResolutions); SetResolution
// changes the size and mode the code then reads back.
using System.Linq;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static Resolution[] modes;
        static int screenWidth, screenHeight, screenRefresh;
        static FullScreenMode mode;

        static Screen() { ResetScreen(); UnityStandIn.WorldReset += ResetScreen; }

        static void ResetScreen()
        {
            modes = new[] { Mode(1280, 720, 60), Mode(1600, 900, 60), Mode(1920, 1080, 60) };
            screenWidth = 1920; screenHeight = 1080; screenRefresh = 60;
            mode = FullScreenMode.FullScreenWindow;
        }

        static Resolution Mode(int w, int h, int hz) { return new Resolution { width = w, height = h, refreshRate = hz }; }

        /// <summary>Stand-in only: the display's modes, smallest first as Unity lists them; the last
        /// one is the desktop. The screen takes the desktop's size, full screen.</summary>
        public static void SetStandInResolutions(params Resolution[] resolutions)
        {
            modes = resolutions.OrderBy(r => r.width).ThenBy(r => r.height).ThenBy(r => r.refreshRate).ToArray();
            Resolution desktop = Desktop;
            screenWidth = desktop.width; screenHeight = desktop.height; screenRefresh = desktop.refreshRate;
            mode = FullScreenMode.FullScreenWindow;
        }

        static Resolution Desktop { get { return modes.Length == 0 ? Mode(screenWidth, screenHeight, screenRefresh) : modes[modes.Length - 1]; } }

        public static Resolution[] resolutions { get { return modes.ToArray(); } }
        /// <summary>Full screen: the size and rate in use; windowed: the desktop's, as in Unity.</summary>
        public static Resolution currentResolution
        {
            get { return mode == FullScreenMode.Windowed ? Desktop : Mode(screenWidth, screenHeight, screenRefresh); }
        }
        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }
        public static FullScreenMode fullScreenMode { get { return mode; } set { mode = value; } }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        }
        /// <summary>A refresh rate of 0 keeps the desktop's.</summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            screenWidth = width;
            screenHeight = height;
            screenRefresh = preferredRefreshRate > 0 ? preferredRefreshRate : Desktop.refreshRate;
            mode = fullscreenMode;
        }
    }
}
