/*
 * Base for memory utility classes. InitializeLogger creates a MemoryLogger, which starts its
 * periodic logging at once. AllocMemoryStat seeds a MemoryStats with the GC's managed-heap total,
 * read without forcing a collection.
 */
using System;

namespace Shared.Core.Infrastructure.Memory
{
    public class MemoryUtilBase
    {
        protected MemoryLogger memLogger;

        protected void InitializeLogger(IMemoryUtilities memUtils)
        {
            memLogger = new MemoryLogger(memUtils);
        }

        protected MemoryStats AllocMemoryStat()
        {
            return new MemoryStats
            {
                GCTotalMemory = GC.GetTotalMemory(false)
            };
        }
    }
}
