using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Takes game objects out of play for reuse.
    /// </summary>
    public static class GameObjectPool
    {
        /// <summary>
        /// The object leaves play: it is deactivated, keeping its state for when it is reused.
        /// </summary>
        public static void Recycle(GameObject target)
        {
            if (target != null)
            {
                target.SetActive(false);
            }
        }
    }
}
