using System;
using System.Globalization;
using System.IO;
using System.Threading;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Services;

namespace SendHours
{
    /// <summary>
    /// Does with the library what a Word add-in does: reads the settings, asking for them in the
    /// settings dialog on the first run, switches the add-in on and sends one Word booking for each
    /// file and hours given.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0 || args.Length % 2 != 0)
                return Usage();
            var hours = new decimal[args.Length / 2];
            for (int i = 0; i < hours.Length; i++)
            {
                if (!decimal.TryParse(args[2 * i + 1], NumberStyles.Number, CultureInfo.InvariantCulture, out hours[i]))
                    return Usage();
            }

            var settingsService = new UserSettingsService(PluginType.Word, Console.WriteLine, new CredentialsValidator(Console.WriteLine));
            if (string.IsNullOrEmpty(settingsService.GetCurrentUserSettings().Login))
            {
                // Bound at run time: the call names Outlook's Categories, which only an Outlook
                // interop assembly could supply at compile time.
                if (((dynamic)settingsService).ConfigureUserSettings(null, null, null) == null)
                {
                    Console.WriteLine("The settings dialog was cancelled.");
                    return 1;
                }
            }
            settingsService.SaveIsAddInEnabled(true);

            int pending = hours.Length, failed = 0;
            using (var sendHours = new SendHoursService(settingsService, Console.WriteLine) { HostVersionInfo = "SendHours example" })
            {
                for (int i = 0; i < hours.Length; i++)
                {
                    string path = Path.GetFullPath(args[2 * i]);
                    sendHours.SendWorkingTime(HelperType.Word, DateTime.Now, hours[i], Path.GetFileName(path), null, path, null,
                        path, null, null, null,
                        seconds => { Console.WriteLine("sent: " + path); Interlocked.Decrement(ref pending); },
                        reason => { Console.WriteLine("failed: " + path + ": " + reason); Interlocked.Increment(ref failed); Interlocked.Decrement(ref pending); });
                }

                for (int waited = 0; Volatile.Read(ref pending) > 0 && waited < 600; waited++)
                    Thread.Sleep(100);
                sendHours.DrainPendingSends(TimeSpan.FromSeconds(1));
            }

            return pending == 0 && failed == 0 ? 0 : 1;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: SendHours.exe <file> <hours> [<file> <hours> ...]   (hours like 1.5)");
            return 2;
        }
    }
}
