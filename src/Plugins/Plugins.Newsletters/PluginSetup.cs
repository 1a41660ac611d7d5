using System;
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
    }
}
