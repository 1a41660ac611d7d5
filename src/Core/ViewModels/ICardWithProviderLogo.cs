namespace Shared.Core.ViewModels 
{
    /**
     * A card with a provider logo
     */
    public interface ICardWithProviderLogo
    {
        /// <summary>
        /// A string rather than a Uri, unlike ClickUrl on sponsored cards.
        /// </summary>
        string ProviderLogoUrl { get; }
    }
}
