/*
 * A Unity property attribute, valid on fields only, that stores an EnumOrder value passed to its
 * constructor.
 */
using UnityEngine;

namespace PRIBEVAN
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class EnumAttribute : PropertyAttribute
    {
        public EnumOrder Ordering;
        
        public EnumAttribute(EnumOrder ordering)
        {
            Ordering = ordering;
        }
    }
}
