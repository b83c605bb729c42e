using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    /// <summary>
    /// Message data wrapper class
    /// </summary>
    public class MessageData<T0, T1, T2> : MessageData
    {
        public T0 Arg1 { get; internal set; }
        public T1 Arg2 { get; internal set; }
        public T2 Arg3 { get; internal set; }

        /// <summary>
        /// Internal, so only this assembly can build these wrappers.
        /// </summary>
        internal MessageData(T0 data, T1 data2, T2 data3)
        {
            Arg1 = data;
            Arg2 = data2;
            Arg3 = data3;
        }
    }

    /// <summary>
    /// Message data wrapper class
    /// </summary>
    public class MessageData<T0, T1> : MessageData
    {
        public T0 Arg1 { get; internal set; }
        public T1 Arg2 { get; internal set; }

        internal MessageData(T0 data, T1 data2)
        {
            Arg1 = data;
            Arg2 = data2;
        }
    }

    /// <summary>
    /// Message data wrapper class
    /// </summary>
    public class MessageData<T0> : MessageData
    {
        public T0 Arg1 { get; internal set; }

        internal MessageData(T0 data)
        {
            Arg1 = data;
        }
    }

    /// <summary>
    /// Base message data class, that contains the event dispatcher
    /// </summary>
    public class MessageData : BaseEventData
    {
        /// <summary>
        /// Binds to whichever EventSystem is current when the data is created. This can be null if
        /// no EventSystem exists yet.
        /// </summary>
        public MessageData() : base(EventSystem.current)
        {
        }
    }

    /// <summary>
    /// Message Packet Data for an EnteredRange
    /// </summary>
    public struct EnteredRange : IMessagePacketData
    {
        public UnityEngine.GameObject EnteringObject;
        public RangeHandler Range;
        
        public EnteredRange(UnityEngine.GameObject enteringObject, RangeHandler range)
        {
            EnteringObject = enteringObject;
            Range = range;
        }
    }

    /// <summary>
    /// Message Packet Data on ExitedRange
    /// </summary>
    public struct ExitedRange : IMessagePacketData
    {
        public UnityEngine.GameObject ExitingObject;
        public RangeHandler Range;
        
        public ExitedRange(UnityEngine.GameObject exitingObject, RangeHandler range)
        {
            ExitingObject = exitingObject;
            Range = range;
        }
    }
}
