/*
 * Marker PropertyAttribute that adds no members of its own.
 */
using UnityEngine;

namespace PRIBEVAN
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
    }
}
