using PRIBEVAN.Loggers;
using PRIBEVAN.Storage;

using JetBrains.Annotations;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN.Events
{
    /// <summary>
    /// SUBCLASS THIS TO IMPLEMENT AN EVENT THAT CAN BE USED TO TRIGGER ACTIONS - LIKE BUILDING A NEW ROAD, TRIGGERING A DIALOGUE DIALOGUE ETC - E.G. "CHARACTER UNLOCKED".
    /// If you want a custom event, then you would subclass this, along with creating the interface below, then create a message to call it and implement the interface on the behaviours that should listen.
    /// </summary>
    /// <typeparam name="TGameEventTypeInterface"></typeparam>
    public abstract class ObserveableGameEvent<TGameEventTypeInterface> : GameEvent, IObserveableGameEvent<TGameEventTypeInterface>
        where TGameEventTypeInterface : class, IObserveableGameEvent<TGameEventTypeInterface>
    {
        /// <summary>
        /// Bad type arguments are only logged, not rejected; construction still goes ahead.
        /// </summary>
        public ObserveableGameEvent()
        {
            //The type parameter must derive from IObserveableGameEvent - this is required to do observer style event triggers (subscribing to a GameEvents firing event)
            Log.ErrorIf(Logs.EVENT, typeof(TGameEventTypeInterface) == typeof(IObserveableGameEvent),
                $"Type must be an interface derived from '{typeof(IObserveableGameEvent)}'");
            //Further, we need the type to be an interface - this is used to get the registered listeners in GameRules when we need to find the observers of the event
            Log.ErrorIf(Logs.EVENT, !typeof(TGameEventTypeInterface).IsInterface,
                $"Type must be an interface derived from '{typeof(IObserveableGameEvent)}'");

            // The UnityEvents are created here because they are JsonIgnore'd and marked NotNull.
            // They are never deserialised, so listeners must be re-added after loading.
            _onFire = new UnityEvent();
            _onFireNamed = new GameEventFiredNamed();
            _onFireTyped = new GameEventFiredTyped();
        }

        internal override void OnPreFire()
        {
            base.OnPreFire();
        }

        /// <summary>
        /// Base post-fire work runs before observers are notified, so they see the completed state.
        /// </summary>
        internal override void OnPostFire()
        {
            base.OnPostFire();

            NotifyObservers();
        }

        /// <summary>
        /// Notifies three listener kinds in a fixed order: parameterless, then by name, then typed.
        /// </summary>
        protected virtual void NotifyObservers()
        {
            _onFire.Invoke();
            _onFireNamed.Invoke(Name);
            // The cast yields null if this instance does not implement the interface, and typed
            // listeners then receive null.
            _onFireTyped.Invoke(this as TGameEventTypeInterface);
        }

        /// <inheritdoc />
        public void AddListener(UnityAction onFireObserver)
        {
            _onFire.AddListener(onFireObserver);
        }

        /// <inheritdoc />
        public void RemoveListener(UnityAction onFireObserver)
        {
            _onFire.RemoveListener(onFireObserver);
        }

        /// <inheritdoc />
        public void AddListener(UnityAction<string> onFireObserver)
        {
            _onFireNamed.AddListener(onFireObserver);
        }

        /// <inheritdoc />
        public void RemoveListener(UnityAction<string> onFireObserver)
        {
            _onFireNamed.RemoveListener(onFireObserver);
        }

        /// <inheritdoc />
        public void AddListener(UnityAction<TGameEventTypeInterface> onFireObserver)
        {
            _onFireTyped.AddListener(onFireObserver);
        }

        /// <inheritdoc />
        public void RemoveListener(UnityAction<TGameEventTypeInterface> onFireObserver)
        {
            _onFireTyped.RemoveListener(onFireObserver);
        }

        /// <summary>
        /// Clears all three listener kinds. Override this if subclasses add further listeners.
        /// </summary>
        public virtual void RemoveAllListeners()
        {
            _onFire.RemoveAllListeners();
            _onFireNamed.RemoveAllListeners();
            _onFireTyped.RemoveAllListeners();
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void ErrorInEditor()
        {
            Log.ErrorIf(Logs.EVENT, !typeof(TGameEventTypeInterface).IsInterface,
                $"Type must be an interface derived from '{typeof(IObserveableGameEvent)}'");

            Log.ErrorIf(Logs.EVENT, _onFireTyped == null, "On fire is null");
        }

        [NotNull]
        [JsonIgnore]
        private UnityEvent _onFire;
        
        [NotNull]
        [JsonIgnore]
        private GameEventFiredNamed _onFireNamed;
        
        [NotNull]
        [JsonIgnore]
        private GameEventFiredTyped _onFireTyped;

        /// <summary>
        /// Closed subclass of the generic UnityEvent for the typed listeners.
        /// </summary>
        internal class GameEventFiredTyped : UnityEvent<TGameEventTypeInterface>
        {
        }
    }

    internal class GameEventFiredNamed : UnityEvent<string>
    {
    }
}
