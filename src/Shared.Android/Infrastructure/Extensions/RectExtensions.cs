/*
 * Hit-tests a point against a Rect with all four edges inclusive, unlike Rect.Contains(x, y),
 * which excludes right and bottom.
 */
using Android.Graphics;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class RectExtensions
	{
		public static bool IsPointInRect(this Rect rect, float x, float y)
		{
			return x >= rect.Left && x <= rect.Right &&
				y >= rect.Top && y <= rect.Bottom;
		}
	}
}
