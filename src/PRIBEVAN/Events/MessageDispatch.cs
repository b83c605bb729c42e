/*
 * Delivers typed messages to GameObjects through Unity's ExecuteEvents. The base dispatcher walks
 * a set of targets, skips null ones, passes one shared MessageData and turns any exception into a
 * log error. Each message type overrides DispatchInternal to call the matching handler interface
 * method with its arguments.
 */
using Angora.Extension;
using PRIBEVAN.Loggers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using Logger = UnityEngine.Logger;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace PRIBEVAN.Events
{
    public class SceneLoaded : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            // args[0] is cast to string; a missing or non-string argument throws, and the public
            // Dispatch methods catch and log that.
            ExecuteEvents.Execute<ISceneLoaded>(target, eventData, (handler, data) => handler.SceneLoaded((string)args[0]));
        }
    }

    public class GameLoaded : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IGameLoaded>(target, eventData, (handler, data) =>
            {
                handler.GameLoaded();
            });
        }
    }

    public class BaseMessageDispatcher : IMessageDispatcher
    {
        /// <summary>
        /// Shared by every dispatcher instance and type, and created on first use by
        /// StaticMessageData.
        /// </summary>
        internal static MessageData _staticMessageData;

        protected MessageManager Manager => UnmanagedSingleton<MessageManager>.Instance;

        private MessageData StaticMessageData
        {
            get
            {
                if (_staticMessageData.IsNull())
                {
                    return _staticMessageData = new MessageData();
                }

                return _staticMessageData;
            }
        }

        /// <inheritdoc />
        protected bool ValidateMessageArg(object[] args, int argIndex, Type expectedType)
        {
            // Errors are logged once per dispatcher type and argument index.
            if (args.Length == 0)
            {
                Log.ErrorOnce(Logs.MESSENGER, $"{GetType()}.TypeError.ArgNum:{argIndex}",
                    $"Wrong Message Type! Message : {GetType()} has NO arguments! When it was supposed to have at least{argIndex} of type: {expectedType}");
                return false;
            }

            // Types must match exactly, so an argument of a derived type is rejected.
            if (expectedType == args[argIndex].GetType())
            {
                return true;
            }

            Log.ErrorOnce(Logs.MESSENGER, $"{GetType()}.TypeError.ArgNum:{argIndex}",
                $"Wrong Message Type! Message : {GetType()} argument [{argIndex}] had type-mismatch '{args[argIndex].GetType()}'! Expected type: {expectedType}");

            return false;
        }

        /// <inheritdoc />
        public void Dispatch(IEnumerable<GameObject> gameObjects, params object[] args)
        {
            // The try covers the whole loop, so an exception on one object stops delivery to the
            // rest of that call.
            try
            {
                foreach (GameObject gameObject in gameObjects)
                {
                    // Unity's overloaded != also treats destroyed objects as null, so they are
                    // skipped.
                    if (gameObject != null)
                    {
                        DispatchInternal(gameObject, StaticMessageData, args);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(Logs.MESSENGER, $"Failed to execute event message - event parameters were incorrect for message: {GetType()}. Exception follows:\n{e.Message}\n{e.StackTrace}");
            }
        }

        /// <inheritdoc />
        public void Dispatch(GameObject gameObject, params object[] args)
        {
            try
            {
                if (gameObject != null)
                {
                    DispatchInternal(gameObject, StaticMessageData, args);
                }
            }
            catch (Exception e)
            {
                Log.Error(Logs.MESSENGER, $"Failed to execute event message - event parameters were incorrect for message: {GetType()}. Exception follows:\n{e.Message}\n{e.StackTrace}");
            }
        }

        /// <inheritdoc />
        public void Dispatch(IMessageDispatchGroup group, params object[] args)
        {
            if (group.IsNull())
            {
                Log.Error(Logs.MESSENGER, "'MessageDispatchGroup' object was null.");
                return;
            }

            // Only the group's own GameObjects receive the message; its child groups are not
            // walked.
            Dispatch(group.GameObjects, args);
        }

        protected virtual void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            // When reached through the public Dispatch methods, this exception is caught and
            // logged rather than thrown to the caller.
            throw new NotImplementedException(
                $"The subclass of MessageDispatcher did not override the method: 'DispatchInternal'. This must be implement and execute the event with the correct parameters for the Custom Message: {GetType()}");
        }
    }
}
