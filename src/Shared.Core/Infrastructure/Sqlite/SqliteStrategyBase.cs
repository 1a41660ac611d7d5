/*
 * Batches SqliteCommandBase objects in a DoubleWaitQueue and writes them to the database file in
 * one transaction per flush. Flushes run on demand through Flush or from a timer loop started by
 * StartNewFlushTask; the constructor does not start that loop. Between flushes the timer period
 * doubles from the minimum up to the maximum while the queue stays empty, and resets once work is
 * found. asyncLock serializes Flush and StartNewFlushTask. finalFlush, set by Dispose through
 * Flush(true), makes later flushes return false and stops the loop from rescheduling.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using SQLite;

namespace Shared.Core.Infrastructure.Sqlite
{
    public class SqliteStrategyBase : IDisposable
    {
        /// <summary>
        /// Taken synchronously through .Result in Flush and StartNewFlushTask, so those calls block
        /// the calling thread until the lock is free.
        /// </summary>
        private readonly AsyncLock asyncLock = new AsyncLock();

        private readonly ExponentialBackoffTracker backoffTracker;
        /// <summary>
        /// Enqueue adds here; FlushTheQueue takes the pending batch through GetReadQueue.
        /// </summary>
        private DoubleWaitQueue<SqliteCommandBase> queryQueue;
        /// <summary>
        /// Once true, Flush returns false without writing and StartNewFlushTask does nothing.
        /// </summary>
        protected bool finalFlush;
        protected Task<bool> flushTask;
        protected CancellationTokenSource timerCancellationTokenSource;
        protected ISqlitePlatformStrategy sqlitePlatformStrategy;
        protected readonly string sqliteDbPath;
        private bool disposedValue;

        public SqliteStrategyBase(ISqlitePlatformStrategy sqlitePlatformStrategy, string dbPath, int flushTimerMinPeriodInMilliseconds, int flushTimerMaxPeriodInMilliseconds)
        {
            this.sqlitePlatformStrategy = sqlitePlatformStrategy;
            this.sqliteDbPath = dbPath;
            queryQueue = new DoubleWaitQueue<SqliteCommandBase>();
            this.backoffTracker = new ExponentialBackoffTracker(flushTimerMinPeriodInMilliseconds, flushTimerMaxPeriodInMilliseconds);
            timerCancellationTokenSource = new CancellationTokenSource();
            finalFlush = false;
        }

        internal void Enqueue(SqliteCommandBase command)
        {
            // Takes no lock; the command waits until the next flush, either timed or explicit.
            queryQueue.Enqueue(command);
        }

        /// <summary>
        /// A normal flush that leaves later flushes and the timer loop allowed.
        /// </summary>
        public bool Flush()
        {
            return Flush(false);
        }

        protected bool Flush(bool isFinalFlush)
        {
            using (asyncLock.LockAsync().Result)
            {
                if (this.finalFlush)
                {
                    return false;
                }

                // Set before writing, so a final flush blocks later ones even if its own write
                // fails.
                finalFlush = isFinalFlush;

                return FlushTheQueue();
            }
        }

        protected async Task<bool> FlushTask(CancellationToken cancellationToken)
        {
            bool succeeded = true;
            try
            {
                try
                {
                    // The delay comes from the backoff tracker. If the token is cancelled first,
                    // the task ends without flushing or rescheduling.
                    await Task.Delay(this.backoffTracker.GetNextTimerPeriod(), cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    return false;
                }

                succeeded = FlushTheQueue();

                // Starting the next cycle cancels this task's token, but this task has already
                // passed its delay, so it still finishes normally.
                StartNewFlushTask();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex, "Failed to flush read queue into SQLite database.");
            }

            return succeeded;
        }

        private bool FlushTheQueue()
        {
            bool success = true;

            var readQueue = queryQueue.GetReadQueue();

            // Only a non-empty batch resets the backoff; empty batches let the period keep growing
            // toward the maximum.
            if (readQueue.Count > 0)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Verbose, "Flush Read Queue Count: {0}", readQueue.Count);

                backoffTracker.ResetBackoffPeriod();

                success = false;

                // Up to 10 attempts. Each failed attempt leaves the commands in the batch, so a
                // later attempt retries all of them.
                for (int i = 0; i < 10; i++)
                {
                    success = PerformSqlTransaction(readQueue);

                    if (success)
                    {
                        break;
                    }
                }
            }

            return success;
        }

        protected void StartNewFlushTask()
        {
            using (asyncLock.LockAsync().Result)
            {
                if (finalFlush)
                {
                    return;
                }

                // The new token source and task are set up before the old source is cancelled.
                // This ends the previous loop's pending delay, so only one loop waits at a time.
                var oldCancellationTokenSource = timerCancellationTokenSource;

                timerCancellationTokenSource = new CancellationTokenSource();
                flushTask = FlushTask(timerCancellationTokenSource.Token);
                // Faults of the background task are logged rather than left unobserved.
                flushTask.LogAndContinueOnFaulted();

                if (oldCancellationTokenSource != null)
                {
                    oldCancellationTokenSource.Cancel();
                    oldCancellationTokenSource.Dispose();
                }
            }
        }

        private bool PerformSqlTransaction(Queue<SqliteCommandBase> queue)
        {
            // Nothing to flush
            if (queue.Count == 0)
            {
                return true;
            }

            SQLiteConnection sqliteConnection = null;

            try
            {
                // A new read-write connection per attempt, closed and disposed in finally whether
                // or not the attempt succeeds.
                sqliteConnection = sqlitePlatformStrategy.GetConnection(sqliteDbPath, SQLiteOpenFlags.ReadWrite);
                // sqlite-net commits all commands together; if one throws, the transaction is
                // rolled back and the exception reaches the catch below.
                sqliteConnection.RunInTransaction(() =>
                {
                    foreach (var command in queue)
                    {
                        command.Execute(sqliteConnection);
                    }
                });
                // Cleared only after the commit, so a failed attempt keeps every command for the
                // retry.
                queue.Clear();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("SQLite", LoggingLevel.Error, ex, "Transaction execution failed");
                return false;
            }
            finally
            {
                sqliteConnection?.Close();
                sqliteConnection?.Dispose();
            }

            return true;
        }

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Writes what is pending and sets finalFlush, so no later flush or timer cycle
                    // runs.
                    Flush(true);
                    timerCancellationTokenSource.Dispose();
                }

                disposedValue = true;
            }
        }

        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Tracks the timer delay: each read returns the current period and doubles the next one,
        /// up to the maximum. With min 100 and max 1000, reads give 100, 200, 400, 800, 1000, 1000,
        /// and a reset starts again at 100.
        /// </summary>
        private sealed class ExponentialBackoffTracker
        {
            private readonly int maxTimePeriodInMilliSeconds;
            private readonly int minTimePeriodInMilliSeconds;
            private int nextTimerPeriod;

            public ExponentialBackoffTracker(int minTimePeriodInMilliSeconds, int maxTimePeriodInMilliSeconds)
            {
                this.minTimePeriodInMilliSeconds = minTimePeriodInMilliSeconds;
                this.maxTimePeriodInMilliSeconds = maxTimePeriodInMilliSeconds;

                ResetBackoffPeriod();
            }

            public void ResetBackoffPeriod()
            {
                nextTimerPeriod = minTimePeriodInMilliSeconds;
            }

            public int GetNextTimerPeriod()
            {
                var timerPeriod = nextTimerPeriod;

                // Doubling by left shift; the cap check below limits the result to the maximum.
                nextTimerPeriod <<= 1;

                if (nextTimerPeriod > maxTimePeriodInMilliSeconds)
                {
                    nextTimerPeriod = maxTimePeriodInMilliSeconds;
                }

                return timerPeriod;
            }
        }
    }
}
