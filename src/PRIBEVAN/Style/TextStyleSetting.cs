using System;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// Can be used to style a text beyond just fonts, and also provides shadow, and outline settings that can be
    /// applied to <see cref="UnityEngine.UI.Text"/> alongside their supported shadow, and outline components.
    /// </summary>
    [Serializable]
    public class TextStyleSetting : GraphicStyleSetting
    {
        /// <summary>
        /// The font setting used on this style object.
        /// </summary>
        public FontSetting FontSetting
        {
            get => fontSetting;
            set => fontSetting = value;
        }
        
        [SerializeField] private FontSetting fontSetting;

        /// <summary>
        /// Used to copy the style settings, shadow settings, outline setting and color over to a <see cref="UnityEngine.UI.Text"/> component.
        /// </summary>
        /// <param name="text"></param>
        public void StyleText(Text text)
        {
            // No null check is made here. StyledText calls this with its Graphic, so a missing
            // Text component throws at this line.
            text.font = FontSetting.Font;
            text.fontSize = FontSetting.Size;
            text.fontStyle = FontSetting.Style;
            // The font colour overwrites any colour set on the Text in the inspector each time the
            // style is applied.
            text.color = FontSetting.Color;
        }
        
    }
}
