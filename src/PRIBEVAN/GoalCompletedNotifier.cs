using System.Collections;
using PRIBEVAN.Events;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Gameplay step that runs for its duration (paused time does not count) and, once complete,
    /// tells the target its dispatch mode chooses that this goal completed.
    /// </summary>
    public class GoalCompletedNotifier : GameplayNotifier
    {
        [SerializeField]
        private float _duration;

        protected override IEnumerator RunOverTime()
        {
            float remaining = _duration;
            while (remaining > 0f)
            {
                remaining -= PausedDeltaTime;
                yield return null;
            }

            State = GoalState.Complete;
        }

        protected override void InvokeMessageSend()
        {
            SendMessage<GoalCompleted>(Name);
        }
    }
}
