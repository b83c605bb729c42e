/*
 * Keeps one dispatcher per type for the whole process, creating it with new() on first request and
 * returning that same instance afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN.Events
{
    public class StaticMessageDispatchFactory
    {
        private static Dictionary<Type, IMessageDispatcher> _staticDispatchers = new Dictionary<Type, IMessageDispatcher>();

        /// <inheritdoc />
        public static IMessageDispatcher GetDispatcher<TDispatcher>()
            where TDispatcher : class, IMessageDispatcher, new()
        {
            Type messageType = typeof(TDispatcher);

            if (_staticDispatchers.TryGetValue(messageType, out IMessageDispatcher dispatcher))
            {
                return dispatcher;
            }

            // The assignment stores the new dispatcher and also yields it as the return value.
            return _staticDispatchers[messageType] = new TDispatcher();
        }
    }
}
