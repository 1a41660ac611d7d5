namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Parameters for submitting app feedback
    /// </summary>
    public class FeedbackNavigationParameters : NavigationParameters
    {
        /// <summary>
        /// Stored as given. Nothing here checks it for null or empty.
        /// </summary>
        public string FeedbackId { get; set; }
    }
}
