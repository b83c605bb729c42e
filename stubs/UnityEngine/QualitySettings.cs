// Stand-in for UnityEngine.QualitySettings (the Unity engine is not available here): the level
// names (host-settable) and the chosen level are kept; nothing changes in rendering.
using System;

namespace UnityEngine
{
    public static class QualitySettings
    {
        static string[] levelNames;
        static int level;

        static QualitySettings() { ResetLevels(); UnityStandIn.WorldReset += ResetLevels; }
        static void ResetLevels()
        {
            levelNames = new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
            level = 3;
            vSyncCount = 1;
        }

        /// <summary>Stand-in only: the project's quality levels, as its settings would list them.</summary>
        public static void SetStandInLevelNames(params string[] names)
        {
            levelNames = names;
            level = Math.Min(level, Math.Max(0, names.Length - 1));
        }

        public static string[] names { get { return (string[])levelNames.Clone(); } }
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0 || index >= levelNames.Length) return;
            level = index;
        }
    }
}
