/*
 * Entry point for the newsletters plugin. It claims no URLs, always returning false with a null
 * view-model type, and registers NewsletterCardStreamFactory under the layout name
 * NewsletterCardStream.
 */
using System;
using Plugins.Newsletters.Infrastructure.Layout;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Models;

namespace Plugins.Newsletters
{
    public class PluginSetup : IPluginSetup
    {
        public bool CanHandleUrl(string url, out Type viewModelType)
        {
            viewModelType = null;

            return false;
        }

        public void RegisterCardStreamFactories(CardLayoutFactoryManager manager)
        {
            manager.CardStreamFactoryConverter.RegisterCreationType("NewsletterCardStream", typeof(NewsletterCardStreamFactory));
        }
    }
}
