using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Optional Header Property
    /// </summary>
    public class OptionalAttribute : HeaderAttribute
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public OptionalAttribute() : base("Optional")
        {
        }
    }
}
