/*
 * Packet data struct carrying a new position as a Vector3.
 */
using UnityEngine;

namespace PRIBEVAN
{
    public struct PositionChanged : IMessagePacketData
    {
        public Vector3 NewPosition;
    }
}
