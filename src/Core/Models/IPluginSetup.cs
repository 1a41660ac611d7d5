/*
 * Declares URL matching that reports, through an out parameter, which view model type to use.
 */
using System;

namespace Shared.Core.Models
{
    public interface IPluginSetup
    {
        bool CanHandleUrl(string url, out Type viewModelType);
    }
}
