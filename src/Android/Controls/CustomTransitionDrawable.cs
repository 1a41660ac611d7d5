/*
 * A two-layer drawable that fades its second layer in over the first for a given duration, then
 * invokes a completion callback. StartTransition arms it, and each Draw advances the alpha from
 * elapsed uptime and invalidates itself until the fade completes. With a single layer, it just
 * draws that layer.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Shared.Android.Controls
{
	public class CustomTransitionDrawable : LayerDrawable
	{
		private enum TransitionState
		{
			TransitionStarting,
			TransitionRunning,
			TransitionNone
		}

		/// <summary>
		/// StartTransition sets Starting, and the first Draw moves it to Running, so timing begins
		/// at the first frame drawn.
		/// </summary>
		private TransitionState mTransitionState = TransitionState.TransitionNone;
		private long mStartTimeMillis;
		private int mFrom;
		private int mTo;
		private long mDuration;
		private long mOriginalDuration;
		private int mAlpha;
		private bool mCrossFade;
		private System.Action mCompletedEvent;

		public CustomTransitionDrawable(Drawable[] layers, System.Action completedEvent) : base(layers)
		{
			if (layers == null || layers.Length > 2) throw new ArgumentException("CustomTransitionDrawable layers should not be null and have a maximum of 2 drawables");
			mCompletedEvent = completedEvent;
		}

		public void StartTransition(long durationMillis)
		{
			mFrom = 0;
			mTo = 255;
			mAlpha = 0;
			mDuration = mOriginalDuration = durationMillis;
			mTransitionState = TransitionState.TransitionStarting;
			InvalidateSelf();
		}

		public void ResetTransition()
		{
			mAlpha = 0;
			mTransitionState = TransitionState.TransitionNone;
			InvalidateSelf();
		}

		public override void Draw(Canvas canvas)
		{
			if (NumberOfLayers == 1)
			{
				var layerDrawable = GetDrawable(0);
				if (IsValidDrawable(layerDrawable)) layerDrawable.Draw(canvas);

				return;
			}

			var done = true;
			switch (mTransitionState)
			{
				case TransitionState.TransitionStarting:
					mStartTimeMillis = SystemClock.UptimeMillis();
					done = false;
					mTransitionState = TransitionState.TransitionRunning;
					break;
				case TransitionState.TransitionRunning:
					if (mStartTimeMillis >= 0)
					{
						// For example, with a 400 ms duration and 100 ms elapsed, normalized is
						// 0.25 and mAlpha becomes (int)63.75, which is 63.
						var normalized = (float) (SystemClock.UptimeMillis() - mStartTimeMillis) / mDuration;
						done = normalized >= 1.0f;
						normalized = System.Math.Min(normalized, 1.0f);
						mAlpha = (int) (mFrom + (mTo - mFrom) * normalized);
					}

					break;
			}

			var currentAlpha = mAlpha;
			var crossFade = mCrossFade;

			var bottomDrawable = GetDrawable(0);
			if (!IsValidDrawable(bottomDrawable)) return;

			var topDrawable = GetDrawable(1);
			if (!IsValidDrawable(topDrawable)) return;

			// Done is also true in the None state. The callback is cleared after it runs, so it
			// fires at most once per instance.
			if (done)
			{
				// Without cross-fade, the bottom layer stays beneath; with it, the bottom layer is
				// dropped once the top is fully opaque.
				if (!crossFade || currentAlpha == 0) bottomDrawable.Draw(canvas);

				if (currentAlpha == 0xff) topDrawable.Draw(canvas);

				mCompletedEvent?.Invoke();

				mCompletedEvent = null;

				return;
			}

			Drawable drawable = bottomDrawable;
			// The bottom layer fades out as the top fades in; both alphas are restored to 255
			// afterwards so the layer drawables are not left translucent.
			if (crossFade) drawable.SetAlpha(0xff - currentAlpha);

			drawable.Draw(canvas);

			if (crossFade) drawable.SetAlpha(0xff);

			if (currentAlpha > 0)
			{
				drawable = topDrawable;
				drawable.SetAlpha(currentAlpha);
				drawable.Draw(canvas);
				drawable.SetAlpha(0xff);
			}

			if (!done) InvalidateSelf();
		}

		public void SetCrossFadeEnabled(bool enabled) { mCrossFade = enabled; }

		public bool IsCrossFadeEnabled() { return mCrossFade; }

		/// <summary>
		/// Skips null layers and bitmap layers whose bitmap has been recycled, since drawing a
		/// recycled bitmap throws.
		/// </summary>
		private static bool IsValidDrawable(Drawable drawable)
		{
			if (drawable == null) return false;

			var bitmapDrawable = drawable as BitmapDrawable;

			return bitmapDrawable?.Bitmap == null || !bitmapDrawable.Bitmap.IsRecycled;
		}
	}
}
