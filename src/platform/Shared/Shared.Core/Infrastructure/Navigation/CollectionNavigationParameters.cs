/*
 * Carries what a collection page needs: its address, edit, share and source addresses, title and
 * description.
 */
namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Parameters for viewing a curator page
    /// </summary>
    public class CollectionNavigationParameters : NavigationParameters
    {
        /// <summary>
        /// UrlKey is the parameter name that NavigatorExtensions and ProtocolNavigationParameters
        /// read a link's wrapped address from.
        /// </summary>
        public const string UrlKey = "Url";
        public const string EditUrlKey = "EditUrl";
        public const string TitleKey = "Title";
        public const string DescriptionKey = "Description";

        public string Url { get; set; }
        public string EditUrl { get; set; }
        /// <summary>
        /// ShareUrl and SourceUrl have no key constant, so callers read them by literal name.
        /// </summary>
        public string ShareUrl { get; set; }
        public string SourceUrl { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
