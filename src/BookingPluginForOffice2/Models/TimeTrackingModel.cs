#nullable enable
using BookingPluginForOffice2.Enums;
using System;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Time tracking model.
    /// </summary>
    public class TimeTrackingModel : ITrackedDocument {
        /// <summary>
        /// Document Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Document Path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Document Id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Flag indicating if the document is closing.
        /// </summary>
        public bool IsClosing { get; set; }

        /// <summary>
        /// Document Reference, for Ms Word Documents it is: <see cref="Word._Application"/>
        /// </summary>
        public object? DocumentReference { get; set; }

        /// <summary>
        /// Helper Type.
        /// </summary>
        public HelperType HelperType { get; set; }

        /// <summary>
        /// User defined time spent in working on the given document.
        /// </summary>
        public TimeSpan WorkingTime { get; set; }

        /// <summary>
        /// Time spent in sent request.
        /// </summary>
        public TimeSpan WorkingTimeSent { get; set; }

        /// <summary>
        /// Time spent in not working on the given document.
        /// </summary>
        public TimeSpan IdleTime { get; set; }

        /// <summary>
        /// Amount of time after which work on the document is considered idle.
        /// </summary>
        public TimeSpan IdleAfterTime { get; set; } = DefaultValues.IdleAfterTime;


        /// <summary>
        /// Idle time already recorded plus whatever inactivity exceeds the idle threshold right
        /// now. Example: 50 s since the last change with a 30 s threshold adds 20 s.
        /// </summary>
        public TimeSpan RealIdleTime {
            get {
                var currentIdleTime = DateTime.Now - LastModificationTime;

                if (currentIdleTime > IdleAfterTime) {
                    return IdleTime + (currentIdleTime - IdleAfterTime);
                }

                return IdleTime;
            }
        }

        /// <summary>
        /// Real Working Time.
        /// </summary>
        public TimeSpan RealWorkingTime {
            // The first IdleAfterTime of any inactivity still counts as work, so work grows by at
            // most that much until the next update.
            get {
                var currentIdleTime = DateTime.Now - LastModificationTime;

                if (currentIdleTime <= IdleAfterTime) {
                    return WorkingTime + currentIdleTime;

                }
                return WorkingTime + IdleAfterTime;
            }
        }

        /// <summary>
        /// Clamped at zero, so it never reports negative time once the threshold has passed.
        /// </summary>
        public TimeSpan TimeToGoIdle {
            get {
                var currentIdleTime = IdleAfterTime - (DateTime.Now - LastModificationTime);
                return currentIdleTime >= TimeSpan.Zero ? currentIdleTime : TimeSpan.Zero;
            }
        }
        public string State {
            get {
                var currentIdleTime = DateTime.Now - LastModificationTime;
                return currentIdleTime <= IdleAfterTime ? "Working" : "Idle";
            }
        }


        /// <summary>
        /// Last Modification Time.
        /// </summary>
        public DateTime LastModificationTime { get; set; }

        /// <summary>
        /// Update current values of document working and idle time.
        /// </summary>
        public void UpdateTimeTracking() {
            var now = DateTime.Now;

            // The first call only starts the clock; nothing is credited because there is no
            // earlier timestamp.
            if (LastModificationTime == DateTime.MinValue) {
                LastModificationTime = now;
                return;
            }

            var realTime = now - LastModificationTime;

            // Splits the gap at the threshold. Example: a 45 s gap with a 30 s threshold adds 30 s
            // of work and 15 s of idle time.
            if (realTime <= IdleAfterTime) {
                WorkingTime += realTime;
            }
            else {
                IdleTime += realTime - IdleAfterTime;
                WorkingTime += IdleAfterTime;
            }

            // Resetting the timestamp prevents the same interval from being counted twice by the
            // next call or by the live properties.
            LastModificationTime = now;
        }

        /// <summary>
        /// Updates document info.
        /// </summary>
        /// <param name="document"></param>
        public void UpdateData(OfficeDocument document) {
            // Only the descriptive fields are refreshed; the accumulated times and the reference
            // are kept.
            Name = document.Name;
            Path = document.Path;
            CustomField = document.CustomField;
        }

        /// <summary>
        /// HelperField3 value.
        /// </summary>
        public string? CustomField { get; set; } = null;
    }
}
