/*
 * Abstract base for components that run as coroutine commands, with the pause state kept in a
 * serialized field and the control methods left to subclasses.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public abstract class CoroutineBehaviour : ManagedBehaviour, ICoroutineCommand
    {
        [SerializeField]
        private bool _isPaused;
        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }
            set
            {
                _isPaused = value;
            }
        }

        public abstract void Cancel();
        public abstract void Pause();
        public abstract void Resume();
        public abstract IEnumerator Run(Action callback);
    }
}
