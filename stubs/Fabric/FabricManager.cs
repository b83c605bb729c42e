// Stand-in for Fabric (audio middleware, not available here): the FabricManager root component;
// Stop ends every event of the EventManager, fading out over the given seconds.
using UnityEngine;

namespace Fabric
{
    public class FabricManager : MonoBehaviour
    {
        static FabricManager instance;

        static FabricManager() { UnityStandIn.WorldReset += () => instance = null; }

        public static FabricManager Instance { get { return instance; } }

        void Awake() { if (instance == null) instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }

        public void Stop(float fadeTime = 0f)
        {
            if (EventManager.Instance != null) EventManager.Instance.StopAll(fadeTime);
        }
    }
}
