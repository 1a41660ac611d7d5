using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Parameters for viewing a specific content
    /// </summary>
    public class ContentNavigationParameters : NavigationParameters
    {
        /// <summary>
        /// For protocol links this decides whether navigation goes to a topic or falls through to a
        /// dispatcher.
        /// </summary>
        public ContentType ContentType { get; set; }

        public string Url { get; set; }

        public string Title { get; set; }
    }
}
