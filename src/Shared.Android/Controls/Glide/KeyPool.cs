/*
 * Pool of Key objects: Get reuses or creates a Key bound to this pool and fills in size and
 * config, so the key's own Offer returns it here.
 */
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class KeyPool : BaseKeyPool<Key>
    {
        #region Public API

        public Key Get(int size, Bitmap.Config config)
        {
            var result = this.Get();
            result.Init(size, config);
            return result;
        }

        #endregion

        #region Implementation

        protected override Key Create()
        {
            return new Key(this);
        }

        #endregion
    }
}
