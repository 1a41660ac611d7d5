using System;
using System.Text.RegularExpressions;
using Shared.Core.Models;
using Plugins.People.ViewModels;

namespace Plugins.People
{
    public class PluginSetup : IPluginSetup
    {
        #region IPluginSetup implementation

        public bool CanHandleUrl(string url, out Type viewModelType)
        {
            if (Regex.IsMatch(url, "https:\\/\\/((collections-host\\.example)|([\\w-]+\\.github\\.io))\\/[\\w-]+\\/api\\/people\\/collections\\/.+"))
            {
                viewModelType = typeof(PeopleCollectionViewModel);
                return true;
            }

            viewModelType = null;
            return false;
        }

        #endregion
    }
}
