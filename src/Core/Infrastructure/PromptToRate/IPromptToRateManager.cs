namespace Shared.Core.Infrastructure.PromptToRate
{
    /// <summary>
    /// Shows a prompt to the user asking them to rate our app in the marketplace
    /// </summary>
    public interface IPromptToRateManager
    {
        /// <summary>
        /// Prompts the user to rate this product
        /// </summary>
        void PromptUser();
    }
}
