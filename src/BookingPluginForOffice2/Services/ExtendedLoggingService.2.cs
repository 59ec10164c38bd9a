using BookingPluginForOffice2.Enums;
using log4net;
using System.Text;

namespace BookingPluginForOffice2.Services
{
    /// <summary>
    /// Writes messages only when extended logging is on in the user's settings.
    /// </summary>
    public class ExtendedLoggingService : IExtendedLoggingService
    {
        private readonly IUserSettingsService _userSettingsService;
        private readonly ILog _defaultLogger;
        private readonly bool _isExtendedLoggingEnabled;

        public ExtendedLoggingService(IUserSettingsService userSettingsService)
        {
            _userSettingsService = userSettingsService;

            _defaultLogger = LogManager.GetLogger(typeof(ExtendedLoggingService));
            // The setting is read once here; changing it later has no effect on this instance.
            _isExtendedLoggingEnabled = _userSettingsService.GetCurrentUserSettings().IsExtendedLoggingEnabled;
        } 

        /// <summary>
        /// The StringBuilder is converted only when logging is enabled, so building messages costs
        /// little when it is off. Without a target logger, this class's own logger is used.
        /// </summary>
        public void Log(StringBuilder message, LogLevel level, ILog targetLogger = null)
        {
            if (_isExtendedLoggingEnabled)
            {
                var formattedMessage = message.ToString();

                if (targetLogger == null)
                {
                    LogBasedOnLevel(formattedMessage, level, _defaultLogger);
                }
                else
                {
                    LogBasedOnLevel(formattedMessage, level, targetLogger);
                }
            }
        }

        private void LogBasedOnLevel(string message,
            LogLevel level,
            ILog targetLogger)
        {
            // A level not listed here is dropped silently.
            switch (level)
            {
                case LogLevel.Info:
                    targetLogger.Info(message);
                    break;
                case LogLevel.Warning:
                    targetLogger.Warn(message);
                    break;
                case LogLevel.Error:
                    targetLogger.Error(message);
                    break;
                case LogLevel.Debug:
                    targetLogger.Debug(message);
                    break;
            }
        }
    }
}
