using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Services
{
    /// <summary>
    /// CanHandleUrl has the same signature as on IPluginSetup. viewModelType is an out parameter,
    /// so it must be assigned even when false is returned.
    /// </summary>
    public interface IServicesManager
    {
        /// <summary>
        /// Fired when a user pins one or more services
        /// </summary>
        event EventHandler<PinnedServicesChangedEventArgs> PinnedServicesChanged;

        /// <summary>
        /// Returns a list of services, ordered by user preferences
        /// </summary>
        IList<ServiceDefinition> GetOrderedServices();

        /// <summary>
        /// Gets the service definition for a .NET type
        /// </summary>
        ServiceDefinition GetService(Type viewModelType);

        /// <summary>
        /// Reorders all the services based on the user's preferences
        /// </summary>
        Task ReorderServicesAsync(string serviceIdToMove, string serviceIdToMoveAfter = null);

        /// <summary>
        /// Returns true if any service can handle the passed URL, false otherwise
        /// </summary>
        bool CanHandleUrl(string url, out Type viewModelType);
    }
}
