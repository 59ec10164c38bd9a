using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Helpers;
using BookingPluginForOffice2.Infrastructure;
using BookingPluginForOffice2.Models;
using OutlookStandIn;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class ModelTests
    {
        private static void AssertAbout(double expectedSeconds, TimeSpan actual)
            => Assert.InRange(actual.TotalSeconds, expectedSeconds - 1, expectedSeconds + 1);

        [Fact]
        public void DocumentTimeIsSplitIntoWorkAndIdleAtTheThreshold()
        {
            var document = new TimeTrackingModel { IdleAfterTime = TimeSpan.FromSeconds(30) };
            document.UpdateTimeTracking();
            Assert.Equal(TimeSpan.Zero, document.WorkingTime);

            document.LastModificationTime = DateTime.Now.AddSeconds(-45);
            document.UpdateTimeTracking();

            AssertAbout(30, document.WorkingTime);
            AssertAbout(15, document.IdleTime);
            Assert.Equal("Working", document.State);
            AssertAbout(30, document.TimeToGoIdle);

            document.LastModificationTime = DateTime.Now.AddSeconds(-40);
            Assert.Equal("Idle", document.State);
            Assert.Equal(TimeSpan.Zero, document.TimeToGoIdle);
            AssertAbout(25, document.RealIdleTime);
        }

        [Fact]
        public void EmailSessionsCloseAtIdleOrOnCloseSessionAndAddUp()
        {
            DateTime now = DateTime.Now;
            var email = new WorkingDocumentOutlookEmail { IdleAfterTime = TimeSpan.FromSeconds(30) };
            email.Update(activatedAt: now.AddSeconds(-100));
            email.LastModificationTime = now.AddSeconds(-60);

            email.OnPeriodicUpdateIdle();

            AssertAbout(70, email.RealWorkingTime);
            AssertAbout(30, email.RealIdleTime);
            Assert.Equal(TimeSpan.Zero, email.TimeToGoIdle);

            email.Update(activatedAt: now.AddSeconds(-10));
            email.OnPeriodicUpdateIdle();
            email.LastModificationTime = now;
            email.CloseSession();

            AssertAbout(80, email.RealWorkingTime);
            AssertAbout(20, email.RealIdleTime);
        }

        [Fact]
        public void RecipientListReadsAddressesAndNamesByType()
        {
            var list = new EmailRecipientList(new[]
            {
                OutlookObjects.Recipient("Ann O'Neil", 1, "ann@x.test"),
                OutlookObjects.Recipient("Bob", 2, "bob@x.test"),
                OutlookObjects.Recipient("Cy", 3, "cy@x.test"),
                OutlookObjects.Recipient("Sender", 0, "me@x.test")
            });

            Assert.Equal("ann@x.test, bob@x.test, cy@x.test, me@x.test", list.GetEmails());
            Assert.Equal("ann@x.test, me@x.test", list.GetEmails(EnumEmailRecipientType.To));
            Assert.Equal("Ann ONeil, Sender", list.GetNames(EnumEmailRecipientType.To));
            Assert.Equal("cy@x.test", list.GetEmails(EnumEmailRecipientType.Bcc));
        }

        [Fact]
        public void FailingRecipientEmptiesTheListAndListsAreEqualByAddresses()
        {
            var failing = new EmailRecipientList(new[]
            {
                OutlookObjects.Recipient("Ann", 1, "ann@x.test"),
                OutlookObjects.Recipient("No address", 1, new System.Collections.Generic.Dictionary<string, object>())
            });
            var ann = new EmailRecipientList(new[] { OutlookObjects.Recipient("Ann", 1, "ann@x.test") });
            var annAsCc = new EmailRecipientList(new[] { OutlookObjects.Recipient("A. N.", 2, "ann@x.test") });

            Assert.Equal("", failing.GetEmails());
            Assert.True(ann.Equals(annAsCc));
            Assert.False(ann.Equals(failing));
        }

        /// <summary>
        /// Its parameter is Outlook's MailItem, which only an Outlook interop assembly could name at
        /// compile time.
        /// </summary>
        private static string CreateForEmail(object mailItem)
            => (string)typeof(EntryIdGenerator).GetMethod(nameof(EntryIdGenerator.CreateForEmail)).Invoke(null, new[] { mailItem });

        [Fact]
        public void EmailIdIsMadeOfTheEscapedConversationAndEntryIds()
        {
            Assert.Equal("email_convid:conv%201%2F2_entryid:entry%2B3",
                CreateForEmail(OutlookObjects.MailItem(" conv 1/2 ", "entry+3")));
            Assert.StartsWith("temp_", CreateForEmail(OutlookObjects.MailItem(" ", null)));
        }

        [Fact]
        public void SyncPlanFollowsTheSettingsWithFastSyncLookingBackTwiceItsFrequency()
        {
            var plan = new OutlookSyncTaskSchedulerModel(new UserSettings
            {
                AppointmentsSyncFromDays = 3,
                AppointmentsSyncFrequencyMinutes = 15,
                EmailSyncFromHours = 12,
                EmailSyncFrequencyMinutes = 10,
                IsInboxSyncEnabled = true,
                InboxFastSyncFrequencyMinutes = 5
            });

            Assert.Equal(TimeSpan.FromDays(3), plan.AppointmentsSyncRange);
            Assert.Equal(TimeSpan.FromMinutes(15), plan.AppointmentsSyncFrequencyMinutes);
            Assert.Equal(TimeSpan.FromHours(12), plan.InboxSyncRange);
            Assert.Equal(TimeSpan.FromMinutes(10), plan.SentEmailSyncFrequencyMinutes);
            Assert.True(plan.IsSyncInbox);
            Assert.Equal(TimeSpan.FromMinutes(10), plan.InboxFastSyncFrequencyRange);
            Assert.Equal(TimeSpan.FromMinutes(4), plan.SentEmailFastSyncFrequencyRange);
            Assert.Equal(DateTime.MinValue, plan.InboxSyncLastExecutedTime);
        }

        [Fact]
        public void HashIsSaltedSha512WithTheSaltAppended()
        {
            byte[] hashed = Convert.FromBase64String(HashingHelper.ComputeHash("root:client-7", "windows"));

            using (var sha = SHA512.Create())
                Assert.Equal(sha.ComputeHash(Encoding.UTF8.GetBytes("root:client-7windows")), hashed.Take(64));
            Assert.Equal("windows", Encoding.UTF8.GetString(hashed, 64, hashed.Length - 64));
            Assert.Null(HashingHelper.ComputeHash(""));
        }

        [Fact]
        public void AesRoundTripsWithTheGivenKeyAndIv()
        {
            using (var aes = Aes.Create())
            {
                string key = Convert.ToBase64String(aes.Key), iv = Convert.ToBase64String(aes.IV);
                foreach (bool fipsCompliant in new[] { true, false })
                {
                    string encrypted = CryptographyHelper.EncryptString("Passw0rd ünï", key, iv, fipsCompliant);
                    Assert.NotEqual("Passw0rd ünï", encrypted);
                    Assert.Equal("Passw0rd ünï", CryptographyHelper.DecryptString(encrypted, key, iv, !fipsCompliant));
                }
                Assert.Null(CryptographyHelper.EncryptString("", key, iv));
            }
        }
    }
}
