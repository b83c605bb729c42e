namespace PRIBEVAN.Quality
{
    /// <summary>
    /// Business Logic for Quality Settings Service.
    /// </summary>
    public class QualitySettingService : Service<QualitySettingService>
    {
        /// <summary>
        /// Quality property for quality setting handlers.
        /// </summary>
        public const string QualitySettingProperty = "Quality";
        
        /// <summary>
        /// If the quality setting service has no proper key default quality setting by the designer or quality producer, this
        /// will be the key to apply to the zero index in the application.
        /// </summary>
        public const string FallbackDefaultQualityKey = "Normal";

        /// <summary>
        /// This will set the quality to the zero index based on the indexed list of <see cref="IQualitySetting"/> when there is
        /// no <see cref="IQualitySetting"/>still available. This key reflect designer and/or producer choice of the desired
        /// default quality.
        /// </summary>
        public string DefaultQuality
        {
            get
            {
                // An empty or missing key from the game rules falls back to "Normal".
                string quality = GameRules<FrameworkRules>.GetDefaultKey<IQualitySetting>();
                return string.IsNullOrEmpty(quality) ? FallbackDefaultQualityKey : quality;
            }
        }
    }
}
