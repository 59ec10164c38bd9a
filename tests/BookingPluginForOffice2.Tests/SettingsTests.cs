using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using BookingPluginForOffice2.Constants;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Helpers;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Services;
using Microsoft.Win32;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            Registries.DeleteSettings();
        }

        [Fact]
        public void MissingKeyIsCreatedWithDefaultsAndMissingValuesAreWrittenBack()
        {
            var service = new UserSettingsService(PluginType.Word, null, null);

            UserSettings first = service.GetCurrentUserSettings();

            Assert.NotNull(first);
            Assert.Equal(new UserSettings().ApiUrl, first.ApiUrl);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyConstants.RegKeyApplicationRoot))
                Assert.NotNull(key);
            Assert.Null(Registries.Read(RegKeyConstants.ApiURL));

            service.SaveIsAddInEnabled(false);
            UserSettings second = service.GetCurrentUserSettings();

            Assert.Equal(30, second.TimeoutValueInSeconds);
            Assert.Equal(new UserSettings().ApiUrl, Registries.Read(RegKeyConstants.ApiURL));
            Assert.Equal(30, Convert.ToInt32(Registries.Read(RegKeyConstants.TimeoutValueInSeconds)));
            Assert.Equal("True", Registries.Read(RegKeyConstants.IsTimeoutEnabled));
        }

        [Fact]
        public void SaveIsAddInEnabledIsReadBack()
        {
            var service = new UserSettingsService(PluginType.Excel, null, null);

            service.SaveIsAddInEnabled(true);
            Assert.True(service.GetCurrentUserSettings().IsAddInEnabled);

            service.SaveIsAddInEnabled(false);
            Assert.False(service.GetCurrentUserSettings().IsAddInEnabled);
        }

        [Fact]
        public void ClientIdGivesTheWindowsUserHashWhichTheClientSignsInWith()
        {
            Settings.Configure("alice", "secret");
            Registries.Write(RegKeyConstants.ClientId, "client-7");
            string hash = HashingHelper.ComputeHash(WindowsIdentity.GetCurrent().Name.ToLower() + ":client-7", "windows");
            Service.Server.AddHashAccount(hash);
            var settingsService = new UserSettingsService(PluginType.Word, null, null);

            Assert.Equal(hash, settingsService.GetCurrentUserSettings().WindowsUser);
            using (var sendHours = new SendHoursService(settingsService, null))
                Assert.True(sendHours.UpdateAddinStatusAsync(true, CancellationToken.None).Result);
            Assert.Equal(hash, Service.Server.Statuses.Last().Owner);
        }

        /// <summary>
        /// The probe runs once a process: this is the only test that reads settings without the
        /// IsAddInEnabled value. Here the dialog's read starts it, and the user clicks OK after it
        /// has stored True.
        /// </summary>
        [Fact]
        public void MissingIsAddInEnabledStartsTheProbeWhichStoresTrueWhenTheServiceAccepts()
        {
            Settings.Configure("bob", "pw");
            Registries.Delete(RegKeyConstants.IsAddInEnabled);
            var service = new UserSettingsService(PluginType.Word, null, new CredentialsValidator(null));

            UserSettings saved = Dialog.Drive(() => Dialog.Configure(service),
                form => "True".Equals(Registries.Read(RegKeyConstants.IsAddInEnabled)),
                Dialog.ClickOk);

            Assert.False(saved.IsAddInEnabled);
            Assert.True(service.GetCurrentUserSettings().IsAddInEnabled);
            Assert.Contains(Service.Server.Statuses, s => s.Owner == "bob" && s.Client == "msoffice" && s.IsActive);
        }
    }
}
