using System;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// These context strings and HideInPlay are read by inspector drawers.
    /// </summary>
    public abstract class BaseAttribute : PropertyAttribute
    {
        public string RequiredInContext;
        public string UsedInContext;
        public string ShowInContext;
        public bool HideInPlay;
    }

    /// <summary>
    /// AllowMultiple lets one field carry rules for several contexts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ContextAttribute : BaseAttribute{}

    /// <summary>
    /// Creates a divider line in the inspector
    /// "col" is the name of the color
    /// "thickness" is the thickness in Pixels
    /// "widthPct" is the width in % (if values are between 0 and 1) or pixels (if between 1 and screenWidth)
    /// space is the extra space the divider takes up in the inspector
    /// </summary>
    public class DividerAttribute : PropertyAttribute
    {
        public readonly float space = 45f;
        public readonly string col = "white";
        public readonly float thickness = 1f;
        /// <summary>
        /// Values between 0 and 1 are a fraction of the width. Larger values are pixels.
        /// </summary>
        public float widthPct = 0.85f;

        public DividerAttribute(string col, float thickness, float widthPct, float space)
        {
            this.col = col;
            this.thickness = thickness;
            this.widthPct = widthPct;
            this.space = space;
        }
        public DividerAttribute(string col, float thickness, float widthPct)
        {
            this.col = col;
            this.thickness = thickness;
            this.widthPct = widthPct;
        }
        public DividerAttribute(string col, float thickness)
        {
            this.col = col;
            this.thickness = thickness;
        }
        public DividerAttribute(string col)
        {
            this.col = col;
        }

        /// <summary>
        /// The order differs from the colour overloads: width comes first. Arguments given as (1f,
        /// 2f) mean width 1 and thickness 2.
        /// </summary>
        public DividerAttribute(float widthPct, float thickness, float space)
        {
            this.widthPct = widthPct;
            this.thickness = thickness;
            this.space = space;
        }
        public DividerAttribute(float widthPct, float thickness)
        {
            this.widthPct = widthPct;
            this.thickness = thickness;
        }
        public DividerAttribute(float widthPct)
        {
            this.widthPct = widthPct;
        }
        
        public DividerAttribute()
        {
            
        }
    }
}
