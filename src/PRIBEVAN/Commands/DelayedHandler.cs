/*
 * A handler that waits a set delay before running its commands. Run starts a countdown and Update
 * subtracts frame time while the game is ready. Once no time is left, the timer stops, the
 * TimerCompleted hook runs, the base handler runs (on a remembered GameObject if one was given)
 * and the completion listeners fire, in that order. Start listeners fire on each change from
 * stopped to running.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN.Commands
{
    public class DelayedHandler : AbstractHandler
    {
        public class OnTimerCompleted : UnityEvent { }
        public class OnTimerStarted : UnityEvent { }

        public float RemainingTime { get; protected set; }

        [SerializeField]
        private float _delay;

        [SerializeField]
        private bool _isRunning;

        protected OnTimerCompleted _onComplete;
        protected OnTimerStarted _onStart;
        private System.WeakReference _target;

        public bool IsRunning
        {
            get { return _isRunning; }
            protected set
            {
                // Setting the same value again does nothing, so RestartTimer on a running timer
                // resets the time without firing the start listeners a second time.
                if (_isRunning == value)
                {
                    return;
                }

                if (value)
                {
                    _onStart.Invoke();
                }

                _isRunning = value;
            }
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            // The events only exist after OnAwake, so listeners must be added after it has run.
            _onComplete = new OnTimerCompleted();
            _onStart = new OnTimerStarted();
        }

        public float Delay
        {
            get { return _delay; }
            protected set { _delay = value; }
        }

        public bool HasDelay()
        {
            return _delay > 0;
        }

        public virtual void RestartTimer()
        {
            RemainingTime = Delay;
            IsRunning = true;
        }

        public virtual void StartTimer()
        {
            if (IsRunning)
            {
                return;
            }

            RemainingTime = Delay;
            IsRunning = true;
        }

        public virtual void StopTimer()
        {
            RemainingTime = 0;
            IsRunning = false;
        }

        protected virtual void TimerCompleted() { }

        private void Update()
        {
            if (!Game.IsReady())
            {
                return;
            }

            if (!IsRunning)
            {
                return;
            }

            // Completion lands on the first frame that sees no time left: a delay of 0.5 with
            // 0.2-second frames goes 0.3, 0.1, -0.1, then fires on the fourth running frame; a
            // delay of 0 fires on the first.
            if (RemainingTime > 0)
            {
                RemainingTime -= Time.deltaTime;
            }
            else
            {
                StopTimer();
                TimerCompleted();
                InternalRunDelayed();
                _onComplete.Invoke();
            }
        }

        private void InternalRunDelayed()
        {
            if (_target == null)
            {
                base.Run();
                return;
            }

            GameObject gameObject = _target.Target as GameObject;

            // Only a GameObject stored by Run(GameObject) takes this path; the reference is weak,
            // so the handler does not keep that object alive.
            if (_target.IsAlive)
            {
                base.Run(gameObject);
            }
            else
            {
                Log.Error("Command", "Delayed handler's reference to its gameobject was null since it had already been deleted from the scene. We shouldn't keep references to objects for long periods of time e.g. when an NPC is walking between scenes", null);
            }

            // Cleared so the next untargeted Run does not reuse this object.
            _target = null;
        }

        public override void Run()
        {
            StartTimer();
        }

        public override void Run(GameObject gameObject)
        {
            if (IsRunning)
            {
                return;
            }

            // The timer starts first and the target is stored in the same call, so it is in place
            // before any Update can finish the timer.
            Run();

            _target = new System.WeakReference(gameObject);
        }

        public void AddOnCompleteListener(UnityAction callback)
        {
            RemoveOnCompleteListener(callback);
            _onComplete.AddListener(callback);
        }

        public void RemoveOnCompleteListener(UnityAction callback)
        {
            _onComplete.RemoveListener(callback);
        }

        public void AddOnStartListener(UnityAction callback)
        {
            RemoveOnStartListener(callback);
            _onStart.AddListener(callback);
        }

        public void RemoveOnStartListener(UnityAction callback)
        {
            _onStart.RemoveListener(callback);
        }
    }
}
