using System;
using System.Collections.Generic;
using System.Drawing;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;

namespace Shared.Android.Controls
{
	public class AutoSizeTextManager : IAutoSizeTextManager
	{
		public void Reset()
		{
			autoFontSizes.Clear();
		}

		public void UpdateAutoSizeFont(TextView textView, string textToFit, int minTextSizePx = 0, int maxTextSizePx = 0)
		{
			// The cache key is the view's current size, the text and both limits, so any change to
			// one of them measures again. textToFit must not be null, because the key hashes it.
			var key = new SizeKey {Bounds = new Rectangle(0, 0, textView.Width, textView.Height), Text = textToFit, MinTextSizePx = minTextSizePx, MaxTextSizePx = maxTextSizePx};
			if (autoFontSizes.TryGetValue(key, out var autoFontSize))
			{
				if (textView.TextSize != autoFontSize) textView.SetTextSize(ComplexUnitType.Px, autoFontSize);
				// Already set final font size, so exit out.
				return;
			}

			var previousText = textView.Text;
			var previousFormattedText = textView.TextFormatted;
			textView.Text = textToFit;

			if (minTextSizePx > 0 || maxTextSizePx > 0)
			{
				var step = 1;
				minTextSizePx = Math.Max(1, minTextSizePx);
				// A missing max, or one not above min, becomes the view height but never less than
				// min + 1. For example, min 12, max 0 and height 40 give 12..40, while height 10
				// gives 12..13.
				if (maxTextSizePx <= minTextSizePx) maxTextSizePx = Math.Max(textView.Height, minTextSizePx + step);
				TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(textView, minTextSizePx, maxTextSizePx, step, (int) ComplexUnitType.Px);
			}
			else TextViewCompat.SetAutoSizeTextTypeWithDefaults(textView, TextViewCompat.AutoSizeTextTypeUniform);

			// Floored to whole pixels, so 17.6 is stored and applied as 17.
			var autoFontSizePx = (int) Math.Floor(textView.TextSize);

			// Set previous formatting back so that the change in font does not trigger new layout pass.
			TextViewCompat.SetAutoSizeTextTypeWithDefaults(textView, TextViewCompat.AutoSizeTextTypeNone);
			// Auto-size is switched off before the size is fixed, so putting back the earlier text
			// keeps this size.
			textView.SetTextSize(ComplexUnitType.Px, autoFontSizePx);
			// Formatted text is restored first so its spans survive.
			if (previousFormattedText != null) textView.TextFormatted = previousFormattedText;
			else if (!string.IsNullOrEmpty(previousText)) textView.Text = previousText;
			else textView.Text = string.Empty;

			autoFontSizes[key] = autoFontSizePx;
		}

		public int GetTopicCardFontSizeDp(int width, Context context)
		{
			// https://developer.android.com/reference/android/content/res/Configuration#densityDpi
			// We use a different font size depending on the devices dpi, cutoff points where
			// chosen based on max number of cards per row, so exact sizes are fudged for mid & high cutoff.
			// Low will have to be configured on its own if needed.
			var dpiScaling = (int) context.Resources.DisplayMetrics.DensityDpi / (float) DisplayMetricsDensity.Default;
			// DisplayMetricsDensity.Default is 160 dpi. For example, 600 px at 480 dpi is 200 dp
			// and returns 18, while 900 px is 300 dp and returns 21.
			var dpWidth = (int)Math.Round(width / dpiScaling);
			if (dpWidth >= 275) return 21;
			if (dpWidth >= 250) return 20;
			if (dpWidth >= 225) return 19;

			return 18;
		}

		private Dictionary<SizeKey, int> autoFontSizes = new Dictionary<SizeKey, int>();

		private struct SizeKey
		{
			public Rectangle Bounds;
			public string Text;
			public int MinTextSizePx;
			public int MaxTextSizePx;

			#region Custom equatable

			/// <summary>
			/// Hashes the same four fields that Equals compares.
			/// </summary>
			public override int GetHashCode() => (((((unchecked((17 * 23) + Bounds.GetHashCode())) * 23) + Text.GetHashCode()) * 23) + MinTextSizePx.GetHashCode()) * 23 + MaxTextSizePx.GetHashCode();

			public override bool Equals(object obj)
			{
				if (obj is SizeKey key) return Bounds == key.Bounds && Text == key.Text && MinTextSizePx == key.MinTextSizePx && MaxTextSizePx == key.MaxTextSizePx;

				return false;
			}

			#endregion
		}
	}
}
