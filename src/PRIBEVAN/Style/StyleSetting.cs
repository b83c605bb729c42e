using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// Stores settings for fonts and its decorators. This setting can be enum set per style in a prefab, at runtime the
    /// prefab will be styled accordingly. Note this ScriptableObject data is not aware for changes, if you need to ensure
    /// that changes are applied, call <see cref="StyleManager"/> and invoke <see cref="StyleManager.InvokeOnStyleChanged"/>
    /// to apply changes.
    /// </summary>
    [Serializable]
    public class StyleSetting : ScriptableObject
    {
        /// <summary>
        /// The font object used on this style object.
        /// </summary>
        public FontSetting FontSetting
        {
            get => fontSetting;
            set => fontSetting = value;
        }
        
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

        [SerializeField] private FontSetting fontSetting;
        [SerializeField] private ShadowSetting shadowSetting;
        [SerializeField] private ShadowSetting outlineSetting;
        
        /// <summary>
        /// Used to copy the style settings, shadow settings, outline setting and color over to a <see cref="UnityEngine.UI.Text"/> component.
        /// </summary>
        /// <param name="text">The text component to be styled.</param>
        public void StyleText([NotNull] Text text)
        {
            // Text is dereferenced without a null check, so the caller must pass a live component.
            // FontSetting is read four times and must be assigned on the asset.
            text.font = FontSetting.Font;
            text.fontSize = FontSetting.Size;
            text.fontStyle = FontSetting.Style;
            text.color = FontSetting.Color;
        }

        /// <summary>
        /// Used to copy the shadow settings, and outline settings to a <see cref="UnityEngine.UI.Shadow"/> or <see cref="UnityEngine.UI.Outline"/> component.
        /// </summary>
        /// <param name="shadow">The shadow to be styled.</param>
        public void StyleShadow(Shadow shadow)
        {
            // Unity's overloaded bool test treats both a null reference and a destroyed component
            // as false, so a missing shadow is skipped silently.
            if (!shadow)
            {
                return;
            }

            // Colour and distance are copied whether or not ShadowSetting.Enabled is set. The flag
            // only decides whether a component gets added elsewhere.
            shadow.effectColor = ShadowSetting.Color;
            shadow.effectDistance = ShadowSetting.Distance;
        }
        
        /// <summary>
        /// Used to copy the shadow settings, and outline settings to a <see cref="UnityEngine.UI.Shadow"/> or <see cref="UnityEngine.UI.Outline"/> component.
        /// </summary>
        /// <param name="outline">The outline to be styled.</param>
        public void StyleOutline(Outline outline)
        {
            // Outline derives from Shadow in Unity UI, so the same null-or-destroyed test applies
            // here.
            if (!outline)
            {
                return;
            }

            // Outline takes its values from OutlineSetting, not ShadowSetting, even though both
            // fields have the same ShadowSetting type.
            outline.effectColor = OutlineSetting.Color;
            outline.effectDistance = OutlineSetting.Distance;
        }
    }
}
