/*
 * Counts bitmaps per config and byte size: each config maps to a SortedDictionary from size to the
 * number of bitmaps of that size, and null-config bitmaps share a separate dictionary because a
 * Dictionary key cannot be null. Put and Remove adjust the counts and GetBestSizeForKey looks up a
 * size for reuse; these and ToString each hold one lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class SortedSizePool
    {
        #region Public API

        public void Put(Bitmap bitmap)
        {
            // The Bitmap overloads read the allocated size and current config, so a bitmap must be
            // removed before it is recycled.
            Put(BitmapHelpers.GetBitmapAllocatedByteSize(bitmap), bitmap.GetConfig());
        }

        public void Remove(Bitmap bitmap)
        {
            Remove(bitmap, BitmapHelpers.GetBitmapAllocatedByteSize(bitmap), bitmap.GetConfig());
        }

        public void Put(int size, Bitmap.Config config)
        {
            lock (lockObject)
            {
                SortedDictionary<int, int> sizes = GetSizesForConfig(config);
                if (sizes.TryGetValue(size, out var current))
                {
                    // Example: two Puts of 40000 bytes for one config leave that config's entry at
                    // 40000 with count 2.
                    sizes[size] = current + 1;
                }
                else
                {
                    sizes.Add(size, 1);
                }
            }
        }

        public void Remove(Bitmap removed, int size, Bitmap.Config config)
        {
            lock (lockObject)
            {
                var sizes = GetSizesForConfig(config);
                if (!sizes.TryGetValue(size, out var current))
                {
                    // A size with no count means a Remove without a matching Put; it throws a Java
                    // NullPointerException naming the size and the bitmap.
                    throw new Java.Lang.NullPointerException("Tried to decrement empty size, size: " + size + ", removed: " + BitmapHelpers.GetBitmapString(removed));
                }
                if (current == 1)
                {
                    // The size is deleted rather than left at 0, so lookups do not return a size
                    // with no bitmaps left.
                    sizes.Remove(size);
                }
                else
                {
                    sizes[size] = current - 1;
                }
            }
        }

        public int? GetBestSizeForKey(int size, Bitmap.Config config)
        {
            lock (lockObject)
            {
                var sizes = GetSizesForConfig(config);

                // A null result means no usable size for this config, and SizeConfigStrategy then
                // keeps the requested size.
                return sizes.CeilingKey(size);
            }
        }

        public override string ToString()
        {
            lock (lockObject)
            {
                StringBuilder sb = new StringBuilder("sortedSizes = (");
                // Lists the entries of sortedSizes, e.g. sortedSizes = (ARGB_8888[(s:40000,
                // c:2)]).
                foreach (var entry in sortedSizes.ToHashSet())
                {
                    sb.Append(entry.Key);
                    sb.Append('[');

                    var sizes = entry.Value;
                    foreach (var size in sizes)
                    {
                        sb.Append(string.Format("(s:{0}, c:{1}), ", size.Key, size.Value));
                    }

                    if (sizes.Count > 0)
                    {
                        // Delete tailing ", "
                        sb.Remove(sb.Length - 2, 2);
                    }

                    sb.Append("], ");
                }

                if (sortedSizes.Count > 0)
                {
                    // Delete tailing ", "
                    sb.Remove(sb.Length - 2, 2);
                }

                sb.Append(")");
                return sb.ToString();
            }
        }

        #endregion

        #region Implementation

        private readonly Dictionary<Bitmap.Config, SortedDictionary<int, int>> sortedSizes = new Dictionary<Bitmap.Config, SortedDictionary<int, int>>();

        private object lockObject = new object();

        private readonly SortedDictionary<int, int> nullConfigSizes = new SortedDictionary<int, int>();

        private SortedDictionary<int, int> GetSizesForConfig(Bitmap.Config config)
        {
            if (config == null)
            {
                return nullConfigSizes;
            }
            SortedDictionary<int, int> sizes;
            // A first lookup for a config creates and registers an empty dictionary, so even
            // GetBestSizeForKey adds entries; callers hold the lock.
            if (!sortedSizes.TryGetValue(config, out sizes))
            {
                sizes = new SortedDictionary<int, int>();
                sortedSizes.Add(config, sizes);
            }
            return sizes;
        }

        #endregion
    }
}
