using System;
using System.Threading.Tasks;
using CyroTix.Framework.Collection;
using Xunit;

namespace CyroTix.Tests.Framework
{
    public class ThreadSafeQueueWithWaitTests
    {
        [Fact]
        public void DequeueOrWait_BlocksUntilAnItemIsEnqueued_ThenKeepsOrder()
        {
            var queue = new ThreadSafeQueueWithWait<int>();
            var waiter = Task.Run(() => queue.DequeueOrWait());
            // The waiter must still be blocked after 100 ms, because nothing has been enqueued
            // yet.
            Assert.False(waiter.Wait(100));

            queue.Enqueue(1);
            queue.Enqueue(2);
            Assert.True(waiter.Wait(5000));
            Assert.Equal(1, waiter.Result);
            Assert.Equal(2, queue.DequeueOrWait());
            // On an empty queue, DequeueSafe returns the default it is given, while Dequeue
            // throws.
            Assert.Equal(-1, queue.DequeueSafe(-1));
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
        }
    }
}
