/*
 * Static helpers that deliver typed messages either through Unity's ExecuteEvents to components on
 * GameObjects, or by calling receivers directly. Each arity follows the same shape. Broadcast
 * takes the "root" group's GameObjects from the MessageManager singleton, DispatchToMany loops
 * over a set of targets, and DispatchTo handles one. The Deliver methods skip GameObjects and call
 * OnMessage or OnMessagePacket directly. One shared MessageData is lazily created and reused as
 * the event data for every dispatch. Custom keeps a single instance per custom message type.
 */
using System;
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    public static class Message
    {
        /// <summary>
        /// Shared event data passed to every ExecuteEvents call; created on first use by
        /// InitialiseCache or DispatchInternal.
        /// </summary>
        private static MessageData _sMessageData;
        
        /// <summary>
        /// Keyed by receiver interface type and looked up by DispatchPacketInternal; a stored
        /// delegate must be an EventFunction for that same interface, or the cast there throws.
        /// </summary>
        private static Dictionary<Type, Delegate> _sFunctors;
        /// <summary>
        /// Holds one instance per custom message type, returned by Custom.
        /// </summary>
        private static Dictionary<Type, ICustomMessage> _sMessages;

        /// <summary>
        /// Each cache is null-checked on its own, so repeated calls are cheap and keep existing
        /// contents.
        /// </summary>
        private static void InitialiseCache()
        {
            if (_sMessageData == null)
            {
                _sMessageData = new MessageData();
            }

            if (_sFunctors == null)
            {
                _sFunctors = new Dictionary<Type, Delegate>();
            }

            if (_sMessages == null)
            {
                _sMessages = new Dictionary<Type, ICustomMessage>();
            }
        }

        #region Custom Messages

        /// <summary>
        /// The first call for a type constructs it; later calls with the same type return that same
        /// instance.
        /// </summary>
        public static TMessage Custom<TMessage>()
        where TMessage : class, ICustomMessage, new()
        {
            InitialiseCache();

            Type messageType = typeof(TMessage);
            if (!_sMessages.ContainsKey(messageType))
            {
                _sMessages.Add(messageType, new TMessage());
            }

            return (TMessage)_sMessages[messageType];
        }

        #endregion

        #region Basic Messages

        #region 0 Arg

        /// <summary>
        /// The struct, IConvertible and IFormattable constraints admit enums as message
        /// identifiers.
        /// </summary>
        public static void Broadcast<TMessageID>(TMessageID messageID)
        where TMessageID : struct, IConvertible, IFormattable
        {
            MessageManager messages = UnmanagedSingleton<MessageManager>.Instance;
            // Broadcast reaches only the GameObjects that the "root" group reports.
            IMessageDispatchGroup root = messages.GetGroup("root");

            DispatchToMany(root.GameObjects, messageID);
        }

        public static void DispatchToMany<TMessageID>(IEnumerable<GameObject> targets, TMessageID messageID)
            where TMessageID : struct, IConvertible, IFormattable
        {
            // Lists are walked by index with the count read once before the loop; any other
            // enumerable falls back to foreach.
            if (targets is IList<GameObject> result)
            {
                for (int i = 0, total = result.Count; i < total; i++)
                {
                    DispatchInternal(result[i], messageID);
                }

                return;
            }

            foreach (GameObject target in targets)
            {
                DispatchInternal(target, messageID);
            }
        }

        public static void DispatchTo<TMessageID>(GameObject target, TMessageID messageID)
            where TMessageID : struct, IConvertible, IFormattable
        {
            DispatchInternal(target, messageID);
        }

        /// <summary>
        /// No GameObject or ExecuteEvents lookup happens here: each receiver's OnMessage is called
        /// directly, in sequence order.
        /// </summary>
        public static void DeliverToMany<TMessageID>(IEnumerable<IMessageReceiver<TMessageID>> targets, TMessageID messageID)
            where TMessageID : struct, IConvertible, IFormattable
        {
            if (targets is IList<IMessageReceiver<TMessageID>> result)
            {
                for (int i = 0, total = result.Count; i < total; i++)
                {
                    result[i].OnMessage(messageID);
                }

                return;
            }

            foreach (IMessageReceiver<TMessageID> target in targets)
            {
                target.OnMessage(messageID);
            }
        }

        public static void DeliverTo<TMessageID>(IMessageReceiver<TMessageID> target, TMessageID messageID)
            where TMessageID : struct, IConvertible, IFormattable
        {
            target.OnMessage(messageID);
        }

        /// <summary>
        /// ExecuteEvents.Execute calls the lambda on each component of target that implements the
        /// receiver interface; the lambda captures id, so a new closure is made per call.
        /// </summary>
        private static void DispatchInternal<TMessageID>(GameObject target, TMessageID id) where TMessageID : struct, IConvertible, IFormattable
        {
            // Only the message data is ensured here; the other caches are not touched on this
            // path.
            if (_sMessageData == null)
            {
                _sMessageData = new MessageData();
            }

            ExecuteEvents.Execute<IMessageReceiver<TMessageID>>(target, _sMessageData, (handler, baseEventData) => {handler.OnMessage(id); });
        }

        #endregion

        #region 1 Arg

        /// <summary>
        /// Same flow as the zero-argument Broadcast, with arg1 passed through to each receiver.
        /// </summary>
        public static void Broadcast<TMessageID, T0>(TMessageID messageID, T0 arg1)
            where TMessageID : struct, IConvertible, IFormattable
        {
            MessageManager messages = UnmanagedSingleton<MessageManager>.Instance;
            IMessageDispatchGroup root = messages.GetGroup("root");

            DispatchToMany(root.GameObjects, messageID, arg1);
        }

        public static void DispatchToMany<TMessageID, T0>(IEnumerable<GameObject> targets, TMessageID messageID, T0 arg1)
            where TMessageID : struct, IConvertible, IFormattable
        {
            if (targets is IList<GameObject> result)
            {
                for (int i = 0, total = result.Count; i < total; i++)
                {
                    DispatchInternal(result[i], messageID, arg1);
                }

                return;
            }

            foreach (GameObject target in targets)
            {
                DispatchInternal(target, messageID, arg1);
            }
        }

        public static void DispatchTo<TMessageID, T0>(GameObject target, TMessageID messageID, T0 arg1)
            where TMessageID : struct, IConvertible, IFormattable
        {
            DispatchInternal(target, messageID, arg1);
        }

        public static void DeliverToMany<TMessageID, T0>(IEnumerable<IMessageReceiver<TMessageID, T0>> targets, TMessageID messageID, T0 arg1)
            where TMessageID : struct, IConvertible, IFormattable
        {
            if (targets is IList<IMessageReceiver<TMessageID, T0>> result)
            {
                for (int i = 0, total = result.Count; i < total; i++)
                {
                    result[i].OnMessage(messageID, arg1);
                }

                return;
            }

            foreach (IMessageReceiver<TMessageID, T0> target in targets)
            {
                target.OnMessage(messageID, arg1);
            }
        }

        public static void DeliverTo<TMessageID, T0>(IMessageReceiver<TMessageID, T0> target, TMessageID messageID, T0 arg1)
            where TMessageID : struct, IConvertible, IFormattable
        {
            target.OnMessage(messageID, arg1);
        }

        /// <summary>
        /// The lambda captures both id and arg1 and hands them to the two-parameter OnMessage.
        /// </summary>
        private static void DispatchInternal<TMessageID, T0>(GameObject target, TMessageID id, T0 arg1) where TMessageID : struct, IConvertible, IFormattable
        {
            if (_sMessageData == null)
            {
                _sMessageData = new MessageData();
            }

            ExecuteEvents.Execute<IMessageReceiver<TMessageID, T0>>(target, _sMessageData, (handler, baseEventData) => { handler.OnMessage(id, arg1); });
        }

        #endregion

        #region Packets

        /// <summary>
        /// Packets carry a single struct implementing IMessagePacketData instead of an identifier
        /// plus arguments.
        /// </summary>
        public static void BroadcastPacket<TData>(TData data)
        where TData : struct, IMessagePacketData
        {
            MessageManager messages = UnmanagedSingleton<MessageManager>.Instance;
            IMessageDispatchGroup root = messages.GetGroup("root");

            DispatchPacketToMany(root.GameObjects, data);
        }

        public static void DispatchPacketToMany<TData>(IEnumerable<GameObject> targets, TData data)
            where TData : struct, IMessagePacketData
        {
            if (targets is IList<GameObject> result)
            {
                for (int i = 0, total = result.Count; i < total; i++)
                {
                    DispatchPacketInternal(result[i], data);
                }

                return;
            }

            foreach (GameObject target in targets)
            {
                DispatchPacketInternal(target, data);
            }
        }

        public static void DispatchPacketTo<TData>(GameObject target, TData data)
            where TData : struct, IMessagePacketData
        {
            DispatchPacketInternal(target, data);
        }

        public static void DeliverPacketToMany<TData>(IEnumerable<IMessagePacketReceiver<TData>> targets, TData data)
            where TData : struct, IMessagePacketData
        {
            if (targets is IList<IMessagePacketReceiver<TData>> result)
            {
                for (int i = 0, total = result.Count; i < total; i++)
                {
                    result[i].OnMessagePacket(data);
                }

                return;
            }

            foreach (IMessagePacketReceiver<TData> target in targets)
            {
                target.OnMessagePacket(data);
            }
        }

        public static void DeliverPacketTo<TData>(IMessagePacketReceiver<TData> target, TData data)
            where TData : struct, IMessagePacketData
        {
            target.OnMessagePacket(data);
        }

        private static void DispatchPacketInternal<TData>(GameObject target, TData data) where TData : struct, IMessagePacketData
        {
            // Unlike DispatchInternal, this path fills all three caches, since it reads
            // _sFunctors.
            InitialiseCache();

            ExecuteEvents.EventFunction<IMessagePacketReceiver<TData>> functor;
            Type type = typeof(IMessagePacketReceiver<TData>);
            // A cached delegate for this receiver type is used when one exists.
            if (_sFunctors.ContainsKey(type))
            {
                functor = (ExecuteEvents.EventFunction<IMessagePacketReceiver<TData>>)_sFunctors[type];
            }
            else
            {
                // Otherwise a new lambda capturing data is built for this call and is not added to
                // the cache.
                functor = (handler, baseEventData) => handler.OnMessagePacket(data);
            }

            ExecuteEvents.Execute(target, _sMessageData, functor);
        }

        /// <summary>
        /// Calls OnMessagePacket with the given data, the same call the lambda in
        /// DispatchPacketInternal makes.
        /// </summary>
        private static void ExecuteDispatch<TData>(IMessagePacketReceiver<TData> handler, BaseEventData baseEventData, TData data) where TData : struct, IMessagePacketData
        {
            handler.OnMessagePacket(data);
        }

        #endregion
        
        #endregion
    }
}
