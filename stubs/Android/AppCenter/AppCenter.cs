// Stand-in for the Microsoft.AppCenter packages (AppCenter, Analytics, Crashes): nothing is sent; the start
// (app secret and services), the events tracked and the errors tracked are recorded.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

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
        /// <summary>The errors tracked, oldest first.</summary>
        public static ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>False: no crash report is kept between runs.</summary>
        public static Task<bool> HasCrashedInLastSessionAsync() => Task.FromResult(false);

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Errors.Enqueue(exception);
        }
    }
}
