/*
 * Abstract contract for an achievement backend: initialize it, then unlock achievements by integer
 * ID.
 */
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Achievements
{
    public abstract class TAAchievementBase
    {
        public abstract void OnInitialize();
        public abstract void UnlockAchievement(int achId);
    }
}
