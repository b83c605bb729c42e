/*
 * Holds one highlight request: an integer id, a colour and a time value, all set by the
 * constructor.
 */
using UnityEngine;

namespace PRIBEVAN
{
    internal class HighlightRequest
    {
        internal int Id { get; set; }
        internal Color Colour { get; set; }
        internal double Time { get; set; }

        internal HighlightRequest(int id, Color color, double time)
        {
            Id = id;
            Colour = color;
            Time = time;
        }
    }
}
