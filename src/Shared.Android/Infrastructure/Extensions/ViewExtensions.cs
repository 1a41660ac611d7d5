/*
 * View helpers for context lookup and screen geometry. FindBaseContext and FindBaseActivity walk
 * the ContextWrapper chain with a step limit so an unusual chain can't loop forever. The geometry
 * methods build screen-coordinate rectangles, and the draggable checks compare a view's rectangle
 * with a container view's rectangle or with the visible display frame in three ways: fully inside,
 * center inside, or overlapping.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

using Shared.Core.Infrastructure;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class ViewExtensions
	{
		/// <summary>
		/// Caps how many contexts the walks visit. Because of the pre-decrement, at most 9 wrappers
		/// are unwrapped.
		/// </summary>
		private const int MaxDrill = 10;

		public static Context FindBaseContext(this View view)
		{
			var drillContext = view?.Context;
			var maxDrill = MaxDrill;

			// An Activity is itself a ContextWrapper, so this walks past any activity to the
			// innermost context. If the cap is reached, a wrapper can still be returned.
			while (drillContext is ContextWrapper wrapper)
			{
				if (--maxDrill == 0)
				{
					break;
				}

				drillContext = wrapper.BaseContext;
			}

			return drillContext;
		}

		public static Activity FindBaseActivity(this View view)
		{
			var maxDrill = MaxDrill;

			var drillContext = view?.Context;
			// A context that is neither an Activity nor a ContextWrapper is never replaced, so the
			// loop spins until the counter hits 0 and then returns null.
			while (drillContext != null && --maxDrill != 0)
			{
				if (drillContext is Activity activity)
				{
					return activity;
				}

				if (drillContext is ContextWrapper wrapper)
				{
					drillContext = wrapper.BaseContext;
				}
			}

			return null;
		}

		public static Rect GetScreenLocationRect(this View view)
		{
			ArgumentValidator.ValidateNull(nameof(view), view);
			var viewBounds = new int[2];
			view.GetLocationOnScreen(viewBounds);
			// Example: a view at screen (100, 200) sized 50x30 gives Rect(100, 200, 150, 230).
			return new Rect(viewBounds[0], viewBounds[1], viewBounds[0] + view.Width, viewBounds[1] + view.Height);
		}

		public static Rect GetScreenBounds(this View view)
		{
			var screenRect = new Rect();
			// The visible display frame of the view's window serves as the container for the
			// screen-bound checks.
			view.GetWindowVisibleDisplayFrame(screenRect);
			return screenRect;
		}

		// What conditions are required for view within a view (ie. Panel) to be considered 
		// fully draggable to the edge of the panel.
		#region Draggable Check methods.

		public static bool IsFullyWithinBounds(this View view, View container)
		{
			return IsFullyWithinBounds(view.GetScreenLocationRect(), container.GetScreenLocationRect());
		}

		public static bool IsCenterWithinBounds(this View view, View container)
		{
			return IsCenterWithinBounds(view.GetScreenLocationRect(), container.GetScreenLocationRect());
		}

		public static bool IsMarginallyWithinBounds(this View view, View container)
		{
			return IsMarginallyWithinBounds(view.GetScreenLocationRect(), container.GetScreenLocationRect());
		}

		public static bool IsFullyWithinScreenBounds(this View view)
		{
			return IsFullyWithinBounds(view.GetScreenLocationRect(), view.GetScreenBounds());
		}

		public static bool IsCenterWithinScreenBounds(this View view)
		{
			return IsCenterWithinBounds(view.GetScreenLocationRect(), view.GetScreenBounds());
		}

		public static bool IsMarginallyWithinScreenBounds(this View view)
		{
			return IsMarginallyWithinBounds(view.GetScreenLocationRect(), view.GetScreenBounds());
		}

		private static bool IsFullyWithinBounds(Rect viewRect, Rect containerRect)
		{
			// Rect.Contains(Rect) accepts equal edges and returns false when the container is
			// empty.
			return containerRect.Contains(viewRect);
		}

		private static bool IsCenterWithinBounds(Rect viewRect, Rect containerRect)
		{
			// Example: a view Rect(0, 0, 10, 10) has its center at (5, 5), tested with inclusive
			// edges.
			return containerRect.IsPointInRect(viewRect.ExactCenterX(), viewRect.ExactCenterY());
		}

		private static bool IsMarginallyWithinBounds(Rect viewRect, Rect containerRect)
		{
			// Intersects needs a positive overlap, so rectangles that only share an edge count as
			// outside.
			return containerRect.Intersects(viewRect.Left, viewRect.Top, viewRect.Right, viewRect.Bottom);
		}

		#endregion Draggable Methods
	}
}
