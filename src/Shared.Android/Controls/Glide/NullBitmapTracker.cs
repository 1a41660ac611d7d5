/*
 * Tracker that records nothing: its methods do nothing and Count, AllocatedSize and UsedSize are
 * always 0.
 */
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class NullBitmapTracker : IBitmapTracker
    {
        #region Public API

        public void Add(Bitmap bitmap)
        {
        }

        public void Remove(Bitmap bitmap)
        {
        }

        public void Dump(string poolname)
        {
        }

        public int Count => 0;

        public int AllocatedSize => 0;

        public int UsedSize => 0;

        #endregion
    }
}
