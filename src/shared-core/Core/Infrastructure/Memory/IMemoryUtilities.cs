/*
 * Declares memory helpers: initialization, free memory as a long, and full memory stats.
 */
namespace Shared.Core.Infrastructure.Memory 
{
    public interface IMemoryUtilities
    {
        void Initialize();
        long GetFreeMemory();
        MemoryStats GetAllMemoryStats();
    }
}
