using Shared.Core.Infrastructure.Events;

namespace Shared.Core.Infrastructure.Networking 
{
    /// <summary>
    /// A networking utility for determining the device network state, current network access levels, and network change events
    /// </summary>
    public interface INetworkManager
    {
        /// <summary>
        /// Is the device connected to a wifi or cellular network?
        /// </summary>
        bool IsNetworkAvailable { get; }

        /// <summary>
        /// Fired when the network status changes (connected -> disconnected, wifi -> cellular, etc...)
        /// </summary>
        event TypedEventHandler<INetworkManager, NetworkStatusChangedEventArgs> NetworkStatusChanged;

        /// <summary>
        /// INetworkState repeats IsNetworkAvailable and adds IsConnectionMetered, which this
        /// manager does not expose directly.
        /// </summary>
        INetworkState NetworkState { get; }
    }
}
