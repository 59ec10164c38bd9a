using System.Collections.Generic;
using System.Linq;
using BookingPluginForOffice2.Constants;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Services;
using Microsoft.Win32;
using OutlookStandIn;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class DialogTests
    {
        public DialogTests()
        {
            Registries.DeleteSettings();
        }

        [Fact]
        public void OkWithValidCredentialsSavesEncryptedAndRunsTheAfterSaveAction()
        {
            var service = new UserSettingsService(PluginType.Word, null, new CredentialsValidator(null));
            bool afterSave = false;

            UserSettings result = Dialog.Drive(() => Dialog.Configure(service, afterSave: () => afterSave = true),
                Dialog.Fill(form =>
                {
                    form.UserLogin = "alice";
                    form.UserPassword = "secret";
                    form.ApiUrl = Service.Url;
                    form.IsTimeoutEnabled = true;
                    form.TimeoutValue = 12;
                }),
                Dialog.ClickOk);

            Assert.True(afterSave);
            Assert.Equal("alice", result.Login);
            Assert.NotEqual("secret", Registries.Read(RegKeyConstants.Password));
            UserSettings read = new UserSettingsService(PluginType.Word, null, null).GetCurrentUserSettings();
            Assert.Equal(new[] { "alice", "secret", Service.Url }, new[] { read.Login, read.Password, read.ApiUrl });
            Assert.Equal(12, read.TimeoutValueInSeconds);
        }

        [Fact]
        public void CancelReturnsNullAndWritesNothing()
        {
            var service = new UserSettingsService(PluginType.Word, null, new CredentialsValidator(null));
            bool afterSave = false;

            UserSettings result = Dialog.Drive(() => Dialog.Configure(service, afterSave: () => afterSave = true),
                Dialog.Fill(form => form.UserLogin = "alice"),
                Dialog.ClickCancel);

            Assert.Null(result);
            Assert.False(afterSave);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyConstants.RegKeyApplicationRoot))
                Assert.Empty(key.GetValueNames());
        }

        [Fact]
        public void BlankOrInvalidCredentialsKeepTheDialogOpenWithTheReason()
        {
            var logged = new List<string>();
            var service = new UserSettingsService(PluginType.Word, logged.Add, new CredentialsValidator(null));
            var reasons = new List<string>();
            bool openAfterOk = false;

            UserSettings result = Dialog.Drive(() => Dialog.Configure(service),
                Dialog.Fill(form => { form.UserLogin = " "; form.UserPassword = ""; form.ApiUrl = Service.Url; }),
                Dialog.ClickOk,
                Dialog.ReadReason(reasons.Add),
                Dialog.Fill(form => { form.UserLogin = "alice"; form.UserPassword = "wrong"; }),
                Dialog.ClickOk,
                Dialog.ReadReason(reasons.Add),
                form => openAfterOk = form.Visible,
                Dialog.ClickCancel);

            Assert.Null(result);
            Assert.True(openAfterOk);
            Assert.Equal(new[] { "Enter the service URL, login and password.", "The service did not accept the credentials." }, reasons);
            Assert.Contains("Settings not saved: " + reasons[1], logged);
            Assert.Null(Registries.Read(RegKeyConstants.Login));
        }

        [Fact]
        public void OutlookDialogListsCategoriesSavesTheCheckedNamesAndKeepsMixedSyncFlags()
        {
            var service = new UserSettingsService(PluginType.Outlook, null, new CredentialsValidator(null));
            object categories = OutlookObjects.Categories(("{1}", "Red"), ("{2}", "Blue"), ("{3}", "Green"));
            List<string> listed = null;
            bool? shownAllSync = false;

            Dialog.Drive(() => Dialog.Configure(service, categories),
                Dialog.Fill(form =>
                {
                    listed = form.CalendarCategories.Select(c => c.Name).ToList();
                    // Defaults: sent e-mail and appointment sync on, inbox sync off.
                    shownAllSync = form.IsAllSyncEnabledCheckBox;
                    form.UserLogin = "alice";
                    form.UserPassword = "secret";
                    form.ApiUrl = Service.Url;
                    form.SelectedCalendarCategories = new List<string> { "Blue", "Green" };
                    form.IsAllStartupSyncEnabledCheckBox = true;
                }),
                Dialog.ClickOk);

            Assert.Equal(new[] { "Red", "Blue", "Green" }, listed);
            Assert.Null(shownAllSync);
            UserSettings read = service.GetCurrentUserSettings();
            Assert.Equal(new[] { "Blue", "Green" }, read.SelectedCalendarCategories);
            Assert.Equal(new[] { true, false, true },
                new[] { read.IsSentEmailSyncEnabled, read.IsInboxSyncEnabled, read.IsAppointmentSyncEnabled });
            Assert.Equal(new[] { true, true, true },
                new[] { read.IsSentEmailStartupSyncEnabled, read.IsInboxStartupSyncEnabled, read.IsAppointmentStartupSyncEnabled });
        }
    }
}
