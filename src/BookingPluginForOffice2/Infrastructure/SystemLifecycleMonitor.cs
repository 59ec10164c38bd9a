/*
 * Two internal enums name the causes of a suspend and of a resume.
 */
namespace BookingPluginForOffice2.Infrastructure
{
    internal enum SystemSuspendReason
    {
        SessionLock,
        PowerSuspend
    }

    internal enum SystemResumeReason
    {
        SessionUnlock,
        PowerResume,
        ClockGap
    }
}
