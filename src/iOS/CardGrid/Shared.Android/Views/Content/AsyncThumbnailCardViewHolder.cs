using System;
using System.Threading;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Card;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Content;
using static Google.Android.Material.Card.MaterialCardView;
using Orientation = Android.Widget.Orientation;
using Android.Graphics;
using Android.Content;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Util;

using App = Android.App.Application;

namespace Shared.Android.Views.Content
{
	/// <summary>
	/// A simple helper to manage setting of text, and illustration assets on a card.
	/// </summary>
	public abstract class AsyncThumbnailCardViewHolder : ThumbnailCardViewHolder
	{
		protected readonly ProgressBar progressBar;
		protected readonly ViewGroup cardBody;
		protected BaseViewModel viewModel;
		/// <summary>
		/// The token source is replaced on every Set and cancelled on Clear. Posted UI updates
		/// capture its token, so callbacks queued for an earlier binding are dropped.
		/// </summary>
		protected CancellationTokenSource cancellationToken;

		public AsyncThumbnailCardViewHolder(View itemView, bool hasThumbnail, bool hasTopic)
			: base(itemView, hasThumbnail, hasTopic, false)
		{
			progressBar = viewContainer.FindViewById<ProgressBar>(Resource.Id.progressLayout);
			cardBody = viewContainer.FindViewById<ViewGroup>(Resource.Id.cardBody);
		}

		public override void Clear()
		{
			// Cancel before unhooking the handlers, so busy or error updates already queued on the
			// main looper for the old view model do nothing.
			cancellationToken?.CancelAndDispose();
			cancellationToken = null;

			if (viewModel != null)
			{
				viewModel.PropertyChanged -= OnViewModelPropertyChanged;
				viewModel.BusyContext.IsBusyChanged -= BusyContext_IsBusyChanged;
				viewModel.ErrorContext.OnError -= ErrorContext_OnError;
				viewModel = null;
			}
			base.Clear();
		}

		protected abstract void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e);

		protected virtual void Set(BaseViewModel viewModel)
		{
			this.viewModel = viewModel;
			if (this.viewModel != null)
			{
				// cancel any pending downloads
				cancellationToken?.CancelAndDispose();
				cancellationToken = null;

				// retain a new token for downloads
				cancellationToken = new CancellationTokenSource();
				// Removing before adding keeps a single subscription when the same view model is
				// set twice.
				this.viewModel.PropertyChanged -= OnViewModelPropertyChanged;
				this.viewModel.PropertyChanged += OnViewModelPropertyChanged;

				// we handle the IsBusy state at this level
				this.viewModel.BusyContext.IsBusyChanged -= BusyContext_IsBusyChanged;
				this.viewModel.BusyContext.IsBusyChanged += BusyContext_IsBusyChanged;

				// we handle the Error state at this level
				this.viewModel.ErrorContext.OnError -= ErrorContext_OnError;
				this.viewModel.ErrorContext.OnError += ErrorContext_OnError;

				// quickly initialize the busy state
				SetBusy();
			}
		}


		protected void BusyContext_IsBusyChanged(object sender, EventArgs e)
		{
			// Null means the holder was cleared or never bound, so nothing is posted.
			if (cancellationToken == null) { return; }

			// this really only applies to off-thread changes of the busy state
			var handler = new Handler(Looper.MainLooper);
			// Capture the token now rather than reading the field later. The field is replaced on
			// rebind, and the posted callback must test the token of the binding that raised the
			// event.
			var token = cancellationToken.Token;
			handler.Post(() =>
			{
				if (token.IsCancellationRequested) { return; }

				SetBusy();
			});
		}

		protected void ErrorContext_OnError(object sender, IError e)
		{
			if (cancellationToken == null) { return; }

			// this really only applies to off-thread changes of the busy state
			var handler = new Handler(Looper.MainLooper);
			var token = cancellationToken.Token;
			handler.Post(() =>
			{
				if (token.IsCancellationRequested) { return; }

				SetError();
			});
		}

		protected abstract void SetBusy();
		protected abstract void SetError();
	}
}
