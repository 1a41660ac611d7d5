/*
 * Lets producers add items while a consumer drains a separate queue. Enqueue always writes to
 * writeQueue under the lock. GetReadQueue swaps the two queues only when the read queue is empty
 * and the write queue has items; the consumer then drains the returned queue itself.
 */
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Caching
{
    internal class DoubleWaitQueue<T>
    {
        private Queue<T> queue1;
        private Queue<T> queue2;
        private Queue<T> readQueue;
        private Queue<T> writeQueue;
        private readonly object queueLockObj = new object();

        public DoubleWaitQueue()
        {
            this.queue1 = new Queue<T>(300);
            this.queue2 = new Queue<T>(300);
            this.readQueue = this.queue1;
            this.writeQueue = this.queue2;
        }

        public void Enqueue(T query)
        {
            lock (this.queueLockObj)
            {
                this.writeQueue.Enqueue(query);
            }
        }

        public int GetWriteQueueSize()
        {
            int writeQueueSize = 0;
            lock (this.queueLockObj)
            {
                writeQueueSize = this.writeQueue.Count;
            }

            return writeQueueSize;
        }

        /// <summary>
        /// Example: with the read queue empty and 5 items in the write queue, the queues swap and
        /// the 5 items are returned, while new writes go to the emptied queue. A non-empty read
        /// queue is returned unchanged.
        /// </summary>
        public Queue<T> GetReadQueue()
        {
            lock (this.queueLockObj)
            {
                if (readQueue.Count == 0 && writeQueue.Count > 0)
                {
                    Queue<T> temp = this.writeQueue;
                    this.writeQueue = this.readQueue;
                    this.readQueue = temp;
                }
            }

            return this.readQueue;
        }
    }
}
