using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Shared.Android.Controls.RecylerView
{
    /// <summary>
    /// Must be implemented by all ViewHolderFactories. A ViewHolderFactory is responsible for
    /// generating the ViewHolders that will be used by the RecyclerView.
    /// </summary>
    public interface IViewHolderFactory
    {
        /// <summary>
        /// viewType lets one factory build a different holder kind for each adapter item type.
        /// </summary>
        RecyclerView.ViewHolder CreateViewHolder(View view, int viewType);
    }
}
