/*
 * A MonoBehaviour finite state machine over a value-type state ID, such as an enum. Assigning
 * State skips equal values and asks IsChangingState, which can veto the change. It then stores the
 * new value, calls the Exited then Entered hooks, and raises OnExited then OnEntered. Subclasses
 * customise behaviour by overriding the hooks.
 */
using System;
using PRIBEVAN;
using UnityEngine;

namespace PRIBEVAN
{
/// <summary>
/// Simple Finite State Machine
/// </summary>
    public abstract class SimpleFSM<TState> : ManagedBehaviour where TState : struct, IConvertible, IFormattable {

        /// <summary>
        /// Serialized, so the starting state can come from the inspector. Values set there bypass
        /// the setter and its hooks.
        /// </summary>
        [SerializeField] TState _state;
        
        public TState State {
            get { return _state; }
            set {

                if (_state.Equals(value)) {
                    // Same State already
                    return;
                }
                
                var result      = IsChangingState(_state, value);
                if (!result) {
                    return;
                }
                
                var previous    = _state;
                // Stored before the hooks run, so State already reads the new value inside Exited.
                _state = value;
                // The old state's Exited runs before the new state's Entered, as OnExited is raised
                // before OnEntered.
                Exited(previous);
                Entered(_state);
            
                OnExited?.Invoke(previous);
                
                OnEntered?.Invoke(_state);
            }
        }

        /// <seealso cref="State"/>
        /// <seealso cref="OnExited"/>
        public Action<TState>  OnEntered;
        /// <seealso cref="State"/>
        /// <seealso cref="OnEntered"/>
        public Action<TState>  OnExited;

        /// <summary>
        /// Returns the requested state even when it was unchanged or vetoed, so read State for the
        /// actual one.
        /// </summary>
        public virtual TState SetState(TState newState) {
            State = newState;
            return newState;
        }
        

        /// <summary>
        /// Returning false leaves the state unchanged and runs no hooks or events.
        /// </summary>
        protected virtual bool IsChangingState(TState currentState, TState newState) {
            return true;
        }

        /// <seealso cref="State"/>
        /// <seealso cref="Exited"/>
        protected virtual void Entered(TState newState) { }
        /// <seealso cref="State"/>
        /// <seealso cref="Entered"/>
        protected virtual void Exited(TState previous) { }

        public bool Equals(TState state) {
            return State.Equals(state);
        }
        /// <summary>
        /// Two machines count as equal here when their current states match, whatever else differs.
        /// </summary>
        public bool Equals(SimpleFSM<TState> otherStateMachine) {
            return Equals(otherStateMachine.State);
        }

        public override int GetHashCode() {
            return (int)(object)_state;
        }

        public override string ToString() {
            return _state.ToString();
        }
    }
}
