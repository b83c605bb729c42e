using TMPro;
using UnityEngine;
namespace PRIBEVAN.Localisation
{
    public class JapaneseLocalisationLanguage : LocalisationLanguage
    {
        /// <summary>
        /// Clears only the Bold flag; every other style flag on the text is kept.
        /// </summary>
        public override void UpdateStyle(ILocalisedUI ui)
        {
            //Only gonna recomend font style use, else font style is just automatically the responsibility of the fonts themselves
            //and I'm removing bold
            if ((ui.TextMeshGUI.fontStyle & FontStyles.Bold) == FontStyles.Bold) ui.TextMeshGUI.fontStyle &= ~FontStyles.Bold;
        }
        /// <summary>
        /// Leaves alignment exactly as set, matching the base class behaviour.
        /// </summary>
        public override void UpdateAlignment(ILocalisedUI ui)
        {

        }
    }
}
