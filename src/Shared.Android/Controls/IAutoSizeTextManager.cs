/*
 * Declares an Android service that sizes text to fit views.
 */
#nullable enable

using Android.Content;
using Android.Widget;

namespace Shared.Android.Controls
{
    public interface IAutoSizeTextManager
    {
        void Reset();
        /// <summary>
        /// Size bounds are given in pixels and default to zero.
        /// </summary>
        void UpdateAutoSizeFont(
            TextView textView, string textToFit, int minTextSizePx = 0, int maxTextSizePx = 0);
        int GetTopicCardFontSizeDp(int width, Context? context);
    }
}
