using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Marks a field as holding the name of an area
    /// </summary>
    public class AreaAttribute : PropertyAttribute
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AreaAttribute()
        {
        }
    }
}
