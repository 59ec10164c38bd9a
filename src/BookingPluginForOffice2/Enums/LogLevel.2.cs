/*
 * Log severities numbered from 0 in declared order, so Debug is 3, after Error.
 */
namespace BookingPluginForOffice2.Enums
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
        Debug
    }
}
