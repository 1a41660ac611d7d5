/*
 * Recycles pooled objects through a concurrent queue: Get hands out a queued instance or a new one
 * from Create, and Offer returns one, keeping at most MAXSIZE (20) queued.
 */
using System.Collections.Concurrent;

namespace Shared.Android.Controls.Glide
{
    public abstract class BaseKeyPool<T> where T : IPoolable
    {
        #region Public API

        public void Offer(T key)
        {
            // When 20 are already queued, the offered key is dropped and left to the garbage
            // collector.
            if (this.keyPool.Count < MAXSIZE)
            {
                keyPool.Enqueue(key);
            }
        }

        #endregion

        #region Implementation

        private const int MAXSIZE = 20;

        private readonly ConcurrentQueue<T> keyPool = new ConcurrentQueue<T>();

        protected abstract T Create();

        protected T Get()
        {
            if (!this.keyPool.TryDequeue(out var key))
            {
                key = Create();
            }
            return key;
        }

        #endregion
    }
}
