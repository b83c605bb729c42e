/*
 * Tracks counters toward achievements, with one StatGoal per Achievements value stored at that
 * value's integer index. OnInitialize reloads each counter saved under "<name>_STAT" through
 * TAFileUtils, and UpdateStat adds to the saved counter. Both go through SetStat, which clamps to
 * the goal, saves, unlocks the achievement on reaching the goal and pushes the value to Steam.
 * OnInitialize, UpdateStat and SetStat do nothing while achievements are disabled.
 */
using _jalbeRen.TACoreUtils.Core;
using _jalbeRen.TACoreUtils.FileUtils;
using System;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Achievements
{
    public class TAStatsManagerBase : PersistentSingleton<TAStatsManagerBase>
    {
        [Serializable]
        protected struct StatGoal
        {
            public Achievements Achievement;
            public uint CurrentQuantity;
            public uint GoalQuantity;

            public StatGoal(Achievements achievement, uint currentQuantity, uint goalQuantity)
            {
                this.Achievement = achievement;
                this.CurrentQuantity = currentQuantity;
                this.GoalQuantity = goalQuantity;
            }
        }

        /// <summary>
        /// Our Goals
        /// </summary>
        [SerializeField]
        protected StatGoal[] m_statsGoals = new StatGoal[0];

        /// <summary>
        /// Builds debug text in array order, e.g. entry 0 for X at 3 of 10 gives "[0-X 3/10]     ";
        /// an empty array gives "".
        /// </summary>
        public string GetStatsProgress()
        {
            string result = "";

            for (int i = 0; i < m_statsGoals.Length; i++)
            {
                result += "[" + i + "-" + m_statsGoals[i].Achievement + " ";
                result += m_statsGoals[i].CurrentQuantity + "/";
                result += m_statsGoals[i].GoalQuantity + "]     ";
            }

            return result;
        }

        /// <summary>
        /// Editor check that resizes the array to the enum's value count, ties entry i to value i
        /// to match the (int)name indexing used elsewhere, and zeroes every CurrentQuantity. A zero
        /// goal is flagged because SetStat would then always return early, so that stat is never
        /// saved or unlocked.
        /// </summary>
        protected void OnValidate()
        {
            int languagesCount = Enum.GetValues(typeof(Achievements)).Length;

            if (m_statsGoals.Length != languagesCount)
            {
                Array.Resize(ref m_statsGoals, languagesCount);
            }

            for (int i = 0; i < m_statsGoals.Length; i++)
            {
                m_statsGoals[i].Achievement = (Achievements)Enum.ToObject(typeof(Achievements), i);
                m_statsGoals[i].CurrentQuantity = 0;
                if (m_statsGoals[i].GoalQuantity == 0)
                {
                    Debug.LogError("TAStatsManager, ACH: " + m_statsGoals[i].Achievement + " ,GOAL VALUE IS 0!!! MUST BE FIX");
                }
            }
        }

        public void OnInitialize()
        {
            if (!PersistentSingleton<TAAchievementsManager>.Instance.IsAchievementsEnabled())
                return;

            PersistentSingleton<TAAchievementsManager>.Instance.OnInitialize();

            string achievementName = "";
            uint stat = 0;

            // Load all stats

            for (int i = 0; i < Enum.GetValues(typeof(Achievements)).Length; i++)
            {
                achievementName = Enum.GetName(typeof(Achievements), i) + "_STAT";
                // A missing key reads as "0"; a stored string that is not an unsigned integer
                // makes Convert.ToUInt32 throw.
                stat = Convert.ToUInt32(PersistentSingleton<TAFileUtils>.Instance.GetString(achievementName, "0"));
                SetStat((Achievements)Enum.ToObject(typeof(Achievements), i), stat);
            }
        }

        /// <summary>
        /// Starts from the saved counter, not CurrentQuantity: a saved 7 plus 5 with a goal of 10
        /// gives 12, which SetStat clamps to 10.
        /// </summary>
        public void UpdateStat(Achievements name, uint incrValue)
        {
            if (!PersistentSingleton<TAAchievementsManager>.Instance.IsAchievementsEnabled())
                return;

            string achievementName = name.ToString() + "_STAT";
            uint stat = Convert.ToUInt32(PersistentSingleton<TAFileUtils>.Instance.GetString(achievementName, "0"));
            stat += incrValue;
            SetStat(name, stat);
        }

        /// <summary>
        /// Values above the goal are clamped and lower ones are accepted; once the in-memory
        /// counter has reached the goal, later calls return before saving, unlocking or contacting
        /// Steam.
        /// </summary>
        public void SetStat(Achievements name, uint value)
        {
            if (!PersistentSingleton<TAAchievementsManager>.Instance.IsAchievementsEnabled())
                return;

            uint goalValue = m_statsGoals[(int)name].GoalQuantity;

            //Max value of the stat should be the goal
            if (value > goalValue)
            {
                value = goalValue;
            }

            //All stats goals are reached. No need to spend time
            if (m_statsGoals[(int)name].CurrentQuantity >= goalValue)
            {
                return;
            }

            m_statsGoals[(int)name].CurrentQuantity = value;

            string achievementName = name.ToString() + "_STAT";
            PersistentSingleton<TAFileUtils>.Instance.SetString(achievementName, value.ToString());

            CheckAchievement(name, value);

            // Update Steam
            TASteamAchievements steamAchievements = (TASteamAchievements)PersistentSingleton<TAAchievementsManager>.Instance.GetACHController();
            // Requires the manager's controller to be a TASteamAchievements; any other type makes
            // this cast throw.
            steamAchievements.SetStat(achievementName, (int)value);

            StartCoroutine(StoreSteamStats(steamAchievements));
        }

        protected void CheckAchievement(Achievements name, uint value)
        {
            uint goalValue = m_statsGoals[(int)name].GoalQuantity;
            if (value >= goalValue)
            {
                PersistentSingleton<TAAchievementsManager>.Instance.UnlockAchievement((int)name);
            }
        }

        /// <summary>
        /// Retries StoreStats once per frame, because WaitWhile re-checks its predicate each frame,
        /// until it returns true; each SetStat call starts its own retry.
        /// </summary>
        private System.Collections.IEnumerator StoreSteamStats(TASteamAchievements steamAchievements)
        {
            yield return new WaitWhile(() => { return !steamAchievements.StoreStats(); });
        }
    }
}
