/*
 * Holds the string names under which the add-in's settings are stored and looked up, as static
 * fields on one class. A root key path sits beside four unprefixed value names. Every other name
 * is built by prepending one shared prefix, so those settings share it without repeating the
 * literal.
 */
namespace BookingPluginForOffice2.Constants
{
    public static class RegKeyConstants
    {
        /// <summary>
        /// Verbatim literal, so the single backslash stays a literal path separator rather than
        /// starting an escape sequence.
        /// </summary>
        public static string RegKeyApplicationRoot = @"SOFTWARE\BookingPluginForOffice";
        /// <summary>
        /// Must stay declared above every field that uses it, because static initializers run in
        /// textual order. If it came later, the concatenations below would see null and yield the
        /// bare suffix, for example "IsProxyNeeded" instead of "OfficeAddin_IsProxyNeeded".
        /// </summary>
        public static string OfficeAddinPrefix = "OfficeAddin_";
        /// <summary>
        /// These four names carry no prefix, unlike every name from IsProxyNeeded onward; renaming
        /// one changes which stored value is looked up.
        /// </summary>
        public static string ClientId = "ClientId";
        public static string Login = "Login";
        public static string Password = "Password";
        public static string ApiURL = "ApiURL";
        /// <summary>
        /// Each concatenation is evaluated once, when the class is first initialized, so
        /// reassigning OfficeAddinPrefix later does not rebuild these strings. For example,
        /// "OfficeAddin_" plus "IsProxyNeeded" gives "OfficeAddin_IsProxyNeeded".
        /// </summary>
        public static string IsProxyNeeded = OfficeAddinPrefix + "IsProxyNeeded";
        public static string IsTimeoutEnabled = OfficeAddinPrefix + "IsTimeoutEnabled";
        public static string TimeoutValueInSeconds = OfficeAddinPrefix + "TimeoutValueInSeconds";
        public static string IsSendAppointments = OfficeAddinPrefix + "IsSendAppointments";
        public static string IsAppointmentSyncEnabled = OfficeAddinPrefix + "IsAppointmentSyncEnabled";
        public static string IsAppointmentStartupSyncEnabled = OfficeAddinPrefix + "IsAppointmentStartupSyncEnabled";
        public static string IsSyncPrivateAppointments = OfficeAddinPrefix + "IsSyncPrivateAppointments";
        public static string AppointmentsSyncFromDays = OfficeAddinPrefix + "AppointmentsSyncFromDays";
        public static string IsOnlySelectedCalendarCategoriesSyncEnabled = OfficeAddinPrefix + "IsOnlySelectedCalendarCategoriesSyncEnabled";
        public static string SelectedCalendarCategories = OfficeAddinPrefix + "SelectedCalendarCategories";
        public static string AppointmentsSyncFrequencyMinutes = OfficeAddinPrefix + "AppointmentsSyncFrequencyMinutes";
        public static string IsSentEmailSyncEnabled = OfficeAddinPrefix + "IsSentEmailSyncEnabled";
        public static string IsSentEmailStartupSyncEnabled = OfficeAddinPrefix + "IsSentEmailStartupSyncEnabled";
        public static string IsSentEmailFastSyncEnabled = OfficeAddinPrefix + "IsSentEmailFastSyncEnabled";
        public static string SentEmailFastSyncFrequencyMinutes = OfficeAddinPrefix + "SentEmailFastSyncFrequencyMinutes";
        public static string SentEmailSyncDefaultTimeMinutes = OfficeAddinPrefix + "SentEmailSyncDefaultTimeMinutes";
        public static string IsInboxSyncEnabled = OfficeAddinPrefix + "IsInboxSyncEnabled";
        public static string IsInboxStartupSyncEnabled = OfficeAddinPrefix + "IsInboxStartupSyncEnabled";
        public static string IsInboxFastSyncEnabled = OfficeAddinPrefix + "IsInboxFastSyncEnabled";
        public static string InboxFastSyncFrequencyMinutes = OfficeAddinPrefix + "InboxFastSyncFrequencyMinutes";
        public static string InboxSyncDefaultTimeMinutes = OfficeAddinPrefix + "InboxSyncDefaultTimeMinutes";
        public static string EmailSyncFromHours = OfficeAddinPrefix + "EmailSyncFromHours";
        public static string IsPrivateEmailsSyncEnabled = OfficeAddinPrefix + "IsPrivateEmailsSyncEnabled";
        public static string IsSendEmails = OfficeAddinPrefix + "IsSendEmails";
        public static string IsAllAccountsSyncEnabled = OfficeAddinPrefix + "IsAllAccountsSyncEnabled";
        public static string EmailSyncFrequencyMinutes = OfficeAddinPrefix + "EmailSyncFrequencyMinutes";
        public static string IsSendWorkingTime = OfficeAddinPrefix + "IsSendWorkingTime";
        public static string MinimalTimeSpentInMinutes = OfficeAddinPrefix + "MinimalTimeSpentInMinutes";
        public static string DocumentsIdleAfterTimeInSeconds = OfficeAddinPrefix + "DocumentsIdleAfterTimeInSeconds";
        public static string IsSendWorkingTimeImmediately = OfficeAddinPrefix + "IsSendWorkingTimeImmediately";
        public static string DisableTraceReadingEmails = OfficeAddinPrefix + "DisableTraceReadingEmails";
        public static string IsRemoteInstall = OfficeAddinPrefix + "IsRemoteInstall";
        public static string IsShowSummary = OfficeAddinPrefix + "IsShowSummary";
        public static string IsExtendedLoggingEnabled = OfficeAddinPrefix + "IsExtendedLoggingEnabled";
        /// <summary>
        /// Like every field here, this is a static field rather than a constant, so its value is
        /// set at class initialization but can still be reassigned at run time.
        /// </summary>
        public static string TaskSchedulerIntervalInMs = OfficeAddinPrefix + "TaskSchedulerIntervalInMs";
        public static string IsAddInEnabled = OfficeAddinPrefix + "IsAddInEnabled";
    }
}
