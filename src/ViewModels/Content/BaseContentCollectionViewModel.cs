using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Navigation;

namespace Shared.Core.ViewModels
{
    /// <summary>
    /// Class for view models responsible for displaying a collection of content
    /// </summary>
    public abstract class BaseContentCollectionViewModel : BaseViewModel, ICanThrowErrors
    {
        /// <summary>
        /// Gets the url for the content collection view model
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// Gets the edit url for the content collection view model
        /// </summary>
        public string EditUrl { get; private set; }

        // Gets or sets the share url for the content 
        public string ShareUrl { get; private set; }

        /// <summary>
        /// Gets or sets the contents source url. 
        /// </summary>
        public string SourceUrl { get; private set; }


        /// <summary>
        /// Gets the title for the content collection view model
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets the description for the content collection view model
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets the referring url (i.e. the page where we got navigated from)
        /// </summary>
        public string Referrer { get; set; }

        /// <summary>
        /// Gets info on if the current collection is a first party page
        /// </summary>
        public bool IsFirstPartyPage{ get; private set; }

        /// <summary>
        /// Initialize view model
        /// </summary>
        /// <param name="dataStore">app data stoire</param>
        public override void Init(IDataStore dataStore)
        {
           // Replaces the base Init. All values come from the CollectionNavigationParameters in
           // the data store.
           Init(dataStore.GetNavigationParameter<CollectionNavigationParameters>());
        }

        /// <summary>
        /// Initialize view model
        /// </summary>
        public void Init(CollectionNavigationParameters navigationParameters)
        {
            // A null parameters object passes null for every field.
            Init(navigationParameters?.Url, 
                navigationParameters?.EditUrl, 
                navigationParameters?.ShareUrl,
                navigationParameters?.SourceUrl, 
                navigationParameters?.Title, 
                navigationParameters?.Description, 
                navigationParameters?.Referrer);
        }

        /// <summary>
        /// Initialize view model
        /// </summary>
        public void Init(string collectionUrl, 
            string editUrl, 
            string shareUrl, 
            string sourceUrl,
            string title, 
            string description, 
            string referrer)
        {
            // Url, EditUrl, ShareUrl and SourceUrl have private setters, so only Init changes
            // them. This keeps IsFirstPartyPage matched to Url.
            Url = collectionUrl;
            EditUrl = editUrl;
            ShareUrl = shareUrl;
            SourceUrl = sourceUrl;
            // Computed from Url only here. It is not recalculated later.
            IsFirstPartyPage = Url.IsFirstPartyUrl();

            Title = title;
            Description = description;
            Referrer = referrer;
        }

        /// <summary>
        /// Called when a share action is performed for the Content
        /// </summary>
        public void LogShareAction()
        {
        }
    }
}
