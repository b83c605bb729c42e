/*
 * Tracks registered services and raises OnAllServicesSetup once every registered service reports
 * IsSetup. Registering a service through AddService clears the setup flag and restarts the startup
 * timer. A coroutine started in OnAwake waits for that flag to drop, then polls the services each
 * frame. It logs one error if they take longer than MaxStartupTime seconds, and when none are left
 * waiting it sets the flag again and fires the callback. The monitor then loops, so every later
 * batch of added services gets its own round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PRIBEVAN
{
    public class ServiceManager : Service<ServiceManager>
    {
        public const float MaxStartupTime = 10f;

        [NonSerialized]
        bool _areServicesSetup;

        [NonSerialized]
        bool _hasLoggedError;

        [NonSerialized]
        Vector2 _scrollPos;

        [NonSerialized]
        float _timeSinceServiceStartup;

        public Action<IService> OnSetupService;
        public Action OnAllServicesSetup;

        public bool AreServicesSetup() { return _areServicesSetup; }

        /// <summary>
        /// The flag starts true so the monitor idles until the first AddService clears it.
        /// </summary>
        protected override void OnAwake()
        {
            _areServicesSetup = true;
            StartCoroutine(ServiceStartupMonitor());
        }

        public override void PostGameReset()
        {
            base.PostGameReset();
            FinishedPulse = false;
        }

        void FinishServiceMonitoring()
        {
            if (_areServicesSetup)
                return;

            _areServicesSetup = true;

            if (OnAllServicesSetup != null)
                OnAllServicesSetup();
        }

        public bool FinishedPulse { get; set; }

        public bool HasWakingServices()
        {
            int count = _allServices.Count;
            for (int i = 0; i < count; i++)
                if (!_allServices[i].IsSetup())
                    return true;

            return false;
        }

        public string GetWakingServiceNames()
        {
            var sb = new StringBuilder();
            int count = _allServices.Count;
            for (int i = 0; i < count; i++)
            {
                IService service = _allServices[i];
                if (!service.IsSetup())
                {
                    sb.Append(" ");
                    sb.Append(service.TypeName);
                }
            }
            return sb.ToString();
        }

        IEnumerator ServiceStartupMonitor()
        {
            while (true)
            {
                // Idle until AddServiceInternal sets the flag to false.
                while (AreServicesSetup())
                    yield return null;

                while (HasWakingServices())
                {
                    _timeSinceServiceStartup += Time.deltaTime;

                    // Time accumulates only while services are waiting, and the flag limits
                    // logging to once per round; for example, after 10.2 seconds the error is
                    // logged once and the loop keeps polling.
                    if (_timeSinceServiceStartup > MaxStartupTime
                    &&  !_hasLoggedError)
                    {
                        _hasLoggedError = true;
                        Log.Error("Services", $"Service startup is taking longer expected: {MaxStartupTime} seconds! Remaining services are: {GetWakingServiceNames()}");
                    }
                    yield return null;
                }

                // Waits one more frame after the last service reports setup before announcing
                // completion.
                yield return null;
                FinishServiceMonitoring();
            }
        }

        readonly List<IService> _allServices = new List<IService>();

        /// <summary>
        /// Duplicates are found with List.Contains, so adding the same service twice logs an error
        /// and leaves the list unchanged.
        /// </summary>
        public void AddService(IService service)
        {
            if (_allServices.Contains(service))
            {
                Log.Error("Service", "Service already exists");
                return;
            }

            AddServiceInternal(service);
        }

        public void RemoveService(IService service)
        {
            _allServices.Remove(service);
        }

        void AddServiceInternal(IService service)
        {
            // Adding a service while a round is running resets the timer and the logged flag, so
            // the 10-second limit restarts from that point.
            _areServicesSetup = false;
            _timeSinceServiceStartup = 0;
            _hasLoggedError = false;

            _allServices.Add(service);

            if (OnSetupService != null)
                OnSetupService(service);
        }
    }
}
