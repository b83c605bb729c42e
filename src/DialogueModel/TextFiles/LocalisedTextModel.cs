using System.Collections.Generic;

namespace DialogueModel.TextFiles
{
    /// <summary>
    /// The localisable texts of one rule and the file they belong to.
    /// </summary>
    public class LocalisedTextModel
    {
        public List<LocaliseableText> Localisations { get; set; }
        public string Filename { get; set; }
    }
}
