namespace DialogueModel.TextFiles
{
    /// <summary>
    /// One text of a rule that takes part in localisation, keyed by Key and grouped by Type.
    /// </summary>
    public class LocaliseableText
    {
        public string Key { get; set; }
        public string Type { get; set; }
    }
}
