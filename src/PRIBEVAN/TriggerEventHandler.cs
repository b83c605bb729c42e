/*
 * A trigger handler that fires its configured game event when a collider with the watched tag
 * enters, before running the base trigger handling.
 */
using UnityEngine;

namespace PRIBEVAN
{
    public class TriggerEventHandler : TriggerHandler
    {
        [MenuMethod("ClearEvent")]
        [MenuMethod("Refresh")]
        [GameEvent(AllowNull = true)]
        [Space]
        [Tooltip("The event raised by the 'FireEvent' Command")]
        [SerializeField]
        private string _event;

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Each check returns early and skips the base handling too: a wrong tag, a handler that
        /// isn't triggerable, or an event rule that refuses invocation. The event is fired before
        /// base.OnTriggerEnter runs.
        /// </summary>
        protected override void OnTriggerEnter(Collider collider)
        {
            if (!collider.CompareTag(_onTag))
            {
                return;
            }
            if (!IsTriggerable())
            {
                return;
            }

            if (!GameRules<FrameworkRules>.Get<IGameEvent>(_event, false).CanInvoke())
            {
                return;
            }

            GameEventService.Fire(_event, this);

            base.OnTriggerEnter(collider);
        }
    }
}
