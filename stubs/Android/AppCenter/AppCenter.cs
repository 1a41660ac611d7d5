// Stand-in for the Microsoft.AppCenter packages (AppCenter, Analytics, Crashes): nothing is sent; the start
// (app secret and services), the events tracked and the errors tracked are recorded. Once started, Crashes keeps a
// report of an unhandled exception on the main thread in the app's data folder; the next start that starts Crashes
// finds it, asks the app for its attachments, records them as sent and removes the report.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
        None = 99
    }

    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        public static string AppSecret { get; private set; }

        /// <summary>The services started (Analytics, Crashes).</summary>
        public static IReadOnlyList<Type> Services { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
            Configured = true;
            if (Array.IndexOf(services, typeof(Crashes.Crashes)) >= 0)
            {
                Crashes.Crashes.Start();
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>The events tracked, oldest first: name and properties.</summary>
        public static ConcurrentQueue<(string Name, IDictionary<string, string> Properties)> Events { get; } =
            new ConcurrentQueue<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => Events.Enqueue((name, properties));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public Exception Exception { get; set; }
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }

        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        private static bool hasCrashedInLastSession;

        /// <summary>The errors tracked, oldest first.</summary>
        public static ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        /// <summary>The attachments sent with the last session's crash report, oldest first.</summary>
        public static ConcurrentQueue<ErrorAttachmentLog> SentAttachments { get; } = new ConcurrentQueue<ErrorAttachmentLog>();

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        private static string ReportPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "appcenter-crash.txt");

        /// <summary>True when the start found the report of a crash in the last session.</summary>
        public static Task<bool> HasCrashedInLastSessionAsync() => Task.FromResult(hasCrashedInLastSession);

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Errors.Enqueue(exception);
        }

        internal static void Start()
        {
            hasCrashedInLastSession = File.Exists(ReportPath);
            if (hasCrashedInLastSession)
            {
                foreach (var attachment in GetErrorAttachments?.Invoke(new ErrorReport()) ?? new ErrorAttachmentLog[0])
                {
                    SentAttachments.Enqueue(attachment);
                }

                File.Delete(ReportPath);
            }

            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) => File.WriteAllText(ReportPath, args.Exception.ToString());
        }
    }
}
