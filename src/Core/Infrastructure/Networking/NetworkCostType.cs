/*
 * Lists network cost kinds with fixed numeric values, where Unknown is zero.
 */
namespace Shared.Core.Infrastructure.Networking 
{
    public enum NetworkCostType
    {
        Unknown = 0,
        Unrestricted = 1,
        Fixed = 2,
        Variable = 3
    }
}
