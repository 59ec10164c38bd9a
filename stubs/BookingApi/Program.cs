// Stand-in for the booking service, which is not on these machines: see BookingApiServer.
using System;
using System.Linq;
using System.Threading;

namespace BookingApi
{
    /// <summary>
    /// mono BookingApi.exe [--prefix=http://127.0.0.1:5080/] [login:password ...] [--hash=HASH ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = "http://127.0.0.1:5080/";
            var server = new BookingApiServer(Console.WriteLine);

            foreach (string arg in args)
            {
                if (arg.StartsWith("--prefix="))
                    prefix = arg.Substring("--prefix=".Length);
                else if (arg.StartsWith("--hash="))
                    server.AddHashAccount(arg.Substring("--hash=".Length));
                else if (arg.Contains(':') && !arg.StartsWith("-"))
                    server.AddAccount(arg.Substring(0, arg.IndexOf(':')), arg.Substring(arg.IndexOf(':') + 1));
                else
                {
                    Console.Error.WriteLine("usage: BookingApi.exe [--prefix=http://127.0.0.1:5080/] [login:password ...] [--hash=HASH ...]");
                    return 2;
                }
            }

            server.Start(prefix);
            Console.WriteLine("Booking service stand-in listening on " + prefix + " (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
