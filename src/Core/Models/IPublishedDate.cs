/*
 * Exposes a publish time as long and short date and time strings and as UTC ticks, with two
 * methods that build display text.
 */
namespace Shared.Core.Models 
{
    public interface IPublishedDate
    {
        string LongDate { get; }
        string LongTime { get; }
        string ShortDate { get; }
        string ShortTime { get; }
        long UtcTicks { get; }

        string GetDisplayText();
        string GetLongDisplayText();
    }
}
