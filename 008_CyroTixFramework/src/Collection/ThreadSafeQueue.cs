/*
 * Wraps a Queue<T> behind one monitor lock so that enqueue, dequeue and count can be called from
 * several threads. The three dequeue variants differ only in what they do on an empty queue.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Framework.Collection
{
    public class ThreadSafeQueue<T>
    {
        private readonly Queue<T> _innerQueue = new Queue<T>();
        private readonly object _queueLock = new object();

        public T[] ToArray()
        {
            lock (_queueLock)
            {
                return _innerQueue.ToArray();
            }
        }

        public int Count
        {
            get
            {
                lock (_queueLock)
                {
                    return _innerQueue.Count;
                }
            }
        }

        public void Enqueue(T item)
        {
            lock (_queueLock)
            {
                _innerQueue.Enqueue(item);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException on an empty queue, as Queue&lt;T&gt;.Dequeue does.
        /// </summary>
        public T Dequeue()
        {
            lock (_queueLock)
            {
                return _innerQueue.Dequeue();
            }
        }

        /// <summary>
        /// On an empty queue the created item is returned but not enqueued. createDelegate runs
        /// while the lock is held, so other callers wait for it.
        /// </summary>
        public T DequeueOrCreate(Func<T> createDelegate)
        {
            lock (_queueLock)
            {
                if (_innerQueue.Count == 0)
                {
                    return createDelegate();
                }

                return _innerQueue.Dequeue();
            }
        }

        /// <summary>
        /// On an empty queue returns defaultItem and leaves the queue unchanged.
        /// </summary>
        public T DequeueSafe(T defaultItem)
        {
            lock (_queueLock)
            {
                if (_innerQueue.Count > 0)
                {
                    return _innerQueue.Dequeue();
                }

                return defaultItem;
            }
        }
    }
}
