/*
 * Fires named game events through GameEventService, immediately, after a delay, or after a
 * coroutine command finishes. The handler picks the event name and invoker when it builds its
 * command list, and each command falls back to its parent, cast to ManagedBehaviour, when it has
 * no invoker. RaiseEventCoroutine starts a wrapper coroutine on the Game singleton that runs the
 * inner coroutine command and fires the event from its completion callback.
 */
using PRIBEVAN;
using PRIBEVAN.Commands;
using System.Collections;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class EventCommand : AbstractCommandHandler
    {
        [Header("Command Params")]
        [GameEvent(AllowNull = true)]
        [MenuMethod("ClearEvent")]
        [MenuMethod("Refresh")]
        [Tooltip("The event raised by the 'FireEvent' Command")]
        [SerializeField]
        private string _event;

        [SerializeField]
        private bool _useTextFieldValue;

        [SerializeField]
        private string _eventName;

        [Tooltip("The delay until the event is fired")]
        [SerializeField]
        private float _delay;

        [Tooltip("The unity component used by the 'FireEvent' Command")]
        [SerializeField]
        private Behaviour _otherBehaviour;

        [SerializeField]
        private CoroutineBehaviour _coroutineBehaviour;

        private void ClearEvent()
        {
            _event = null;
        }

        protected override System.Collections.Generic.Dictionary<string, ICommand> CreateCommandList()
        {
            var commandList = base.CreateCommandList();

            // An other Behaviour that is not a ManagedBehaviour becomes null through the as cast,
            // not this handler.
            ManagedBehaviour target = _otherBehaviour != null ? _otherBehaviour as ManagedBehaviour : this as ManagedBehaviour;

            // The typed name wins only when the flag is set and the text is non-empty; the picked
            // event also needs a non-null target, and with neither no Event keys are registered.
            // Example: flag set but text empty, plus a picked event with a valid target, uses the
            // picked event.
            if (!string.IsNullOrEmpty(_eventName) && _useTextFieldValue)
            {
                // This branch registers commands even when target is null; they log an error at
                // construction and use the parent at run time.
                commandList.Add("Event/FireEvent", new RaiseEventCommand(_eventName, target));
                commandList.Add("Event/FireDelayed", new RaiseDelayedEventCommand(_eventName, target, _delay));
                commandList.Add("Event/FireAfterCoroutine", new RaiseEventCoroutine(_eventName, target, _coroutineBehaviour));
            }
            else if (!string.IsNullOrEmpty(_event) && target != null)
            {
                commandList.Add("Event/FireEvent", new RaiseEventCommand(_event, target));
                commandList.Add("Event/FireDelayed", new RaiseDelayedEventCommand(_event, target, _delay));
                commandList.Add("Event/FireAfterCoroutine", new RaiseEventCoroutine(_event, target, _coroutineBehaviour));
            }
            return commandList;
        }
    }

    public class RaiseEventCoroutine : RaiseEventCommand, ICoroutineCommand
    {
        private ICoroutineCommand _coroutine;
        private Coroutine _running;

        public RaiseEventCoroutine(string eventName, ManagedBehaviour invoker, ICoroutineCommand coroutine) : base(eventName, invoker)
        {
            _coroutine = coroutine;
            Log.ErrorIf("Command", _invoker == null, "Event Command specified an invoker, but the value was null", null);
        }

        private void RunAfterCoroutine()
        {
            if (_invoker == null)
            {
                GameEventService.Fire(_eventName, (ManagedBehaviour)parent);
            }
            else
            {
                GameEventService.Fire(_eventName, _invoker);
            }
        }
        protected override void RunInternal()
        {
            // Run(RunAfterCoroutine) wraps the inner command, and the handle is kept so Cancel can
            // stop it.
            _running = Singleton<Game>.Instance.StartCoroutine(Run(RunAfterCoroutine));
        }

        public bool IsPaused
        {
            get
            {
                return _coroutine.IsPaused;
            }

            set
            {
                _coroutine.IsPaused = value;
            }
        }
        public IEnumerator Run(System.Action callback)
        {
            // Yielding the inner enumerator makes Unity run it as a nested coroutine; the event
            // fires only when the inner command invokes the callback.
            yield return _coroutine.Run(()=>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void Pause()
        {
            _coroutine.Pause();
            // The flag forwards to the inner command, so it receives both the Pause call and the
            // flag change.
            IsPaused = true;
        }

        public void Resume()
        {
            _coroutine.Resume();
            IsPaused = false;
        }

        /// <summary>
        /// Stops the wrapper coroutine that this command started on Game.
        /// </summary>
        public void Cancel()
        {
            // The inner command is cancelled first and its pause cleared; the handle is null
            // before a run or after a cancel, so a repeat call only reaches the inner command.
            _coroutine.Cancel();
            IsPaused = false;
            if (_running != null)
            {
                Singleton<Game>.Instance.StopCoroutine(_running);
                _running = null;
            }
        }
    }

    public class RaiseEventCommand : AbstractCommand
    {
        protected ManagedBehaviour _invoker;
        protected string _eventName;

        public RaiseEventCommand(string eventName, ManagedBehaviour invoker) : base(null)
        {
            _invoker = invoker;
            _eventName = eventName;
            Log.ErrorIf("Command", _invoker == null, "Event Command specified an invoker, but the value was null", null);
        }

        protected override void RunInternal()
        {
            if (_invoker == null)
            {
                // This cast needs the owning handler to be a ManagedBehaviour.
                GameEventService.Fire(_eventName, (ManagedBehaviour)parent);
            }
            else
            {
                GameEventService.Fire(_eventName, _invoker);
            }
        }
    }

    public class RaiseDelayedEventCommand : AbstractCommand
    {
        private ManagedBehaviour _invoker;
        private float _delay;
        private string _eventName;

        public RaiseDelayedEventCommand(string eventName, ManagedBehaviour invoker, float delay) : base(null)
        {
            _eventName = eventName;
            _invoker = invoker;
            _delay = delay;
            Log.ErrorIf("Command", _invoker == null, "Event Command specified an invoker, but the value was null", null);
        }

        protected override void RunInternal()
        {
            if (_invoker == null)
            {
                // The delay is handed to FireDelayed; this command does no timing of its own.
                GameEventService.FireDelayed(_eventName, _delay, (ManagedBehaviour)parent);
            }
            else
            {
                GameEventService.FireDelayed(_eventName, _delay, _invoker);
            }
        }
    }
}
