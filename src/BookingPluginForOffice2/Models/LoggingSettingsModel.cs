namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Logging options passed around separately from the full user settings.
    /// </summary>
    public class LoggingSettingsModel {
        /// <summary>
        /// Flag indicating if user has enabled or not extended processing for "Hour" entity type.
        /// </summary>
        public bool IsSendHourExtendedLoggingEnabled { get; set; }
    }
}
