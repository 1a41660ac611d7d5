/*
 * Base view holder for cards. It remembers the bound view model and tells it when it becomes
 * visible. It also offers a click-style handler that raises CardNavigation and then asks the view
 * model to open its URL.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Shared.Core.ViewModels;

namespace Shared.Android.Controls.RecylerView
{
    public abstract class BaseCardViewHolder : RecyclerView.ViewHolder
    {
        public BaseCardViewHolder(View itemView) : base(itemView)
        {
        }

        public event EventHandler<CardNavigationEventArgs> CardNavigation;

        public object ViewModel { get; private set; }

        /// <summary>
        /// Overrides should call this so ViewModel is set and visibility-aware view models get
        /// NotifyVisible on every bind.
        /// </summary>
        public virtual void Bind(object viewModel)
        {
            ViewModel = viewModel;
            (ViewModel as IVisibilityAware)?.NotifyVisible();
        }

        public virtual void Clear()
        {
            ViewModel = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the view model and all event subscribers releases references the holder
                // would otherwise keep.
                ViewModel = null;
                CardNavigation = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Matches the EventHandler signature so it can be attached to a view's click event. View
        /// models without URL navigation are ignored, and subscribers are notified before
        /// NavigateToUrl runs.
        /// </summary>
        protected void TriggerCardNavigation(object sender, EventArgs e)
        {
            var vm = ViewModel as ICardWithUrlNavigation;
            if (vm != null)
            {
                CardNavigation?.Invoke(this, new CardNavigationEventArgs(vm));
                vm.NavigateToUrl();
            }
        }
    }
}
