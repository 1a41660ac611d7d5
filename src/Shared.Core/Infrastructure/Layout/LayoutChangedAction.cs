namespace Shared.Core.Infrastructure.Layout
{
    public enum LayoutChangedAction
    {
        Extend = 0,

        /// <summary>
        /// Alias of Extend, with both equal to 0, so a switch cannot list both.
        /// </summary>
        Insert = Extend,

        Refresh = 1,

        Replace = 2,

        Reset = 3,

        /// <summary>
        /// Used when cards are updated via <see cref="AbstractCard.UpdateFrom"/>
        /// </summary>
        Updated = 4
    }
}
