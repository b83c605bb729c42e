using System;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// A serializable class that contains some settings, and presets for an <see cref="UnityEngine.UI.Image"/> component.
    /// </summary>
    [Serializable]
    public class ImageSetting
    {
        /// <summary>
        /// The sprite used on the Image.
        /// </summary>
        public Sprite Sprite
        {
            get => sprite;
            set => sprite = value;
        }
        
        /// <summary>
        /// The color of the Image.
        /// </summary>
        public Color Color
        {
            get => color;
            set => color = value;
        }
        
        /// <summary>
        /// The type of Image.
        /// </summary>
        /// <remarks> Based on UnityEngine Image </remarks>
        public Image.Type ImageType
        {
            get => imageType;
            set => imageType = value;
        }
        
        /// <summary>
        /// Should the image preserve the passed in preserve aspect in its container.
        /// </summary>
        /// <remarks> Based on UnityEngine Image </remarks>
        public bool PreserveAspect
        {
            get => preserveAspect;
            set => preserveAspect = value;
        }

        [SerializeField] private Sprite sprite;
        /// <summary>
        /// Opaque white is used so that a newly created setting does not tint or hide the sprite.
        /// Unity's default for a Color field would be transparent black.
        /// </summary>
        [SerializeField] private Color color = new Color(1,1,1,1);
        /// <summary>
        /// ImageType and PreserveAspect are stored here, but StyleImage never applies them.
        /// </summary>
        [SerializeField] private Image.Type imageType;
        [SerializeField] private bool preserveAspect;
    }
}
