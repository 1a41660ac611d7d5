namespace Shared.Core.Infrastructure.Networking 
{
    /*
     * Suggestion for operations that could be high cost / high usage.
     * 
     * Standard
     * - Normal, preferred rate
     * 
     * Conservative
     * - High bandwidth operations, i.e. image downloading or high frequency updates
     * 
     * HighCost
     * - Big operations, such as downloading large bodies of data or files - might not
     * be a problem for some, but the user should be notified before we do this
     * 
     * None
     * - Don't run the operation at all
     */

    public enum NetworkCostSuggestion
    {
        Standard,
        Conservative,
        HighCost,
        /// <summary>
        /// None is last, not zero, so an unset suggestion defaults to Standard, which allows the
        /// operation rather than blocking it.
        /// </summary>
        None
    }
}
