/*
 * Adds the news plugin's three card stream factory types to the layout converter under the names
 * that layout data uses to select them. The plugin handles no URLs.
 */
using System;
using Plugins.News.Infrastructure.Layout;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Models;

namespace Plugins.News
{
    public class PluginSetup : IPluginSetup
    {
        public bool CanHandleUrl(string url, out Type viewModelType)
        {
            // Always declines, so URL routing never selects a view model from this plugin.
            viewModelType = null;
            return false;
        }

        public void RegisterCardStreamFactories(CardLayoutFactoryManager manager)
        {
            manager.CardStreamFactoryConverter.RegisterCreationType("NewsCardStream", typeof(NewsCardStreamFactory));
            manager.CardStreamFactoryConverter.RegisterCreationType("SearchNewsCardStream", typeof(SearchNewsCardStreamFactory));
            manager.CardStreamFactoryConverter.RegisterCreationType("FakeNewsCardStream", typeof(FakeNewsCardStreamFactory));
        }
    }
}
