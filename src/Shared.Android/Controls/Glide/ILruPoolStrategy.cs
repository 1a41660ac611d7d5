/*
 * Contract for a bitmap store: put a bitmap, get one by width, height and config, remove the last
 * one.
 */
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public interface ILruPoolStrategy
    {
        void Put(Bitmap bitmap);

        Bitmap Get(int width, int height, Bitmap.Config config);

        Bitmap RemoveLast();
    }
}
