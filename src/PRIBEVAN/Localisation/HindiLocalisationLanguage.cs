using TMPro;
namespace PRIBEVAN.Localisation
{
    /// <summary>
    /// Clears only the Bold flag; italic, underline and other style flags stay as set.
    /// </summary>
    public class HindiLocalisationLanguage : LocalisationLanguage
    {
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
            //Not going to mess with anything here
        }
    }
}
