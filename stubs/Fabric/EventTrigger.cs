// Stand-in for Fabric (audio middleware, not available here): a component that posts its named
// event, on its own GameObject, to the EventManager.
using UnityEngine;

namespace Fabric
{
    public class EventTrigger : MonoBehaviour
    {
        public string _eventName = "";

        public void PostEvent()
        {
            if (EventManager.Instance != null) EventManager.Instance.PostEvent(_eventName, EventAction.PlayEvent, gameObject);
        }
    }
}
