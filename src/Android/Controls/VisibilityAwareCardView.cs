/*
 * A CardView that raises VisibleOnScreen while it is visible and passes the IsCenterWithinBounds
 * check against every list or scrolling ancestor. On attach it registers a scroll listener with
 * each such ancestor and checks once; every scroll rechecks, so the event can fire many times.
 * Detach unregisters the listeners.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.View;
using Shared.Android.Infrastructure.Extensions;

namespace Shared.Android.Controls
{
	public class VisibilityAwareCardView : CardView, ViewTreeObserver.IOnScrollChangedListener
	{
		public event EventHandler VisibleOnScreen;

		private List<View> scrollableParents = new List<View>();

		public VisibilityAwareCardView(Context context) : base(context) { }

		public VisibilityAwareCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			IViewParent parent = Parent;
			// The walk stops at the first parent that is not a View, which is the top of the view
			// hierarchy.
			while (parent is View parentAsView)
			{
				if (parentAsView is AbsListView || parentAsView is IScrollingView)
				{
					parentAsView.ViewTreeObserver.AddOnScrollChangedListener(this);
					scrollableParents.Add(parentAsView);
				}

				parent = parentAsView.Parent;
			}

			// Checking on attach lets a card that is already in view report without any scrolling.
			NotifyVisibleIfAppropriate();
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			foreach (var parent in scrollableParents) parent.ViewTreeObserver.RemoveOnScrollChangedListener(this);

			scrollableParents.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) VisibleOnScreen = null;
			scrollableParents.Clear();

			base.Dispose(disposing);
		}

		public void OnScrollChanged() { NotifyVisibleIfAppropriate(); }

		private void NotifyVisibleIfAppropriate()
		{
			if (Visibility != ViewStates.Visible) return;

			// Every scrollable ancestor must pass the check and be Visible; with no such
			// ancestors, only the card's own visibility counts.
			foreach (var parent in scrollableParents)
				if (this.IsCenterWithinBounds(parent) == false || parent.Visibility != ViewStates.Visible)
					return;

			VisibleOnScreen?.Invoke(this, EventArgs.Empty);
		}
	}
}
