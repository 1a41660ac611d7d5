/*
 * Bitmap pool for Glide that keeps returned mutable bitmaps under a byte budget and hands them out
 * again. Put checks a bitmap, stores it through the strategy, then evicts least recently used
 * bitmaps until the held bytes fit maxSize; Get and GetDirty ask the strategy for a match, else
 * allocate a new bitmap, and reset a reused one. Trackers and SortedSizePool instances record
 * which bitmaps are held and which are handed out, all under one lock object.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using Android.Graphics;
using Android.OS;
using Bumptech.Glide.Load.Engine.BitmapRecycle;

namespace Shared.Android.Controls.Glide
{
    public class LruBitmapPool : Java.Lang.Object, IBitmapPool
    {
        #region Public API

        private const int OneMegaByte = 1048576;

        public int MaxSize => maxSize;

        public LruBitmapPool(int maxSize)
            : this(maxSize, GetDefaultStrategy(), GetDefaultAllowedConfigs()) { }

        #endregion

        #region Implementation

        private static readonly Bitmap.Config DefaultConfig = Bitmap.Config.Argb8888;

        private readonly ILruPoolStrategy strategy;
        
        private readonly HashSet<Bitmap.Config> allowedConfigs;

        /// <summary>
        /// SetSizeMultiplier scales from this value, not from the current maxSize, so repeated
        /// calls do not compound.
        /// </summary>
        private readonly int initialMaxSize;
        private int maxSize;
        /// <summary>
        /// Bytes of bitmaps currently held in the pool; bitmaps handed out or freshly created are
        /// not counted.
        /// </summary>
        private int currentSize;

        private readonly IBitmapTracker inPoolTracker;
        private readonly IBitmapTracker outOfPoolTracker;

        // Tracks the bitmaps held by the pool.
        private readonly SortedSizePool inPool;
        // This tracks the bitmaps given to the user of the pool, who may later call Put(Bitmap).
        private readonly SortedSizePool outPool;

        // Used for logging.
        private int hits;
        // Used for logging.
        private int misses;
        // Used for logging.
        private int puts;
        // Used for logging.
        private int evictions;

        private object lockObject = new object();

        private LruBitmapPool(int maxSize, ILruPoolStrategy strategy, HashSet<Bitmap.Config> allowedConfigs)
        {
            this.initialMaxSize = maxSize;
            this.maxSize = maxSize;
            this.strategy = strategy;
            this.allowedConfigs = allowedConfigs;

            // The throwing trackers record each bitmap and throw on a double add or an unknown
            // remove; the simple ones keep only counts and byte totals.
            if (GlideLogger.UseThrowingTracker)
            {
                this.inPoolTracker = new ThrowingBitmapTracker();
                this.outOfPoolTracker = new ThrowingBitmapTracker();
            }
            else
            {
                this.inPoolTracker = new SimpleBitmapTracker();
                this.outOfPoolTracker = new SimpleBitmapTracker();
            }

            this.inPool = new SortedSizePool();
            this.outPool = new SortedSizePool();
        }

        public void SetSizeMultiplier(float sizeMultiplier)
        {
            lock (lockObject)
            {
                // Math.Round rounds halves to even, e.g. an initial 5 times 0.5 gives 2.5, which
                // becomes 2; Evict then trims the held bitmaps to the new limit.
                this.maxSize = (int) Math.Round(this.initialMaxSize * sizeMultiplier);

                Evict();
            }
        }

        public void Put(Bitmap bitmap)
        {
            lock (lockObject)
            {
                if (bitmap == null)
                {
                    throw new ArgumentNullException("Cannot pool bitmap - bitmap is null");
                }

                if (bitmap.IsRecycled)
                {
                    throw new ArgumentException("Cannot pool bitmap - bitmap has already been recycled ");
                }

                if (!bitmap.IsMutable)
                {
                    throw new ArgumentException("cannot pool bitmap - bitmap is not mutable");
                }

                // Untracking runs first: outPool throws a Java NullPointerException if no
                // handed-out bitmap of this allocated size and config is recorded, and the
                // throwing tracker also throws for a bitmap it never added.
                this.UntrackFromOutPool(bitmap);

                var size = BitmapHelpers.GetBitmapAllocatedByteSize(bitmap);

                // A bitmap larger than the whole budget, or of a config outside allowedConfigs, is
                // recycled instead of kept; it was already untracked, so no count changes.
                if (!bitmap.IsMutable || size > this.maxSize || !this.allowedConfigs.Contains(bitmap.GetConfig()))
                {
                    bitmap.Recycle();
                    return;
                }

                this.strategy.Put(bitmap);

                this.TrackToInPool(bitmap);

                this.puts++;
                // Adding before Evict lets the budget check include this bitmap: with maxSize 10
                // MB and 9 MB held, a 4 MB put raises currentSize to 13 MB and Evict removes least
                // recently used bitmaps until at most 10 MB remain.
                this.currentSize += size;

                this.Dump();

                this.Evict();
            }
        }

        /// <summary>
        /// Get clears reused pixels to transparent; GetDirty leaves whatever the previous user
        /// drew.
        /// </summary>
        public Bitmap Get(int width, int height, Bitmap.Config config)
        {
            return GetBitmap(width, height, config, true);
        }

        public Bitmap GetDirty(int width, int height, Bitmap.Config config)
        {
            return GetBitmap(width, height, config, false);
        }

        public void ClearMemory()
        {
            this.TrimToSize(0);
        }

        /// <summary>
        /// Levels at or above Background drop everything; levels from UiHidden up to Background
        /// trim to half of maxSize, e.g. 20 MB down to 10 MB; lower levels change nothing.
        /// </summary>
        public void TrimMemory(int level)
        {
            // Note, this is an advisory flag and it's safe to keep some (or all) bitmaps in response to any request.

            if (level >= (int)global::Android.Content.TrimMemory.Background)
            {
                this.ClearMemory();
            }
            else if (level >= (int)global::Android.Content.TrimMemory.UiHidden)
            {
                this.TrimToSize(this.maxSize / 2);
            }
        }

        public void Dump(string header)
        {
            lock (this.lockObject)
            {
                this.DumpUnchecked();
            }
        }

        public void Dump()
        {
            lock (this.lockObject)
            {
                this.DumpUnchecked();
            }
        }

        private void DumpUnchecked()
        {
            // Tracker totals are logged only with pool logging on; the counter line also needs
            // detailed logging or more than 20 MB (20971520 bytes) allocated in either tracker.
            if (GlideLogger.IsPoolLoggingEnabled)
            {
                this.inPoolTracker.Dump("InPool");
                this.outOfPoolTracker.Dump("OutPool");

                if (GlideLogger.IsDetailedPoolLoggingEnabled
                    || this.inPoolTracker.AllocatedSize > 20 * OneMegaByte
                    || this.outOfPoolTracker.AllocatedSize > 20 * OneMegaByte)
                {
                    GlideLogger.D("Hits=" + this.hits + ", misses=" + this.misses + ", puts=" + this.puts + ", evictions=" + this.evictions + ", currentSize=" + this.currentSize + ", maxSize=" + this.maxSize + "\nStrategy=" + this.strategy);
                }
            }
        }
        private Bitmap GetBitmap(int width, int height, Bitmap.Config config, bool shouldClear)
        {
            lock (this.lockObject)
            {
                // The hardware check runs before the null default, so only an explicit Hardware
                // request is rejected.
                AssertNotHardwareConfig(config);

                config = config ?? DefaultConfig;
                var bitmap = strategy.Get(width, height, config);
                if (bitmap == null)
                {
                    this.misses++;

                    try
                    {
                        // A new bitmap is not added to currentSize; it enters the budget only when
                        // it comes back through Put.
                        bitmap = Bitmap.CreateBitmap(width, height, config);

                        if (!bitmap.IsMutable)
                        {
                            throw new ArgumentException(
                                $"Invalid Bitmap - bitmap is not mutable so will never be allowed to be recycled!");
                        }
                    }
                    catch (Java.Lang.OutOfMemoryError)
                    {
                        // Out of memory is logged with both trackers' contents and rethrown
                        // unchanged; the not-mutable ArgumentException is not caught here.
                        if (GlideLogger.IsPoolLoggingEnabled)
                        {
                            inPoolTracker.Dump("InPool");
                            outOfPoolTracker.Dump("OutPool");
                        }
                        throw;
                    }
                }
                else
                {
                    this.hits++;
                    // Subtracts the full allocated size, the same value Put added, so currentSize
                    // returns to its earlier total.
                    this.currentSize -= BitmapHelpers.GetBitmapAllocatedByteSize(bitmap);

                    this.UntrackFromInPool(bitmap);
                    // Resets alpha and premultiplied flags a previous user may have changed, so
                    // the reused bitmap behaves like a fresh one.
                    Normalize(bitmap);

                    if (shouldClear)
                    {
                        bitmap.EraseColor(global::Android.Graphics.Color.Transparent);
                    }
                }

                // Both new and reused bitmaps are recorded as handed out, which is what lets a
                // later Put untrack them.
                TrackToOutPool(bitmap);

                Dump();

                return bitmap;
            }
        }

        private void Evict()
        {
            this.TrimToSize(this.maxSize);
        }

        private void TrimToSize(int size)
        {
            // C# locks are reentrant, so taking it again inside Put or SetSizeMultiplier does not
            // block; it also covers ClearMemory and TrimMemory, which take no lock themselves.
            lock (lockObject)
            {
                while (this.currentSize > size)
                {
                    var removed = this.strategy.RemoveLast();

                    // The strategy has nothing left while currentSize is still above the target,
                    // so the counter is reset to 0 after dumping the state.
                    if (removed == null)
                    {
                        this.DumpUnchecked();
                        this.currentSize = 0;
                        return;
                    }

                    this.UntrackFromInPool(removed);
                    this.currentSize -= BitmapHelpers.GetBitmapAllocatedByteSize(removed);

                    this.evictions++;

                    this.Dump();

                    // Recycled only after untracking and the size lookup, since both read the
                    // bitmap's allocation and would throw on a recycled bitmap.
                    removed.Recycle();
                }
            }
        }

        /*
        // Setting to hardware config is not allow in this method
        // References:
        // https://proandroiddev.com/introduction-to-hardware-bitmaps-21ebd47d3f4b
        // https://developer.android.com/reference/android/graphics/Bitmap.Config
        */
        private static void AssertNotHardwareConfig(Bitmap.Config config)
        {
            // The Hardware config exists only from API 26, so older devices skip the check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) // min sdk 21
            {
                if (config == Bitmap.Config.Hardware)
                {
                    throw new ArgumentException($"Cannot create a mutable Bitmap with config: {config}. Consider setting Downsampler#ALLOW_HARDWARE_CONFIG to false in your RequestOptions and/or in GlideBuilder.setDefaultRequestOptions");
                }
            }
        }

        private static void Normalize(Bitmap bitmap)
        {
            bitmap.HasAlpha = true;
            MaybeSetPreMultiplied(bitmap);
        }

        private static void MaybeSetPreMultiplied(Bitmap bitmap)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) // min sdk 19
            {
                bitmap.SetPremultiplied(true);
            }
        }

        private static ILruPoolStrategy GetDefaultStrategy()
        {
            return new SizeConfigStrategy();
        }

        private static HashSet<Bitmap.Config> GetDefaultAllowedConfigs()
        {
            var result = new HashSet<Bitmap.Config>();
            // Starts from every config, adds null from KitKat so bitmaps whose GetConfig returns
            // null can be pooled, and removes Hardware from O since hardware bitmaps are not
            // mutable.
            result.UnionWith(Bitmap.Config.Values());
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) // min sdk 19
            {
                result.Add(null);
            }
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) // min sdk 26
            {
                result.Remove(Bitmap.Config.Hardware);
            }
            return result;
        }

        /// <summary>
        /// Each track or untrack updates a tracker and the matching SortedSizePool together; both
        /// read the allocated size, so calls must come before the bitmap is recycled.
        /// </summary>
        private void TrackToInPool(Bitmap bitmap)
        {
            this.inPoolTracker.Add(bitmap);
            this.inPool.Put(bitmap);
        }

        private void TrackToOutPool(Bitmap bitmap)
        {
            this.outOfPoolTracker.Add(bitmap);
            this.outPool.Put(bitmap);
        }

        private void UntrackFromInPool(Bitmap bitmap)
        {
            this.inPoolTracker.Remove(bitmap);
            this.inPool.Remove(bitmap);
        }

        private void UntrackFromOutPool(Bitmap bitmap)
        {
            this.outOfPoolTracker.Remove(bitmap);
            this.outPool.Remove(bitmap);
        }

        #endregion
    }
}
