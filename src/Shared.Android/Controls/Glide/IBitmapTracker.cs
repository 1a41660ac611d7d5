namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Interface for a bitmap pool tracker that can be overidden by gathering data/telemetry on the run-time use of bitmpas.
    /// </summary>
    public interface IBitmapTracker
    {
        /// <summary>
        /// Add and Remove should be paired for each bitmap, or Count and the size totals drift.
        /// </summary>
        void Add(global::Android.Graphics.Bitmap bitmap);

        void Remove(global::Android.Graphics.Bitmap bitmap);

        void Dump(string poolName);

        int Count { get; }

        int AllocatedSize { get; }

        int UsedSize { get; }
    }
}
