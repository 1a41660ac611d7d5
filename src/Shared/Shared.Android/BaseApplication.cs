/*
 * Hosts process-wide startup and crash handling for the Android app. OnCreate captures the main
 * thread's synchronization context, hooks three unhandled-exception sources, registers itself for
 * activity lifecycle callbacks, runs the synchronous setup steps and then starts the remaining
 * initialization on a background task. The static activityCount is moved by OnActivityStarted and
 * OnActivityStopped and switches ApplicationLifecycle between resumed and suspended. All three
 * exception paths go through LogUnhandledException, where fatalExceptionLogged lets only the first
 * crash save the in-memory log to disk and write a critical log entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Newtonsoft.Json;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Exceptions;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Json;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Logging.Listeners;
using Activity = Android.App.Activity;
using Exception = System.Exception;
using Thread = Java.Lang.Thread;

namespace Shared.Android
{
    [Application]
    [MetaData("net.hockeyapp.android.appBuild", Value = "1")]
    public class BaseApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Constructor the Android runtime uses to wrap the existing Java application object in
        /// this managed class.
        /// </summary>
        public BaseApplication(IntPtr handle, JniHandleOwnership ownerShip) : base(handle, ownerShip)
        { }

        public Activity CurrentActivity => Xamarin.Essentials.Platform.CurrentActivity;

        /// <summary>
        /// Counts activities that have started and not yet stopped, shared by every instance; a
        /// change from 0 to 1 resumes ApplicationLifecycle and a change from 1 to 0 suspends it.
        /// </summary>
        private static int activityCount = 0;

        public override void OnCreate()
        {
            // Runs first so UIThread holds the main thread's context before any code that may post
            // to the UI thread, including initTask below.
            UIThread.SynchronizationContext = SynchronizationContext.Current;

            base.OnCreate();

            TaskExceptionObserver.Observe();

            // Removing the handler before adding it leaves this instance subscribed once, even if
            // OnCreate runs again.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            // Wraps whatever Java handler was installed before, so after logging the crash is
            // still passed on to it.
            Thread.DefaultUncaughtExceptionHandler = new DefaultUncaughtExceptionHandler(this, Thread.DefaultUncaughtExceptionHandler);

            RegisterActivityLifecycleCallbacks(this);

            var setup = AndroidSetup.GetInstance(this);
            // Only a fresh setup runs these four steps, synchronously on the main thread; initTask
            // continues only if setup has reached the Critical state.
            if (setup.State == AndroidSetup.SetupStates.NotInitialized)
            {
                setup.InitializeLocator();
                setup.InitializeAppInfo();
                setup.InitializeLoggerAndAppCenter();
                setup.InitializeCritical();
            }

            // Remaining startup runs on the thread pool, and ConfigureAwait(false) keeps its
            // continuations off the main thread; each step starts after the previous one has
            // finished.
            async Task initTask()
            {
                ApplicationLifecycle.Instance.Start();

                // In any state other than Critical, only ApplicationLifecycle.Start runs.
                if (setup.State == AndroidSetup.SetupStates.Critical)
                {
                    try
                    {
                        setup.InitializeCardLayoutFactoryManager();

                        await setup.InitializeSignInStartAsync()
                            .ConfigureAwait(false);

                        setup.InitializeIOC();

                        await setup.InitializeCorePlatformServicesAsync()
                            .ConfigureAwait(false);

                        Startup.Start(TimeSpan.FromSeconds(2));

                        await setup.PreloadViewModelsAsync()
                            .ConfigureAwait(false);

                        Startup.Complete();
                    }
                    catch (Exception exception)
                    {
                        // The exception is logged and rethrown so the task faults and
                        // LogAndFailFastOnFaulted receives it.
                        Logger.Instance.LogMessage(nameof(Application) + "." + nameof(OnCreate), LoggingLevel.Error, exception);

                        throw;
                    }
                }

                return;
            }

            // Not awaited: OnCreate returns while initTask is still running.
            Task.Run(initTask).LogAndFailFastOnFaulted();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Reapplies the market locale only once setup has moved past Critical, which relies on
            // the numeric order of SetupStates.
            if (AndroidSetup.GetInstance(this).State > AndroidSetup.SetupStates.Critical)
            {
                Infrastructure.Localization.LocaleManager.SetLocale(this);
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }

        public void OnActivityDestroyed(Activity activity) { }

        public void OnActivityPaused(Activity activity) { }

        public void OnActivityResumed(Activity activity) { }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityStarted(Activity activity)
        {
            // Interlocked keeps the shared count consistent; starting a first activity moves it
            // from 0 to 1 and resumes the lifecycle if it was not running.
            Interlocked.Increment(ref activityCount);

            if ((activityCount > 0) && ApplicationLifecycle.Instance.IsRunning == false)
            {
                ApplicationLifecycle.Instance.OnResumed();
            }
        }

        public void OnActivityStopped(Activity activity)
        {
            // When the last started activity stops, the count reaches 0 and the lifecycle is
            // suspended, as when the app goes to the background.
            Interlocked.Decrement(ref activityCount);

            if ((activityCount == 0) && ApplicationLifecycle.Instance.IsRunning)
            {
                ApplicationLifecycle.Instance.OnSuspended();
            }
        }

        /// <summary>
        /// Set by the first LogUnhandledException call; after that, further unhandled exceptions
        /// are neither saved nor logged.
        /// </summary>
        private bool fatalExceptionLogged;

        private string GetExceptionMessage(Exception exception, bool terminating = false)
        {
            // Serialized as JSON with the exception's type, message, stack trace and whether the
            // runtime is terminating.
            var exceptionInfo = new
            {
                ExceptionType = exception.GetType(),
                ExceptionMessage = exception.Message,
                ExceptionStackTrace = exception.StackTrace,
                ExceptionTerminating = terminating
            };

            return JsonNetSerializer.SerializeObject(exceptionInfo);
        }

        /// <summary>
        /// Used when the unhandled object is not an Exception, so only its type and the terminating
        /// flag are recorded.
        /// </summary>
        private string GetExceptionMessage(Type exceptionType, bool terminating = false)
        {
            var exceptionInfo = new
            {
                ExceptionType = exceptionType,
                ExceptionTerminating = terminating
            };

            return JsonNetSerializer.SerializeObject(exceptionInfo);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Stays empty when ExceptionObject is null, and the empty message is still logged.
            var exceptionMessage = string.Empty;
            if (args.ExceptionObject is Exception exception)
            {
                exceptionMessage = GetExceptionMessage(exception, args.IsTerminating);
            }
            else if (args.ExceptionObject != null)
            {
                exceptionMessage = GetExceptionMessage(args.ExceptionObject.GetType(), args.IsTerminating);
            }

            LogUnhandledException(nameof(CurrentDomain_UnhandledException), exceptionMessage);
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Handled is not set on the event arguments, and this path always reports the
            // exception as non-terminating.
            LogUnhandledException(
                nameof(AndroidEnvironment_UnhandledExceptionRaiser),
                GetExceptionMessage(e.Exception, terminating: false)
            );
        }

        /// <summary>
        /// Java-level handler installed in OnCreate; it logs through the owning application and
        /// then forwards to the handler it replaced.
        /// </summary>
        public class DefaultUncaughtExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
        {
            private readonly BaseApplication app;
            readonly Thread.IUncaughtExceptionHandler defaultHandler;

            public DefaultUncaughtExceptionHandler(BaseApplication app, Thread.IUncaughtExceptionHandler defaultHandler)
            {
                this.app = app;
                this.defaultHandler = defaultHandler;
            }

            public void UncaughtException(Thread t, Throwable e)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                var exceptionMessage = app.GetExceptionMessage(e);
                app.LogUnhandledException(nameof(DefaultUncaughtExceptionHandler) + "." + nameof(UncaughtException), exceptionMessage);

                // Null when no handler was installed before, in which case nothing is forwarded.
                defaultHandler?.UncaughtException(t, e);
            }
        }

        /// <summary>
        /// Writes the in-memory log's text to log.db in the personal folder, replacing any earlier
        /// file; any failure is ignored so the crash path continues.
        /// </summary>
        private static void SaveLogLocally()
        {
            try
            {
                // Save before crashing
                var databasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "log.db");

                var log = InMemoryEncryptedLogListener.Instance.GetLog();
                File.WriteAllText(databasePath, log.ToString());
            }
            catch { }
        }

        private void LogUnhandledException(string source, string message)
        {
            try
            {
                // Only the first call saves and logs; the outer catch stops a logging failure from
                // raising a new exception inside a crash handler.
                if (!fatalExceptionLogged)
                {
                    SaveLogLocally();
                    fatalExceptionLogged = true;

                    Logger.Instance.LogMessage(source, LoggingLevel.Critical, message);
                }
            }
            catch { }
        }

    }

}
