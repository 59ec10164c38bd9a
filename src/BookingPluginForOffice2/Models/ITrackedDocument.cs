/*
 * Exposes a tracked document's settable name, modification time and idle threshold, plus read-only
 * working time, idle time, state and time to go idle.
 */
using System;

namespace BookingPluginForOffice2.Models
{
    public interface ITrackedDocument
    {
        string Name { get; set; }
        TimeSpan RealWorkingTime { get; }
        TimeSpan RealIdleTime { get; }
        DateTime LastModificationTime { get; set; }
        string State { get; }
        TimeSpan TimeToGoIdle { get; }
        TimeSpan IdleAfterTime { get; set; }
    }
}
