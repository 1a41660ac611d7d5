/*
 * Standard layouts by column count, 2, 4 or 6, matching NumColumns in FactoryWarmUp's layout text.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public enum StandardCardLayoutType
    {
        MobileTwoColumns = 0,

        TabletFourColumns = 1,

        TabletSixColumns = 2
    }
}
