/*
 * Names the registry location and the value names for the plug-in's settings: a relative root key
 * path, four general names used as they stand, and many add-in names built by joining a shared
 * prefix to their own field name. Each setting name is spelled once here, so every use of a field
 * gets the same string.
 */
namespace BookingPluginForOffice2.Constants
{
    public static class RegKeyConstants
    {
        /// <summary>
        /// Relative key path. The doubled backslash is a C# escape, so the value holds a single
        /// backslash between the two parts. No hive is named here, so the code that opens it
        /// chooses which root it sits under.
        /// </summary>
        public static string RegKeyApplicationRoot = "SOFTWARE\\BookingPluginForOffice";

        /// <summary>
        /// This must stay above every field that uses it, because static initializers run in
        /// textual order. If it were declared later, those fields would read null, and string
        /// concatenation would leave only the suffix, e.g. "IsProxyNeeded" with no prefix.
        /// </summary>
        public static string OfficeAddinPrefix = "OfficeAddin_";
        
        // General settings

        public static string ClientId = "ClientId";

        /// <summary>
        /// The general names carry no prefix, so this value name is exactly "Login", unlike the
        /// add-in names below.
        /// </summary>
        public static string Login = "Login";

        public static string Password = "Password";

        public static string ApiURL = "ApiURL";


        // AddIn settings 

        public static string IsProxyNeeded = OfficeAddinPrefix + "IsProxyNeeded";

        /// <summary>
        /// Each add-in name is the prefix plus the field's own name, e.g.
        /// "OfficeAddin_IsTimeoutEnabled". Editing a suffix changes the name looked up, so a value
        /// kept under the old string would no longer match.
        /// </summary>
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

        public static string TaskSchedulerIntervalInMs = OfficeAddinPrefix + "TaskSchedulerIntervalInMs";

        public static string IsAddInEnabled = OfficeAddinPrefix + "IsAddInEnabled";
    }
}
