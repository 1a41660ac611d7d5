// Stand-in for the Java.Lang namespace of Mono.Android: Java-side objects are plain .NET objects with a handle
// number of their own. Names that the app takes from System in files importing both (Type, Exception, Math, ...)
// are not declared here.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        private static long lastHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        /// <summary>
        /// The transfer argument is ignored, and a zero handle is swapped for a fresh number, so no
        /// object here ever has a zero handle.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public virtual bool Equals(Object obj) => ReferenceEquals(this, obj);

        public override bool Equals(object obj) => obj is Object other ? Equals(other) : false;

        public override int GetHashCode() => base.GetHashCode();

        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string value)
        {
            this.value = value ?? string.Empty;
        }

        public int Length() => value.Length;

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        /// <summary>
        /// Throwables in this stub always report a zero handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
        }
    }

    public class OutOfMemoryError : Throwable
    {
        public OutOfMemoryError(string message = null) : base(message)
        {
        }
    }

    public class RuntimeException : Throwable
    {
        public RuntimeException(string message = null) : base(message)
        {
        }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException(string message = null) : base(message)
        {
        }
    }

    public class Thread : Object
    {
        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }
    }

    public sealed class Class : Object
    {
        private Class(System.Type type)
        {
            Type = type;
        }

        public System.Type Type { get; }

        public string Name => Type.FullName;

        public static Class FromType(System.Type type) => new Class(type);
    }

    public class Runtime : Object
    {
        private static readonly Runtime Instance = new Runtime();

        public static Runtime GetRuntime() => Instance;

        /// <summary>
        /// These figures come from the .NET garbage collector, not from a Java heap, so MaxMemory
        /// is the memory available to the process.
        /// </summary>
        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public long TotalMemory() => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));

        public long FreeMemory() => TotalMemory() - GC.GetTotalMemory(false);
    }
}
