/*
 * Severity levels for log entries, implicitly numbered 0 to 3 in declaration order.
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
