/*
 * A Unity property attribute holding no data; applying it marks the target.
 */
using UnityEngine;

namespace PRIBEVAN
{
    public class QuaternionAttribute : PropertyAttribute
    {
        public QuaternionAttribute()
        {
            
        }
    }    
}
