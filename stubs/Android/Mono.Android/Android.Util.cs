// Stand-in for the Android.Util namespace of Mono.Android: a 1080 x 1920 px phone screen at 480 dpi, typed values,
// and a log that keeps its last lines.
using System.Collections.Concurrent;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public enum DisplayMetricsDensity
    {
        Default = 160,
        Xxhigh = 480
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;

        public float Density { get; set; } = 3f;

        public float ScaledDensity { get; set; } = 3f;
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }

        public float Float { get; set; }

        public int ResourceId { get; set; }

        public string String { get; set; }

        /// <summary>Dimension data as Android packs it: the value in the high 24 bits, the unit (0 px, 1 dip, 2 sp) in the low 4.</summary>
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics)
        {
            float value = data >> 8;
            var unit = (ComplexUnitType)(data & 0xf);
            var pixels = unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
            return pixels >= 0 ? (int)(pixels + 0.5f) : -(int)(0.5f - pixels);
        }
    }

    public static class Log
    {
        private const int Kept = 1000;

        /// <summary>The last lines logged ("W/tag: message"), oldest first.</summary>
        public static ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();

        public static int Verbose(string tag, string msg) => Write("V", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Wtf(string tag, string msg) => Write("A", tag, msg);

        private static long count;

        /// <summary>How many lines were ever logged (Lines keeps the last ones).</summary>
        public static long Count => System.Threading.Interlocked.Read(ref count);

        private static int Write(string priority, string tag, string msg)
        {
            Lines.Enqueue(priority + "/" + tag + ": " + msg);
            System.Threading.Interlocked.Increment(ref count);
            while (Lines.Count > Kept && Lines.TryDequeue(out _))
            {
            }

            return msg?.Length ?? 0;
        }
    }
}
