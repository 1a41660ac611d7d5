/*
 * Text card layouts with five distinct values, 0 to 4; the later members are aliases that share
 * those values, e.g. SingleColumn equals TwoColumnSlim (0).
 */
namespace Shared.Core.Infrastructure.Layout
{
    public enum TextCardLayoutType
    {
        TwoColumnSlim = 0,

        TwoColumnWide = 1,

        FourColumnUltraSlim = 2,

        FourColumnSlim = 3,

        FourColumnWide = 4,

        /// <summary>
        /// An alias compares equal to its target, so a switch cannot list both as case labels.
        /// </summary>
        SingleColumn = TwoColumnSlim,

        TwoColumn = TwoColumnWide,

        FourColumnCondensed = FourColumnUltraSlim,

        FourColumnExpanded = FourColumnWide,

        FourColumnNewsFeedCondensed = FourColumnSlim
    }
}
