/*
 * Delivers typed messages with zero to three arguments, either straight to handler objects or
 * through Unity's ExecuteEvents to the components on GameObjects. Each base class, one per
 * argument count, keeps a single MessageData object per message instance. Every send rewrites that
 * object's arguments and hands it to the subclass's ExecuteInterfaceMethod, which calls the
 * concrete interface method. Broadcast fetches the "root" group from MessageManager and dispatches
 * to its GameObjects. Because the data object is reused, a handler sees only the arguments of the
 * send in progress and should not keep a reference to it.
 */
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    public abstract class AbstractCustomMessage<TMessage, T0, T1, T2> : ICustomMessage<T0, T1, T2> where TMessage : ICustomMessage<T0, T1, T2>
    {
        /// <summary>
        /// Every delivery path ends here: subclasses unpack the shared data and call the matching
        /// method on the handler interface.
        /// </summary>
        protected abstract void ExecuteInterfaceMethod(TMessage handler, MessageData<T0, T1, T2> eventData);

        /// <summary>
        /// Created on the first send and reused after that. MessageData passes EventSystem.current
        /// to its base constructor, so the cached object keeps whichever event system was current
        /// on that first send.
        /// </summary>
        private MessageData<T0, T1, T2> _data;
        /// <summary>
        /// Returns the one cached instance with its fields overwritten. If a handler sends the same
        /// message again while a send is in progress, the remaining handlers of the outer send read
        /// the newer arguments. For example, handler A of Broadcast(1, …) sends (2, …), and handler
        /// B of the first broadcast then reads 2.
        /// </summary>
        private MessageData<T0, T1, T2> GetCachedData(T0 arg1, T1 arg2, T2 arg3)
        {
            if (_data == null)
            {
                _data = new MessageData<T0, T1, T2>(arg1, arg2, arg3);
                return _data;
            }

            _data.Arg1 = arg1;
            _data.Arg2 = arg2;
            _data.Arg3 = arg3;
            return _data;
        }

        /// <summary>
        /// Calls each listener in enumeration order with the same data object. No GameObject lookup
        /// is involved, so the listeners do not have to be components.
        /// </summary>
        public void DeliverTo(IEnumerable<TMessage> listeners, T0 arg1, T1 arg2, T2 arg3)
        {
            var eventData = GetCachedData(arg1, arg2, arg3);

            foreach (var handler in listeners)
            {
                ExecuteInterfaceMethod(handler, eventData);
            }
        }

        public void DeliverTo(TMessage listener, T0 arg1, T1 arg2, T2 arg3)
        {
            var eventData = GetCachedData(arg1, arg2, arg3);
            ExecuteInterfaceMethod(listener, eventData);
        }

        /// <summary>
        /// Only the root group's GameObjects are targets. ExecuteEvents.Execute reaches components
        /// on each object itself, not on its children.
        /// </summary>
        public void Broadcast(T0 arg1, T1 arg2, T2 arg3)
        {
            var rootObjects = MessageManager.Instance.GetGroup("root").GameObjects;
            DispatchTo(rootObjects, arg1, arg2, arg3);
        }

        public void DispatchTo(IEnumerable<GameObject> targets, T0 arg1, T1 arg2, T2 arg3)
        {
            var eventData = GetCachedData(arg1, arg2, arg3);
            // ExecuteEvents passes the data as BaseEventData. The cast back cannot fail here,
            // because the object handed to Execute is the one returned by GetCachedData.
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler, (MessageData<T0, T1, T2>)data);

            foreach (var target in targets)
            {
                // Execute invokes the closure on every component of target that implements
                // TMessage; an object with no such component is silently skipped.
                ExecuteEvents.Execute(target, eventData, closure);
            }
        }

        /// <summary>
        /// Single-object form of the dispatch above, sharing the same cached data object.
        /// </summary>
        public void DispatchTo(GameObject target, T0 arg1, T1 arg2, T2 arg3)
        {
            var eventData = GetCachedData(arg1, arg2, arg3);
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler, (MessageData<T0, T1, T2>)data);
            ExecuteEvents.Execute(target, eventData, closure);
        }
    }

    /// <summary>
    /// Same flow as the three-argument version, with two arguments stored in the cached data.
    /// </summary>
    public abstract class AbstractCustomMessage<TMessage, T0, T1> : ICustomMessage<T0, T1> where TMessage : ICustomMessage<T0, T1>
    {
        protected abstract void ExecuteInterfaceMethod(TMessage handler, MessageData<T0, T1> eventData);

        private MessageData<T0, T1> _data;
        private MessageData<T0, T1> GetCachedData(T0 arg1, T1 arg2)
        {
            if (_data == null)
            {
                _data = new MessageData<T0, T1>(arg1, arg2);
                return _data;
            }

            _data.Arg1 = arg1;
            _data.Arg2 = arg2;
            return _data;
        }

        public void DeliverTo(IEnumerable<TMessage> listeners, T0 arg1, T1 arg2)
        {
            var eventData = GetCachedData(arg1, arg2);

            foreach (var handler in listeners)
            {
                ExecuteInterfaceMethod(handler, eventData);
            }
        }

        public void DeliverTo(TMessage listener, T0 arg1, T1 arg2)
        {
            var eventData = GetCachedData(arg1, arg2);
            ExecuteInterfaceMethod(listener, eventData);
        }

        public void Broadcast(T0 arg1, T1 arg2)
        {
            var rootObjects = MessageManager.Instance.GetGroup("root").GameObjects;
            DispatchTo(rootObjects, arg1, arg2);
        }

        public void DispatchTo(IEnumerable<GameObject> targets, T0 arg1, T1 arg2)
        {
            var eventData = GetCachedData(arg1, arg2);
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler, (MessageData<T0, T1>)data);

            foreach (var target in targets)
            {
                ExecuteEvents.Execute(target, eventData, closure);
            }
        }

        public void DispatchTo(GameObject target, T0 arg1, T1 arg2)
        {
            var eventData = GetCachedData(arg1, arg2);
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler, (MessageData<T0, T1>)data);
            ExecuteEvents.Execute(target, eventData, closure);
        }
    }

    /// <summary>
    /// Same flow as the three-argument version, with one argument stored in the cached data.
    /// </summary>
    public abstract class AbstractCustomMessage<TMessage, T0> : ICustomMessage<T0> where TMessage : ICustomMessage<T0>
    {
        protected abstract void ExecuteInterfaceMethod(TMessage handler, MessageData<T0> eventData);

        private MessageData<T0> _data;
        private MessageData<T0> GetCachedData(T0 arg1)
        {
            if (_data == null)
            {
                _data = new MessageData<T0>(arg1);
                return _data;
            }

            _data.Arg1 = arg1;
            return _data;
        }

        public void DeliverTo(IEnumerable<TMessage> listeners, T0 arg1)
        {
            var eventData = GetCachedData(arg1);

            foreach (var handler in listeners)
            {
                ExecuteInterfaceMethod(handler, eventData);
            }
        }

        public void DeliverTo(TMessage listener, T0 arg1)
        {
            var eventData = GetCachedData(arg1);
            ExecuteInterfaceMethod(listener, eventData);
        }

        public void Broadcast(T0 arg1)
        {
            var rootObjects = MessageManager.Instance.GetGroup("root").GameObjects;
            DispatchTo(rootObjects, arg1);
        }

        public void DispatchTo(IEnumerable<GameObject> targets, T0 arg1)
        {
            var eventData = GetCachedData(arg1);
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler, (MessageData<T0>)data);

            foreach (var target in targets)
            {
                ExecuteEvents.Execute(target, eventData, closure);
            }
        }

        public void DispatchTo(GameObject target, T0 arg1)
        {
            var eventData = GetCachedData(arg1);
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler, (MessageData<T0>)data);
            ExecuteEvents.Execute(target, eventData, closure);
        }
    }

    /// <summary>
    /// No-argument variant. A MessageData is still created because ExecuteEvents.Execute requires
    /// an event data object, but the handler is called without it.
    /// </summary>
    public abstract class AbstractCustomMessage<TMessage> : ICustomMessage where TMessage : ICustomMessage
    {
        protected abstract void ExecuteInterfaceMethod(TMessage handler);

        private MessageData _data;
        private MessageData GetCachedData()
        {
            if (_data == null)
            {
                _data = new MessageData();
                return _data;
            }

            return _data;
        }

        public void Broadcast()
        {
            var rootObjects = MessageManager.Instance.GetGroup("root").GameObjects;
            DispatchTo(rootObjects);
        }

        public void DeliverTo(IEnumerable<TMessage> listeners)
        {
            var eventData = GetCachedData();

            foreach (var handler in listeners)
            {
                ExecuteInterfaceMethod(handler);
            }
        }

        public void DeliverTo(TMessage listener)
        {
            var eventData = GetCachedData();
            ExecuteInterfaceMethod(listener);
        }

        public void DispatchTo(IEnumerable<GameObject> targets)
        {
            var eventData = GetCachedData();
            // The data parameter is ignored; the closure exists only to match ExecuteEvents'
            // delegate signature.
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler);

            foreach (var target in targets)
            {
                ExecuteEvents.Execute(target, eventData, closure);
            }
        }

        public void DispatchTo(GameObject target)
        {
            var eventData = GetCachedData();
            ExecuteEvents.EventFunction<TMessage> closure = (handler, data) => ExecuteInterfaceMethod(handler);
            ExecuteEvents.Execute(target, eventData, closure);
        }
    }

    /// <summary>
    /// Maps a single float argument onto ITestFloatMessage.TestFloat. For example, DispatchTo(go,
    /// 0.5f) calls TestFloat(0.5f) on each ITestFloatMessage component of go.
    /// </summary>
    public class TestFloatMessage : AbstractCustomMessage<ITestFloatMessage, float>
    {
        protected override void ExecuteInterfaceMethod(ITestFloatMessage handler, MessageData<float> eventData)
        {
            handler.TestFloat(eventData.Arg1);
        }
    }
}
