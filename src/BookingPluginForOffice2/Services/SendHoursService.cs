/*
 * Turns Office activity into posts for a web API and sends them through a background outbox
 * instead of sending them inline. SendWorkingTime builds a post model with per-type detail
 * entries, drops items that are too old or already in a bounded history of recent posts, and
 * checks the current user settings. It then remembers the item and enqueues a send. Deletes, sync
 * deletes and status updates are queued the same way. One status path posts directly and awaits
 * the result. Every send creates its own WebApiClient from the settings captured when the item was
 * queued. Public methods log and swallow their own exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.WebApi;
using BookingPluginAddIn.Core.WebApi;
using BookingPluginForOffice2.Infrastructure;

namespace BookingPluginForOffice2.Services
{
    public class SendHoursService : ISendHoursService, IDisposable
    {
        /// <summary>
        /// With 60 items held, adding a 61st drops the oldest, so duplicate detection looks back
        /// over at most the last 60 remembered posts.
        /// </summary>
        private const int SendingHistoryCapacity = 60;
        /// <summary>
        /// Set as WebApiControllerUrl on every client. Relative paths such as "helpers/" are passed
        /// to the post and delete calls.
        /// </summary>
        private const string ControllerUrl = "api/";
        /// <summary>
        /// Used by both the direct and the queued client status update.
        /// </summary>
        private const string ClientStatusUrl = "clientstatus/";
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SendHoursService));
        private readonly IUserSettingsService _userSettingsService;
        private readonly Outbox _outbox;
        /// <summary>
        /// Recent posts, oldest first, checked by IsHelperSent and kept to capacity by
        /// RememberInSendingHistory.
        /// </summary>
        private readonly ConcurrentQueue<PostModel> _sendingHistory;
        /// <summary>
        /// Optional sink for error text. It may be null and is only called through
        /// TryAddLogMessage.
        /// </summary>
        private readonly Action<string> _logMessageAction;
        /// <summary>
        /// Read each time a post model is built and written into its ExternalClientInfo.
        /// </summary>
        public string HostVersionInfo { get; set; }

        public SendHoursService(IUserSettingsService userSettingsService, Action<string> logMessageAction)
        {
            if (userSettingsService == null) throw new ArgumentNullException(nameof(userSettingsService));
            _userSettingsService = userSettingsService;
            _logMessageAction = logMessageAction;
            _sendingHistory = new ConcurrentQueue<PostModel>();
            // All outbox messages, including send errors, are logged at Info level, with the
            // exception attached when there is one.
            _outbox = new Outbox { Logger = (message, ex) => Logger.Info(message, ex) };
        }

        /// <summary>
        /// Builds the model, skips old or repeated items, checks settings, remembers the item and
        /// enqueues it. The callbacks run later on the outbox thread, and only for items that were
        /// queued. Skipped items and errors call neither callback.
        /// </summary>
        public void SendWorkingTime(
            HelperType helperType,
            DateTime date,
            decimal amount,
            string info1,
            string info2,
            string info3,
            string info4,
            string externalId,
            Guid? sessionId,
            RecurrPattern recurrencePattern,
            int? recurrenceState,
            Action<double> onSuccessAction,
            Action<string> onFailureAction,
            EmailRecipientList emailRecipientList = null,
            int sensitivity = 0,
            bool isOnlineMeeting = false,
            int responseStatus = 0)
        {
            try
            {
                // The age check runs before anything else. A non-recurring item dated 40 days ago
                // is dropped, while the same item with a recurrencePattern goes on.
                if (date < DateTime.Now.AddMonths(-1) && recurrencePattern == null)
                {
                    //today - 1 month
                    Logger.InfoFormat("Date: {0}. Skip all appoitments older than 1 month", DateTime.Now);
                    return;
                }

                var postModel = BuildPostModel(helperType, date, amount, info1, info2, info3, info4, externalId, sessionId, recurrencePattern, recurrenceState, emailRecipientList, sensitivity, isOnlineMeeting, responseStatus);

                // An item is remembered only once it is queued, so a call stopped by the settings
                // below does not make a later identical call a repeat. One whose send fails is
                // still remembered.
                if (IsHelperSent(postModel))
                {
                    return;
                }

                // GetPluginTypeByHelperType throws for task, note, communication and contact
                // types. That lands in the catch below, before the item is remembered.
                _userSettingsService.PluginType = GetPluginTypeByHelperType(helperType);
                // Settings are read only after PluginType has been set for this helper's host
                // application.
                var settings = _userSettingsService.GetCurrentUserSettings();
                if (settings == null)
                {
                    Logger.InfoFormat("Date: {0}. Can't send working time: settings not set", DateTime.Now);
                    return;
                }
                if (!settings.IsAddInEnabled)
                {
                    Logger.InfoFormat("Date: {0}. Can't send working time: IsAddInEnabled setting inactive.", DateTime.Now);
                    return;
                }

                RememberInSendingHistory(postModel);

                // The closure captures postModel and settings as they are now. Every retry posts
                // that same model with those same settings on a new client.
                var outboxItem = new OutboxItem(
                    description: $"POST helpers/ {postModel.HelperType} {postModel.ExternalId}",
                    sendFunc: (ct) => ExecutePostAsync("helpers/", postModel, settings, ct),
                    onSuccess: onSuccessAction,
                    onFailure: onFailureAction
                );
                _outbox.Enqueue(outboxItem);
            }
            catch (Exception ex)
            {
                Logger.Error("SendWorkingTime failed", ex);
                TryAddLogMessage($"SendWorkingTime error: {ex.Message}");
            }
        }

        /// <summary>
        /// Unlike SendWorkingTime, this neither checks nor updates the sending history, and it has
        /// no age limit.
        /// </summary>
        public void DeleteWorkingTime(HelperType helperType, string externalId, Action<double> onSuccessAction, Action<string> onFailureAction)
        {
            try
            {
                _userSettingsService.PluginType = GetPluginTypeByHelperType(helperType);
                var settings = _userSettingsService.GetCurrentUserSettings();
                if (settings == null || !settings.IsAddInEnabled)
                {
                    return;
                }

                // externalId is inserted into the query as it is, and a null value gives an empty
                // id.
                var url = string.Format("helpersbyexternalid?id={0}", externalId);
                var outboxItem = new OutboxItem(
                    description: $"DELETE {url}",
                    sendFunc: (ct) => ExecuteDeleteAsync(url, settings, ct),
                    onSuccess: onSuccessAction,
                    onFailure: onFailureAction
                );
                _outbox.Enqueue(outboxItem);
            }
            catch (Exception ex)
            {
                Logger.Error("DeleteWorkingTime failed", ex);
                TryAddLogMessage($"DeleteWorkingTime error: {ex.Message}");
            }
        }

        /// <summary>
        /// Unlike the other sends, this does not set PluginType first. It has no callbacks, and
        /// failures go only to the logger.
        /// </summary>
        public void SendDeleteSync(DateTime deleteFrom, DateTime deleteTo, List<string> idsToKeep)
        {
            try
            {
                var model = new SyncDeleteHelperModel
                {
                    DeleteFrom = DateTime.SpecifyKind(deleteFrom, DateTimeKind.Local),
                    DeleteTo = DateTime.SpecifyKind(deleteTo, DateTimeKind.Local),
                    IdsToKeep = idsToKeep.ToArray()
                };

                // The model is built before the settings check, so a disabled add-in still pays
                // for building it, and it is then discarded.
                var settings = _userSettingsService.GetCurrentUserSettings();
                if (settings == null || !settings.IsAddInEnabled)
                {
                    return;
                }

                var outboxItem = new OutboxItem(
                    description: $"POST HelpersSync/ {model.DeleteFrom:d} - {model.DeleteTo:d}",
                    sendFunc: (ct) => ExecutePostAsync("HelpersSync/", model, settings, ct),
                    onSuccess: null,
                    onFailure: null
                );
                _outbox.Enqueue(outboxItem);
            }
            catch (Exception ex)
            {
                Logger.Error("SendDeleteSync failed", ex);
            }
        }

        /// <summary>
        /// Bypasses the outbox: one attempt, awaited by the caller. No IsAddInEnabled check is
        /// made, so a disabled state can still be reported. It returns false for missing settings,
        /// a non-success response, or any exception, including cancellation.
        /// </summary>
        public async Task<bool> UpdateAddinStatusAsync(bool isEnabled, CancellationToken cancellationToken)
        {
            try
            {
                var settings = _userSettingsService.GetCurrentUserSettings();
                if (settings == null)
                {
                    return false;
                }
                var response = await ExecutePostAsync(ClientStatusUrl, BuildClientStatusModel(isEnabled), settings, cancellationToken).ConfigureAwait(false);
                return response.IsSuccess;
            }
            catch (Exception ex)
            {
                Logger.Error("UpdateAddinStatus failed", ex);
                TryAddLogMessage("UpdateAddinStatus ex: " + ex);
            }
            return false;
        }

        /// <summary>
        /// The queued version of the status update. The outbox retries it on transient failures,
        /// and it has no callbacks.
        /// </summary>
        public void EnqueueAddinStatusUpdate(bool isEnabled)
        {
            try
            {
                var settings = _userSettingsService.GetCurrentUserSettings();
                if (settings == null)
                {
                    return;
                }
                var outboxItem = new OutboxItem(
                    description: $"POST {ClientStatusUrl} IsActive={isEnabled}",
                    sendFunc: (ct) => ExecutePostAsync(ClientStatusUrl, BuildClientStatusModel(isEnabled), settings, ct),
                    onSuccess: null,
                    onFailure: null
                );
                _outbox.Enqueue(outboxItem);
            }
            catch (Exception ex)
            {
                Logger.Error("EnqueueAddinStatusUpdate failed", ex);
                TryAddLogMessage("EnqueueAddinStatusUpdate error: " + ex.Message);
            }
        }

        /// <summary>
        /// The body carries the fixed client name "msoffice" and the active flag.
        /// </summary>
        private static object BuildClientStatusModel(bool isEnabled)
        {
            return new
            {
                Client = "msoffice",
                IsActive = isEnabled
            };
        }

        /// <summary>
        /// Only waits for the outbox, up to the timeout. Calling it before Dispose gives queued
        /// sends that much time before Dispose cancels them.
        /// </summary>
        public void DrainPendingSends(TimeSpan timeout)
        {
            _outbox.DrainAndStop(timeout);
        }

        public void Dispose()
        {
            // Cancels the outbox worker and waits at most 2 s for it.
            _outbox.Dispose();
        }

        /// <summary>
        /// A new client is made for each call and disposed only after the awaited response returns,
        /// because the using block encloses the await.
        /// </summary>
        private async Task<WebApiResponse> ExecutePostAsync(string url, object body, UserSettings settings, CancellationToken cancellationToken)
        {
            using (var client = CreateClient(settings))
            {
                return await client.PostAsync(url, body, cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task<WebApiResponse> ExecuteDeleteAsync(string url, UserSettings settings, CancellationToken cancellationToken)
        {
            using (var client = CreateClient(settings))
            {
                return await client.DeleteAsync(url, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// HelperInfo1 to HelperInfo3 copy info1 to info3. info4 reaches the server only through
        /// HelperInformation entries, which depend on the helper type.
        /// </summary>
        private PostModel BuildPostModel(HelperType helperType, DateTime date, decimal amount, string info1, string info2, string info3, string info4, string externalId, Guid? sessionId, RecurrPattern recurrencePattern, int? recurrenceState, EmailRecipientList emailRecipientList, int sensitivity, bool isOnlineMeeting, int responseStatus)
        {
            var postModel = new PostModel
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

            // Entries are sent in the order they are added below.
            var helperInformation = new List<HelperInfoModel>();
            switch (helperType)
            {
                case HelperType.Word:
                case HelperType.Excel:
                case HelperType.PowerPoint:
                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info1,
                        InfoType = EnumHelperInfoType.FileName
                    });

                    // FilePath is added even when info3 is null or empty, while info4 is added
                    // only when it has text.
                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info3,
                        InfoType = EnumHelperInfoType.FilePath
                    });

                    if (!string.IsNullOrEmpty(info4))
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = info4,
                            InfoType = EnumHelperInfoType.CustomField1
                        });
                    }
                    
                    break;
                // Example: a name in info1, a blank info2, sensitivity 2, isOnlineMeeting true and
                // responseStatus 0 give three entries: Name, Sensitivity "2" and IsOnlineMeeting
                // "1".
                case HelperType.OutlookDesktopAgendaEvent:
                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info1,
                        InfoType = EnumHelperInfoType.Name
                    });

                    if (!string.IsNullOrWhiteSpace(info2))
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = info2,
                            InfoType = EnumHelperInfoType.Attendee
                        });
                    }

                    if (!string.IsNullOrWhiteSpace(info3))
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = info3,
                            InfoType = EnumHelperInfoType.AttendeeOptional
                        });
                    }

                    if (!string.IsNullOrWhiteSpace(info4))
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = info4,
                            InfoType = EnumHelperInfoType.Description
                        });
                    }
                    
                    // Zero and negative sensitivity values are left out.
                    if (sensitivity > 0)
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = sensitivity.ToString(),
                            InfoType = EnumHelperInfoType.Sensitivity
                        });
                    }

                    if (emailRecipientList != null)
                    {
                        AddRecipients(helperInformation, emailRecipientList);
                    }

                    if (isOnlineMeeting)
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = "1",
                            InfoType = EnumHelperInfoType.IsOnlineMeeting
                        });
                    }

                    if (responseStatus > 0)
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = responseStatus.ToString(),
                            InfoType = EnumHelperInfoType.ResponseStatus
                        });
                    }
                    break;
                // Subject, Recipient and RecipientName are added even when their values are null.
                // Typed recipients come before sensitivity.
                case HelperType.OutlookDesktopEmail:
                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info1,
                        InfoType = EnumHelperInfoType.Subject
                    });

                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info2,
                        InfoType = EnumHelperInfoType.Recipient
                    });

                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info4,
                        InfoType = EnumHelperInfoType.RecipientName
                    });

                    if (emailRecipientList != null)
                    {
                        AddRecipients(helperInformation, emailRecipientList);
                    }

                    if (sensitivity > 0)
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = sensitivity.ToString(),
                            InfoType = EnumHelperInfoType.Sensitivity
                        });
                    }
                    break;
                // Here sensitivity comes before recipients. Recipients are sent as two combined
                // entries from the untyped GetEmails and GetNames, rather than through
                // AddRecipients.
                case HelperType.OutlookDesktopInboxEmail:
                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info1,
                        InfoType = EnumHelperInfoType.Subject
                    });

                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info2,
                        InfoType = EnumHelperInfoType.Sender
                    });

                    helperInformation.Add(new HelperInfoModel
                    {
                        Info = info4,
                        InfoType = EnumHelperInfoType.SenderName
                    });

                    if (sensitivity > 0)
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = sensitivity.ToString(),
                            InfoType = EnumHelperInfoType.Sensitivity
                        });
                    }

                    if (emailRecipientList != null)
                    {
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = emailRecipientList.GetEmails(),
                            InfoType = EnumHelperInfoType.Recipient
                        });
                        helperInformation.Add(new HelperInfoModel
                        {
                            Info = emailRecipientList.GetNames(),
                            InfoType = EnumHelperInfoType.RecipientName
                        });
                    }
                    break;
                // These types get no entries. SendWorkingTime still builds the model before
                // GetPluginTypeByHelperType throws for them.
                case HelperType.OutlookDesktopTask:
                case HelperType.OutlookDesktopNote:
                case HelperType.OutlookDesktopCommunication:
                case HelperType.OutlookDesktopContact:
                    break;
                default:
                    break;
            }
            // The array may be empty but is never null.
            postModel.HelperInformation = helperInformation.ToArray();
            return postModel;
        }

        /// <summary>
        /// Adds exactly four entries, To emails, To names, Cc emails and Cc names, whatever each
        /// lookup returns.
        /// </summary>
        private static void AddRecipients(List<HelperInfoModel> helperInformation, EmailRecipientList emailRecipientList)
        {
            helperInformation.Add(new HelperInfoModel
            {
                Info = emailRecipientList.GetEmails(EnumEmailRecipientType.To),
                InfoType = EnumHelperInfoType.RecipientTo
            });

            helperInformation.Add(new HelperInfoModel
            {
                Info = emailRecipientList.GetNames(EnumEmailRecipientType.To),
                InfoType = EnumHelperInfoType.RecipientNameTo
            });
            helperInformation.Add(new HelperInfoModel
            {
                Info = emailRecipientList.GetEmails(EnumEmailRecipientType.Cc),
                InfoType = EnumHelperInfoType.RecipientCc
            });

            helperInformation.Add(new HelperInfoModel
            {
                Info = emailRecipientList.GetNames(EnumEmailRecipientType.Cc),
                InfoType = EnumHelperInfoType.RecipientNameCc
            });
        }

        private bool IsHelperSent(PostModel postModel)
        {
            // Agenda events use their own comparison strategy, and every other type uses the base
            // one. A new strategy is created on each call and checked against the whole history.
            ISendingHistoryStrategy strategy = postModel.HelperType == HelperType.OutlookDesktopAgendaEvent
                ? new OutlookDesktopAgendaEventSendingHistoryStrategy()
                : new BaseSendingHistoryStrategy();

            return strategy.IsSent(_sendingHistory, postModel);
        }

        /// <summary>
        /// Example: with 60 items held, a 61st enqueue raises the count to 61, then the oldest is
        /// removed, leaving 60.
        /// </summary>
        private void RememberInSendingHistory(PostModel postModel)
        {
            _sendingHistory.Enqueue(postModel);
            if (_sendingHistory.Count > SendingHistoryCapacity)
            {
                _sendingHistory.TryDequeue(out _);
            }
        }

        private static PluginType GetPluginTypeByHelperType(HelperType helperType)
        {
            // Word, Excel and PowerPoint map to their own plugin types, and the three Outlook
            // helper types all map to Outlook.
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

        private string GenerateExternalClientInfo()
        {
            // This is the version of the assembly that contains this code.
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // When HostVersionInfo is unset, nothing follows "O:" before the space.
            return $"O:{HostVersionInfo} ADDIN:{version}";
        }

        private void TryAddLogMessage(string message)
        {
            _logMessageAction?.Invoke(message);
        }

        private static WebApiClient CreateClient(UserSettings userSettings)
        {
            if (userSettings == null) throw new ArgumentNullException(nameof(userSettings));

            // A null or empty WindowsUser selects login and password credentials. Otherwise the
            // Windows user is used and Login and Password are ignored. Both clients get the same
            // proxy and timeout settings.
            if (string.IsNullOrEmpty(userSettings.WindowsUser))
            {
                return new WebApiClient(userSettings.ApiUrl,
                    userSettings.Login,
                    userSettings.Password,
                    userSettings.IsProxyNeeded,
                    userSettings.IsTimeoutEnabled,
                    userSettings.TimeoutValueInSeconds)
                {
                    WebApiControllerUrl = ControllerUrl
                };
            }
            return new WebApiClient(userSettings.ApiUrl,
                userSettings.WindowsUser,
                userSettings.IsProxyNeeded,
                userSettings.IsTimeoutEnabled,
                userSettings.TimeoutValueInSeconds)
            {
                WebApiControllerUrl = ControllerUrl
            };
        }
    }
}
