/*
 * Describes one content card. It has a settable card type, row and column spans, unit width and
 * height, and a thumbnail flag, and it raises property change notifications.
 */
using System.ComponentModel;

using Shared.Core.Infrastructure.Layout;

namespace Shared.Core.ViewModels.Content 
{
    public interface IContentCardViewModel : ICard, INotifyPropertyChanged
    {
        ContentCardType CardType { get; set; }
        bool HasImage { get; }
        int RowSpan { get; set; }
        int ColumnSpan { get; set; }
        int UnitWidth { get; set; }
        int UnitHeight { get; set; }
        bool ShouldShowThumbnail { get; set; }
    }
}
