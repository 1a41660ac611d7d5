/*
 * Detects multi-touch pointer down or up events by masking a MotionEvent's action with the
 * PointerDown and PointerUp bits. Pointer index bits packed into the action therefore don't
 * prevent a match.
 */
using Android.Views;
using System;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class MotionEventExtensions
	{
		public static bool IsFingerChangeEvent(this MotionEvent ev)
		{
			return ((ev.Action & MotionEventActions.PointerDown) == MotionEventActions.PointerDown ||
				 (ev.Action & MotionEventActions.PointerUp) == MotionEventActions.PointerUp);
		}
	}
}
