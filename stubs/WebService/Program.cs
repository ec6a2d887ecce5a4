// Stand-in for the organisation's web service: the console host of Server.
// Usage: WebService.exe PORT DATAFILE
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace WebService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: WebService.exe PORT DATAFILE");
                return 2;
            }

            using (var server = new Server(port, args[1]))
            {
                try
                {
                    server.Start();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("cannot start: " + e.Message);
                    return 1;
                }
                Console.WriteLine("listening on http://127.0.0.1:{0}/ with data {1}", port, args[1]);
                if (InteractiveForeground())
                {
                    Console.WriteLine("press Enter to stop");
                    Console.ReadLine();
                }
                else
                {
                    // No console to read (stdin redirected, or started in the background): run
                    // until killed.
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            return 0;
        }

        static bool InteractiveForeground()
        {
            if (Console.IsInputRedirected) return false;
            if (Environment.OSVersion.Platform != PlatformID.Unix) return true;
            try
            {
                // A background job reading its terminal would be stopped (SIGTTIN).
                return tcgetpgrp(0) == getpgrp();
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DllImport("libc")]
        static extern int tcgetpgrp(int fd);

        [DllImport("libc")]
        static extern int getpgrp();
    }
}
