using Steamworks;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Achievements
{
    /// <summary>
    /// Steam backend. OnInitialize must run first: it registers the callbacks and records the app
    /// ID they are filtered by.
    /// </summary>
    public class TASteamAchievements : TAAchievementBase
    {
        private CGameID m_GameID;

        protected Callback<UserStatsReceived_t> m_UserStatsReceived;
        protected Callback<UserStatsStored_t> m_UserStatsStored;
        protected Callback<UserAchievementStored_t> m_UserAchievementStored;

        /// <summary>
        /// Starts true so RequestStats does nothing until OnInitialize clears it.
        /// </summary>
        private bool m_bRequestedStats = true;

        public override void OnInitialize()
        {
            m_GameID = new CGameID(SteamUtils.GetAppID());
            // Callback objects are kept in fields so the handlers stay registered.
            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            m_bRequestedStats = false;
        }

        public override void UnlockAchievement(int achId)
        {
            // The achievement's API name in Steam must equal its Achievements enum name.
            string achievementName = System.Enum.GetName(typeof(Achievements), achId);

            if (!SteamUserStats.SetAchievement(achievementName))
            {
                Debug.LogError("Cannot find achievement " + achievementName);
            }
        }

        /// <summary>
        /// Returns false when Steam rejects the stat name or value.
        /// </summary>
        public bool SetStat(string name, int value)
        {
            if(!SteamUserStats.SetStat(name, value))
            {
                Debug.LogError("Cannot find stat " + name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The result of the upload arrives later through OnUserStatsStored.
        /// </summary>
        public bool StoreStats()
        {
            return SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Returns true only on the call that sends a request; after a successful request later
        /// calls return false.
        /// </summary>
        public bool RequestStats()
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                return false;
            }

            // If we've haven't requested stats, request them from the user
            if (!m_bRequestedStats)
            {
                // Is Steam Loaded? if no, can't get stats, done
                if (!SteamManager.Initialized)
                {
                    m_bRequestedStats = true;   // don't try again
                }

                bool bSuccess = SteamUserStats.RequestCurrentStats();

                // This function should only return false if we weren't logged in, and we already checked that.
                // But handle it being false again anyway, just ask again later.
                m_bRequestedStats = bSuccess;
                return m_bRequestedStats;
            }

            return false;
        }

        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("Received stats and achievements from Steam\n");
                    for (uint medalId = 0; medalId < SteamUserStats.GetNumAchievements(); ++medalId)
                    {
                    }
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - success");
                }
                else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    // One or more stats we set broke a constraint. They've been reverted, 
                    // and we should re-iterate the values now to keep in sync.
                    Debug.Log("StoreStats - some failed to validate");
                    // Fake up a callback here so that we re-load the values.
                    UserStatsReceived_t callback = new UserStatsReceived_t();
                    callback.m_eResult = EResult.k_EResultOK;
                    // The faked callback carries this game's ID so the ID check in
                    // OnUserStatsReceived accepts it.
                    callback.m_nGameID = (ulong)m_GameID;
                    OnUserStatsReceived(callback);
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                // Steam reports a max progress of 0 for a real unlock and a non-zero value for a
                // progress notice.
                if (0 == pCallback.m_nMaxProgress)
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
                }
                else
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" +
                                       pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
                }
            }
        }
    }
}
