// Stand-in for UnityEngine.AI.NavMeshAgent (the Unity engine is not available here): there is no
// navigation mesh, so every point counts as on it. Warp moves the object at once.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        /// <summary>Moves the object to the position; false (and no move) when the agent is not enabled on an active object.</summary>
        public bool Warp(Vector3 newPosition)
        {
            if (!isActiveAndEnabled) return false;
            transform.position = newPosition;
            return true;
        }
    }
}