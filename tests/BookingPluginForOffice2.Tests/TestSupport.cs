using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BookingPluginForOffice2.Constants;
using BookingPluginForOffice2.Forms;
using Microsoft.Win32;

namespace BookingPluginForOffice2.Tests
{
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
    }

    /// <summary>
    /// Drives the settings dialog as a user would: a Windows Forms timer finds the open SettingsForm
    /// and takes the steps on it, one a tick, each again until it reports done.
    /// </summary>
    internal static class Dialog
    {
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
