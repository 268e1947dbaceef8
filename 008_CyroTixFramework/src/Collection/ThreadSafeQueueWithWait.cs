/*
 * Pairs a monitor-locked Queue<T> with a ManualResetEvent that is signalled while items may be
 * present, so DequeueOrWait can block until Enqueue adds one. Every change to the event happens
 * inside the queue lock together with the queue change it reflects. Because the event is
 * manual-reset, one Set releases all waiting threads, and they then race for the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CyroTix.Framework.Collection
{
    public sealed class ThreadSafeQueueWithWait<T>
    {
        private readonly ManualResetEvent _waitLock = new ManualResetEvent(false);
        private readonly object _queueLock = new object();
        private readonly Queue<T> _innerQueue = new Queue<T>();

        public void Enqueue(T item)
        {
            lock (_queueLock)
            {
                _waitLock.Set();
                _innerQueue.Enqueue(item);
            }
        }

        public T Dequeue()
        {
            lock (_queueLock)
            {
                // A count of 1 means this call empties the queue, so the event is reset. At count
                // 0 it is reset too, and Queue.Dequeue then throws InvalidOperationException.
                if (_innerQueue.Count <= 1)
                {
                    _waitLock.Reset();
                }
                return _innerQueue.Dequeue();
            }
        }

        public T DequeueSafe(T defaultItem)
        {
            lock (_queueLock)
            {
                if (_innerQueue.Count > 0)
                {
                    return _innerQueue.Dequeue();
                }

                _waitLock.Reset();
                return defaultItem;
            }
        }

        public T DequeueOrWait()
        {
            // Waiting happens outside the lock; a waiter woken after another took the item finds
            // the queue empty and waits again.
            while (true)
            {
                _waitLock.WaitOne();
                lock (_queueLock)
                {
                    if (_innerQueue.Count > 0)
                    {
                        // Dequeue takes _queueLock again; the monitor is reentrant, so this does
                        // not block.
                        return Dequeue();
                    }
                    _waitLock.Reset();
                }
            }
        }
    }
}
