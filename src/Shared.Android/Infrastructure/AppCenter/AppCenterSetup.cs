/*
 * Starts App Center at most once per process, choosing the services by build type. Before
 * starting, it registers a crash callback that attaches the contents of a local log file and then
 * deletes that file. RegisterAsync checks AppCenter.Configured, so later calls do nothing.
 * HasPreviouslyCrashed is filled only after Start, by asking Crashes about the last session.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Logging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Shared.Android.Infrastructure.AppCenter
{
    public static class AppCenterSetup
    {
        private static bool shouldEnableDistribute = false;

        /// <summary>
        /// Stays false until RegisterAsync has finished its await, and is not updated by calls made
        /// once App Center is already configured.
        /// </summary>
        public static bool HasPreviouslyCrashed { get; private set; }

        public static async Task RegisterAsync(IAppInfo appInfo)
        {
            // Guards against a second Start. A repeat call returns without changing the callback,
            // the log level or HasPreviouslyCrashed.
            if (!Microsoft.AppCenter.AppCenter.Configured)
            {
                // The callback is assigned before Start is called.
                Crashes.GetErrorAttachments = CrashHandlerCallback;
                Microsoft.AppCenter.AppCenter.LogLevel = LogLevel.Debug;
                // Dev builds start only Analytics. Crashes is not started for them.
                if (appInfo.IsDevBuild)
                {
                    Microsoft.AppCenter.AppCenter.Start(appInfo.AppId, typeof(Microsoft.AppCenter.Analytics.Analytics));
                }
                else if (appInfo.IsBetaBuild)
                {
                    // Beta and release builds start the same two services. Beta differs only by
                    // setting shouldEnableDistribute.
                    Microsoft.AppCenter.AppCenter.Start(appInfo.AppId, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
                    shouldEnableDistribute = true;
                }
                else
                {
                    Microsoft.AppCenter.AppCenter.Start(appInfo.AppId, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
                }

                // Because of ConfigureAwait(false), the property may be set on a thread other than
                // the caller's.
                HasPreviouslyCrashed = await Crashes.HasCrashedInLastSessionAsync().ConfigureAwait(false);
            }
        }

        public static void EnableDistribution()
        {
        }

        /// <summary>
        /// Handles crash attachments.
        /// </summary>
        /// <returns>list of attachments.</returns>
        /// <param name="report">the information about the occurred crash.</param>
        private static ErrorAttachmentLog[] CrashHandlerCallback(ErrorReport report)
        {
            Logger.Instance.LogMessage(nameof(AppCenterSetup), LoggingLevel.Verbose, "Appending Crash Log");
            try
            {
                // The log file lives in the Personal special folder under the fixed name log.db.
                var logPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "log.db");
                if (File.Exists(logPath))
                {
                    // The file is read and then deleted, so the same log is not attached again to
                    // a later crash report.
                    var content = File.ReadAllText(logPath);
                    File.Delete(logPath);
                    return new[]
                    {
                        ErrorAttachmentLog.AttachmentWithText(content, "log.db")
                    };
                }
            }
            catch (Exception exception)
            {
                // Any I/O failure is logged and swallowed. If the read succeeded but the delete
                // threw, the content is dropped and no attachment is returned.
                Logger.Instance.LogMessage(nameof(AppCenterSetup), LoggingLevel.Error, exception, null);
            }

            // Reached when the file is missing or an exception occurred; an empty array means no
            // attachments.
            return new ErrorAttachmentLog[0];
        }
    }
}
