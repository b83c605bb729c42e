/*
 * A state machine whose states are objects found on child components, keyed by ID. Setup collects
 * every child ISimpleState, inactive ones included, into a list and an ID dictionary, skipping
 * duplicate IDs. It runs at Start or on the first state change, whichever comes first. Setting
 * CurrentStateID calls both states' transition methods, this class's hooks and the public events
 * in a fixed order, and changes nothing if the target ID has no state object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIBEVAN;
using UnityEngine;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
/// <summary>
/// Simple Finite State Machine
/// </summary>
    public abstract class SimpleHSM<TStateID> : ManagedBehaviour where TStateID : struct, IConvertible, IFormattable {

        private List<ISimpleState<TStateID>>                _states;

        public  IEnumerable<ISimpleState<TStateID>>         States => _states;
        protected List<ISimpleState<TStateID>>               states => _states;

        protected Dictionary<TStateID, ISimpleState<TStateID>>      StatesByID => _statesByID;
        
        /// <summary>
        /// Reading requires setup to have run and a state object to exist for the current ID,
        /// because the dictionary indexer throws on a missing key. Writing goes through
        /// CurrentStateID with all its checks and callbacks.
        /// </summary>
        protected ISimpleState<TStateID>                    Current {
            get {
                return _statesByID[_currentStateID];
            }
            set {
                // We assume the inputted state exists.
                CurrentStateID = value.StateID;
            }
        }
        
        private Dictionary<TStateID, ISimpleState<TStateID>>      _statesByID;
        
        /// <summary>
        /// The attribute keeps values that were serialized under the earlier field name.
        /// </summary>
        [FormerlySerializedAs("_currentID")]
        [SerializeField] private TStateID _currentStateID;

        /// <seealso cref="CurrentStateID"/>
        /// <seealso cref="OnExited"/>
        public Action<TStateID>             OnEntered;
        /// <seealso cref="CurrentStateID"/>
        /// <seealso cref="OnEntered"/>
        public Action<TStateID>             OnExited;

        /// <summary>
        /// Logs and returns null when no state has that ID or the state is not a TState.
        /// </summary>
        public TState GetState<TState>(TStateID id) where TState : class, ISimpleState<TStateID> {
            var state = _states.FindState(id) as TState;
            Log.ErrorIf("State", state == null,$"State '{state}' is not ");
            return state;
        }

        /// <summary>
        /// Start runs as a coroutine here, and setup is skipped if a state change already triggered
        /// it.
        /// </summary>
        protected IEnumerator Start()
        {
            base.Start();
            if (_statesByID.IsNullOrEmpty())
            {
                yield return StartCoroutine(SetupStateMachine());
            }
        }

        private IEnumerator SetupStateMachine()
        {
            _statesByID         = new Dictionary<TStateID, ISimpleState<TStateID>>();
            _states             = new List<ISimpleState<TStateID>>();
            // The true argument includes components on inactive children.
            foreach (var state in this.GetComponentsInChildren<ISimpleState<TStateID>>(true))
            {
                    if (_states.Contains(state))
                    {
                        continue;
                    }
                    
                    // The first state found for an ID wins; later ones are logged and left out.
                    var alreadyExists = _states.FindState(state.StateID);
                    if (alreadyExists != null)
                    {
                        Log.Error("Character", $"Multiple States are defined with the same ID: '{state.StateID}' under the state machine: {name}", alreadyExists as MonoBehaviour);
                        continue;
                    }
                    _states.Add(state);
            }

            foreach (var state in _states)
            {
                _statesByID.Add(state.StateID, state);
            }
            yield break;
        }

        protected override void OnReset()
        {
        }

        public TStateID CurrentStateID {
            get { return _currentStateID; }
            set {

                if (_currentStateID.Equals(value)) {
                    // Same State already
                    return;
                }
                
                var result      = IsChangingState(_currentStateID, value);
                if (!result) {
                    return;
                }

                // A state can be set before Start. The setup enumerator yields no frames, so
                // draining it with MoveNext completes setup immediately.
                if (_statesByID.IsNullOrEmpty())
                {
                    var setup = SetupStateMachine();
                    while (setup.MoveNext()) { }
                }
                
                var previous    = _currentStateID;
                
                ISimpleState<TStateID > @currentState   = null;
                ISimpleState<TStateID> nextState        = null;
                
                var nextStateID                         = value;
                var hasStateObject                      = _statesByID.ContainsKey(nextStateID);
                // Order when the target exists: current Exit(next), ID updated, Exited hook,
                // OnExited, Entered hook, next Enter(current), current Exited(), next Entered(),
                // OnEntered. Only states that implement the transition interface receive Enter and
                // Exit.
                if (hasStateObject)
                {
                    var next                            = _statesByID[nextStateID];
                    var nextTransition                  = next as ISimpleStateTransition<TStateID>;
                    
                    // The previous ID may have no state object, such as a default starting ID.
                    _statesByID.TryGetValue(previous, out @currentState);
                    var currentTransition               = @currentState as ISimpleStateTransition<TStateID>;
                    
                    currentTransition?.Exit(next);
                    
                    _currentStateID                     = value;
                    Exited(previous);
            
                    OnExited?.Invoke(previous);

                    Entered(nextStateID);
                    nextTransition?.Enter(@currentState);
                    
                    @currentState?.Exited();
                    next.Entered();
                    OnEntered?.Invoke(nextStateID);
                }
                else
                {
                    // The stored ID is left unchanged, so the machine stays in its previous state.
                    Log.Error("State", $"State machine on object '{gameObject.name}' did not have a child state for type: { value}", gameObject);
                }
            }
        }

        /// <summary>
        /// Returns the argument even if the change was skipped, vetoed or had no state object.
        /// </summary>
        public virtual TStateID SetState(TStateID newState) {
            CurrentStateID = newState;
            return newState;
        }
        

        protected virtual bool IsChangingState(TStateID currentState, TStateID newState) {
            return true;
        }

        /// <seealso cref="CurrentStateID"/>
        /// <seealso cref="Exited"/>
        protected virtual void Entered(TStateID newState) { }
        /// <seealso cref="CurrentStateID"/>
        /// <seealso cref="Entered"/>
        protected virtual void Exited(TStateID previous) { }

        public bool Equals(TStateID state) {
            return CurrentStateID.Equals(state);
        }

        /// <summary>
        /// Compares this machine's current ID with another SimpleFSM's State.
        /// </summary>
        public bool Equals(SimpleFSM<TStateID> otherStateMachine) {
            return Equals(otherStateMachine.State);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            return _currentStateID.ToString();
        }
    }
}
