/*
 * Achievement back end that only writes its initialisation and each unlocked achievement id to the
 * Unity log.
 */
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Achievements
{

    public class TADummyAchievementManager : TAAchievementBase
    {
        public override void OnInitialize()
        {
            Debug.Log("Achievements Initialized");
        }
        public override void UnlockAchievement(int achId)
        {
            Debug.Log("Achievement " + achId + " unlocked");
        }
    }
}
