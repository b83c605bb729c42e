/*
 * Applies SimpleFSM's state logic on the Singleton base instead of ManagedBehaviour. Setting State
 * skips equal values and consults IsChangingState. It then stores the value and calls Exited,
 * Entered, OnExited and OnEntered in that order.
 */
using System;
using PRIBEVAN;
using UnityEngine;

namespace PRIBEVAN
{
/// <summary>
/// Simple Finite State Machine
/// </summary>
public abstract class SimpleFSMSingleton<TSingleton, TState> : Singleton<TSingleton> 
    where TSingleton : ManagedBehaviour, ISingleton
    where TState : struct, IConvertible, IFormattable
{

    /// <summary>
    /// The initial state comes from serialized data, and inspector edits do not pass through the
    /// setter.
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
                // Updated before Exited(previous) runs, so overrides there already see the new
                // State.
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
        /// Echoes the argument whether or not a transition actually happened.
        /// </summary>
        public virtual TState SetState(TState newState) {
            State = newState;
            return newState;
        }
        

        /// <summary>
        /// Override this and return false to block a transition; nothing further runs then.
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
        /// Compares only this machine's current state against a SimpleFSM's State.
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
