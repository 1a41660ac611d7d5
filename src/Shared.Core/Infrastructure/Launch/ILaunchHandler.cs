using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Launch
{
    /// <summary>
    /// Callers await this so launch parameters are handled before they continue.
    /// </summary>
    public interface ILaunchHandler
    {
        /// <summary>
        /// Handles the launch parameters asynchronously.
        /// </summary>
        /// <param name="parts">The protocol parts to process.</param>
        /// <returns>The task to be awaited until the operation is completed.</returns>
        Task HandleLaunchParametersAsync(ProtocolParts parts);
    }
}
