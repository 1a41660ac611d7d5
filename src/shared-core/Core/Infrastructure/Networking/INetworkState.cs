/*
 * Exposes whether a network is available and whether the connection is metered.
 */
namespace Shared.Core.Infrastructure.Networking 
{
    public interface INetworkState
    {
        bool IsNetworkAvailable { get; }
        bool IsConnectionMetered { get; }
    }
}
