/*
 * Game event that flips the enabled state of its Target each time it is invoked.
 */
using PRIBEVAN.Events;

namespace PRIBEVAN
{
    public class ToggleBehaviourEvent : GameEvent
    {
        protected override void OnInitialise()
        {
        }

        /// <summary>
        /// Returns true even when Target is null, after logging the error with the event's Name.
        /// </summary>
        protected override bool InvokeInternal()
        {
            if (Target != null)
            {
                Target.enabled = !Target.enabled;
            }
            else
            {
                Log.Error("Events", "Target was null! " + Name, null);
            }
            return true;
        }
    }
}
