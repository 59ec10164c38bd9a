using System;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Runtime schedule for each Outlook sync kind, built once from the user settings.
    /// </summary>
    public class OutlookSyncTaskSchedulerModel {
        /// <summary>
        /// A flag indicating that the periodic part of the appointment sync is enabled.
        /// <para>NOTE: The startup sync might still be enabled.</para>
        /// </summary>
        public bool IsAppointmentSyncEnabled { get; set; }

        /// <summary>
        /// Maximum age of the appointment to be synchronized.
        /// </summary>
        public TimeSpan AppointmentsSyncRange { get; set; }

        /// <summary>
        /// Minimum time interval between period appointment sync execution.
        /// </summary>
        public TimeSpan AppointmentsSyncFrequencyMinutes { get; set; }

        /// <summary>
        /// Last executed date of the period appointment sync.
        /// </summary>
        public DateTime AppointmentsSyncLastExecutedTime { get; set; }

        /// <summary>
        /// A flag indicating that the periodic part of the sent email sync is enabled.
        /// <para>NOTE: The startup sync might still be enabled.</para>
        /// </summary>
        public bool IsSentEmailSyncEnabled { get; set; }

        /// <summary>
        /// Maximum age of the sent email to be synchronized.
        /// </summary>
        public TimeSpan SentEmailSyncRange { get; set; }

        /// <summary>
        /// Minimum time interval between period sent email sync execution.
        /// </summary>
        public TimeSpan SentEmailSyncFrequencyMinutes { get; set; }

        /// <summary>
        /// Last executed date of the period sent email sync.
        /// </summary>
        public DateTime SentEmailSyncLastExecutedTime { get; set; }

        /// <summary>
        /// A flag indicating that the periodic part of the inbox sync is enabled.
        /// <para>NOTE: The startup sync might still be enabled.</para>
        /// </summary>
        public bool IsSyncInbox { get; set; }

        /// <summary>
        /// Maximum age of the inbox email to be synchronized.
        /// </summary>
        public TimeSpan InboxSyncRange { get; set; }

        /// <summary>
        /// Minimum time interval between period inbox sync execution.
        /// </summary>
        public TimeSpan InboxSyncFrequencyMinutes { get; set; }

        /// <summary>
        /// Last executed date of the period inbox sync.
        /// </summary>
        public DateTime InboxSyncLastExecutedTime { get; set; }

        /// <summary>
        /// Enables the periodic fast sync of sent mail, which uses its own short frequency and
        /// range.
        /// </summary>
        public bool IsSentEmailFastSyncEnabled { get; set; }

        /// <summary>
        /// Maximum age of the sent email to check for deleted ones.
        /// </summary>
        public TimeSpan SentEmailFastSyncFrequencyRange { get; set; }

        /// <summary>
        /// Minimum time interval between period sent email fast sync execution.
        /// </summary>
        public TimeSpan SentEmailFastSyncFrequencyMinutes { get; set; }

        /// <summary>
        /// Last executed date of the period send email fast sync.
        /// </summary>
        public DateTime SentEmailFastSyncLastExecutedTime { get; set; }

        /// <summary>
        /// Enables the periodic fast sync of the inbox, which uses its own short frequency and
        /// range.
        /// </summary>
        public bool IsInboxFastSyncEnabled { get; set; }

        /// <summary>
        /// Maximum age of the  inbox email to check for deleted ones.
        /// </summary>
        public TimeSpan InboxFastSyncFrequencyRange { get; set; }

        /// <summary>
        /// Minimum time interval between period inbox fast sync execution.
        /// </summary>
        public TimeSpan InboxFastSyncFrequencyMinutes { get; set; }

        /// <summary>
        /// Last executed date of the period inbox fast sync.
        /// </summary>
        public DateTime InboxFastSyncLastExecutedTime { get; set; }

        /// <summary>
        /// A null settings object leaves every flag false and every range zero, so no periodic sync
        /// is enabled.
        /// </summary>
        public OutlookSyncTaskSchedulerModel(UserSettings settings) {
            if (settings == null)
                return;

            IsAppointmentSyncEnabled = settings.IsAppointmentSyncEnabled;
            AppointmentsSyncRange = TimeSpan.FromDays(settings.AppointmentsSyncFromDays);
            AppointmentsSyncFrequencyMinutes = TimeSpan.FromMinutes(settings.AppointmentsSyncFrequencyMinutes);
            // MinValue makes the first schedule check treat this sync as overdue, so it runs at
            // the first opportunity.
            AppointmentsSyncLastExecutedTime = DateTime.MinValue;

            IsSentEmailSyncEnabled = settings.IsSentEmailSyncEnabled;
            // Sent mail and inbox share the same range and frequency settings, in hours and
            // minutes respectively. Example: EmailSyncFromHours 24 gives a 24-hour range for both.
            SentEmailSyncRange = TimeSpan.FromHours(settings.EmailSyncFromHours);
            SentEmailSyncFrequencyMinutes = TimeSpan.FromMinutes(settings.EmailSyncFrequencyMinutes);
            SentEmailSyncLastExecutedTime = DateTime.MinValue;

            IsSyncInbox = settings.IsInboxSyncEnabled;
            InboxSyncRange = TimeSpan.FromHours(settings.EmailSyncFromHours);
            InboxSyncFrequencyMinutes = TimeSpan.FromMinutes(settings.EmailSyncFrequencyMinutes);
            InboxSyncLastExecutedTime = DateTime.MinValue;

            IsSentEmailFastSyncEnabled = settings.IsSentEmailFastSyncEnabled;
            SentEmailFastSyncFrequencyMinutes = TimeSpan.FromMinutes(settings.SentEmailFastSyncFrequencyMinutes);
            // A fast sync looks back twice its interval so consecutive runs overlap. Example: a
            // 2-minute frequency gives a 4-minute range.
            SentEmailFastSyncFrequencyRange = TimeSpan.FromMinutes(settings.SentEmailFastSyncFrequencyMinutes * 2);
            SentEmailFastSyncLastExecutedTime = DateTime.MinValue;

            IsInboxFastSyncEnabled = settings.IsInboxFastSyncEnabled;
            InboxFastSyncFrequencyMinutes = TimeSpan.FromMinutes(settings.InboxFastSyncFrequencyMinutes);
            InboxFastSyncFrequencyRange = TimeSpan.FromMinutes(settings.InboxFastSyncFrequencyMinutes * 2);
            InboxFastSyncLastExecutedTime = DateTime.MinValue;
        }
    }
}
