using System;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Default values.
    /// </summary>
    public static class DefaultValues {
        /// <summary>
        /// Default minimal reporting unit (5s).
        /// </summary>
        public static TimeSpan MinWorkingTimeUnit = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Default idle time (30s).
        /// </summary>
        public static TimeSpan IdleAfterTime = TimeSpan.FromSeconds(30);
    }
}
