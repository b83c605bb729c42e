/*
 * Defines a field attribute that holds a header string in a read-only field for inspector code to
 * read.
 */
using UnityEngine;

namespace Unitycoding
{
    public class HeaderLineAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderLineAttribute(string header)
        {
            this.header = header;
        }
    }
}
