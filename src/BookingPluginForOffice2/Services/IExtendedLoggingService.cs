/*
 * Declares one logging call that takes a StringBuilder message and a severity level.
 */
using System.Text;
using BookingPluginForOffice2.Enums;

namespace BookingPluginForOffice2.Services
{
    public interface IExtendedLoggingService
    {
        void Log(StringBuilder message, LogLevel level);
    }
}
