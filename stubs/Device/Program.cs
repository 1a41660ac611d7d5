// Stand-in for the phone the app runs on, from the command line: starts the app, then reads commands from standard
// input, one a line, and prints the screen after each; it stops at "quit" or at the end of the input.
// Command line: Device [--api http://127.0.0.1:5080/] [--data DIR] [--screen phone|tablet] [--locale ja-JP]
using System;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var api = "http://127.0.0.1:5080/";
            var data = "device-data";
            var screen = "phone";
            string locale = null;
            for (var index = 0; index < args.Length; index++)
            {
                var value = index + 1 < args.Length ? args[index + 1] : null;
                switch (args[index])
                {
                    case "--api" when value != null:
                        api = value;
                        break;
                    case "--data" when value != null:
                        data = value;
                        break;
                    case "--screen" when value == "phone" || value == "tablet":
                        screen = value;
                        break;
                    case "--locale" when value != null:
                        locale = value;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Device [--api http://127.0.0.1:5080/] [--data DIR] [--screen phone|tablet] [--locale ja-JP]");
                        return 2;
                }

                index++;
            }

            using (var device = new AzureDevice(api, data, screen, locale))
            {
                Console.Write(device.Start());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }

                    Console.WriteLine("> " + line.Trim());
                    Console.Write(device.Execute(line));
                }
            }

            return 0;
        }
    }
}
