/*
 * Placeholder card for grid layouts. It has the fixed id "Placeholder", reports no image, has
 * settable spans and defaults to a 120 by 120 unit size.
 */
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Content
{
    public sealed class PlaceHolderCardViewModel : BaseModel, IContentCardViewModel
    {
        public string CardId => "Placeholder";

        public ContentCardType CardType { get; set; }

        public bool HasImage => false;

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }

        public int UnitWidth { get; set; } = 120;

        public int UnitHeight { get; set; } = 120;

        public bool ShouldShowThumbnail { get; set; } = true;
    }
}
