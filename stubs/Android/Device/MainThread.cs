// Stand-in for the phone's main (UI) thread: one thread runs the main Looper's queue under a SynchronizationContext
// that posts there; when the queue is empty it draws a frame (activity starts, fragment transactions, pages, layout),
// and it tells when the app has gone idle (nothing queued, no download in flight, quiet for a while).
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;
using Xamarin.Android.Net;

namespace Android.Device
{
    internal sealed class MainThread
    {
        private readonly Func<bool> frame;
        private Thread thread;
        private volatile bool stopping;
        private volatile bool running;
        private long lastBusy;

        public MainThread(Func<bool> frame)
        {
            this.frame = frame;
        }

        /// <summary>The exceptions that reached the main thread's loop, oldest first (on a phone: "the app has stopped").</summary>
        public ConcurrentQueue<Exception> Crashes { get; } = new ConcurrentQueue<Exception>();

        public void Start()
        {
            using var ready = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                SynchronizationContext.SetSynchronizationContext(Application.SynchronizationContext);
                ready.Set();
                Loop();
            })
            {
                IsBackground = true,
                Name = "main"
            };
            thread.Start();
            ready.Wait();
        }

        public void Stop()
        {
            stopping = true;
            new Handler(Looper.MainLooper).Post(() => { });
            thread?.Join(TimeSpan.FromSeconds(5));
        }

        /// <summary>Runs the action on the main thread and waits for it; an exception it throws is a crash.</summary>
        public void Invoke(Action action)
        {
            using var done = new ManualResetEventSlim();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        /// <summary>Waits until nothing is queued or running, no download is in flight and all was quiet for the
        /// given time; false if that did not come before the limit.</summary>
        public bool WaitIdle(TimeSpan quiet, TimeSpan limit)
        {
            var deadline = System.Environment.TickCount64 + (long)limit.TotalMilliseconds;
            while (true)
            {
                var now = System.Environment.TickCount64;
                if (running || Looper.MainLooper.PendingCount > 0 || AndroidClientHandler.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0)
                {
                    Interlocked.Exchange(ref lastBusy, now);
                }
                else if (now - Interlocked.Read(ref lastBusy) >= quiet.TotalMilliseconds)
                {
                    return true;
                }

                if (now > deadline)
                {
                    return false;
                }

                Thread.Sleep(10);
            }
        }

        private void Loop()
        {
            while (!stopping)
            {
                var worked = true;
                running = true;
                try
                {
                    worked = Looper.MainLooper.RunNext() || frame();
                }
                catch (Exception exception)
                {
                    Crashes.Enqueue(exception);
                    AndroidEnvironment.RaiseThrowable(exception);
                }
                finally
                {
                    running = false;
                }

                if (worked)
                {
                    Interlocked.Exchange(ref lastBusy, System.Environment.TickCount64);
                }
                else
                {
                    Looper.MainLooper.WaitForWork(20);
                }
            }
        }
    }
}
