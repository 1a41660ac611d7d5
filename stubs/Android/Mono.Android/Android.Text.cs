// Stand-in for the Android.Text namespace of Mono.Android: spannable text keeps its characters and spans, and a
// text layout places characters on a fixed grid (nothing measures glyphs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34
    }

    public interface ISpannable : Java.Lang.ICharSequence
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        Java.Lang.Object[] GetSpans(int queryStart, int queryEnd, Java.Lang.Class kind);

        int GetSpanStart(Java.Lang.Object tag);

        int GetSpanEnd(Java.Lang.Object tag);
    }

    public class SpannableStringBuilder : Java.Lang.Object, ISpannable
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<(Java.Lang.Object What, int Start, int End)> spans = new List<(Java.Lang.Object, int, int)>();

        /// <summary>The selection (start, end) set through Selection, or (-1, -1).</summary>
        public (int Start, int End) SelectionRange { get; set; } = (-1, -1);

        public int Length() => text.Length;

        public SpannableStringBuilder Append(string value)
        {
            text.Append(value);
            return this;
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // The flags are ignored: a span keeps the start and end it was given, so text appended
            // at its end never widens it, as an inclusive end would in Android.
            spans.RemoveAll(span => span.What == what);
            spans.Add((what, start, end));
        }

        public Java.Lang.Object[] GetSpans(int queryStart, int queryEnd, Java.Lang.Class kind)
        {
            return spans
                .Where(span => span.Start <= queryEnd && span.End >= queryStart && kind.Type.IsInstanceOfType(span.What))
                .Select(span => span.What)
                .ToArray();
        }

        public int GetSpanStart(Java.Lang.Object tag) => spans.Where(span => span.What == tag).Select(span => span.Start).DefaultIfEmpty(-1).First();

        public int GetSpanEnd(Java.Lang.Object tag) => spans.Where(span => span.What == tag).Select(span => span.End).DefaultIfEmpty(-1).First();

        public override string ToString() => text.ToString();
    }

    public static class Selection
    {
        public static void SetSelection(ISpannable text, int start, int stop)
        {
            // Only a SpannableStringBuilder keeps the selection and any other ISpannable is left
            // unchanged, whereas Android stores the selection as spans on every spannable.
            if (text is SpannableStringBuilder builder)
            {
                builder.SelectionRange = (start, stop);
            }
        }

        public static void RemoveSelection(ISpannable text) => SetSelection(text, -1, -1);
    }

    public class Layout : Java.Lang.Object
    {
        private readonly string[] lines;
        private readonly float charWidth;
        private readonly float lineHeight;

        public Layout(string text, float charWidth, float lineHeight)
        {
            lines = (text ?? string.Empty).Split('\n');
            this.charWidth = charWidth;
            this.lineHeight = lineHeight;
        }

        public int GetLineForVertical(int vertical) => Math.Clamp((int)(vertical / lineHeight), 0, lines.Length - 1);

        public int GetOffsetForHorizontal(int line, float horiz)
        {
            var start = lines.Take(line).Sum(text => text.Length + 1);
            return start + Math.Clamp((int)Math.Round(horiz / charWidth), 0, lines[line].Length);
        }
    }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
    }
}
