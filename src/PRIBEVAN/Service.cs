/*
 * Singleton component that registers itself with ServiceManager and moves from Waking to Setup.
 * Its Start runs the base start, waits frame by frame until a ServiceManager exists, adds itself,
 * runs the overridable Setup coroutine to completion, then sets the state to Setup and calls
 * OnSetup. IsAvailable is true only in the Setup state. On destroy it removes itself from
 * ServiceManager if one exists.
 */
using System;
using System.Collections;
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN
{
    public class Service<T> : Singleton<T>, IService, IManagedBehaviour, IUnique, IManagedCoroutine where T : ManagedBehaviour, ISingleton
    {
        #region Fields

        [NonSerialized]
        private ServiceState _state;

        [NonSerialized]
        protected bool _isWaking = false;
        #endregion Fields

        #region Properties

        public ServiceState State
        {
            get { return _state; }
            private set { _state = value; }
        }

        #endregion Properties

        #region Methods

        public bool IsSetup() { return State == ServiceState.Setup; }

        public bool IsWaking() { return State == ServiceState.Waking; }

        public bool IsAsleep() { return State == ServiceState.Asleep; }

        protected override bool IsAvailable()
        {
            return IsSetup();
        }

        protected virtual void OnSetup()
        {
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so the waits here span frames.
        /// </summary>
        protected new IEnumerator Start()
        {
            base.Start();

            State = ServiceState.Waking;

            // Wait for the ServiceManager to be ready
            while (!ServiceManager.HasInstance(false))
            {
                yield return null;
            }

            // Add this service to the ServiceManager
            ServiceManager.Instance.AddService(this);

            // Call the Service's setup process
            yield return StartCoroutine(Setup());

            // We are now setup
            State = ServiceState.Setup;

            // Handle post setup processing
            OnSetup();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ServiceManager.HasInstance(false))
            {
                ServiceManager.Instance.RemoveService(this);
            }
        }

        public virtual IEnumerator Setup()
        {
            // Override this for asynchronous setup; the state becomes Setup only after it
            // finishes.
            yield break;
        }

        int IUnique.GetInstanceID()
        {
            return base.GetInstanceID();
        }
        #endregion Methods
    }
}
