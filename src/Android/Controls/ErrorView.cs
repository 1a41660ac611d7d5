/*
 * Displays an error context's current error as a layout added to the container, and removes it
 * when the context resets or the view is disposed. The constructor subscribes to the context's
 * events and shows any error already set. The event handlers post Show and Hide through the
 * container, so both run on the UI thread. Show inflates the layout once and then only rewrites
 * its texts. The retry button's action runs after the layout is gone.
 */
using System;
using Android.Views;
using Android.Widget;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels;

namespace Shared.Android.Controls
{
	/// <summary>
	/// Shows the errors of an error context over a container: the message, the details and, when the error can be
	/// retried, a retry button. The error is marked handled; a reset of the context takes the view away.
	/// </summary>
	public sealed class ErrorView : IDisposable
	{
		private readonly ViewGroup container;
		private readonly IErrorContext errorContext;
		private readonly IStrings strings;
		private View errorLayout;
		private TextView messageTextView;
		private TextView detailsTextView;
		private Button retryButton;
		/// <summary>
		/// The error on screen, whose retry action the button runs; Hide clears it.
		/// </summary>
		private IError shownError;
		private bool isDisposed;

		public ErrorView(ViewGroup container, IErrorContext errorContext)
		{
			this.container = container;
			this.errorContext = errorContext;
			strings = Locator.Instance.Resolve<IStrings>();

			this.errorContext.OnError += OnError;
			this.errorContext.OnReset += OnReset;

			if (this.errorContext.Error != null)
			{
				Show(this.errorContext.Error);
			}
		}

		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			errorContext.OnError -= OnError;
			errorContext.OnReset -= OnReset;
			Hide();
			isDisposed = true;
		}

		private void OnError(object sender, IError error)
		{
			// Set at once, before the posted Show runs, so it is already true when the event
			// returns.
			error.Handled = true;
			container.Post(() => Show(error));
		}

		private void OnReset(object sender, EventArgs e)
		{
			container.Post(Hide);
		}

		private void Show(IError error)
		{
			// A Show posted before Dispose can still run afterwards; without this check it would
			// add the layout again.
			if (isDisposed)
			{
				return;
			}

			if (errorLayout == null)
			{
				errorLayout = LayoutInflater.From(container.Context).Inflate(Resource.Layout.error_view, container, false);
				messageTextView = errorLayout.FindViewById<TextView>(Resource.Id.errorMessageTextView);
				detailsTextView = errorLayout.FindViewById<TextView>(Resource.Id.errorDetailsTextView);
				retryButton = errorLayout.FindViewById<Button>(Resource.Id.errorRetryButton);
				retryButton.Click += OnRetryClick;
				container.AddView(errorLayout);
			}

			shownError = error;
			// A null message falls back to the localized generic text.
			messageTextView.Text = error.Message ?? strings.GetString("error_message");
			detailsTextView.Text = error.Details;
			detailsTextView.Visibility = string.IsNullOrEmpty(error.Details) ? ViewStates.Gone : ViewStates.Visible;
			retryButton.Visibility = error.RetryAction != null ? ViewStates.Visible : ViewStates.Gone;
		}

		private void Hide()
		{
			if (errorLayout == null)
			{
				return;
			}

			// Unhooked before the layout is disposed, so a later inflate attaches exactly one
			// handler.
			retryButton.Click -= OnRetryClick;
			container.RemoveView(errorLayout);
			errorLayout.Dispose();
			errorLayout = null;
			shownError = null;
		}

		private void OnRetryClick(object sender, EventArgs e)
		{
			// Read before Hide, which sets shownError to null.
			var retry = shownError?.RetryAction;
			Hide();
			retry?.Invoke();
		}
	}
}
