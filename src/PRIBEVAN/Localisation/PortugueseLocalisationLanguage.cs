/*
 * Uses the base localisation behaviour unchanged, with no style or alignment overrides.
 */
namespace PRIBEVAN.Localisation
{
    public class PortugueseLocalisationLanguage : LocalisationLanguage
    {
    }
}
