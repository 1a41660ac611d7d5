/*
 * Captures connectivity once, when the object is built. IsNetworkAvailable is true only when
 * access is Internet. IsConnectionMetered comes from an OnlyContains check for cellular over the
 * connection profiles, and is false when that list is null.
 */
using Xamarin.Essentials;

namespace Shared.Core.Infrastructure.Networking
{
    public class CrossNetworkState : INetworkState
    {
        public CrossNetworkState()
        {
            IsNetworkAvailable = Connectivity.NetworkAccess == NetworkAccess.Internet;
            IsConnectionMetered = Connectivity.ConnectionProfiles?.OnlyContains(ConnectionProfile.Cellular) ?? false;
        }

        public bool IsNetworkAvailable { get; }

        public bool IsConnectionMetered { get; }
    }
}
