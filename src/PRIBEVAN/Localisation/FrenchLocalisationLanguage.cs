/*
 * Language settings that remove italic from a localised TextMeshPro text and leave its alignment
 * as it is.
 */
using UnityEngine;

namespace PRIBEVAN.Localisation
{
    public class FrenchLocalisationLanguage : LocalisationLanguage
    {
        /// <inheritdoc />
        public override void UpdateStyle(ILocalisedUI ui)
        {
            if ((ui.TextMeshGUI.fontStyle & TMPro.FontStyles.Italic) == TMPro.FontStyles.Italic)
            {
                // Clearing only the Italic bit keeps other style flags such as Bold.
                ui.TextMeshGUI.fontStyle &= ~TMPro.FontStyles.Italic;
            }
        }

        /// <inheritdoc />
        public override void UpdateAlignment(ILocalisedUI ui)
        {
        }
    }
}
