using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BookingApi;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Services;
using OutlookStandIn;
using Xunit;
using static BookingPluginForOffice2.Models.EnumHelperInfoType;

namespace BookingPluginForOffice2.Tests
{
    public class SendingTests
    {
        private readonly List<string> _outcomes = new List<string>();
        private readonly List<string> _logged = new List<string>();
        private UserSettingsService _settings;

        private SendHoursService Start(string login, string password)
        {
            _settings = Settings.Configure(login, password);
            return new SendHoursService(_settings, _logged.Add) { HostVersionInfo = "16.0" };
        }

        private void Record(string outcome)
        {
            lock (_outcomes) _outcomes.Add(outcome);
        }

        private int Count(string outcome)
        {
            lock (_outcomes) return _outcomes.Count(o => o == outcome);
        }

        private void AssertOutcome(string outcome) => Assert.True(Wait.Until(() => Count(outcome) > 0), "no " + outcome);

        private void Send(ISendHoursService service, HelperType type, string externalId, DateTime date,
            RecurrPattern recurrence = null, EmailRecipientList recipients = null, string info3 = "info3")
            => service.SendWorkingTime(type, date, 1.5m, "info1", "info2", info3, "info4", externalId, null, recurrence, null,
                seconds => Record("sent " + externalId), reason => Record("failed " + externalId + ": " + reason),
                recipients, 2, true, 3);

        private static string NewId() => Guid.NewGuid().ToString();

        private static Booking Booking(string externalId) => Service.Server.Bookings.Single(b => b.ExternalId == externalId);

        private static EnumHelperInfoType[] InfoTypes(Booking booking)
            => booking.Body["HelperInformation"].Select(h => (EnumHelperInfoType)(int)h["InfoType"]).ToArray();

        private static string Info(Booking booking, EnumHelperInfoType type)
            => (string)booking.Body["HelperInformation"].First(h => (int)h["InfoType"] == (int)type)["Info"];

        [Fact]
        public void WordBookingIsPostedWithItsFileAndClientInfo()
        {
            string id = NewId();
            using (SendHoursService service = Start("alice", "secret"))
            {
                service.SendWorkingTime(HelperType.Word, DateTime.Now, 0.25m, "Report.docx", "unused", "/home/alice/Report.docx", "",
                    id, null, null, null, seconds => Record("sent " + id), reason => Record("failed " + id));
                AssertOutcome("sent " + id);
            }

            Booking booking = Booking(id);
            Assert.Equal("alice", booking.Owner);
            Assert.Equal("O:16.0 ADDIN:" + typeof(SendHoursService).Assembly.GetName().Version, (string)booking.Body["ExternalClientInfo"]);
            Assert.Equal(new[] { FileName, FilePath }, InfoTypes(booking));
            Assert.Equal("/home/alice/Report.docx", Info(booking, FilePath));
            Assert.Equal(0.25m, (decimal)booking.Body["Amount"]);
        }

        [Fact]
        public void HelperInformationFollowsTheOutlookHelperType()
        {
            var recipients = new EmailRecipientList(new[]
            {
                OutlookObjects.Recipient("Ann", 1, "ann@x.test"),
                OutlookObjects.Recipient("Bob", 2, "bob@x.test")
            });
            string agenda = NewId(), sent = NewId(), inbox = NewId();
            using (SendHoursService service = Start("alice", "secret"))
            {
                Send(service, HelperType.OutlookDesktopAgendaEvent, agenda, DateTime.Now, recipients: recipients, info3: " ");
                Send(service, HelperType.OutlookDesktopEmail, sent, DateTime.Now, recipients: recipients);
                Send(service, HelperType.OutlookDesktopInboxEmail, inbox, DateTime.Now, recipients: recipients);
                AssertOutcome("sent " + inbox);
            }

            Assert.Equal(new[] { Name, Attendee, Description, Sensitivity, RecipientTo, RecipientNameTo, RecipientCc, RecipientNameCc, IsOnlineMeeting, ResponseStatus },
                InfoTypes(Booking(agenda)));
            Assert.Equal(new[] { Subject, Recipient, RecipientName, RecipientTo, RecipientNameTo, RecipientCc, RecipientNameCc, Sensitivity },
                InfoTypes(Booking(sent)));
            Assert.Equal(new[] { Subject, Sender, SenderName, Sensitivity, Recipient, RecipientName }, InfoTypes(Booking(inbox)));
            Assert.Equal("bob@x.test", Info(Booking(sent), RecipientCc));
            Assert.Equal("ann@x.test, bob@x.test", Info(Booking(inbox), Recipient));
        }

        [Fact]
        public void RepeatIsNotSentAndAgendaEventsCompareOnlyWithTheLastAgendaEntry()
        {
            string word = NewId(), first = NewId(), second = NewId(), last = NewId();
            DateTime date = DateTime.Now;
            using (SendHoursService service = Start("alice", "secret"))
            {
                Send(service, HelperType.Word, word, date);
                Send(service, HelperType.Word, word, date);
                Send(service, HelperType.OutlookDesktopAgendaEvent, first, date);
                Send(service, HelperType.OutlookDesktopAgendaEvent, second, date);
                Send(service, HelperType.OutlookDesktopAgendaEvent, first, date);
                Send(service, HelperType.OutlookDesktopAgendaEvent, first, date);
                Send(service, HelperType.Word, last, date);
                AssertOutcome("sent " + last);
            }

            Assert.Equal(1, Count("sent " + word));
            Assert.Equal(2, Count("sent " + first));
        }

        [Fact]
        public void ItemOlderThanAMonthIsDroppedUnlessItRecurs()
        {
            string old = NewId(), recurring = NewId();
            using (SendHoursService service = Start("alice", "secret"))
            {
                Send(service, HelperType.Word, old, DateTime.Now.AddMonths(-2));
                Send(service, HelperType.OutlookDesktopAgendaEvent, recurring, DateTime.Now.AddMonths(-2), new RecurrPattern());
                AssertOutcome("sent " + recurring);
            }

            Assert.Equal(0, Count("sent " + old));
        }

        [Fact]
        public void DisabledAddInOrUnsupportedHelperTypeSendsNothing()
        {
            string whileDisabled = NewId(), task = NewId(), last = NewId();
            using (SendHoursService service = Start("alice", "secret"))
            {
                _settings.SaveIsAddInEnabled(false);
                Send(service, HelperType.Word, whileDisabled, DateTime.Now);
                _settings.SaveIsAddInEnabled(true);
                Send(service, HelperType.OutlookDesktopTask, task, DateTime.Now);
                Send(service, HelperType.Word, last, DateTime.Now);
                AssertOutcome("sent " + last);
            }

            Assert.Equal(0, Count("sent " + whileDisabled));
            Assert.Equal(0, Count("sent " + task));
            Assert.Contains("SendWorkingTime error: Not valid helper type", _logged);
        }

        [Fact]
        public void BookingOwnedByAnotherAccountCallsTheFailureCallbackWithTheOwner()
        {
            string id = NewId();
            DateTime date = DateTime.Now;
            using (SendHoursService bobs = Start("bob", "pw"))
            {
                Send(bobs, HelperType.Excel, id, date);
                AssertOutcome("sent " + id);
            }

            using (SendHoursService alices = Start("alice", "secret"))
            {
                Send(alices, HelperType.Excel, id, date);
                AssertOutcome("failed " + id + ": Forbidden. The item was posted by bob");
            }
        }

        [Fact]
        public void RefusedCredentialsReachTheFailureCallbackAndTheStatusAnswer()
        {
            string id = NewId();
            using (SendHoursService service = Start("dave", "pw"))
            {
                Service.Server.AddAccount("dave", "changed");
                Send(service, HelperType.PowerPoint, id, DateTime.Now);
                AssertOutcome("failed " + id + ": Unauthorized");
                Assert.False(service.UpdateAddinStatusAsync(true, CancellationToken.None).Result);
            }
        }

        [Fact]
        public void DeleteWorkingTimeRemovesTheBooking()
        {
            string id = NewId();
            using (SendHoursService service = Start("alice", "secret"))
            {
                Send(service, HelperType.Word, id, DateTime.Now);
                AssertOutcome("sent " + id);

                service.DeleteWorkingTime(HelperType.Word, id, seconds => Record("deleted " + id), reason => Record("failed " + reason));
                AssertOutcome("deleted " + id);
                service.DeleteWorkingTime(HelperType.Word, id, seconds => Record("deleted again"), reason => Record("failed " + reason));
                AssertOutcome("failed Not Found");
            }

            Assert.DoesNotContain(Service.Server.Bookings, b => b.ExternalId == id);
        }

        [Fact]
        public void DeleteSyncRemovesTheCallersBookingsInTheRangeButTheKeptIds()
        {
            string kept = NewId(), removed = NewId(), outside = NewId();
            DateTime date = DateTime.Today.AddHours(10);
            using (SendHoursService service = Start("alice", "secret"))
            {
                Send(service, HelperType.Word, kept, date);
                Send(service, HelperType.Word, removed, date);
                Send(service, HelperType.Word, outside, date.AddDays(-3));
                AssertOutcome("sent " + outside);

                service.SendDeleteSync(date.AddHours(-1), date.AddHours(1), new List<string> { kept });
                Assert.True(Wait.Until(() => Service.Server.Bookings.All(b => b.ExternalId != removed)));
            }

            Assert.Single(Service.Server.Bookings, b => b.ExternalId == kept);
            Assert.Single(Service.Server.Bookings, b => b.ExternalId == outside);
        }

        [Fact]
        public void AddinStatusIsReportedAwaitedOrQueued()
        {
            using (SendHoursService service = Start("alice", "secret"))
            {
                Assert.True(service.UpdateAddinStatusAsync(true, CancellationToken.None).Result);
                Assert.True(Service.Server.Statuses.Last().IsActive);

                service.EnqueueAddinStatusUpdate(false);
                Assert.True(Wait.Until(() => !Service.Server.Statuses.Last().IsActive));
            }

            Assert.Equal("msoffice", Service.Server.Statuses.Last().Client);
            Assert.Equal("alice", Service.Server.Statuses.Last().Owner);
        }

        [Fact]
        public void OutboxQueuesATransientFailureAgainAndSendsItLater()
        {
            string id = NewId();
            using (SendHoursService service = Start("alice", "secret"))
            {
                Logs.Clear();
                // Four busy answers outlast the client's own three retries.
                Service.Server.AnswerBusy(4, 1);
                Send(service, HelperType.Word, id, DateTime.Now);
                Assert.True(Wait.Until(() => Count("sent " + id) > 0, 30));
            }

            Assert.Contains(Logs.Events, e => e.LoggerName == typeof(SendHoursService).FullName &&
                                              e.RenderedMessage.StartsWith("Outbox: Re-enqueueing transient failed item"));
            Assert.Equal(0, _outcomes.Count(o => o.StartsWith("failed")));
        }

        [Fact]
        public void DrainWaitsUpToItsTimeoutAndDisposeThenStopsTheWorker()
        {
            string id = NewId();
            SendHoursService service = Start("alice", "secret");
            var watch = Stopwatch.StartNew();

            service.DrainPendingSends(TimeSpan.FromMilliseconds(500));

            Assert.InRange(watch.ElapsedMilliseconds, 450, 3000);
            service.Dispose();
            Send(service, HelperType.Word, id, DateTime.Now);
            Assert.False(Wait.Until(() => Count("sent " + id) > 0, 1));
        }
    }
}
