/*
 * Forwards caller-built messages to log4net at the requested level, but only when the current
 * user's settings enable extended logging.
 */
using BookingPluginForOffice2.Enums;
using System.Text;

namespace BookingPluginForOffice2.Services
{
    public class ExtendedLoggingService : IExtendedLoggingService
    {
        private log4net.ILog Logger;
        private bool IsExtendedLoggingEnabled;

        public ExtendedLoggingService(IUserSettingsService userSettingsService)
        {
            Logger = log4net.LogManager.GetLogger(typeof(ExtendedLoggingService));
            // The flag is read once, so a later settings change does not affect an instance that
            // already exists.
            IsExtendedLoggingEnabled = userSettingsService.GetCurrentUserSettings().IsExtendedLoggingEnabled;
        }

        public void Log(StringBuilder message, LogLevel level)
        {
            if (IsExtendedLoggingEnabled == false)
                return;

            // The builder becomes a string only after the enabled check, so disabled logging never
            // copies it.
            string finalMessage = message.ToString();

            switch (level)
            {
                case LogLevel.Info:
                    Logger.Info(finalMessage);
                    break;
                case LogLevel.Warning:
                    Logger.Warn(finalMessage);
                    break;
                case LogLevel.Error:
                    Logger.Error(finalMessage);
                    break;
                case LogLevel.Debug:
                    Logger.Debug(finalMessage);
                    break;
                // Levels other than the four handled ones are dropped silently.
                default:
                    break;
            }
        }
    }
}
