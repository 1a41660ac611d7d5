/*
 * Exposes a highlight's text and colors, with write-only string setters that convert a color
 * string through ToAndroidColor and store the result.
 */
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Content
{
    public class ContentCardHighlightViewModel : BaseModel
    {
        public string Text { get; set; }
        public global::Android.Graphics.Color TextColor { get; set; }
        public global::Android.Graphics.Color BackgroundColor { get; set; }

        /// <summary>
        /// There is no getter, so the string is not kept; only the converted Color is stored.
        /// </summary>
        public string TextColorString { set => this.TextColor = value.ToAndroidColor(); }

        public string BackgroundColorString { set => this.BackgroundColor = value.ToAndroidColor(); }
    }
}
