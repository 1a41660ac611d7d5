/*
 * A section of a layout: it is initialized at a start row and column, reports whether more cards
 * fit, then lays out cards, optionally with clean line breaks.
 */
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
    public interface ISection
    {
        bool IsInitialized { get; set; }

        void Initialize(AbstractLayout layout, int startRow, int startColumn);

        bool CanLayoutMoreCards();

        IEnumerable<AbstractCard> DoLayout(bool useCleanLineBreak);
    }
}
