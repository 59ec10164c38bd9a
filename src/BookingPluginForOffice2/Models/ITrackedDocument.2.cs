using System;
namespace BookingPluginForOffice2.Models
{
    /// <summary>
    /// A document whose working and idle time is measured from its modification times.
    /// </summary>
    public interface ITrackedDocument
    {
        string Name { get; set; }

        /// <summary>
        /// The working time that was spent without being idle.
        /// </summary>
        TimeSpan RealWorkingTime { get; }

        /// <summary>
        /// Counterpart of RealWorkingTime: time counted while the document was idle.
        /// </summary>
        TimeSpan RealIdleTime { get; }

        /// <summary>
        /// The last time when the document was modified.
        /// </summary>
        DateTime LastModificationTime { get; set; }

        string State { get; }

        /// <summary>
        /// Remaining time before IdleAfterTime elapses since LastModificationTime.
        /// </summary>
        TimeSpan TimeToGoIdle { get; }

        /// <summary>
        /// The timespan after which the document is marked as idle,
        /// if not modified within this time period.
        /// </summary>
        TimeSpan IdleAfterTime { get; set; }
    }
}
