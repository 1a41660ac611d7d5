/*
 * Contract for a view holder that exposes its item view and accepts x and y parallax values.
 */
using Android.Views;

namespace Shared.Android.Controls.RecylerView
{
    public interface IViewHolderWithParallax
    {
        View ItemView { get; }

        void ApplyParallax(double x, double y);
    }
}
