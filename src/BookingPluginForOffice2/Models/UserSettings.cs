using System.Collections.Generic;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// User configuration for the add-in. Defaults apply when a value is not set.
    /// </summary>
    public class UserSettings {
        /// <summary>
        /// Empty by default, not null.
        /// </summary>
        public string ClientId { get; set; } = "";

        /// <summary>
        /// Windows user. Usage of the the windows user while making calls to the MELMERIX API to determine user's login information
        /// </summary>
        public string WindowsUser { get; set; } = null;

        /// <summary>
        /// MELMERIX API login
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// MELMERIX API password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// MELMERIX service URI
        /// </summary>
        public string ApiUrl { get; set; } = "https://api.timebooking.example/";

        /// <summary>
        /// Together with TimeoutValueInSeconds and IsProxyNeeded, controls how the web client is
        /// configured.
        /// </summary>
        public bool IsTimeoutEnabled { get; set; } = true;

        /// <summary>
        /// The timeout in seconds, used only when IsTimeoutEnabled is true.
        /// </summary>
        public int TimeoutValueInSeconds { get; set; } = 30;

        public bool IsProxyNeeded { get; set; } = true;

        /// <summary>
        /// A flag indicating that the synchronization of the appointment(in startup and periodically) is enabled.
        /// </summary>
        public bool IsAppointmentSyncEnabled { get; set; } = true;

        /// <summary>
        /// Flag indicating that on Startup appointment synchronization should be done.
        /// </summary>
        public bool IsAppointmentStartupSyncEnabled { get; set; } = false;

        /// <summary>
        /// Flag indicating that the appointments should be send to MELMERIX Service..
        /// </summary>
        public bool IsSendAppointments { get; set; } = true;

        /// <summary>
        /// Flag indicating that the synchronization of the PRIVATE APPOINTMENT(in startup and periodically) is enabled
        /// </summary>
        public bool IsSyncPrivateAppointments { get; set; } = false;

        /// <summary>
        /// Maximal age of the appointment to be synchronized.
        /// </summary>
        public int AppointmentsSyncFromDays { get; set; } = 7;

        /// <summary>
        /// Minimal time interval between consecutive appointments synchronization.
        /// </summary>
        public int AppointmentsSyncFrequencyMinutes { get; set; } = 20;

        /// <summary>
        /// TRUE = send only Calendar appointments with user selected categories
        /// FALSE = send all Calendar appointments plus user selected catergories
        /// </summary>
        public bool IsOnlySelectedCalendarCategoriesSyncEnabled { get; set; } = false;

        /// <summary>
        /// Selected calendar categories
        /// </summary>
        public List<string> SelectedCalendarCategories { get; set; } = new List<string>();

        /// <summary>
        /// A flag indicating that the synchronization of the sent emails (in startup and period) is enabled.
        /// </summary>
        public bool IsSentEmailSyncEnabled { get; set; } = true;

        /// <summary>
        /// Flag indicating that on Startup sent email synchronization should be done.
        /// </summary>
        public bool IsSentEmailStartupSyncEnabled { get; set; } = false;

        /// <summary>
        /// Enables the short-interval sent-mail sync. SentEmailFastSyncFrequencyMinutes sets its
        /// frequency, and its range is twice that.
        /// </summary>
        public bool IsSentEmailFastSyncEnabled { get; set; } = false;

        /// <summary>
        /// Default working time, in minutes, for a sent e-mail.
        /// </summary>
        public int SentEmailSyncDefaultTimeMinutes { get; set; } = 1;

        /// <summary>
        /// Minimal time interval between consecutive sent email fast synchronizations.
        /// </summary>
        public int SentEmailFastSyncFrequencyMinutes { get; set; } = 2;

        /// <summary>
        /// A flag indicating that the synchronization of the inbox (in startup and period) is enabled.
        /// </summary>
        public bool IsInboxSyncEnabled { get; set; } = false;

        /// <summary>
        /// Flag indicating that on Startup email synchronization should be done.
        /// </summary>
        public bool IsInboxStartupSyncEnabled { get; set; } = false;

        /// <summary>
        /// Enables the short-interval inbox sync. InboxFastSyncFrequencyMinutes sets its frequency,
        /// and its range is twice that.
        /// </summary>
        public bool IsInboxFastSyncEnabled { get; set; } = false;

        /// <summary>
        /// Default working time, in minutes, for an inbox e-mail.
        /// </summary>
        public int InboxSyncDefaultTimeMinutes { get; set; } = 1;


        /// <summary>
        /// Minimal time interval between consecutive inbox fast synchronizations.
        /// </summary>
        public int InboxFastSyncFrequencyMinutes { get; set; } = 2;

        /// <summary>
        /// Maximal age of the (sent and received) email to be synchronized.
        /// </summary>
        public int EmailSyncFromHours { get; set; } = 24;

        /// <summary>
        /// Minimal time interval between consecutive emails (sent and received) synchronization.
        /// </summary>
        public int EmailSyncFrequencyMinutes { get; set; } = 20;

        /// <summary>
        /// Flag indicating that private emails should be synchronized.
        /// </summary>
        public bool IsPrivateEmailsSyncEnabled { get; set; } = false;

        /// <summary>
        /// Flag indicating that the emails of all accounts should be synchronized.
        /// </summary>
        public bool IsAllAccountsSyncEnabled { get; set; } = false;

        /// <summary>
        /// Flag for sending e-mail bookings to the service.
        /// </summary>
        public bool IsSendEmails { get; set; } = true;

        /// <summary>
        /// Flag for sending working time as soon as it is measured.
        /// </summary>
        public bool IsSendWorkingTimeImmediately { get; set; } = true;

        /// <summary>
        /// Flag indicating that the synchronization of the working time is enabled
        /// </summary>
        public bool IsSendWorkingTime { get; set; } = true;

        /// <summary>
        /// Time for which working time state document becomes idle.
        /// </summary>
        public int DocumentsIdleAfterTimeInSeconds { get; set; } = 30;

        /// <summary>
        /// Minimal in which working process being sent in the final report.
        /// Other activities are still being saved.
        /// </summary>
        public decimal MinimalTimeSpentInMinutes { get; set; } = 0;

        /// <summary>
        /// Flag disables or enables Outlook sending and reading emails trace log.
        /// </summary>
        public bool DisableTraceReadingEmails { get; set; } = false;

        /// <summary>
        /// Flag indicating if current instance of the plugin is an AddIn.
        /// </summary>
        public bool IsAddInEnabled { get; set; } = false;

        /// <summary>
        /// Flag indicating if user has enabled or not extended processing for "Hour" entity type.
        /// </summary>
        public bool IsExtendedLoggingEnabled { get; set; } = false;

        /// <summary>
        /// Flag indicating if summerial process state should be displayed.
        /// </summary>
        public bool IsShowSummary { get; set; } = false;
        /// <summary>
        /// Flag marking a remote installation.
        /// </summary>
        public bool IsRemoteInstall { get; set; } = false;

        /// <summary>
        /// Outlook Sync task scheduler period interval in miliseconds
        /// </summary>
        public int TaskSchedulerIntervalInMs { get; set; } = 15000;
    }

}
