/*
 * Queues time-tracking records taken from Office documents, mails and calendar items for posting
 * to a web API. It also checks credentials and reports add-in status against that API. The send,
 * delete and sync calls each read the current user settings and build a WebApiClient from them.
 * They start the HTTP request and hand it, wrapped in a SendToApiTask, to a TaskQueue that the
 * constructors start, so these calls return without waiting for the request; WaitForAllTasks
 * finishes that queue. SendWorkingTimeAsync first drops old non-recurring items and items matched
 * in a bounded in-memory history of recent posts, and records each new item there. The credential,
 * hash and status checks use their own client synchronously and report the outcome as a bool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using BookingPluginAddIn.Core.WebApi;
using log4net;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Infrastructure;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.WebApi;

namespace BookingPluginForOffice2.Services
{
    public class SendHoursService : ISendHoursService
    {
        /// <summary>
        /// Shared settings source. The send and delete paths set its PluginType just before reading
        /// settings, so which plugin's settings a later read returns depends on the last call that
        /// set it.
        /// </summary>
        private readonly IUserSettingsService _userSettingsService;
        /// <summary>
        /// Background queue that receives every SendToApiTask. Both constructors start it and
        /// WaitForAllTasks finishes it.
        /// </summary>
        private readonly TaskQueue _taskQueue;
        /// <summary>
        /// Recent PostModels that passed the checks in SendWorkingTimeAsync. It is trimmed back to
        /// 60 entries after each enqueue, and the sending-history strategies read it to detect
        /// repeats.
        /// </summary>
        private readonly ConcurrentQueue<PostModel> _sendingHistory;
        /// <summary>
        /// Optional sink for diagnostic text. When it is null, TryAddLogMessage silently drops
        /// messages.
        /// </summary>
        private readonly Action<string> _logMessageAction;

        /// <summary>
        /// Host version text placed between "O:" and " ADDIN:" in GenerateExternalClientInfo. If it
        /// is left null, nothing appears there.
        /// </summary>
        public string HostVersionInfo { get; set; }

        /// <summary>
        /// Starts the task queue before returning, so the instance can queue requests as soon as it
        /// is constructed.
        /// </summary>
        public SendHoursService(IUserSettingsService userSettingsService, Action<string> logMessageAction)
        {
            _userSettingsService = userSettingsService;
            _logMessageAction = logMessageAction;
            _sendingHistory = new ConcurrentQueue<PostModel>();
            _taskQueue = new TaskQueue();
            _taskQueue.RunTaskQueue();
        }

        /// <summary>
        /// Creates its own UserSettingsService with PluginType.Excel as the starting type. The send
        /// and delete methods overwrite that type on each call.
        /// </summary>
        public SendHoursService(Action<string> logMessageAction)
        {
            _logMessageAction = logMessageAction;
            _userSettingsService = new UserSettingsService(PluginType.Excel, _logMessageAction);
            _sendingHistory = new ConcurrentQueue<PostModel>();
            _taskQueue = new TaskQueue();
            _taskQueue.RunTaskQueue();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Picks the duplicate test by helper type: agenda events use their own strategy and every
        /// other type uses the base one. Both compare the postModel against _sendingHistory.
        /// </summary>
        private bool IsHelperSent(PostModel postModel)
        {
            ISendingHistoryStrategy strategy = null;
            if (postModel.HelperType == HelperType.OutlookDesktopAgendaEvent)
            {
                strategy = new OutlookDesktopAgendaEventSendingHistoryStrategy();
            }
            else
            {
                strategy = new BaseSendingHistoryStrategy();
            }
            return strategy.IsSent(_sendingHistory, postModel);
        }

        /// <summary>
        /// Builds a PostModel and returns early if the item is too old, already in the history, or
        /// the add-in is disabled; otherwise it queues a POST to helpers/. Exceptions thrown while
        /// building or queuing are caught and their message is returned in errorMessage. Skipped
        /// items also leave errorMessage null, so a null value does not prove the item was sent.
        /// </summary>
        public void SendWorkingTimeAsync(HelperType helperType, DateTime date, decimal amount, string info1, string info2, string info3, string info4, string externalId, Guid? sessionId, RecurrPattern recurrencePattern, int? recurrenceState, Action<double> onSuccessAction, Action<string> onFailureAction, out string errorMessage, EmailRecipientList emailRecipientList = null, int sensitivity = 0, bool isOnlineMeeting = false, int responseStatus = 0, ILog Logger = null)
        {
            errorMessage = null;

            try
            {
                // Drops items dated more than one month before now unless they carry a recurrence
                // pattern. For example, on 15 March a non-recurring item dated 10 February falls
                // before 15 February and returns here with no error.
                if (date < DateTime.Now.AddMonths(-1) && recurrencePattern == null)
                {
                    Logger?.Info($"Date: {DateTime.Now}. Skip all appoitments older than 1 month");
                    return;
                }

                // SpecifyKind marks the date as Local without shifting its clock value.
                // ExternalClientInfo stamps the host and add-in versions on every post.
                var postModel = new PostModel()
                {
                    Amount = amount,
                    Date = DateTime.SpecifyKind(date, DateTimeKind.Local),
                    HelperInfo1 = info1,
                    HelperInfo2 = info2,
                    HelperInfo3 = info3,
                    HelperType = helperType,
                    ExternalId = externalId,
                    SessionId = sessionId,
                    RecurrencePattern = recurrencePattern,
                    RecurrenceState = recurrenceState,
                    ExternalClientInfo = GenerateExternalClientInfo()
                };

                postModel.HelperInformation = new HelperInfoModel[0];
                var helperInfoList = new List<HelperInfoModel>();
                // The meaning of info1 to info4 depends on the helper type. For Word, Excel and
                // PowerPoint, info1 is the file name, info3 the path and info4 an optional custom
                // field, while info2 is not sent.
                switch (helperType)
                {
                    case HelperType.Word:
                    case HelperType.Excel:
                    case HelperType.PowerPoint:
                        helperInfoList.Add(new HelperInfoModel { Info = info1, InfoType = EnumHelperInfoType.FileName });
                        helperInfoList.Add(new HelperInfoModel { Info = info3, InfoType = EnumHelperInfoType.FilePath });
                        if (!string.IsNullOrEmpty(info4))
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = info4, InfoType = EnumHelperInfoType.CustomField1 });
                        }
                        break;
                    // Agenda events always carry the name. Attendees, optional attendees and
                    // description are added only when non-blank; sensitivity and response status
                    // only when above zero; the online flag only when true.
                    case HelperType.OutlookDesktopAgendaEvent:
                        helperInfoList.Add(new HelperInfoModel { Info = info1, InfoType = EnumHelperInfoType.Name });
                        if (!string.IsNullOrWhiteSpace(info2))
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = info2, InfoType = EnumHelperInfoType.Attendee });
                        }
                        if (!string.IsNullOrWhiteSpace(info3))
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = info3, InfoType = EnumHelperInfoType.AttendeeOptional });
                        }
                        if (!string.IsNullOrWhiteSpace(info4))
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = info4, InfoType = EnumHelperInfoType.Description });
                        }
                        // A sensitivity of zero counts as unset and adds no entry.
                        if (sensitivity > 0)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = sensitivity.ToString(), InfoType = EnumHelperInfoType.Sensitivity });
                        }
                        // Recipients are split into To and Cc, each sent as one entry of emails
                        // and one of names.
                        if (emailRecipientList != null)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetEmails(EnumEmailRecipientType.To), InfoType = EnumHelperInfoType.RecipientTo });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetNames(EnumEmailRecipientType.To), InfoType = EnumHelperInfoType.RecipientNameTo });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetEmails(EnumEmailRecipientType.Cc), InfoType = EnumHelperInfoType.RecipientCc });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetNames(EnumEmailRecipientType.Cc), InfoType = EnumHelperInfoType.RecipientNameCc });
                        }
                        if (isOnlineMeeting)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = "1", InfoType = EnumHelperInfoType.IsOnlineMeeting });
                        }
                        if (responseStatus > 0)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = responseStatus.ToString(), InfoType = EnumHelperInfoType.ResponseStatus });
                        }
                        break;
                    // Sent mails always add subject, recipient and recipient name, even when these
                    // are empty, unlike the blank checks in the agenda case.
                    case HelperType.OutlookDesktopEmail:
                        helperInfoList.Add(new HelperInfoModel { Info = info1, InfoType = EnumHelperInfoType.Subject });
                        helperInfoList.Add(new HelperInfoModel { Info = info2, InfoType = EnumHelperInfoType.Recipient });
                        helperInfoList.Add(new HelperInfoModel { Info = info4, InfoType = EnumHelperInfoType.RecipientName });
                        if (emailRecipientList != null)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetEmails(EnumEmailRecipientType.To), InfoType = EnumHelperInfoType.RecipientTo });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetNames(EnumEmailRecipientType.To), InfoType = EnumHelperInfoType.RecipientNameTo });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetEmails(EnumEmailRecipientType.Cc), InfoType = EnumHelperInfoType.RecipientCc });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetNames(EnumEmailRecipientType.Cc), InfoType = EnumHelperInfoType.RecipientNameCc });
                        }
                        if (sensitivity > 0)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = sensitivity.ToString(), InfoType = EnumHelperInfoType.Sensitivity });
                        }
                        break;
                    // Inbox mails send sender details instead of recipient details. The recipient
                    // list, if present, is read with a null recipient type and sent as a single
                    // Recipient and RecipientName pair.
                    case HelperType.OutlookDesktopInboxEmail:
                        helperInfoList.Add(new HelperInfoModel { Info = info1, InfoType = EnumHelperInfoType.Subject });
                        helperInfoList.Add(new HelperInfoModel { Info = info2, InfoType = EnumHelperInfoType.Sender });
                        helperInfoList.Add(new HelperInfoModel { Info = info4, InfoType = EnumHelperInfoType.SenderName });
                        if (sensitivity > 0)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = sensitivity.ToString(), InfoType = EnumHelperInfoType.Sensitivity });
                        }
                        if (emailRecipientList != null)
                        {
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetEmails(null), InfoType = EnumHelperInfoType.Recipient });
                            helperInfoList.Add(new HelperInfoModel { Info = emailRecipientList.GetNames(null), InfoType = EnumHelperInfoType.RecipientName });
                        }
                        break;
                }
                // Helper types outside these cases leave the array empty. Unless the history check
                // matches first, GetPluginTypeByHelperType then throws for them, and the message
                // ends up in errorMessage.
                postModel.HelperInformation = helperInfoList.ToArray();

                // The duplicate check runs before settings are read, so a repeated item is dropped
                // even when settings are missing.
                if (IsHelperSent(postModel))
                {
                    // already send, do not send again
                    return;
                }

                // The helper type selects whose settings are read. For example, all three Outlook
                // helper kinds read the Outlook settings.
                _userSettingsService.PluginType = GetPluginTypeByHelperType(helperType);
                var userSettings = _userSettingsService.GetCurrentUserSettings();
                // A missing settings object and a disabled add-in both stop the send; only the log
                // text tells them apart.
                if (userSettings == null || !userSettings.IsAddInEnabled)
                {
                    Logger?.Info($"Date: {DateTime.Now}. Can't send working time: {((userSettings != null) ? "IsAddInEnabled setting inactive." : "settings not set")}");
                    return;
                }

                // Only items that passed the duplicate check and the settings check are recorded,
                // so the history holds what was queued for sending.
                _sendingHistory.Enqueue(postModel);

                // Keeps the history bounded by dropping the oldest item once the count passes 60.
                // For example, the 61st enqueue removes the first item and leaves 60.
                if (_sendingHistory.Count > 60)
                {
                    _sendingHistory.TryDequeue(out _);
                }

                // The client is not placed in a using block here. It is passed, together with the
                // post task, through DisposeAfter into the queued task.
                var webApiClient = CreateClient(userSettings);

                // The start time lets the task measure how long it takes to send it to the API
                var startTime = DateTime.Now;
                var postTask = webApiClient.PostAsync("helpers/", postModel);
                // startTime is taken before PostAsync is called, so the measured span includes
                // starting the request.
                var sendingTask = new SendToApiTask(webApiClient.DisposeAfter(postTask), startTime);

                _taskQueue.AddTask(sendingTask);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Queues a DELETE of the record with the given external id and wires the task's failure
        /// and success events to the caller's actions. It returns silently when settings are
        /// missing or the add-in is disabled. It has no try/catch, so exceptions reach the caller,
        /// for example from an unsupported helper type.
        /// </summary>
        public void DeleteWorkingTimeAsync(HelperType helperType, string externalId, Action<double> onSuccessAction, Action<string> onFailureAction)
        {
            _userSettingsService.PluginType = GetPluginTypeByHelperType(helperType);
            var userSettings = _userSettingsService.GetCurrentUserSettings();
            if (userSettings == null || !userSettings.IsAddInEnabled)
            {
                return;
            }
            var webApiClient = CreateClient(userSettings);
            var startTime = DateTime.Now;
            var deleteTask = webApiClient.DeleteAsync($"helpersbyexternalid?id={externalId}");
            var sendingTask = new SendToApiTask(webApiClient.DisposeAfter(deleteTask), startTime);
            // The actions are invoked without null checks, so both must be non-null when the task
            // raises its events.
            sendingTask.OnFailure += (object o, FailureEventArgs e) => onFailureAction(e.ErrorMessage);
            sendingTask.OnSuccess += (object o, SuccessEventArgs e) => onSuccessAction(e.SendingTimeInSeconds);

            _taskQueue.AddTask(sendingTask);
        }


        /// <summary>
        /// Counterpart to the RunTaskQueue call made in each constructor; it delegates to
        /// TaskQueue.FinishTaskQueue.
        /// </summary>
        public void WaitForAllTasks()
        {
            _taskQueue.FinishTaskQueue();
        }

        /// <summary>
        /// This methods calls API method to synchronize deleted appointments, tasks, etc.
        /// </summary>
        /// <param name="deleteFrom">Date from.</param>
        /// <param name="deleteTo">Date to.</param>
        /// <param name="idsToKeep">List of COM ids.</param>
        public void SendDeleteSyncAsync(DateTime deleteFrom, DateTime deleteTo, List<string> idsToKeep)
        {
            try
            {

                // idsToKeep must not be null: ToArray would throw, and the catch below would only
                // log the error. Dates are marked Local to match how SendWorkingTimeAsync marks
                // its dates.
                var serviceModel = new SyncDeleteHelperModel()
                {
                    DeleteFrom = DateTime.SpecifyKind(deleteFrom, DateTimeKind.Local),
                    DeleteTo = DateTime.SpecifyKind(deleteTo, DateTimeKind.Local),
                    IdsToKeep = idsToKeep.ToArray()
                };
                // PluginType is not set here. The settings read are those of whatever plugin type
                // the last send or delete call, or the constructor, left in place.
                var userSettings = _userSettingsService.GetCurrentUserSettings();
                // A missing or disabled configuration ends the call without any log message.
                if (userSettings == null || !userSettings.IsAddInEnabled) return;

                var webApiClient = CreateClient(userSettings);
                // The start time lets the task measure how long it takes to send it to the API
                var startTime = DateTime.Now;
                var postTask = webApiClient.PostAsync("HelpersSync/", serviceModel);

                // send it in background
                var sendingTask = new SendToApiTask(webApiClient.DisposeAfter(postTask), startTime);
                _taskQueue.AddTask(sendingTask);

            }
            catch (Exception ex)
            {
                // Failures here reach the caller only through the log action, not through a return
                // value or exception.
                TryAddLogMessage("SendDeleteSyncAsync error: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps each helper type to the plugin whose settings apply. The three Outlook helper kinds
        /// share the Outlook settings, and any other value throws.
        /// </summary>
        private PluginType GetPluginTypeByHelperType(HelperType helperType)
        {
            switch (helperType)
            {
                case HelperType.Excel:
                    return PluginType.Excel;
                case HelperType.Word:
                    return PluginType.Word;
                case HelperType.OutlookDesktopEmail:
                case HelperType.OutlookDesktopAgendaEvent:
                case HelperType.OutlookDesktopInboxEmail:
                    return PluginType.Outlook;
                case HelperType.PowerPoint:
                    return PluginType.PowerPoint;
                default:
                    throw new Exception("Not valid helper type");
            }
        }

        /// <summary>
        /// Synchronously calls users/GetUserInfo with the login and password, and returns true only
        /// on a successful response. Blank inputs, failed responses and exceptions all return false
        /// and are logged.
        /// </summary>
        public bool AreCredentialsValid(string apiUrl, string login, string password, bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue)
        {
            if (string.IsNullOrWhiteSpace(apiUrl) || string.IsNullOrWhiteSpace(login) || string.IsNullOrWhiteSpace(password))
            {
                TryAddLogMessage("AreCredentialsValid empty credentials, API: " + apiUrl);
                return false;
            }
            try
            {
                // The controller URL "api/" is set on the client before the call. The log line
                // below shows the path as apiUrl + "api/" + "users/GetUserInfo".
                using (var webApiClient = new WebApiClient(apiUrl, login, password, isProxyNeeded, isTimeoutEnabled, timeoutValue) { WebApiControllerUrl = "api/" })
                {
                    TryAddLogMessage("Checking credentials for: " + login + " api: " + apiUrl + webApiClient.WebApiControllerUrl + "users/GetUserInfo");
                    var response = webApiClient.Get<UserInfoModel>("users/GetUserInfo");
                    TryAddLogMessage("Result: " + response.IsSuccess + " message: " + response.Message);

                    if (response.IsSuccess)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                TryAddLogMessage("Get<UserInfoModel> ex: " + e);
            }
            return false;
        }

        /// <summary>
        /// Runs the same check as AreCredentialsValid, but authenticates with the Windows user name
        /// instead of login and password. The log line shows X instead of the user name.
        /// </summary>
        public bool IsUserHashValid(string apiUrl, string windowsUser, bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue)
        {
            if (string.IsNullOrWhiteSpace(apiUrl) || string.IsNullOrWhiteSpace(windowsUser))
            {
                TryAddLogMessage("AreCredentialsValid empty hash, API: " + apiUrl);
                return false;
            }
            try
            {
                using (var webApiClient = new WebApiClient(apiUrl, windowsUser, isProxyNeeded, isTimeoutEnabled, timeoutValue))
                {
                    webApiClient.WebApiControllerUrl = "api/";

                    TryAddLogMessage("Checking credentials for hash: X api: " + apiUrl + webApiClient.WebApiControllerUrl + "users/GetUserInfo");
                    var response = webApiClient.Get<UserInfoModel>("users/GetUserInfo");
                    TryAddLogMessage("Result: " + response.IsSuccess + " message: " + response.Message);

                    if (response.IsSuccess)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                TryAddLogMessage("Get<UserInfoModel> ex: " + e);
            }
            return false;
        }

        private string GenerateExternalClientInfo()
        {
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return "O:" + HostVersionInfo + " ADDIN:" + assemblyVersion;
        }

        private void TryAddLogMessage(string message)
        {
            _logMessageAction?.Invoke(message);
        }

        /// <summary>
        /// An empty WindowsUser selects login and password, and any non-empty value selects the
        /// Windows-user constructor. Both set the controller URL to api/. Null settings throw
        /// ArgumentNullException, so callers check for null before calling.
        /// </summary>
        private WebApiClient CreateClient(UserSettings userSettings)
        {
            if (userSettings == null)
                throw new ArgumentNullException();

            if (string.IsNullOrEmpty(userSettings.WindowsUser))
            {
                return new WebApiClient(
                    userSettings.ApiUrl,
                    userSettings.Login,
                    userSettings.Password,
                    userSettings.IsProxyNeeded,
                    userSettings.IsTimeoutEnabled,
                    userSettings.TimeoutValueInSeconds) { WebApiControllerUrl = "api/" };
            }
            else
            {
                return new WebApiClient(
                    userSettings.ApiUrl,
                    userSettings.WindowsUser,
                    userSettings.IsProxyNeeded,
                    userSettings.IsTimeoutEnabled,
                    userSettings.TimeoutValueInSeconds) { WebApiControllerUrl = "api/" };
            }
        }

        /// <summary>
        /// Posts an anonymous object with clientName "msoffice" and the new isActive flag to
        /// clientstatus/, and returns the response's success. Missing settings or any exception
        /// yield false. It skips the IsAddInEnabled check that the send paths apply, so it can
        /// still report a disabled state.
        /// </summary>
        public bool UpdateAddinStatus(bool isEnabled)
        {
            try
            {
                var userSettings = _userSettingsService.GetCurrentUserSettings();
                if (userSettings == null)
                {
                    return false;
                }
                // The Post call is synchronous, so the using block releases the client only after
                // the result has been read.
                using (var webApiClient = CreateClient(userSettings))
                {
                    var status = new { clientName = "msoffice", isActive = isEnabled };
                    var result = webApiClient.Post("clientstatus/", status);
                    return result.IsSuccess;
                }
            }
            catch (Exception e)
            {
                TryAddLogMessage("Get<UserInfoModel> ex: " + e);
            }
            return false;
        }

        /// <summary>
        /// Builds a client the same way as CreateClient, choosing login and password or the Windows
        /// user by whether WindowsUser is empty.
        /// </summary>
        [Obsolete]
        private WebApiClient CreateClientWithRetryPolicy(UserSettings userSettings)
        {
            if (userSettings == null)
                throw new ArgumentNullException();

            if (string.IsNullOrEmpty(userSettings.WindowsUser))
            {
                return new WebApiClient(
                    userSettings.ApiUrl,
                    userSettings.Login,
                    userSettings.Password,
                    userSettings.IsProxyNeeded,
                    userSettings.IsTimeoutEnabled,
                    userSettings.TimeoutValueInSeconds) { WebApiControllerUrl = "api/" };
            }
            else
            {
                return new WebApiClient(
                    userSettings.ApiUrl,
                    userSettings.WindowsUser,
                    userSettings.IsProxyNeeded,
                    userSettings.IsTimeoutEnabled,
                    userSettings.TimeoutValueInSeconds) { WebApiControllerUrl = "api/" };
            }
        }
    }
}
