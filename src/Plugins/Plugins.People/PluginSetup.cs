/*
 * Entry point for the People plugin. It maps people-collection URLs to PeopleCollectionViewModel
 * and registers three card stream factories under the names that layouts use.
 */
using System;
using System.Text.RegularExpressions;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Models;
using Plugins.People.Infrastructure.Layout;
using Plugins.People.ViewModels;

namespace Plugins.People
{
    public class PluginSetup : IPluginSetup
    {
        #region IPluginSetup implementation

        public bool CanHandleUrl(string url, out Type viewModelType)
        {
            // The pattern is unanchored, so a match anywhere in url counts. It needs https, then
            // host collections-host.example or any github.io subdomain, then one path segment.
            // After that come api/people/collections/ and at least one more character. For
            // example, a github.io subdomain, the segment demo, then api/people/collections/42.
            if (Regex.IsMatch(url, "https:\\/\\/((collections-host\\.example)|([\\w-]+\\.github\\.io))\\/[\\w-]+\\/api\\/people\\/collections\\/.+"))
            {
                viewModelType = typeof(PeopleCollectionViewModel);
                return true;
            }

            viewModelType = null;
            return false;
        }

        #endregion

        public void RegisterCardStreamFactories(CardLayoutFactoryManager manager)
        {
            manager.CardStreamFactoryConverter.RegisterCreationType("PeopleCardStream", typeof(PeopleCardStreamFactory));
            manager.CardStreamFactoryConverter.RegisterCreationType("SearchPeopleCardStream", typeof(SearchPeopleCardStreamFactory));
            manager.CardStreamFactoryConverter.RegisterCreationType("UrlPeopleCardStream", typeof(UrlPeopleCardStreamFactory));
        }
    }
}
