/*
 * An abstract Gameplay that raises inspector-hidden Unity events on play, fail and complete, and
 * lets subclasses send a typed message to a destination chosen by the serialized
 * DispatchModeParams. SendMessage reads the mode and resolves the targets: a broadcast, the
 * objects inside a named AreaTrigger, one object, a tag group, the ITargetComponent's object, or
 * Game's player or world camera object. A missing or invalid destination is logged and the message
 * dropped. OnComplete and OnFail are sealed, and each runs its base behaviour before raising its
 * event.
 */
using System;
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
    public abstract class GameplayNotifier : Gameplay
    {
        [FormerlySerializedAs("_messageDispatch")]
        [SerializeField]
        private DispatchModeParams _dispatchMessage;

        [HideInInspector]
        [SerializeField]
        private UnityEvent _onPlay;
        [HideInInspector]
        [SerializeField]
        private UnityEvent _onFail;
        [HideInInspector]
        [SerializeField]
        private UnityEvent _onComplete;

        /// <summary>
        /// Gives Mode a non-null settings object to read, so DispatchTo starts at None (0) until
        /// serialized values replace it.
        /// </summary>
        public GameplayNotifier()
        {
            if (_dispatchMessage == null)
            {
                _dispatchMessage = new DispatchModeParams();
            }
        }

        [Serializable]
        public class DispatchModeParams
        {
            [SerializeField]
            public DispatchMode DispatchTo;
            [SerializeField]
            [Tag]
            public string DispatchOnTag;
            [SerializeField]
            [Area]
            public string DispatchOnArea;
            [SerializeField]
            public GameObject DispatchOnObject;
        }

        /// <summary>
        /// Explicit numbers matter because Unity stores enum fields as integers, so renumbering
        /// changes what saved assets mean.
        /// </summary>
        public enum DispatchMode
        {
            None = 0,
            Global = 1,
            Tag = 2,
            Area = 3,
            Object = 4,
            Player = 5,
            Camera = 6,
            Target = 7,
        }

        public DispatchMode Mode => _dispatchMessage.DispatchTo;

        #region Messages

        /// <summary>
        /// Base Run completes before _onPlay listeners are invoked.
        /// </summary>
        public override void Run()
        {
            base.Run();

            // send play event
            _onPlay?.Invoke();
        }

        protected sealed override void OnComplete()
        {
            base.OnComplete();

            _onComplete?.Invoke();
        }

        protected sealed override void OnFail()
        {
            base.OnFail();

            _onFail?.Invoke();
        }

        /// <summary>
        /// The constraint requires a reference type with a parameterless constructor that
        /// implements IMessageDispatcher; args are forwarded unchanged to the chosen dispatch call.
        /// </summary>
        protected void SendMessage<TMessage>(params object[] args)
        where TMessage : class, IMessageDispatcher, new()
        {
            switch (Mode)
            {
                case DispatchMode.Global:
                    this.Broadcast<TMessage>(args);
                    break;
                case DispatchMode.Area:
                    DispatchToArea<TMessage>(args);
                    break;
                case DispatchMode.Object:
                    // A null object reference logs an error and sends nothing, rather than passing
                    // null on to Dispatch.
                    if (_dispatchMessage.DispatchOnObject == null)
                    {
                        Log.Error("Messenger", $"Could not raise event ({typeof(TMessage)}) on target object. Since the reference was null", gameObject);
                        break;
                    }

                    this.Dispatch<TMessage>(_dispatchMessage.DispatchOnObject, args);
                    break;
                case DispatchMode.Tag:
                    // Tags are screened first; for example "Player" passes, while "", "Untagged"
                    // and "EditorOnly" are refused.
                    if (!IsValidSceneTag(_dispatchMessage.DispatchOnTag))
                    {
                        Log.Error("Messenger", $"Could not raise event ({typeof(TMessage)}) on target objects, with invalid scene tag of value '{_dispatchMessage.DispatchOnTag}'.");
                        break;
                    }

                    this.DispatchToGroup<TMessage>(_dispatchMessage.DispatchOnTag, args);
                    break;
                case DispatchMode.Target:
                    {
                        // This checks the TargetComponent, since the message goes to its object.
                        if ((this as ITargetComponent)?.TargetComponent == null)
                        {
                            Log.Error("Messenger", $"Could not raise event ({typeof(TMessage)}) on target object. Since the reference was null", gameObject);
                            break;
                        }

                        // Any exception raised while dispatching to the target is caught and
                        // logged, so it does not propagate out of SendMessage.
                        try
                        {
                            this.Dispatch<TMessage>((this as ITargetComponent).TargetComponent.gameObject, args);
                        }
                        catch
                        {
                            Log.Error("Messenger", $"Target does not exist on this component", gameObject);
                        }
                    }
                    break;
                case DispatchMode.Player:
                    {
                        GameObject player = Game.PlayerObject;
                        if (player != null)
                        {
                            this.Dispatch<TMessage>(player, args);
                        }
                        else
                        {
                            // The log includes whether the Game singleton exists, which separates
                            // an unset player from an uninitialised service.
                            Log.Error("Messenger", "Player Object does not exist in Game. Service initialised: " + Singleton<Game>.HasInstance(false));
                        }
                    }
                    break;
                case DispatchMode.Camera:
                    {
                        GameObject player = Game.WorldCameraObject;
                        if (player != null)
                        {
                            this.Dispatch<TMessage>(player, args);
                        }
                        else
                        {
                            Log.Error("Messenger", "Camera Object does not exist in Game. Service initialised: " + Singleton<Game>.HasInstance(false));
                        }
                    }
                    break;
                // None sends nothing and logs nothing.
                case DispatchMode.None:
                    break;
                // Reached by values outside the declared members, for example an integer 8 cast to
                // DispatchMode.
                default:
                    Log.Error("Messenger", "Message invoker's dispatch type was not implemented.");
                    break;
            }
        }

        /// <summary>
        /// Returns false for null, empty, "Untagged" or "EditorOnly" and true for any other string,
        /// without checking that the tag is defined.
        /// </summary>
        public static bool IsValidSceneTag(string tag)
        {
            return !string.IsNullOrEmpty(tag) && tag != "Untagged" && tag != "EditorOnly";
        }

        #endregion

        #region Private Methods

        private void DispatchToArea<TMessage>(params object[] args)
        where TMessage : class, IMessageDispatcher, new()
        {
            // An empty area name logs and returns before any lookup.
            if (string.IsNullOrEmpty(_dispatchMessage.DispatchOnArea))
            {
                Log.Error($"Could not raise event ({typeof(TMessage)}) on target area. Since the area type name was null");
                return;
            }

            AreaTrigger target = Game.Area(_dispatchMessage.DispatchOnArea);
            if (target == null)
            {
                // The condition passed to ErrorIf is always true here; the message also reports
                // how many AreaTriggers are registered, to help spot a misspelled name.
                Log.ErrorIf("Game", target == null, $"No area exists matching the name: '{_dispatchMessage.DispatchOnArea}'. Found {Game.FindAll<AreaTrigger>().Length} registered areas", gameObject);
                return;
            }

            List<GameObject> objects = target.GetObjects();
            // An area with no objects inside sends nothing and logs nothing.
            if (objects.Count == 0)
            {
                return;
            }

            this.Dispatch<TMessage>(objects, args);
        }

        #endregion
    }
}
