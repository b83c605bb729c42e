using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// Use to style and supply an <see cref="UnityEngine.UI.Image"/> with various settings with this element you can
    /// style and configure the image, shadows, and outlines.
    /// </summary>
    public class ImageStyleSetting : GraphicStyleSetting
    {
        /// <summary>
        /// The image settings used on this style object.
        /// </summary>
        public ImageSetting ImageSetting
        {
            get => imageSetting;
            set => imageSetting = value;
        }

        [SerializeField] private ImageSetting imageSetting;

        /// <summary>
        /// Used to copy the style settings, shadow settings, outline setting and color over to a <see cref="UnityEngine.UI.Image"/> component.
        /// </summary>
        /// <param name="image"></param>
        public void StyleImage([NotNull] Image image)
        {
            // A null sprite leaves the image's current sprite in place rather than clearing it, so
            // a style can recolour an image without replacing its art.
            if (ImageSetting.Sprite != null)
            {
                image.sprite = ImageSetting.Sprite;
            }
            // The colour is always applied, and it defaults to opaque white, which leaves the
            // sprite untinted.
            image.color = ImageSetting.Color;
        }
    }
}
