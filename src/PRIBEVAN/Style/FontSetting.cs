using System;
using UnityEngine;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// A serializable class for the font settings.
    /// </summary>
    [Serializable]
    public class FontSetting
    {
        /// <summary>
        /// The font used on the text
        /// </summary>
        public Font Font
        {
            get => font;
            set => font = value;
        }

        /// <summary>
        /// The size of the font.
        /// </summary>
        public int Size
        {
            get => size;
            set => size = value;
        }

        /// <summary>
        /// The style of the font.
        /// </summary>
        public FontStyle Style
        {
            get => style;
            set => style = value;
        }
        
        /// <summary>
        /// The color of the font.
        /// </summary>
        public Color Color
        {
            get => color;
            set => color = value;
        }

        [SerializeField] private Font font;
        /// <summary>
        /// A size of zero is copied to Text.fontSize unchanged, and no minimum is enforced here.
        /// </summary>
        [SerializeField] private int size;
        [SerializeField] private FontStyle style;
        /// <summary>
        /// The default is opaque white, so text made with a new setting stays visible. Unity's
        /// default Color would be transparent black.
        /// </summary>
        [SerializeField] private Color color = new Color(1,1,1,1);
    }
}
