using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// Use this component to style a <see cref="UnityEngine.UI.Text"/>. 
    /// </summary>
    public class StyledText : StyledGraphic<Text>
    {
        /// <summary>
        /// This attribute keeps values that were serialized under the field's earlier name
        /// "styleSetting".
        /// </summary>
        [FormerlySerializedAs("styleSetting")]
        [SerializeField]
        private TextStyleSetting textStyleSetting;

        /// <summary>
        /// The text setting used to style this text component.
        /// </summary>
        public TextStyleSetting TextStyleSetting
        {
            get => textStyleSetting;
            set
            {
                // Assigning the same asset again does nothing. Edits made inside that asset
                // therefore need StyleManager.InvokeOnStyleChanged to be applied.
                if (value == textStyleSetting)
                {
                    return;
                }

                textStyleSetting = value;
                OnStyleChanged();
            }
        }
        
        /// <summary>
        /// This will be called when <see cref="StyleManager.InvokeOnStyleChanged"/> is invoked, which style
        /// all the objects that have registered as <see cref="StyledGraphic{T}"/> or has one as a base class.  
        /// </summary>
        public override void OnStyleChanged()
        {
            // Without a setting, nothing is touched and an error is logged. The existing text look
            // stays as it is.
            if (TextStyleSetting == null)
            {
                Log.Error("GUI", "StyleSetting is null");
                return;
            }
            TextStyleSetting.StyleText(Graphic);

            // A Shadow component is added only when the setting is enabled and none exists. A
            // shadow already present is styled either way.
            if (!Shadow && TextStyleSetting.ShadowSetting.Enabled)
            {
                Shadow = GameObject.AddComponent<Shadow>();
            }
            // When the setting is disabled and no Shadow exists, Shadow stays null and StyleShadow
            // returns without doing anything.
            TextStyleSetting.StyleShadow(Shadow);
            
            // Outlines follow the same add-on-demand rule as shadows, and the component is only
            // ever added, never removed.
            if (!Outline && TextStyleSetting.OutlineSetting.Enabled)
            {
                Outline = GameObject.AddComponent<Outline>();
            }
            TextStyleSetting.StyleOutline(Outline);
            
        }
    }
}
