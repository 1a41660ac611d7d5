using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Switches and counters for diagnosing the app's Glide image loading and bitmap pool; all logging is off by default.
    /// </summary>
    public static class GlideLogger
    {
        #region Public API

        /// <summary>
        /// Pools track their bitmaps with a <see cref="ThrowingBitmapTracker"/>, which throws on a bitmap added twice or
        /// removed without being added.
        /// </summary>
        public static bool UseThrowingTracker { get; set; }

        /// <summary>
        /// Pools dump their trackers after each change.
        /// </summary>
        public static bool IsPoolLoggingEnabled { get; set; }

        /// <summary>
        /// Pool dumps include the hit, miss, put and eviction counts.
        /// </summary>
        public static bool IsDetailedPoolLoggingEnabled { get; set; }

        /// <summary>
        /// Request listeners describe each loaded image.
        /// </summary>
        public static bool IsOnResourceReadyLoggingEnabled { get; set; }

        /// <summary>
        /// Images set on a GlideImageView.
        /// </summary>
        public static int GlideImageViewSetImageCount { get; set; }

        /// <summary>
        /// Images cleared from a GlideImageView.
        /// </summary>
        public static int GlideImageViewClearImageCount { get; set; }

        /// <summary>
        /// Images set and not yet cleared.
        /// </summary>
        public static int GlideImageViewActiveImageCount { get; set; }

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        public static void D(string message)
        {
            Logger.Instance.LogMessage(LogCategory, LoggingLevel.Verbose, message);
        }

        #endregion

        #region Implementation

        private const string LogCategory = "Glide";

        #endregion
    }
}
