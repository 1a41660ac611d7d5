/*
 * Reports a layout change as a size change only when both new dimensions are nonzero and at least
 * one differs from before. Moves without resizing and collapses to zero return false.
 */
using Android.Views;

using static Android.Views.View;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class ViewLayoutChangeEventArgsExtensions
	{
		public static bool IsNonZeroSizeChange(this LayoutChangeEventArgs e)
		{
			int oldWidth = e.OldRight - e.OldLeft;
			int oldHeight = e.OldBottom - e.OldTop;
			int newWidth = e.Right - e.Left;
			int newHeight = e.Bottom - e.Top;

			return newWidth != 0 && newHeight != 0 && (newWidth != oldWidth || newHeight != oldHeight);
		}
	}
}
