/*
 * Event data for a network change, holding the state before and after it.
 */
using System;

namespace Shared.Core.Infrastructure.Networking
{
    public class NetworkStatusChangedEventArgs : EventArgs
    {
        public NetworkStatusChangedEventArgs(INetworkState previousState, INetworkState currentState)
        {
            PreviousState = previousState;
            CurrentState = currentState;
        }

        public INetworkState PreviousState { get; private set; }

        public INetworkState CurrentState { get; private set; }

        /// <summary>
        /// True only for a change from unavailable to available. Both states must be non-null, or
        /// reading this throws.
        /// </summary>
        public bool IsOfflineToOnline => !PreviousState.IsNetworkAvailable && CurrentState.IsNetworkAvailable;
    }
}
