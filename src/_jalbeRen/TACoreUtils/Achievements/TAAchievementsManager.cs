/*
 * Holds the achievement backend as a persistent singleton and records which IDs were unlocked this
 * session, so each ID reaches the backend once while listeners are told on every request. Awake
 * builds the list and the Steam-backed controller. OnInitialize must follow to initialize the
 * controller and start polling for stats. The m_enableAchievements flag short-circuits Awake,
 * OnInitialize and UnlockAchievement.
 */
using System.Collections;
using System.Collections.Generic;
using _jalbeRen.TACoreUtils.Core;
using System;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Achievements
{
    public class TAAchievementsManager : PersistentSingleton<TAAchievementsManager>
    {
        /* [ATTENTION] Only disable this for Steam Demos */
        [Header("Only disable for Steam Demos")]
        [SerializeField] bool m_enableAchievements = true;

        protected TAAchievementBase m_achManager;

        protected List<int> m_unlockedAch;

        public Action<int> onUnlockAchievement;

        public TAAchievementBase GetACHController()
        {
            return m_achManager;
        }

        protected override void Awake()
        {
            // With the flag off, base.Awake is skipped too, so this object is not registered as
            // the singleton or kept across scene loads, and neither the list nor the controller is
            // created.
            if (!m_enableAchievements) return;
            base.Awake();
            
            m_unlockedAch = new List<int>();
            m_achManager = new TASteamAchievements();
        }

        public void ClearUnlockedList()
        {
            m_unlockedAch.Clear();
        }

        public void OnInitialize()
        {
            // Attention! Disable this to test on Editor without steam achievement logs
            if (!m_enableAchievements) return;

            if (m_achManager != null)
            {
                m_achManager.OnInitialize();

                var steamAchievements = (TASteamAchievements)m_achManager;
                StartCoroutine(GetRequestedStats(steamAchievements));
            }
        }

        IEnumerator GetRequestedStats(TASteamAchievements steamAchievements)
        {
            // WaitWhile re-evaluates the lambda every frame, so RequestStats is called repeatedly
            // until it returns true.
            yield return new WaitWhile(() => !steamAchievements.RequestStats());
        }

        public void AddUnlockedAch(int achId)
        {
            // Adds without calling the backend or checking for duplicates, so a later
            // UnlockAchievement for this ID only raises the callback.
            m_unlockedAch.Add(achId);
        }

        public void UnlockAchievement(int achId)
        {
            if (!m_enableAchievements) return;

            if (m_achManager == null)
            {
                onUnlockAchievement?.Invoke(achId);
                return;
            }

            if (m_unlockedAch.Contains(achId))
            {
                onUnlockAchievement?.Invoke(achId);
                return;
            }
            else
            {
                m_achManager.UnlockAchievement(achId);
                m_unlockedAch.Add(achId);
                onUnlockAchievement?.Invoke(achId);
            }
        }

        public bool IsAchievementsEnabled()
        {
            return m_enableAchievements;
        }
    }
}
