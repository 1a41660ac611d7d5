// Stand-in for the Android.OS namespace of Mono.Android: a Bundle keeps its values, a Looper keeps a queue of
// posted work that the thread it belongs to runs, and Build reports API level 29.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public object Get(string key) => values.TryGetValue(key, out var value) ? value : null;

        internal void Put(string key, object value) => values[key] = value;

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => Get(key) as string;

        public void PutInt(string key, int value) => values[key] = value;

    }

    public sealed class Looper : Java.Lang.Object
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly AutoResetEvent posted = new AutoResetEvent(false);

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>The thread that runs this looper's queue; null until one calls PrepareMainLooper.</summary>
        public System.Threading.Thread OwnerThread { get; private set; }

        public static Looper MyLooper() => MainLooper.OwnerThread == System.Threading.Thread.CurrentThread ? MainLooper : null;

        /// <summary>Makes the calling thread the one that runs the main looper's queue (the UI thread).</summary>
        public static void PrepareMainLooper()
        {
            MainLooper.OwnerThread = System.Threading.Thread.CurrentThread;
        }

        public bool IsCurrentThread => OwnerThread == System.Threading.Thread.CurrentThread;

        public int PendingCount
        {
            get
            {
                lock (queue)
                {
                    return queue.Count;
                }
            }
        }

        internal void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }

            posted.Set();
        }

        /// <summary>Waits until work is posted or the time is up; true if work was posted.</summary>
        public bool WaitForWork(int millisecondsTimeout) => PendingCount > 0 || posted.WaitOne(millisecondsTimeout);

        /// <summary>Runs the oldest posted piece of work, if any; the looper's thread calls this.</summary>
        public bool RunNext()
        {
            Action next;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    return false;
                }

                next = queue.Dequeue();
            }

            next();
            return true;
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public Looper Looper => looper;

        public bool Post(Action action)
        {
            looper.Enqueue(action);
            return true;
        }

        /// <summary>Queues the work once the delay has passed (a timer adds it to the looper's queue).</summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0)
            {
                return Post(action);
            }

            Timer timer = null;
            timer = new Timer(_ =>
            {
                looper.Enqueue(action);
                timer.Dispose();
            }, null, delayMillis, Timeout.Infinite);
            return true;
        }
    }

    public class Message : Java.Lang.Object
    {
        public Java.Lang.Object Obj { get; set; }

        /// <summary>Whether the message was sent back to its sender (there is no browser engine to act on it).</summary>
        public bool IsSent { get; private set; }

        public void SendToTarget() => IsSent = true;
    }

    /// <summary>The free space of the drive a path is on.</summary>
    public class StatFs : Java.Lang.Object
    {
        private readonly System.IO.DriveInfo drive;

        public StatFs(string path)
        {
            drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(path)));
        }

        public long AvailableBytes => drive.AvailableFreeSpace;
    }

    public static class SystemClock
    {
        public static long UptimeMillis() => System.Environment.TickCount64;
    }

    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}
