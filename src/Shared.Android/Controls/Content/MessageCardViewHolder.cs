/*
 * Binds a ContentCardViewModel to a message card that has only a title and a button. The button's
 * text comes from the view model's CustomData, and a tap on it runs the base class's card
 * navigation. Bind adds the click handler and Clear removes it, so the two calls are paired.
 * Dispose runs Clear before releasing the view container.
 */
using Android.Views;
using Android.Widget;
using Android.Provider;
using Shared.Android.Controls;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure;
using Shared.Core.ViewModels.Content;
using Shared.Core.ViewModels;
using Shared.Core.Infrastructure.URLs;
using Android.OS;
using Resource = Shared.Android.Resource;

namespace Shared.Android.Views.Content
{
    public class MessageCardViewHolder : Controls.RecylerView.BaseCardViewHolder
	{
        protected readonly ViewContainer viewContainer;
		protected readonly TextView titleTextView;
		protected readonly Button button;

		public MessageCardViewHolder(View itemView) : base(itemView)
		{
            // The container wraps itemView.FindViewById for the lookups below and is disposed in
            // Dispose.
            viewContainer = new ViewContainer(itemView.FindViewById);
            titleTextView = viewContainer.FindViewById<TextView>(Resource.Id.CardMessage_title);
            button = viewContainer.FindViewById<Button>(Resource.Id.CardMessage_button);
		}

		public ContentCardViewModel ViewModel { get; private set; }

        public override void Bind(object viewModel)
		{
			base.Bind(viewModel);
            // A view model of another type leaves ViewModel null and the views unchanged.
            ViewModel = viewModel as ContentCardViewModel;
            if (ViewModel != null)
            {
                titleTextView.Text = ViewModel.Title;
                // CustomData must be non-null here, since ToString is called on it directly.
                button.Text = ViewModel.CustomData.ToString();
                button.Click += TriggerCardNavigation;
            }
		}

        public override void Clear()
        {
            if (titleTextView != null)
                titleTextView.Text = string.Empty;

            if (button != null)
            {
                // Removing the handler here balances the one added in Bind, so a reused holder
                // does not navigate twice per tap.
                button.Click -= TriggerCardNavigation;
                button.Text = string.Empty;
            }
            ViewModel = null;
            base.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clear runs first so the click handler is removed and the texts are reset before
                // the container is disposed.
                Clear();
                viewContainer.Dispose();
                ViewModel = null;
            }
            base.Dispose(disposing);
        }
    }
}
