/*
 * Adapts RecyclerView scroll callbacks to delegates, so callers can react to scrolling without
 * writing a subclass.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace Shared.Android.Infrastructure.Utilities
{
    public class RecyclerScrollListener : RecyclerView.OnScrollListener
    {
        private Action<RecyclerView, int, int> onScrolled;
        private Action<RecyclerView, int> onScrollStateChanged;

        /// <summary>
        /// Both delegates may be null. The state callback defaults to null, and a null delegate is
        /// simply skipped.
        /// </summary>
        public RecyclerScrollListener(Action<RecyclerView, int, int> onScrolled, Action<RecyclerView, int> onScrollStateChanged = null) : base() {
            this.onScrolled = onScrolled;
            this.onScrollStateChanged = onScrollStateChanged;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            // The base implementation runs before each delegate, so the platform behavior comes
            // ahead of the caller's.
            base.OnScrolled(recyclerView, dx, dy);
            onScrolled?.Invoke(recyclerView, dx, dy);
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
            onScrollStateChanged?.Invoke(recyclerView, newState);
        }
    }
}
