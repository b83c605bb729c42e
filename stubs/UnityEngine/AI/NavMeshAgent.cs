// Stand-in for UnityEngine.AI.NavMeshAgent (the Unity engine is not available here): there is no
// navigation mesh, so every point counts as on it. Warp moves the object at once; SetDestination
// keeps the destination and the path is the straight line to it; the agent does not walk.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_AngularSpeed = 120f;
        [SerializeField] float m_Acceleration = 8f;
        [SerializeField] float m_StoppingDistance;
        Vector3 target;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float angularSpeed { get { return m_AngularSpeed; } set { m_AngularSpeed = value; } }
        public float acceleration { get { return m_Acceleration; } set { m_Acceleration = value; } }
        public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        /// <summary>True while the agent is enabled on an active object (there is no mesh to be off).</summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public Vector3 destination { get { return hasPath ? target : transform.position; } set { SetDestination(value); } }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0f; } }

        /// <summary>Moves the object to the position; false (and no move) when the agent is not enabled on an active object.</summary>
        public bool Warp(Vector3 newPosition)
        {
            if (!isActiveAndEnabled) return false;
            transform.position = newPosition;
            hasPath = false;
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.", this);
                return false;
            }
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() { hasPath = false; }
    }
}
