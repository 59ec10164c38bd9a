/*
 * Logging contract that takes a StringBuilder message and a level, plus an optional log4net logger
 * that defaults to null.
 */
using System.Text;

using BookingPluginForOffice2.Enums;

using log4net;

namespace BookingPluginForOffice2.Services
{
    public interface IExtendedLoggingService
    {
        void Log(StringBuilder message, LogLevel level, ILog targetLogger = null);
    }
}
