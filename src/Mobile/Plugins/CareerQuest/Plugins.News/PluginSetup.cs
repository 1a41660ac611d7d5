using System;
using Shared.Core.Models;

namespace Plugins.News
{
    public class PluginSetup : IPluginSetup
    {
        public bool CanHandleUrl(string url, out Type viewModelType)
        {
            viewModelType = null;
            return false;
        }
    }
}
