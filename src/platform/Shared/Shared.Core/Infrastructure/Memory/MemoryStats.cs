/*
 * Plain holder for one memory reading whose figures are set by whoever builds it. MemoryLogger
 * writes each property into one log line and uses TimeStamp as that line's timestamp.
 */
namespace Shared.Core.Infrastructure.Memory
{
    public class MemoryStats
    {
        public long TimeStamp { get; set; }

        public long FreeMemory { get; set; }

        public long TotalMemory { get; set; }

        public long UsedMemory { get; set; }

        public long MaxHeapSize { get; set; }

        public double HeapUsage { get; set; }

        public double Usage { get; set; }

        public long GCTotalMemory { get; set; }
    }
}
