using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// Can be used to style a graphic beyond just the color, and also provides shadow, and outline settings that can be
    /// applied to <see cref="UnityEngine.UI.Graphic"/> alongside their supported shadow, and outline components.
    /// </summary>
    public class GraphicStyleSetting : ScriptableObject
    {
        /// <summary>
        /// The shadow settings used on this style object.
        /// </summary>
        public ShadowSetting ShadowSetting
        {
            get => shadowSetting;
            set => shadowSetting = value;
        }
        
        /// <summary>
        /// The outline settings used on this style object.
        /// </summary>
        public ShadowSetting OutlineSetting
        {
            get => outlineSetting;
            set => outlineSetting = value;
        }

        [SerializeField] private ShadowSetting shadowSetting;
        [SerializeField] private ShadowSetting outlineSetting;
        
        /// <summary>
        /// Used to copy the shadow settings, and outline settings to a <see cref="UnityEngine.UI.Shadow"/> or <see cref="UnityEngine.UI.Outline"/> component.
        /// </summary>
        /// <param name="shadow">The shadow to be styled.</param>
        public void StyleShadow(Shadow shadow)
        {
            // Both a null shadow and a destroyed one return early, so callers may pass an unset
            // field without checking it first.
            if (!shadow)
            {
                return;
            }

            // The values are copied even when ShadowSetting.Enabled is false. An existing Shadow
            // component is therefore still styled; it is not turned off.
            shadow.effectColor = ShadowSetting.Color;
            shadow.effectDistance = ShadowSetting.Distance;
        }
        
        /// <summary>
        /// Used to copy the shadow settings, and outline settings to a <see cref="UnityEngine.UI.Shadow"/> or <see cref="UnityEngine.UI.Outline"/> component.
        /// </summary>
        /// <param name="outline">The outline to be styled.</param>
        public void StyleOutline(Outline outline)
        {
            // Outline is a subclass of Shadow, so this guard works the same way as the one in
            // StyleShadow.
            if (!outline)
            {
                return;
            }

            // OutlineSetting has its own colour and distance, separate from the shadow's, so a
            // graphic can carry both effects with different values.
            outline.effectColor = OutlineSetting.Color;
            outline.effectDistance = OutlineSetting.Distance;
        }

    }
}
