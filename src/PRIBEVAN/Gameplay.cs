/*
 * A goal behaviour that does its work in a coroutine and reports progress through GoalState. Run
 * moves it to Running and starts RunOverTime, which ends by setting State to Complete or Failed.
 * The State setter then fires OnStateChanged, sends the message on Complete only, puts the state
 * back to Inactive and calls OnComplete or OnFail, followed by OnFinished. Cancel, PauseCoroutine
 * and ResumeCoroutine move the state among Running, Paused and Inactive. OnGameLoaded restarts a
 * goal whose stored state was Running.
 */
using System;
using System.Collections;
using UnityEngine;
using PRIBEVAN.Commands;
using PRIBEVAN.Storage;


namespace PRIBEVAN
{
    /*
    *  @class        Gameplay
    *  @description
    *  All actions should contain at least a name. For multiplayer, global, or replay
    *  functionality in both directions, it needs to be able to be serialized/reversed in order to send.
    */

    public abstract class Gameplay : CommandBehaviour, IGoal
    {
        /// <summary>
        /// Serialized, so a saved or inspector-set value survives loading; OnGameLoaded reads it.
        /// </summary>
        [UnityEngine.Header("Gameplay Action")]
        [SerializeField] GoalState _state;

        #region Events

        protected Action<GoalState, GoalState> OnStateChanged;
        public Action<bool> OnFinished;
        #endregion

        /*
        * Actions are often serialized. It is important to define how they will send messages.
        */

        protected abstract void InvokeMessageSend();

        #region Flow
        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();

            if (State == GoalState.Running)
            {
              // Resetting to Inactive first lets CanRun pass. Left at Running, IsRunning would
              // return true and Run would return without starting the coroutine.
              _state = GoalState.Inactive;
              Run();
            }
          }
        #endregion

        #region INamed

        public override string Name
        {
            // Always the runtime type name; a subclass named Door reports "Door".
            get { return GetType().Name; }
            set { throw new System.InvalidOperationException("Name cannot be set on Gameplay goal, it is the type name by default"); }
        }

        #endregion
        #region ICategory

        public bool IsInCategory(string category)
        {
            return Category.EqualsInvariant(category);
        }

        #endregion
        #region IGoal

        public virtual void Override(IGoal byGoal)
        {
        }

        public virtual void PreProcess()
        {
        }

        public virtual void Process()
        {
        }

        public virtual void PostProcess()
        {
        }
        public virtual string Category { get { return string.Empty; } set { } }
        public GoalState State
        {
            get { return _state; }
            protected set
            {
                // Assigning the current value does nothing, so no event fires and no completion
                // work repeats.
                if (_state == value)
                    return;

                GoalState priorState = _state;
                _state = value;

                if (OnStateChanged != null)
                    OnStateChanged(priorState, _state);

                // Finishing writes Inactive directly to the field. OnStateChanged therefore
                // reports the move into Complete or Failed but not the return to Inactive. Tracing
                // Running to Complete: OnStateChanged(Running, Complete), InvokeMessageSend,
                // OnComplete, OnFinished(true), after which State reads Inactive.
                if (_state == GoalState.Complete)
                {
                    InvokeMessageSend();

                    IsCoroutineActive = false;
                    _state = GoalState.Inactive;

                    OnComplete();

                    if (OnFinished != null)
                        OnFinished(true);
                }
                else if (_state == GoalState.Failed)
                {
                    IsCoroutineActive = false;
                    _state = GoalState.Inactive;

                    OnFail();

                    if (OnFinished != null)
                        OnFinished(false);
                }
            }
        }
        #endregion
        #region IActionOld

        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register(this);
        }

        public override void Run()
        {
            if (CanRun())
            {
                State = GoalState.Running;
                // Unity runs a coroutine up to its first yield before StartCoroutine returns, so
                // the default RunOverTime completes the goal inside this call.
                StartCoroutine(RunOverTime());

                IsCoroutineActive = true;
            }
        }

        protected virtual bool CanRun()
        {
            // Most run states are when the state is inactive, but in clock for example, it could be while its running.
            return !IsRunning();
        }

        #region Fail-Complete

        protected virtual void OnComplete()
        {

        }

        protected virtual void OnFail()
        {
            // Goes through Log.Error, which is not filtered by verbosity and is present in every
            // build.
            Log.Error("Action", "Failing the action '" + Name + "'", gameObject);
        }
        #endregion

        /// <summary>
        /// The default finishes at once. Overrides that work across frames yield, and must still
        /// end by setting State to Complete or Failed.
        /// </summary>
        protected virtual IEnumerator RunOverTime()
        {
            State = GoalState.Complete;
            yield break;
        }




        public bool IsRunning()
        {
            // Paused counts as running here, so Cancel and PauseCoroutine also accept a paused
            // goal.
            return State != GoalState.Inactive
                && State != GoalState.Complete
                && State != GoalState.Failed;
        }

        public bool IsActionPaused()
        {
            return State == GoalState.Paused;
        }

        #region Cancelable
        public virtual void Cancel()
        {
            if (!IsRunning())
                return;

            StopAllCoroutines();

            StopCoroutine(RunOverTime());

            // Going to Inactive through the setter fires OnStateChanged, but neither OnFail nor
            // OnFinished.
            State = GoalState.Inactive;
        }
        #endregion
        #region Pausable

        public override void PauseCoroutine()
        {
            if (!IsRunning())
                return;

            base.PauseCoroutine();

            // Paused is only entered from a running state; ResumeCoroutine below requires exactly
            // Paused.
            State = GoalState.Paused;
        }

        public override void ResumeCoroutine()
        {
            if (!IsActionPaused())
                return;

            base.ResumeCoroutine();

            State = GoalState.Running;
        }
        #endregion
        #endregion
    }
}
