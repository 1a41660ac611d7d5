/*
 * Writes memory figures to the shared logger as one Verbose line in the "Performance" category.
 * The constructor logs a snapshot with every figure at zero, then a live reading. It then starts a
 * timer that logs a fresh reading every five seconds while the timer runs. Live readings come from
 * the IMemoryUtilities passed in.
 */
using System;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Timer;

namespace Shared.Core.Infrastructure.Memory
{
    public sealed class MemoryLogger
    {
        private readonly IMemoryUtilities memoryUtilities;

        public MemoryLogger(IMemoryUtilities memoryUtilities)
        {
            this.memoryUtilities = memoryUtilities;
            // Timestamp 0 with a default MemoryStats writes a first line whose figures are all
            // zero before any real reading exists.
            this.LogMemoryStat(0, new MemoryStats());
            this.LogMemoryUsage();

            this.Timer = new PclTimer(TimeSpan.FromSeconds(5), () =>
            {
                this.LogMemoryUsage();

                return true;
            }, false);

            this.Timer.Start();

        }

        public PclTimer Timer
        {
            get;
        }

        public void LogMemoryUsage()
        {
            // With null utilities this does nothing, so the timer keeps ticking without logging
            // anything.
            if (memoryUtilities != null)
            {
                var stats = memoryUtilities.GetAllMemoryStats();
                LogMemoryStat(stats.TimeStamp, stats);
            }
        }

        private void LogMemoryStat(long elapsedMils, MemoryStats stats)
        {
            // Each figure is written as Name=value followed by a semicolon, so one reading fits on
            // one line.
            var message = $"MemoryTrace Timestamp={elapsedMils};Free={stats.FreeMemory};Total={stats.TotalMemory};MaxHeapSize={stats.MaxHeapSize};" +
                          $"UsedMem={stats.UsedMemory};HeapUsage={stats.HeapUsage};Usage={stats.Usage};GCTotalMem={stats.GCTotalMemory};";
            Logger.Instance.LogMessage("Performance", LoggingLevel.Verbose, message);
        }
    }
}
