// Stand-in for UnityEngine.GUI (the Unity engine is not available here): nothing is drawn; a
// button answers true once for each click the host queued on its label (Click).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> clicks = new List<string>();

        static GUI() { UnityStandIn.WorldReset += () => clicks.Clear(); }

        /// <summary>Stand-in only: the next GUI.Button with this label answers true (once).</summary>
        public static void Click(string label) { clicks.Add(label); }

        internal static bool TakeClick(string label) { return clicks.Remove(label); }

        public static bool Button(Rect position, string text) { return TakeClick(text); }
    }
}
