/*
 * Loads, edits and saves the add-in's per-user settings under an application key in
 * HKEY_CURRENT_USER. Every read goes through GetUserSettingsFromRegistry. It starts from a default
 * UserSettings, overlays stored values, writes defaults back for missing entries, decrypts the
 * login, password and category values, and attaches a cached hash of the Windows user name and
 * client id. ConfigureUserSettings copies the settings into a SettingsForm; on OK it copies the
 * edits back and rewrites every field through StoreUserSettingsToRegistry. When the add-in enabled
 * flag is absent, one background request per process reports the client as active to the web API
 * and stores the flag if the server accepts it; reads return false until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BookingPluginForOffice2.Constants;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Forms;
using BookingPluginForOffice2.Helpers;
using BookingPluginForOffice2.Infrastructure;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.WebApi;
using Microsoft.Win32;
using Categories = Microsoft.Office.Interop.Outlook.Categories;
using Category = Microsoft.Office.Interop.Outlook.Category;

namespace BookingPluginForOffice2.Services
{
    /// <summary>
    /// Each instance keeps its own cached Windows user hash, while the activation probe guard is
    /// static and shared by every instance in the process.
    /// </summary>
    public class UserSettingsService : IUserSettingsService
    {
        // One-shot guard: only one activation probe runs for the lifetime of the process.
        private static int _activationProbeStarted;
        // Bounds the background activation probe.
        private static readonly TimeSpan ActivationProbeTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Selects the Outlook-only paths in ConfigureUserSettings: the Outlook form constructor,
        /// the calendar category list and the sync check boxes. Any other value shows only the
        /// common fields.
        /// </summary>
        public PluginType PluginType { get; set; }

        /// <summary>
        /// Optional sink for diagnostic text. Every call goes through TryAddLogMessage, so a null
        /// delegate is ignored. The background activation probe may invoke it from a thread-pool
        /// thread.
        /// </summary>
        private readonly Action<string> _logMessage;
        /// <summary>
        /// Only passed on to the SettingsForm; nothing in this class calls it directly.
        /// </summary>
        private readonly ICredentialsValidator _credentialsValidator;

        /// <summary>
        /// Extra input to every DPAPI Protect and Unprotect call. Data protected with one entropy
        /// can only be read back with the same bytes; otherwise UnProtect logs the failure and
        /// returns an empty string.
        /// </summary>
        private static readonly byte[] AditionalEntropy = Encoding.UTF8.GetBytes("<ENTROPY_PLACEHOLDER>");

        /// <summary>
        /// Computed once per instance and reused by every later read. It stays null, and is
        /// computed again on the next read, while no client id or Windows user name is available.
        /// </summary>
        private string _windowsUser = null;
        
        /// <summary>
        /// The log delegate may be null. The validator is only handed to the settings dialog.
        /// </summary>
        public UserSettingsService(PluginType pluginType, Action<string> logMessage,
            ICredentialsValidator credentialsValidator)
        {
            PluginType = pluginType;
            _logMessage = logMessage;
            _credentialsValidator = credentialsValidator;
        }

        private void TryAddLogMessage(string message)
        {
            _logMessage?.Invoke(message);
        }

        /// <summary>
        /// Reads with the connection check on, which only adds a log line when the client id and
        /// any of login, password or URL are missing; the returned object is the same either way.
        /// </summary>
        public UserSettings GetCurrentUserSettings()
        {            
            return GetUserSettings();
        }

        public void SaveIsAddInEnabled(bool value)
        {
            // Creates the application key if it does not exist. The bool is stored as the text
            // "True" or "False", which the readers turn back into a bool with Convert.ChangeType.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegKeyConstants.RegKeyApplicationRoot))
            {
                regKey.SetValue(RegKeyConstants.IsAddInEnabled, value);
            }
        }

        /// <summary>
        /// Reads settings from registry or generates new one if missing.
        /// </summary>
        /// <returns>object</returns>
        private UserSettings GetUserSettings(bool checkConnectionSettings = true)
        {
            // GetUserSettingsFromRegistry sets WindowsUser itself only after a full read. Its
            // early return for a missing key and its error path hand back plain defaults, so the
            // hash is attached here as well.
            var userSettings = GetUserSettingsFromRegistry(checkConnectionSettings);
            if (userSettings != null)
            {
                _windowsUser = _windowsUser ?? GetWindowsUserHash(userSettings.ClientId);
                userSettings.WindowsUser = _windowsUser;
            }
            return userSettings;
        }

        public UserSettings ConfigureUserSettings(Action showDocumentsForm = null, Categories calendarCategories = null, Action afterSuccessfullySaveAction = null)
        {
            // Reads without the connection check, since the dialog is where missing credentials
            // get entered.
            var userSettings = GetUserSettings(false);
            if (userSettings == null)
            {
                TryAddLogMessage("Default settings were used");
                userSettings = new UserSettings();
            }

            // Outlook gets the constructor with the extra leading argument; other hosts get the
            // shorter one.
            var settingsForm = PluginType == PluginType.Outlook
                ? new SettingsForm(true, showDocumentsForm, _logMessage, _credentialsValidator)
                : new SettingsForm(showDocumentsForm, _logMessage, _credentialsValidator);

            if (PluginType == PluginType.Outlook)
            {
                // Outlook category objects are copied into plain CalendarCategory items by id and
                // name. Without a categories collection the form gets an empty list.
                List<CalendarCategory> categoryList = new List<CalendarCategory>();
                if (calendarCategories != null)
                {
                    foreach (Category category in calendarCategories)
                    {
                        categoryList.Add(new CalendarCategory
                        {
                            Id = category.CategoryID,
                            Name = category.Name
                        });
                    }
                }

                settingsForm.CalendarCategories = categoryList;
            }

            settingsForm.UserLogin = userSettings.Login;
            settingsForm.UserPassword = userSettings.Password;
            settingsForm.ApiUrl = userSettings.ApiUrl;
            settingsForm.IsSendWorkingTime = userSettings.IsSendWorkingTime;
            settingsForm.IsSendAppointments = userSettings.IsSendAppointments;
            settingsForm.IsShowSummary = userSettings.IsShowSummary;
            
            settingsForm.WindowsUser = userSettings.WindowsUser;
            // The readable Windows name is filled only when a user hash exists, which requires
            // both a client id and a readable user name.
            settingsForm.WindowsUserName = !string.IsNullOrWhiteSpace(settingsForm.WindowsUser) ? GetWindowsUserName() : "";
            settingsForm.IsProxyNeeded = userSettings.IsProxyNeeded;
            settingsForm.IsTimeoutEnabled = userSettings.IsTimeoutEnabled;
            settingsForm.TimeoutValue = userSettings.TimeoutValueInSeconds;
            settingsForm.IsSendHourExtendedLoggingEnabled = userSettings.IsExtendedLoggingEnabled;
            if (PluginType == PluginType.Outlook)
            {
                settingsForm.IsSyncOnlySelectedCategories = userSettings.IsOnlySelectedCalendarCategoriesSyncEnabled;
                settingsForm.SelectedCalendarCategories = userSettings.SelectedCalendarCategories;
                settingsForm.IsSyncPrivateAppointments = userSettings.IsSyncPrivateAppointments;
                settingsForm.IsSyncPrivateEmails = userSettings.IsPrivateEmailsSyncEnabled;
                settingsForm.IsSendEmails = userSettings.IsSendEmails;

                // The three per-source sync flags collapse into one tri-state box. All on gives
                // true and all off gives false. A mix, such as sent mail on, inbox off and
                // appointments on, gives null.
                if (userSettings.IsSentEmailSyncEnabled && userSettings.IsInboxSyncEnabled && userSettings.IsAppointmentSyncEnabled)
                {
                    settingsForm.IsAllSyncEnabledCheckBox = true;
                }
                else if (!userSettings.IsSentEmailSyncEnabled && !userSettings.IsInboxSyncEnabled && !userSettings.IsAppointmentSyncEnabled)
                {
                    settingsForm.IsAllSyncEnabledCheckBox = false;
                }
                else
                {
                    settingsForm.IsAllSyncEnabledCheckBox = null;
                }

                // Same tri-state mapping, applied to the three startup sync flags.
                if (userSettings.IsSentEmailStartupSyncEnabled && userSettings.IsInboxStartupSyncEnabled && userSettings.IsAppointmentStartupSyncEnabled)
                {
                    settingsForm.IsAllStartupSyncEnabledCheckBox = true;
                }
                else if (!userSettings.IsSentEmailStartupSyncEnabled && !userSettings.IsInboxStartupSyncEnabled && !userSettings.IsAppointmentStartupSyncEnabled)
                {
                    settingsForm.IsAllStartupSyncEnabledCheckBox = false;
                }
                else
                {
                    settingsForm.IsAllStartupSyncEnabledCheckBox = null;
                }
            }

            // Cancel or close leaves the registry untouched and returns null, so callers can tell
            // a cancel apart from a saved result.
            if (settingsForm.ShowDialog() != DialogResult.OK)
            {
                settingsForm.Dispose();
                return null;
            }

            
            userSettings.Login = settingsForm.UserLogin;
            userSettings.Password = settingsForm.UserPassword;
            userSettings.ApiUrl = settingsForm.ApiUrl;
            userSettings.IsSendWorkingTime = settingsForm.IsSendWorkingTime;
            userSettings.IsSendAppointments = settingsForm.IsSendAppointments;
            userSettings.IsShowSummary = settingsForm.IsShowSummary;
            userSettings.IsProxyNeeded = settingsForm.IsProxyNeeded;
            userSettings.IsTimeoutEnabled = settingsForm.IsTimeoutEnabled;
            userSettings.TimeoutValueInSeconds = settingsForm.TimeoutValue;
            userSettings.IsExtendedLoggingEnabled = settingsForm.IsSendHourExtendedLoggingEnabled;

            if (PluginType == PluginType.Outlook)
            {
                userSettings.IsOnlySelectedCalendarCategoriesSyncEnabled = settingsForm.IsSyncOnlySelectedCategories;
                userSettings.SelectedCalendarCategories = settingsForm.SelectedCalendarCategories;
                userSettings.IsSyncPrivateAppointments = settingsForm.IsSyncPrivateAppointments;
                userSettings.IsPrivateEmailsSyncEnabled = settingsForm.IsSyncPrivateEmails;
                userSettings.IsSendEmails = settingsForm.IsSendEmails;
                // A box still null means the mixed state was kept, so the individual flags keep
                // their stored values. True or false overwrites all three.
                if (settingsForm.IsAllSyncEnabledCheckBox != null)
                {
                    userSettings.IsSentEmailSyncEnabled = settingsForm.IsAllSyncEnabledCheckBox.Value;
                    userSettings.IsInboxSyncEnabled = settingsForm.IsAllSyncEnabledCheckBox.Value;
                    userSettings.IsAppointmentSyncEnabled = settingsForm.IsAllSyncEnabledCheckBox.Value;
                }
                if (settingsForm.IsAllStartupSyncEnabledCheckBox != null)
                {
                    userSettings.IsSentEmailStartupSyncEnabled = settingsForm.IsAllStartupSyncEnabledCheckBox.Value;
                    userSettings.IsInboxStartupSyncEnabled = settingsForm.IsAllStartupSyncEnabledCheckBox.Value;
                    userSettings.IsAppointmentStartupSyncEnabled = settingsForm.IsAllStartupSyncEnabledCheckBox.Value;
                }
            }
            // The form is disposed on both the cancel path and the save path.
            settingsForm.Dispose();

            // Fields the dialog does not edit are written back exactly as they were read (the
            // add-in flag as it is stored now), so saving keeps them.
            StoreUserSettingsToRegistry(userSettings);

            // Runs only after the values have been written, never on cancel.
            afterSuccessfullySaveAction?.Invoke();

            return userSettings;
        }

        /// <summary>
        /// Store configured values in registry
        /// </summary>
        /// <param name="userSettings">configured values</param>
        private void StoreUserSettingsToRegistry(UserSettings userSettings)
        {
            // Writes every field in one pass and creates the key if needed. Values that are not
            // integers, such as bools, end up as strings that TryGetKeyValue converts back. Names
            // not written here, like ClientId, keep whatever the registry already holds.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegKeyConstants.RegKeyApplicationRoot))
            {
                // Login and password go through DPAPI and Base64. A value that cannot be
                // protected, such as null, is stored as an empty string.
                regKey.SetValue(RegKeyConstants.Login, Protect(userSettings.Login));
                regKey.SetValue(RegKeyConstants.Password, Protect(userSettings.Password));
                regKey.SetValue(RegKeyConstants.ApiURL, userSettings.ApiUrl);
                regKey.SetValue(RegKeyConstants.IsSendWorkingTime, userSettings.IsSendWorkingTime);
                regKey.SetValue(RegKeyConstants.MinimalTimeSpentInMinutes, userSettings.MinimalTimeSpentInMinutes);
                regKey.SetValue(RegKeyConstants.IsSendAppointments, userSettings.IsSendAppointments);
                regKey.SetValue(RegKeyConstants.IsShowSummary, userSettings.IsShowSummary);

                regKey.SetValue(RegKeyConstants.IsOnlySelectedCalendarCategoriesSyncEnabled, userSettings.IsOnlySelectedCalendarCategoriesSyncEnabled);
                // Categories are joined with ';' and encrypted as one string, and the reader
                // splits on ';'. A list [A, B] round-trips as "A;B", but a name that itself
                // contains ';' comes back as two entries.
                string calendarCategories = string.Join(";", userSettings.SelectedCalendarCategories);
                regKey.SetValue(RegKeyConstants.SelectedCalendarCategories, Protect(calendarCategories));

                // The credentials just written use DPAPI, so the remote-install flag is cleared.
                // The next read then uses UnProtect rather than UnProtectRemoteInstall.
                regKey.SetValue(RegKeyConstants.IsRemoteInstall, false);
                regKey.SetValue(RegKeyConstants.DocumentsIdleAfterTimeInSeconds, userSettings.DocumentsIdleAfterTimeInSeconds);

                regKey.SetValue(RegKeyConstants.IsSyncPrivateAppointments, userSettings.IsSyncPrivateAppointments);
                regKey.SetValue(RegKeyConstants.IsPrivateEmailsSyncEnabled, userSettings.IsPrivateEmailsSyncEnabled);

                regKey.SetValue(RegKeyConstants.IsSendEmails, userSettings.IsSendEmails);

                // A flag stored since the read (by the activation probe or SaveIsAddInEnabled) is
                // kept; else the flag is written as it was read, which is false when the value was
                // missing. Once written, later reads find a value and no longer start the probe.
                regKey.SetValue(RegKeyConstants.IsAddInEnabled, regKey.GetValue(RegKeyConstants.IsAddInEnabled) ?? userSettings.IsAddInEnabled);

                regKey.SetValue(RegKeyConstants.IsAllAccountsSyncEnabled, userSettings.IsAllAccountsSyncEnabled);

                regKey.SetValue(RegKeyConstants.IsSendWorkingTimeImmediately, userSettings.IsSendWorkingTimeImmediately);

                regKey.SetValue(RegKeyConstants.AppointmentsSyncFrequencyMinutes, userSettings.AppointmentsSyncFrequencyMinutes);

                regKey.SetValue(RegKeyConstants.EmailSyncFrequencyMinutes, userSettings.EmailSyncFrequencyMinutes);

                regKey.SetValue(RegKeyConstants.IsSentEmailFastSyncEnabled, userSettings.IsSentEmailFastSyncEnabled);
                regKey.SetValue(RegKeyConstants.SentEmailFastSyncFrequencyMinutes, userSettings.SentEmailFastSyncFrequencyMinutes);
                regKey.SetValue(RegKeyConstants.IsInboxFastSyncEnabled, userSettings.IsInboxFastSyncEnabled);
                regKey.SetValue(RegKeyConstants.InboxFastSyncFrequencyMinutes, userSettings.InboxFastSyncFrequencyMinutes);

                regKey.SetValue(RegKeyConstants.SentEmailSyncDefaultTimeMinutes, userSettings.SentEmailSyncDefaultTimeMinutes);
                regKey.SetValue(RegKeyConstants.InboxSyncDefaultTimeMinutes, userSettings.InboxSyncDefaultTimeMinutes);

                regKey.SetValue(RegKeyConstants.DisableTraceReadingEmails, userSettings.DisableTraceReadingEmails);

                regKey.SetValue(RegKeyConstants.IsProxyNeeded, userSettings.IsProxyNeeded);
                regKey.SetValue(RegKeyConstants.IsTimeoutEnabled, userSettings.IsTimeoutEnabled);
                regKey.SetValue(RegKeyConstants.TimeoutValueInSeconds, userSettings.TimeoutValueInSeconds);
                regKey.SetValue(RegKeyConstants.IsExtendedLoggingEnabled, userSettings.IsExtendedLoggingEnabled);

                regKey.SetValue(RegKeyConstants.TaskSchedulerIntervalInMs, userSettings.TaskSchedulerIntervalInMs);

                //Startup scan
                regKey.SetValue(RegKeyConstants.IsAppointmentStartupSyncEnabled, userSettings.IsAppointmentStartupSyncEnabled);
                regKey.SetValue(RegKeyConstants.IsSentEmailStartupSyncEnabled, userSettings.IsSentEmailStartupSyncEnabled);
                regKey.SetValue(RegKeyConstants.IsInboxStartupSyncEnabled, userSettings.IsInboxStartupSyncEnabled);

                regKey.SetValue(RegKeyConstants.IsInboxSyncEnabled, userSettings.IsInboxSyncEnabled);
                regKey.SetValue(RegKeyConstants.IsSentEmailSyncEnabled, userSettings.IsSentEmailSyncEnabled);
                regKey.SetValue(RegKeyConstants.IsAppointmentSyncEnabled, userSettings.IsAppointmentSyncEnabled);
            }
        }

        /// <summary>
        /// Reads settings from registry
        /// </summary>
        /// <returns></returns>
        private UserSettings GetUserSettingsFromRegistry(bool checkConnectionSettings = true)
        {
            // Holds the built-in defaults. Each read below passes its field as the fallback, and
            // the early and error returns hand this object back unchanged.
            UserSettings userSettings = new UserSettings();
            RegistryKey regKey = null;
            try
            {
                // Opened read-only. Missing values are written back through TryAddKeyValue, which
                // opens its own writable handle.
                regKey = Registry.CurrentUser.OpenSubKey(RegKeyConstants.RegKeyApplicationRoot);
                if (regKey == null)
                {
                    // A first run creates the empty key and returns defaults without reading, so
                    // nothing is written back on this call.
                    regKey = Registry.CurrentUser.CreateSubKey(RegKeyConstants.RegKeyApplicationRoot);
                    if(regKey == null)
                        TryAddLogMessage("GetUserSettingsFromRegistry - no registry key");
                    return userSettings;
                }

                UserSettings userSettingsFromRegistry = new UserSettings();
                // Each fallback read returns the fallback and writes it to the registry when the
                // value is missing or cannot be converted. Later reads therefore normally find
                // these names present.
                userSettingsFromRegistry.ApiUrl = TryGetKeyValue(regKey, RegKeyConstants.ApiURL, userSettings.ApiUrl);
                userSettingsFromRegistry.IsSendWorkingTime = TryGetKeyValue(regKey, RegKeyConstants.IsSendWorkingTime, userSettings.IsSendWorkingTime);
                userSettingsFromRegistry.MinimalTimeSpentInMinutes = TryGetKeyValue(regKey,
                        RegKeyConstants.MinimalTimeSpentInMinutes, userSettings.MinimalTimeSpentInMinutes);
                userSettingsFromRegistry.IsSendAppointments = TryGetKeyValue(regKey, RegKeyConstants.IsSendAppointments, userSettings.IsSendAppointments);
                userSettingsFromRegistry.IsShowSummary = TryGetKeyValue(regKey, RegKeyConstants.IsShowSummary, userSettings.IsShowSummary);                
                
                // These per-source flags are edited in the dialog only together, through the
                // tri-state boxes.
                userSettingsFromRegistry.IsAppointmentSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsAppointmentSyncEnabled, userSettings.IsAppointmentSyncEnabled);
                userSettingsFromRegistry.AppointmentsSyncFromDays = TryGetKeyValue(regKey, RegKeyConstants.AppointmentsSyncFromDays, userSettings.AppointmentsSyncFromDays);
                userSettingsFromRegistry.IsOnlySelectedCalendarCategoriesSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsOnlySelectedCalendarCategoriesSyncEnabled, userSettings.IsOnlySelectedCalendarCategoriesSyncEnabled);
                userSettingsFromRegistry.IsSentEmailSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsSentEmailSyncEnabled, userSettings.IsSentEmailSyncEnabled);
                userSettingsFromRegistry.IsInboxSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsInboxSyncEnabled, userSettings.IsInboxSyncEnabled);
                userSettingsFromRegistry.EmailSyncFromHours = TryGetKeyValue(regKey, RegKeyConstants.EmailSyncFromHours, userSettings.EmailSyncFromHours);
                // Read before the credentials because it decides which decryption they need.
                userSettingsFromRegistry.IsRemoteInstall = TryGetKeyValue(regKey, RegKeyConstants.IsRemoteInstall, userSettings.IsRemoteInstall);
                userSettingsFromRegistry.DocumentsIdleAfterTimeInSeconds = TryGetKeyValue(regKey, RegKeyConstants.DocumentsIdleAfterTimeInSeconds,
                    userSettings.DocumentsIdleAfterTimeInSeconds);
                userSettingsFromRegistry.IsSyncPrivateAppointments = TryGetKeyValue(regKey, RegKeyConstants.IsSyncPrivateAppointments, userSettings.IsSyncPrivateAppointments);
                userSettingsFromRegistry.IsPrivateEmailsSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsPrivateEmailsSyncEnabled, userSettings.IsPrivateEmailsSyncEnabled);
                userSettingsFromRegistry.IsSendEmails = TryGetKeyValue(regKey, RegKeyConstants.IsSendEmails, userSettings.IsSendEmails);

                userSettingsFromRegistry.IsAllAccountsSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsAllAccountsSyncEnabled, userSettings.IsAllAccountsSyncEnabled);

                userSettingsFromRegistry.IsSendWorkingTimeImmediately = TryGetKeyValue(regKey, RegKeyConstants.IsSendWorkingTimeImmediately, userSettings.IsSendWorkingTimeImmediately);

                // Not written by StoreUserSettingsToRegistry. A non-blank value is what allows the
                // Windows user hash below, and through it hash-based web clients.
                userSettingsFromRegistry.ClientId = TryGetKeyValue(regKey, RegKeyConstants.ClientId, userSettings.ClientId);

                userSettingsFromRegistry.AppointmentsSyncFrequencyMinutes = TryGetKeyValue(regKey, RegKeyConstants.AppointmentsSyncFrequencyMinutes, userSettings.AppointmentsSyncFrequencyMinutes);

                userSettingsFromRegistry.EmailSyncFrequencyMinutes = TryGetKeyValue(regKey, RegKeyConstants.EmailSyncFrequencyMinutes, userSettings.EmailSyncFrequencyMinutes);

                userSettingsFromRegistry.IsSentEmailFastSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsSentEmailFastSyncEnabled, userSettings.IsSentEmailFastSyncEnabled);
                userSettingsFromRegistry.SentEmailFastSyncFrequencyMinutes = TryGetKeyValue(regKey, RegKeyConstants.SentEmailFastSyncFrequencyMinutes, userSettings.SentEmailFastSyncFrequencyMinutes);
                userSettingsFromRegistry.IsInboxFastSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsInboxFastSyncEnabled, userSettings.IsInboxFastSyncEnabled);
                userSettingsFromRegistry.InboxFastSyncFrequencyMinutes = TryGetKeyValue(regKey, RegKeyConstants.InboxFastSyncFrequencyMinutes, userSettings.InboxFastSyncFrequencyMinutes);

                userSettingsFromRegistry.SentEmailSyncDefaultTimeMinutes = TryGetKeyValue(regKey, RegKeyConstants.SentEmailSyncDefaultTimeMinutes, userSettings.SentEmailSyncDefaultTimeMinutes);
                userSettingsFromRegistry.InboxSyncDefaultTimeMinutes = TryGetKeyValue(regKey, RegKeyConstants.InboxSyncDefaultTimeMinutes, userSettings.InboxSyncDefaultTimeMinutes);
                userSettingsFromRegistry.DisableTraceReadingEmails = TryGetKeyValue(regKey, RegKeyConstants.DisableTraceReadingEmails, userSettings.DisableTraceReadingEmails);

                userSettingsFromRegistry.IsProxyNeeded = TryGetKeyValue(regKey, RegKeyConstants.IsProxyNeeded, userSettings.IsProxyNeeded);
                userSettingsFromRegistry.IsTimeoutEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsTimeoutEnabled, userSettings.IsTimeoutEnabled);
                userSettingsFromRegistry.TimeoutValueInSeconds = TryGetKeyValue(regKey, RegKeyConstants.TimeoutValueInSeconds, userSettings.TimeoutValueInSeconds);
                userSettingsFromRegistry.IsExtendedLoggingEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsExtendedLoggingEnabled, userSettings.IsExtendedLoggingEnabled);
                userSettingsFromRegistry.TaskSchedulerIntervalInMs = TryGetKeyValue(regKey, RegKeyConstants.TaskSchedulerIntervalInMs, userSettings.TaskSchedulerIntervalInMs);

                //Startup scan
                userSettingsFromRegistry.IsAppointmentStartupSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsAppointmentStartupSyncEnabled, userSettings.IsAppointmentStartupSyncEnabled);
                userSettingsFromRegistry.IsSentEmailStartupSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsSentEmailStartupSyncEnabled, userSettings.IsSentEmailStartupSyncEnabled);
                userSettingsFromRegistry.IsInboxStartupSyncEnabled = TryGetKeyValue(regKey, RegKeyConstants.IsInboxStartupSyncEnabled, userSettings.IsInboxStartupSyncEnabled);

                // Runs after ClientId is known. A null result leaves the cache empty, so the next
                // read tries again.
                _windowsUser = _windowsUser ?? GetWindowsUserHash(userSettingsFromRegistry.ClientId);
                userSettingsFromRegistry.WindowsUser = _windowsUser;

                if (userSettingsFromRegistry.IsRemoteInstall)
                {
                    // The overload without a fallback returns null for a missing value and does
                    // not write anything back.
                    userSettingsFromRegistry.Login = UnProtectRemoteInstall(TryGetKeyValue<string>(regKey, RegKeyConstants.Login));
                    userSettingsFromRegistry.Password = UnProtectRemoteInstall(TryGetKeyValue<string>(regKey, RegKeyConstants.Password));
                }
                else
                {
                    // A missing or non-Base64 value makes UnProtect fail and return an empty
                    // string, so the credentials then look blank.
                    userSettingsFromRegistry.Login = UnProtect(TryGetKeyValue<string>(regKey, RegKeyConstants.Login));
                    userSettingsFromRegistry.Password = UnProtect(TryGetKeyValue<string>(regKey, RegKeyConstants.Password));
                }

                // Categories are read with UnProtect even on a remote install, matching how
                // StoreUserSettingsToRegistry writes them. Blank text gives an empty list rather
                // than a single empty entry.
                string categoriesFromRegistry = UnProtect(TryGetKeyValue<string>(regKey, RegKeyConstants.SelectedCalendarCategories));
                userSettingsFromRegistry.SelectedCalendarCategories = !string.IsNullOrWhiteSpace(categoriesFromRegistry)
                    ? categoriesFromRegistry.Split(new char[] {';'}).ToList()
                    : new List<string>();


                // Runs last because a missing flag may start the activation probe. The probe's web
                // client needs ApiUrl, the credentials and WindowsUser already filled in.
                userSettingsFromRegistry.IsAddInEnabled = GetValueOrDefaultForIsAddinActiveKey(regKey, userSettingsFromRegistry);

                regKey.Close();

                // The check only affects logging: with no client id and a blank login, password or
                // URL, a message is logged. Every branch returns the same object.
                if (checkConnectionSettings)
                {
                    if (!string.IsNullOrWhiteSpace(userSettingsFromRegistry.ClientId))
                    {
                        return userSettingsFromRegistry;
                    }
                    else if (string.IsNullOrWhiteSpace(userSettingsFromRegistry.Login) || string.IsNullOrWhiteSpace(userSettingsFromRegistry.Password) || string.IsNullOrWhiteSpace(userSettingsFromRegistry.ApiUrl))
                    {
                        TryAddLogMessage("Missing credentials in configuration");
                        return userSettingsFromRegistry;
                    }
                }

                return userSettingsFromRegistry;
            }
            catch (Exception ex)
            {
                // Any failure while reading returns the bare defaults and drops values already
                // read into userSettingsFromRegistry.
                TryAddLogMessage("GetUserSettingsFromRegistry error");
                TryAddLogMessage("exception: " + ex);
                return userSettings;
            }
            finally
            {
                regKey?.Close();
            }
        }



        /// <summary>
        /// Encrypts data using dpapi.dll
        /// https://msdn.microsoft.com/en-us/library/system.security.cryptography.protecteddata(v=vs.110).aspx
        /// </summary>
        /// <param name="input">Data to encrypt</param>
        /// <returns>encrypted data</returns>
        private string Protect(string input)
        {
            try
            {
                // Produces UTF-8 bytes, encrypted for the current Windows user with the fixed
                // entropy and stored as Base64, so another user account cannot decrypt them. Any
                // exception, including the one from a null input, is logged and yields an empty
                // string.
                var plaintext = Encoding.UTF8.GetBytes(input);
                var ciphertext = ProtectedData.Protect(plaintext, AditionalEntropy,
                    DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(ciphertext);
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to protect value");
                TryAddLogMessage("Error: " + ex);
                return "";
            }
        }

        /// <summary>
        /// Decrypts data using dpapi.dll
        /// </summary>
        /// <param name="input">encrypted data</param>
        /// <returns>plaintext credentials</returns>
        private string UnProtect(string input)
        {
            try
            {
                // Exact inverse of Protect: Base64 decode, DPAPI unprotect with the same entropy
                // and scope, then UTF-8 decode. Null, non-Base64 text, or data protected for
                // another user or entropy all end in the catch.
                var ciphertext = Convert.FromBase64String(input);
                var plaintext = ProtectedData.Unprotect(ciphertext, AditionalEntropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plaintext);
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to unprotect: " + input);
                TryAddLogMessage("Error: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Encrypts data using CryptographyHelper
        /// </summary>
        /// <param name="input">Data to encrypt</param>
        /// <returns>encrypted data</returns>
        private string ProtectRemoteInstall(string input)
        {
            try
            {
                // Counterpart of UnProtectRemoteInstall, passing the same key, IV and flag
                // arguments to CryptographyHelper.
                return CryptographyHelper.EncryptString(input, "<REMOTE_INSTALL_KEY>", "<REMOTE_INSTALL_IV>", true);
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to protect corpo value");
                TryAddLogMessage("Error: " + ex);
                return "";
            }
        }

        /// <summary>
        /// Decrypts data using CryptographyHelper
        /// </summary>
        /// <param name="input">encrypted data</param>
        /// <returns>plaintext credentials</returns>
        private string UnProtectRemoteInstall(string input)
        {
            try
            {
                // Used for login and password only when IsRemoteInstall is set. An error is logged
                // and gives an empty string, so the credentials then look missing.
                return CryptographyHelper.DecryptString(input, "<REMOTE_INSTALL_KEY>", "<REMOTE_INSTALL_IV>", true);
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to unprotect corpo: " + input);
                TryAddLogMessage("Error: " + ex.Message);
                return "";
            }
        }


        /// <summary>
        /// Uses key value from registry, but returns empty value if exception occurs
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="key">registry key</param>
        /// <param name="keyName">key to retrieve value</param>
        /// <returns>string value</returns>
        private T TryGetKeyValue<T>(RegistryKey key, string keyName)
        {
            try
            {
                // A missing value makes GetValue return null. ChangeType passes null through for
                // string but throws for value types, so a missing bool or int ends in the catch as
                // default(T), e.g. false or 0.
                return (T)Convert.ChangeType(key.GetValue(keyName), typeof(T));
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to GetKeyValue: " + key.Name + " " + keyName);
                TryAddLogMessage("Error: " + ex.Message);
                return default(T);
            }
        }
        /// <summary>
        /// Uses key value from registry, but returns empty value if exception occurs
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="key">registry key</param>
        /// <param name="keyName">key to retrieve value</param>
        /// <param name="defaultValue">value to return in case exception occurs</param>
        /// <returns>string value</returns>
        private T TryGetKeyValue<T>(RegistryKey key, string keyName, T defaultValue)
        {
            try
            {
                // The two missing-value routes end alike. A null string is caught by the check
                // below, while a missing bool or int throws in ChangeType and lands in the catch.
                // Both write the fallback back and return it. A stored "True" converts to true,
                // and a stored DWORD converts to its number.
                var value = (T)Convert.ChangeType(key.GetValue(keyName), typeof(T));
                if (typeof(T) == typeof(string) && value == null)
                {
                    TryAddKeyValue(keyName, defaultValue);
                    return defaultValue;
                }

                return value;
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to GetKeyValue: " + key.Name + " " + keyName);
                TryAddLogMessage("Error: " + ex.Message);
                TryAddKeyValue(keyName, defaultValue);
                return defaultValue;
            }
        }

        /// <summary>
        /// Try to add key value in registry
        /// </summary>
        /// <typeparam name="T">Key type</typeparam>
        /// <param name="keyName">Key name</param>
        /// <param name="defaultValue">value</param>
        private void TryAddKeyValue<T>(string keyName, T defaultValue)
        {
            try
            {
                // Opens a separate writable handle because the caller's key may be read-only. If
                // the key is absent nothing is written, and any error is only logged.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyConstants.RegKeyApplicationRoot, true);
                if (key != null)
                {
                    key.SetValue(keyName, defaultValue);
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                TryAddLogMessage("Unable to add key with default value: " + keyName);
                TryAddLogMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns current windows user login name
        /// </summary>
        /// <returns>login</returns>
        private string GetWindowsUserName()
        {
            string windowsUserName = string.Empty;
            try
            {
                windowsUserName = WindowsIdentity.GetCurrent().Name.ToLower();
            }
            catch
            {
                TryAddLogMessage("Unable to read windows user name");
            }

            return windowsUserName; 
        }

        /// <summary>
        /// Returns hashed value from clientId and window user login name
        /// </summary>
        /// <param name="clientId">existing clientId</param>
        /// <returns>hashed windows user</returns>
        private string GetWindowsUserHash(string clientId)
        {
            if (!string.IsNullOrWhiteSpace(clientId))
            {
                string windowsUserName = GetWindowsUserName();
                if (!string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(windowsUserName))
                {
                    try
                    {

                        return HashingHelper.ComputeHash($"{windowsUserName}:{clientId}", "windows");
                    }
                    catch
                    {
                        TryAddLogMessage("Unable to generate hashed user");
                    }
                }
            }
            return null;
        }

        private WebApiClient CreateClient(UserSettings userSettings)
        {
            // Throws for null settings. When this is reached from the activation probe, the
            // exception is caught and logged there.
            if (userSettings == null)
                throw new ArgumentNullException();
            // A blank WindowsUser, meaning no client id or user name was found, builds the client
            // from login and password. Otherwise the hash is passed in their place. Both clients
            // share the URL, proxy and timeout settings and the api/ controller path.
            if (string.IsNullOrEmpty(userSettings.WindowsUser))
            {
                return new WebApiClient(userSettings.ApiUrl,
                   userSettings.Login,
                   userSettings.Password,
                   userSettings.IsProxyNeeded,
                   userSettings.IsTimeoutEnabled,
                   userSettings.TimeoutValueInSeconds)
                {
                    WebApiControllerUrl = "api/"
                };
            }
            else
            {
                return new WebApiClient(userSettings.ApiUrl,
                    userSettings.WindowsUser,
                    userSettings.IsProxyNeeded,
                    userSettings.IsTimeoutEnabled,
                    userSettings.TimeoutValueInSeconds)
                {
                    WebApiControllerUrl = "api/"
                };
            }
        }

        /// <summary>
        /// Gets the IsAddInEnabled key value. If the flag is missing in the registry, a one-time
        /// background probe reports the client status to the server; if the server accepts it,
        /// the flag is persisted to the registry so the next run picks it up.
        /// </summary>
        /// <param name="key">registry key</param>
        /// <param name="userSettings">user settings used to build a webapi client when probing the server</param>
        /// <returns>Is add-in enabled</returns>
        private bool GetValueOrDefaultForIsAddinActiveKey(RegistryKey key, UserSettings userSettings)
        {
            try
            {
                // ChangeType accepts both the "True"/"False" text that SetValue writes for bools
                // and a DWORD 0 or 1. An unconvertible value lands in the catch and reads as
                // false.
                var keyValue = key.GetValue(RegKeyConstants.IsAddInEnabled);
                if (keyValue != null)
                {
                    return (bool)Convert.ChangeType(keyValue, typeof(bool));
                }

                // The swap from 0 to 1 lets exactly one caller, across all instances and threads,
                // start the probe. Later reads with the flag still missing just return false, and
                // a failed probe is not retried in this process.
                if (Interlocked.CompareExchange(ref _activationProbeStarted, 1, 0) == 0)
                {
                    ReportActivationInBackground(userSettings);
                }
            }
            catch (Exception ex)
            {
                TryAddLogMessage("GetValueOrDefaultForIsAddinActiveKey failed: " + ex);
            }

            // False is also the result while the probe is pending, so settings show the add-in as
            // disabled until the flag is stored and read again.
            return false;
        }

        private void ReportActivationInBackground(UserSettings userSettings)
        {
            // Fire-and-forget: the caller does not wait. The request, the registry write and the
            // logging all run on a thread-pool thread.
            Task.Run(async () =>
            {
                try
                {
                    // The token cancels the post after five seconds. The resulting exception, like
                    // any client or network error, is only logged.
                    using (var cancellation = new CancellationTokenSource(ActivationProbeTimeout))
                    using (var client = CreateClient(userSettings))
                    {
                        // The body marks this client as active. The flag is written only when the
                        // server answers with success.
                        var response = await client.PostAsync("clientstatus/", new
                        {
                            Client = "msoffice",
                            IsActive = true
                        }, cancellation.Token).ConfigureAwait(false);

                        if (response.IsSuccess)
                        {
                            // Stored through a separate writable handle as the text "True". The
                            // settings object that triggered the probe keeps false, and later
                            // reads pick up the stored value.
                            TryAddKeyValue(RegKeyConstants.IsAddInEnabled, true);
                        }
                        else
                        {
                            // A rejection leaves the flag missing. Since the guard stays set, the
                            // next attempt happens only in a new process.
                            TryAddLogMessage("Add-in activation was rejected: " + response.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TryAddLogMessage("Add-in activation probe failed: " + ex.Message);
                }
            });
        }
    }
}
