using System;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Services;
using Microsoft.Win32;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class DialogTests
    {
        public DialogTests()
        {
            Registries.DeleteSettings();
        }

        // ConfigureUserSettings names Outlook's Categories, a type only an Outlook interop assembly
        // could supply at compile time: the call is bound at run time, as a host without it must.
        private static UserSettings Configure(IUserSettingsService service, object categories = null, Action afterSave = null)
            => ((dynamic)service).ConfigureUserSettings(null, (dynamic)categories, afterSave);

        [Fact]
        public void CancelReturnsNullAndWritesNothing()
        {
            var service = new UserSettingsService(PluginType.Word, null, new CredentialsValidator(null));
            bool saved = false;

            UserSettings result = Dialog.Drive(() => Configure(service, afterSave: () => saved = true),
                Dialog.Fill(form => form.UserLogin = "alice"),
                Dialog.ClickCancel);

            Assert.Null(result);
            Assert.False(saved);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegKeyConstants.RegKeyApplicationRoot))
                Assert.Empty(key.GetValueNames());
        }

        [Fact]
        public void BlankCredentialsKeepTheDialogOpenWithTheReason()
        {
            string logged = null;
            var service = new UserSettingsService(PluginType.Word, message => logged = message, new CredentialsValidator(null));
            string reason = null;
            bool openAfterOk = false;

            UserSettings result = Dialog.Drive(() => Configure(service),
                Dialog.Fill(form => { form.UserLogin = " "; form.UserPassword = ""; form.ApiUrl = "http://127.0.0.1:1/"; }),
                Dialog.ClickOk,
                Dialog.ReadReason(text => reason = text),
                form => openAfterOk = form.Visible,
                Dialog.ClickCancel);

            Assert.Null(result);
            Assert.True(openAfterOk);
            Assert.Equal("Enter the service URL, login and password.", reason);
            Assert.Contains(reason, logged);
        }
    }
}
