/*
 * A named layout style that has a display name and reports its current CardLayoutStyleInfo.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardLayoutStyle
    {
        string StyleName { get; }

        string DisplayName { get; }

        CardLayoutStyleInfo GetCurrentStyleInfo();
    }
}
