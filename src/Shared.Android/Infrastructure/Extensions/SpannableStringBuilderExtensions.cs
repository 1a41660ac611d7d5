/*
 * Append helpers for SpannableStringBuilder that can attach one or more style spans to exactly the
 * newly appended text. Each styled variant records the builder length before and after appending
 * and passes that range to SetSpan. The AppendLine variants go through the plain AppendLine, so
 * their span also covers the trailing newline.
 */
using Android.Runtime;
using Android.Text;
using Java.Lang;

using Shared.Android.Infrastructure.Utilities;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class SpannableStringBuilderExtensions
	{
		public static void AppendLine(this SpannableStringBuilder sb, string text)
		{
			sb.Append(text);
			// System.Environment.NewLine is "\n" on Android.
			sb.Append(System.Environment.NewLine);
		}

		public static void Append(this SpannableStringBuilder sb, string text, Object styleSpan, [GeneratedEnum] SpanTypes flags)
		{
			// Example: a builder holding "ab" and text "cd" give start 2 and end 4, so the span
			// covers only "cd".
			var startIndex = sb.Length();
			sb.Append(text);
			var endIndex = sb.Length();
			sb.SetSpan(styleSpan, startIndex, endIndex, flags);
		}

		public static void AppendLine(this SpannableStringBuilder sb, string text, Object styleSpan, [GeneratedEnum] SpanTypes flags)
		{
			var startIndex = sb.Length();
			sb.AppendLine(text);
			var endIndex = sb.Length();
			sb.SetSpan(styleSpan, startIndex, endIndex, flags);
		}

		public static void Append(this SpannableStringBuilder sb, string text, Object[] styleSpans, [GeneratedEnum] SpanTypes flags)
		{
			var startIndex = sb.Length();
			sb.Append(text);
			var endIndex = sb.Length();

			// Every span gets the same range and flags. A null array throws while enumerating,
			// after the text has already been appended.
			foreach (var styleSpan in styleSpans)
			{
				sb.SetSpan(styleSpan, startIndex, endIndex, flags);
			}
		}

		public static void AppendLine(this SpannableStringBuilder sb, string text, Object[] styleSpans, [GeneratedEnum] SpanTypes flags)
		{
			int startIndex = sb.Length();
			sb.AppendLine(text);
			int endIndex = sb.Length();

			foreach (var styleSpan in styleSpans)
			{
				sb.SetSpan(styleSpan, startIndex, endIndex, flags);
			}
		}
	}
}
