using UnityEngine;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// Use this component to style a <see cref="UnityEngine.UI.Image"/>. 
    /// </summary>
    public class StyledImage : StyledGraphic<UnityEngine.UI.Image>
    {
        /// <summary>
        /// The image setting used to style this image component.
        /// </summary>
        public ImageStyleSetting ImageStyleSetting
        {
            get => imageStyleSetting;
            set
            {
                // Reassigning the same asset is ignored. Changes inside the asset must be pushed
                // out through StyleManager.InvokeOnStyleChanged.
                if (value == imageStyleSetting)
                {
                    return;
                }

                imageStyleSetting = value;
                OnStyleChanged();
            }
        }
        
        [SerializeField]
        private ImageStyleSetting imageStyleSetting;
        
        /// <summary>
        /// This will be called when <see cref="StyleManager.InvokeOnStyleChanged"/> is invoked, which style
        /// all the objects that have registered as <see cref="StyledGraphic{T}"/> or has one as a base class.  
        /// </summary>
        public override void OnStyleChanged()
        {
            // A missing setting logs an error and leaves the image, shadow and outline exactly as
            // they are.
            if (ImageStyleSetting == null)
            {
                Log.Error("GUI", "StyleSetting is null");
                return;
            }
            ImageStyleSetting.StyleImage(Graphic);

            // The Shadow component is created only when the setting is enabled. Turning the
            // setting off later does not remove a shadow that was already added.
            if (!Shadow && ImageStyleSetting.ShadowSetting.Enabled)
            {
                Shadow = GameObject.AddComponent<UnityEngine.UI.Shadow>();
            }
            ImageStyleSetting.StyleShadow(Shadow);
            
            // The Outline is created under the same rule. The full type name is used because
            // StyledGraphic exposes properties named Shadow and Outline.
            if (!Outline && ImageStyleSetting.OutlineSetting.Enabled)
            {
                Outline = GameObject.AddComponent<UnityEngine.UI.Outline>();
            }
            ImageStyleSetting.StyleOutline(Outline);
            
        }
    }
}
