using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// A serializable class that contains some settings and presets for a <see cref="UnityEngine.UI.Shadow"/> component. This can be used
    /// to style both the shadows and outlines of any <see cref="UnityEngine.UI.Text"/>, and the <see cref="UnityEngine.UI.Shadow"/> and <see cref="UnityEngine.UI.Outline"/> components.
    /// </summary>
    [Serializable]
    public class ShadowSetting
    {
        /// <summary>
        /// Enable or disable shadow and outline settings on style.
        /// </summary>
        public bool Enabled
        {
            // The enabled flag only controls whether StyledText and StyledImage add a missing
            // component. Colour and distance are applied whether or not it is set.
            get => enabled;
            set => enabled = value;
        }
        
        /// <summary>
        /// The color of the shadow and outline.
        /// </summary>
        public Color Color
        {
            get => color;
            set => color = value;
        }

        /// <summary>
        /// Describes the distance of where the shadow and outline should be.
        /// </summary>
        public Vector2 Distance
        {
            get => distance;
            set => distance = value;
        }

        /// <summary>
        /// This attribute keeps values that were serialized under the earlier name "Required".
        /// </summary>
        [FormerlySerializedAs("Required")]
        [SerializeField]
        private bool enabled;
        [SerializeField]
        private Color color = new Color(0, 0, 0, 0.5f);
        [SerializeField]
        private Vector2 distance = new Vector2(1, -1);
    }
}
