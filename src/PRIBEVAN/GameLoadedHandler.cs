/*
 * Registers itself with Game during registration. When OnGameLoaded is called, it runs its
 * commands and then notifies OnMessageReceived listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN
{

    public class GameLoadedHandler : AbstractHandler
    {
        public Action OnMessageReceived;

        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register( this );
        }

        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
            Run();

            OnMessageReceived?.Invoke();
        }
    }
}
