using System.Linq;
using System.Text;
using BookingPluginForOffice2.Constants;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Services;
using log4net;
using log4net.Core;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class LoggingTests
    {
        private static ExtendedLoggingService Create(bool isExtendedLoggingEnabled)
        {
            Registries.DeleteSettings();
            var settings = new UserSettingsService(PluginType.Word, null, null);
            settings.SaveIsAddInEnabled(true);
            Registries.Write(RegKeyConstants.IsExtendedLoggingEnabled, isExtendedLoggingEnabled);
            return new ExtendedLoggingService(settings);
        }

        [Fact]
        public void LogsAtTheLevelToTheGivenLoggerOnlyWhenExtendedLoggingIsOn()
        {
            Logs.Clear();
            ILog target = LogManager.GetLogger("Outlook.Sync");

            ExtendedLoggingService on = Create(true);
            on.Log(new StringBuilder("sent 3 items"), LogLevel.Warning);
            on.Log(new StringBuilder("synced"), LogLevel.Debug, target);
            Create(false).Log(new StringBuilder("not written"), LogLevel.Error);

            Assert.Equal(new[]
                {
                    (typeof(ExtendedLoggingService).FullName, Level.Warn, "sent 3 items"),
                    ("Outlook.Sync", Level.Debug, "synced")
                },
                Logs.Events.Where(e => e.LoggerName == typeof(ExtendedLoggingService).FullName || e.LoggerName == "Outlook.Sync")
                    .Select(e => (e.LoggerName, e.Level, e.RenderedMessage)));
        }
    }
}
