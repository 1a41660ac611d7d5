/*
 * Matches requested bitmaps against pooled ones by allocated byte size and config. Put files each
 * bitmap in GroupedLinkedMap under a pooled Key and counts it in a SortedSizePool; Get turns
 * width, height and config into a byte size, picks the key of a large enough pooled size, pops a
 * bitmap from that group and reconfigures it. Every removal from groupedMap is matched by a
 * decrement in sortedSizePool, keeping both in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class SizeConfigStrategy : ILruPoolStrategy
    {
        #region Public API

        public SizeConfigStrategy()
        { }

        #endregion

        #region Implementation

        /// <summary>
        /// A pooled bitmap is accepted only if its allocation is at most 8 times the requested
        /// bytes.
        /// </summary>
        private const int MaxSizeMultiple = 8;

        private static readonly Bitmap.Config[] ARGB8888INCONFIGS = { Bitmap.Config.Argb8888 };
        private static readonly Bitmap.Config[] RGB565INCONFIGS = { Bitmap.Config.Rgb565 };
        private static readonly Bitmap.Config[] ARGB4444INCONFIGS = { Bitmap.Config.Argb4444 };
        private static readonly Bitmap.Config[] ALPHA8INCONFIGS = { Bitmap.Config.Alpha8 };

        private readonly KeyPool keyPool = new KeyPool();
        private readonly GroupedLinkedMap<Key, Bitmap> groupedMap = new GroupedLinkedMap<Key, Bitmap>();
        private readonly SortedSizePool sortedSizePool = new SortedSizePool();

        public void Put(Bitmap bitmap)
        {
            var size = BitmapHelpers.GetBitmapAllocatedByteSize(bitmap);
            var config = bitmap.GetConfig();

            var key = this.keyPool.Get(size, config);
            this.groupedMap.Put(key, bitmap);
            this.sortedSizePool.Put(key.Size, config);
        }

        public Bitmap Get(int width, int height, Bitmap.Config config)
        {
            var size = BitmapHelpers.GetBitmapByteSize(width, height, config);
            var key = FindBestKey(size, config);
            
            // groupedMap.Get takes over the key: it either stores it for a new empty group or
            // offers it back to the pool.
            var result = groupedMap.Get(key);
            if (result != null)
            {
                // Decrements by the key's size, which equals the popped bitmap's allocation
                // because groups are keyed by it.
                DecrementBitmapOfSize(key.Size, result);

                // Reconfigure changes width and height within the existing allocation and keeps
                // the bitmap's own config, with null treated as Argb8888.
                var resultConfig = result.GetConfig() ?? Bitmap.Config.Argb8888;
                result.Reconfigure(width, height, resultConfig);
            }

            return result;
        }

        private Key FindBestKey(int size, Bitmap.Config config)
        {
            var bestKey = keyPool.Get(size, config);

            foreach (var possibleConfig in GetInConfigs(config))
            {
                // Example: a 100x100 Argb8888 request is 40000 bytes, so sizes up to 320000 are
                // accepted; a returned 160000 makes the key (160000, Argb8888), while a returned
                // 400000 leaves the requested key in place.
                var sizeForPossibleConfig = sortedSizePool.GetBestSizeForKey(size, possibleConfig);
                if (sizeForPossibleConfig != null)
                {
                    var maxSize = size * MaxSizeMultiple;
                    if (sizeForPossibleConfig <= maxSize)
                    {
                        // The first key is kept when it already has the chosen size and config;
                        // otherwise it goes back to the pool and a key for the chosen size is
                        // taken.
                        if (sizeForPossibleConfig.Value != size || (possibleConfig == null ? config != null : !possibleConfig.Equals(config)))
                        {
                            keyPool.Offer(bestKey);
                            bestKey = keyPool.Get(sizeForPossibleConfig.Value, possibleConfig);
                        }

                        break;
                    }
                }
            }

            return bestKey;
        }

        public Bitmap RemoveLast()
        {
            Bitmap removed = groupedMap.RemoveLast();
            if (removed != null)
            {
                int removedSize = BitmapHelpers.GetBitmapAllocatedByteSize(removed);
                DecrementBitmapOfSize(removedSize, removed);
            }
            return removed;
        }

        public override string ToString()
        {
            var str = new StringBuilder("SizeConfigStrategy{groupedMap=" );
            str.Append(groupedMap);
            str.Append(string.Format(", {0}", sortedSizePool));
            return str.Append("}").ToString();
        }

        private void DecrementBitmapOfSize(int size, Bitmap removed)
        {
            sortedSizePool.Remove(removed, size, removed.GetConfig());
        }

        /// <summary>
        /// Each branch returns only the requested config, so matches need an exact config; the
        /// static arrays spare an allocation for the four common configs.
        /// </summary>
        private static Bitmap.Config[] GetInConfigs(Bitmap.Config requested)
        {
            if (Bitmap.Config.Argb8888 == requested)
            {
                return ARGB8888INCONFIGS;
            }
            if (Bitmap.Config.Rgb565 == requested)
            {
                return RGB565INCONFIGS;
            }
            if (Bitmap.Config.Argb4444 == requested)
            {
                return ARGB4444INCONFIGS;
            }
            if (Bitmap.Config.Alpha8 == requested)
            {
                return ALPHA8INCONFIGS;
            }
            else
            {
                return new Bitmap.Config[] { requested };
            }
        }

        #endregion
    }
}
