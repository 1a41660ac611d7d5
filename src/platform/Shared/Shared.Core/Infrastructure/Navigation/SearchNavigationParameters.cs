namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Parameters for searching across all the content
    /// </summary>
    public class SearchNavigationParameters : NavigationParameters
    {
        /// <summary>
        /// Key for reading the search text. SearchText itself may be null or empty, and nothing
        /// here checks it.
        /// </summary>
        public const string SearchTextKey = "SearchText";

        public string SearchText { get; set; }
    }
}
