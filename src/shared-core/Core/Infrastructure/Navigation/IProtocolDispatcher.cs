using Shared.Core.Infrastructure.Launch;

namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Takes parsed ProtocolParts rather than a raw URL string.
    /// </summary>
    public interface IProtocolDispatcher
    {
        /*
         * Dispatches a protocol and returns true if dispatched to self or delegate. False if it
         * wasn't handled (and delegated OK).
         */
        bool Dispatch(ProtocolParts parameters);
    }
}
