using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BookingApi;
using BookingPluginForOffice2.Constants;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Forms;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Services;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Microsoft.Win32;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    /// <summary>
    /// The booking service stand-in, started once on a free port of 127.0.0.1 with the accounts
    /// alice:secret, bob:pw and dave:pw.
    /// </summary>
    internal static class Service
    {
        private static readonly List<string> RequestLines = new List<string>();

        public static readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

        public static readonly BookingApiServer Server = Start();

        /// <summary>
        /// The lines the stand-in printed, one a request.
        /// </summary>
        public static List<string> Requests
        {
            get { lock (RequestLines) return RequestLines.ToList(); }
        }

        private static BookingApiServer Start()
        {
            var server = new BookingApiServer(line => { lock (RequestLines) RequestLines.Add(line); });
            server.AddAccount("alice", "secret");
            server.AddAccount("bob", "pw");
            server.AddAccount("dave", "pw");
            server.Start(Url);
            return server;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    internal static class Registries
    {
        /// <summary>
        /// Starts a settings test from no settings at all.
        /// </summary>
        public static void DeleteSettings()
            => Registry.CurrentUser.DeleteSubKeyTree(RegKeyConstants.RegKeyApplicationRoot, false);

        public static object Read(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyConstants.RegKeyApplicationRoot))
                return key?.GetValue(name);
        }

        public static void Write(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKeyConstants.RegKeyApplicationRoot))
                key.SetValue(name, value);
        }

        public static void Delete(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyConstants.RegKeyApplicationRoot, true))
                key.DeleteValue(name, false);
        }
    }

    internal static class Settings
    {
        /// <summary>
        /// Saves the stand-in's URL and an account through the dialog, as a user does, and switches
        /// the add-in on.
        /// </summary>
        public static UserSettingsService Configure(string login, string password)
        {
            Registries.DeleteSettings();
            var service = new UserSettingsService(PluginType.Word, null, new CredentialsValidator(null));
            UserSettings saved = Dialog.Drive(() => Dialog.Configure(service),
                Dialog.Fill(form =>
                {
                    form.UserLogin = login;
                    form.UserPassword = password;
                    form.ApiUrl = Service.Url;
                    form.IsProxyNeeded = false;
                }),
                Dialog.ClickOk);
            Assert.NotNull(saved);
            service.SaveIsAddInEnabled(true);
            return service;
        }
    }

    /// <summary>
    /// Drives the settings dialog as a user would: a Windows Forms timer finds the open SettingsForm
    /// and takes the steps on it, one a tick, each again until it reports done.
    /// </summary>
    internal static class Dialog
    {
        /// <summary>
        /// ConfigureUserSettings names Outlook's Categories, a type that only an Outlook interop
        /// assembly could supply at compile time: the call is bound at run time, as a host without
        /// one must.
        /// </summary>
        public static UserSettings Configure(IUserSettingsService service, object categories = null, Action afterSave = null)
            => ((dynamic)service).ConfigureUserSettings(null, (dynamic)categories, afterSave);

        public static T Drive<T>(Func<T> open, params Func<SettingsForm, bool>[] steps)
        {
            int step = 0;
            DateTime started = DateTime.Now;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    SettingsForm form = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
                    if (form == null)
                        return;
                    if (DateTime.Now - started > TimeSpan.FromSeconds(30))
                        form.DialogResult = DialogResult.Cancel;
                    else if (step < steps.Length && steps[step](form))
                        step++;
                };
                timer.Start();
                return open();
            }
        }

        public static Func<SettingsForm, bool> Fill(Action<SettingsForm> fill)
            => form => { fill(form); return true; };

        public static readonly Func<SettingsForm, bool> ClickOk
            = form => { form.AcceptButton.PerformClick(); return true; };

        public static readonly Func<SettingsForm, bool> ClickCancel
            = form => { form.CancelButton.PerformClick(); return true; };

        /// <summary>
        /// Waits until the credentials check has ended with a reason on the form.
        /// </summary>
        public static Func<SettingsForm, bool> ReadReason(Action<string> read)
            => form =>
            {
                Control ok = (Control)form.AcceptButton;
                string reason = form.Controls.Find("errorLabel", true).Single().Text;
                if (!ok.Enabled || string.IsNullOrEmpty(reason))
                    return false;
                read(reason);
                return true;
            };
    }

    /// <summary>
    /// Keeps what log4net writes, for the tests to read.
    /// </summary>
    internal static class Logs
    {
        private static readonly MemoryAppender Appender = Configure();

        public static LoggingEvent[] Events => Appender.GetEvents();

        public static void Clear() => Appender.Clear();

        private static MemoryAppender Configure()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Logs).Assembly), appender);
            return appender;
        }
    }

    internal static class Wait
    {
        /// <summary>
        /// Polls until the condition holds or the time is up; returns whether it held.
        /// </summary>
        public static bool Until(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
