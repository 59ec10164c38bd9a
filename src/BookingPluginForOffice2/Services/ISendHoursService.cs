/*
 * Declares a disposable service that sends and deletes working-time records, reconciles deletions
 * over a date range, and reports the add-in's enabled state. It also drains pending sends within a
 * timeout.
 */
using System;
using System.Collections.Generic;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;

namespace BookingPluginForOffice2.Services
{
    public interface ISendHoursService : IDisposable
    {
        string HostVersionInfo { get; set; }

        /// <summary>
        /// Results come back through the success or failure callback rather than a return value;
        /// the last four parameters are optional.
        /// </summary>
        void SendWorkingTime(HelperType helperType, DateTime date, decimal amount, string info1, string info2, string info3, string info4, string externalId,
         Guid? sessionId, RecurrPattern recurrencePattern, int? recurrenceState, Action<double> onSuccessAction, Action<string> onFailureAction, EmailRecipientList emailRecipientList = null,
            int sensitivity = 0, bool isOnlineMeeting = false, int responseStatus = 0);

        void DeleteWorkingTime(HelperType helperType, string externalId, Action<double> onSuccessAction, Action<string> onFailureAction);

        void SendDeleteSync(DateTime deleteFrom, DateTime deleteTo, List<string> idsToKeep);

        System.Threading.Tasks.Task<bool> UpdateAddinStatusAsync(bool isEnabled, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Queued counterpart of UpdateAddinStatusAsync: it returns nothing and takes no
        /// cancellation token.
        /// </summary>
        void EnqueueAddinStatusUpdate(bool isEnabled);

        void DrainPendingSends(TimeSpan timeout);
    }
}
