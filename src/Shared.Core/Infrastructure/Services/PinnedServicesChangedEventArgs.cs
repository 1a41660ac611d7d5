/*
 * Event data carrying the pinned service definitions after a change; the sequence is kept as
 * passed in.
 */
using System;
using System.Collections.Generic;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Services
{
    public class PinnedServicesChangedEventArgs : EventArgs
    {
        public PinnedServicesChangedEventArgs(IEnumerable<ServiceDefinition> pinnedServices)
        {
            PinnedServices = pinnedServices;
        }

        public IEnumerable<ServiceDefinition> PinnedServices { get; }
    }
}
