/*
 * Event-system handlers for typed packet structs, each packet type implementing
 * IMessagePacketData.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    /// <summary>
    /// The non-generic base gives receivers of every packet type one common type.
    /// </summary>
    public interface IMessagePacketReceiver<TPacketData> : IMessagePacketReceiver
        where TPacketData : struct, IMessagePacketData
    {
        void OnMessagePacket(TPacketData data);
    }

    /// <summary>
    /// Non-generic base of IMessagePacketReceiver&lt;TPacketData&gt;.
    /// </summary>
    public interface IMessagePacketReceiver : IEventSystemHandler
    {
    }
}
