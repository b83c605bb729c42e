// Stand-in for Steamworks.NET's SteamUserStats (the Steam client is not available here): the
// user's stats and achievements kept in memory. RequestCurrentStats and StoreStats queue their
// callbacks, raised by SteamAPI.RunCallbacks. Names are free until the host defines the app's
// list (StandInDefineAchievements); after that unknown names are refused, as
// Steam refuses names the app does not have. Cleared on UnityStandIn.Reset.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        class Achievement { public bool achieved; public bool storedAchieved; }
        class Stat { public bool isFloat; public int intValue; }

        static readonly List<string> achievementOrder = new List<string>();
        static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        static readonly Dictionary<string, Stat> stats = new Dictionary<string, Stat>();
        static bool achievementsDefined, statsDefined;

        static SteamUserStats() { UnityStandIn.WorldReset += StandInReset; }

        /// <summary>Stand-in: forgets every stat and achievement and the app's defined lists.</summary>
        public static void StandInReset()
        {
            achievementOrder.Clear(); achievements.Clear(); stats.Clear();
            achievementsDefined = false; statsDefined = false;
        }

        /// <summary>Stand-in: the app's achievement API names (all locked); other names are refused from now on.</summary>
        public static void StandInDefineAchievements(params string[] apiNames)
        {
            achievementsDefined = true;
            foreach (string n in apiNames) AddAchievement(n);
        }

        /// <summary>Stand-in: whether the achievement is unlocked in what was last stored to Steam.</summary>
        public static bool StandInIsStored(string name) { Achievement a; return achievements.TryGetValue(name, out a) && a.storedAchieved; }

        static Achievement AddAchievement(string name)
        {
            Achievement a;
            if (achievements.TryGetValue(name, out a)) return a;
            a = new Achievement();
            achievements[name] = a;
            achievementOrder.Add(name);
            return a;
        }

        static Achievement FindAchievement(string name, bool create)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Achievement a;
            if (achievements.TryGetValue(name, out a)) return a;
            return create && !achievementsDefined ? AddAchievement(name) : null;
        }

        static Stat FindStat(string name, bool isFloat, bool create)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Stat s;
            if (stats.TryGetValue(name, out s)) return s.isFloat == isFloat ? s : null;
            if (!create || statsDefined) return null;
            s = new Stat { isFloat = isFloat };
            stats[name] = s;
            return s;
        }

        static ulong GameId() { return (ulong)new CGameID(SteamUtils.GetAppID()); }

        public static bool RequestCurrentStats()
        {
            SteamAPI.Queue(new UserStatsReceived_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool StoreStats()
        {
            ulong game = GameId();
            SteamAPI.Queue(new UserStatsStored_t { m_nGameID = game, m_eResult = EResult.k_EResultOK });
            foreach (string name in achievementOrder)
            {
                Achievement a = achievements[name];
                if (a.achieved && !a.storedAchieved)
                    SteamAPI.Queue(new UserAchievementStored_t { m_nGameID = game, m_rgchAchievementName = name, m_nCurProgress = 0, m_nMaxProgress = 0 });
                a.storedAchieved = a.achieved;
            }
            return true;
        }

        public static uint GetNumAchievements() { return (uint)achievementOrder.Count; }

        public static bool SetAchievement(string pchName)
        {
            Achievement a = FindAchievement(pchName, true);
            if (a == null) return false;
            a.achieved = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            Achievement a = FindAchievement(pchName, false);
            if (a == null) return false;
            a.achieved = false;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            Achievement a = FindAchievement(pchName, false);
            pbAchieved = a != null && a.achieved;
            return a != null;
        }

        public static bool SetStat(string pchName, int nData)
        {
            Stat s = FindStat(pchName, false, true);
            if (s == null) return false;
            s.intValue = nData;
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            Stat s = FindStat(pchName, false, false);
            pData = s == null ? 0 : s.intValue;
            return s != null;
        }
    }
}
