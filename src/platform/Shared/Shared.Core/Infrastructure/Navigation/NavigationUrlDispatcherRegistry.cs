/*
 * Maps a controller name to the IProtocolDispatcher that handles it and reports each dispatch as
 * one of three results. NavigatorExtensions passes a protocol link's host as the controller.
 */
using System.Collections.Generic;
using Shared.Core.Infrastructure.Launch;

namespace Shared.Core.Infrastructure.Navigation
{
    public sealed class NavigationUrlDispatcherRegistry
    {
        readonly Dictionary<string, IProtocolDispatcher> dispatcherFuncs = new Dictionary<string, IProtocolDispatcher>();

        public void RegisterDispatcher(string controller, IProtocolDispatcher func)
        {
            // The first registration wins: a later one for the same controller is ignored, not
            // swapped in.
            if (!dispatcherFuncs.ContainsKey(controller))
            {
                dispatcherFuncs[controller] = func;
            }
        }

        public UrlDispatchReturnCode Dispatch(string controller, ProtocolParts parameters)
        {
            IProtocolDispatcher protocolDispatcher;
            if (dispatcherFuncs.TryGetValue(controller, out protocolDispatcher))
            {
                if (!protocolDispatcher.Dispatch(parameters))
                    return UrlDispatchReturnCode.Failed;

                return UrlDispatchReturnCode.Success;
            }

            // An unknown controller gives NoDispatcher. This is kept apart from Failed, which
            // means a dispatcher ran and returned false.
            return UrlDispatchReturnCode.NoDispatcher;
        }
    }
}
