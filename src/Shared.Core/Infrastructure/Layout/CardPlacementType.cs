namespace Shared.Core.Infrastructure.Layout
{
    public enum CardPlacementType
    {
        Regular = 0,

        /// <summary>
        /// Alias of Regular, with both equal to 0, so a switch cannot list both.
        /// </summary>
        None = Regular,

        /// <summary>
        /// CES: Immediate will break the loop if streams and will return the first card Immediate found
        /// and we move to the next row and next column without evaluating anythingelse
        /// </summary>
        Immediate
    }
}
