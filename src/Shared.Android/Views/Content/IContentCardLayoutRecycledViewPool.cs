using Shared.Core.Infrastructure.Layout;
using AndroidX.RecyclerView.Widget;

namespace Shared.Android.Views.Content
{
    /// <summary>
    /// Interface for morphing an AndroidX.RecyclerView.Widget.RecyclerView.RecycledViewPool into a holder of content card holders
    /// </summary>
    public interface IContentCardLayoutRecycledViewPool
    {
        /// <summary>
        /// Pool limits come from the given style info, so call this again when the info changes.
        /// </summary>
        void SetPoolMaxSizes(CardLayoutStyleInfo info);
    }
}
