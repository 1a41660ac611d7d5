/*
 * Tracks connectivity by taking a CrossNetworkState snapshot at construction and on every
 * Xamarin.Essentials ConnectivityChanged event. Each change raises NetworkStatusChanged with the
 * previous and new snapshots, then makes the new snapshot current.
 */
using Shared.Core.Infrastructure.Events;
using Shared.Core.Models;
using Xamarin.Essentials;

namespace Shared.Core.Infrastructure.Networking
{
    public sealed class CrossConnectivityNetworkManager : INetworkManager
    {
        public CrossConnectivityNetworkManager()
        {
            NetworkState = new CrossNetworkState();

            // Static event subscription, so this manager is notified of every platform
            // connectivity change.
            Connectivity.ConnectivityChanged += HandleCurrentConnectivityChanged;
        }

        public event TypedEventHandler<INetworkManager, NetworkStatusChangedEventArgs> NetworkStatusChanged;
        public bool IsNetworkAvailable => NetworkState.IsNetworkAvailable;
        public INetworkState NetworkState { get; private set; }

        private void HandleCurrentConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            var newState = new CrossNetworkState();

            // Raised before the swap, so handlers reading NetworkState still see the previous
            // snapshot.
            NetworkStatusChanged?.Invoke(
                this,
                new NetworkStatusChangedEventArgs(NetworkState, newState));

            NetworkState = newState;
        }
    }
}
