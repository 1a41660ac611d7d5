// Stand-in for the app's content web API: the real API named in the app's configuration cannot be had here.
// Command line: ContentApi http://127.0.0.1:PORT/ [data folder]; runs until standard input closes or Ctrl+C.

using System;
using System.Threading;

namespace ContentApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ContentApi http://127.0.0.1:PORT/ [data folder]");
                return 2;
            }

            using (var server = new ContentApiServer(args[0], args.Length > 1 ? args[1] : null))
            {
                server.Log = Console.Out;
                server.Start();
                Console.WriteLine("ContentApi listening on " + server.Prefix + " (data: " + server.DataFolder + ")");

                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    done.Set();
                };
                var stdinWatcher = new Thread(() =>
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }

                    done.Set();
                });
                stdinWatcher.IsBackground = true;
                stdinWatcher.Start();

                done.Wait();
                server.Stop();
            }

            return 0;
        }
    }
}
