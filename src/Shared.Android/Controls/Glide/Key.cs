/*
 * Mutable size-and-config pair used as a dictionary key for bitmap groups; instances are reused
 * through the KeyPool passed in, which Init refills and Offer returns them to.
 */
using System;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public sealed class Key : IPoolable
    {
        #region Public API

        public Key(KeyPool pool)
        {
            this.pool = pool;
        }

        public int Size;
        public Bitmap.Config Config;

        public void Init(int size, Bitmap.Config config)
        {
            this.Size = size;
            this.Config = config;
        }

        public void Offer()
        {
            pool.Offer(this);
        }

        public override string ToString()
        {
            return BitmapHelpers.GetBitmapString(this.Size, this.Config);
        }

        #endregion

        #region Implementation

        private readonly KeyPool pool;

        /// <summary>
        /// Equality ignores the owning pool: keys match when size and config match, with a null
        /// config equal only to null.
        /// </summary>
        public override bool Equals(object o)
        {
            if (!(o is Key))
            {
                return false;
            }
            var other = o as Key;

            return Size == other.Size && ConfigsBothNullOrEqual(Config, other.Config);
        }

        public override int GetHashCode()
        {
            int result = Size;
            // Example: Size 40000 with a null config gives 31 * 40000 + 0 = 1240000.
            result = 31 * result + (Config != null ? Config.GetHashCode() : 0);
            return result;
        }

        public static bool ConfigsBothNullOrEqual(Bitmap.Config lhs, Bitmap.Config rhs)
        {
            if (lhs != null)
            {
                return lhs.Equals(rhs);
            }

            return rhs == null;
        }

        #endregion
    }
}
