using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Framework.Collection;
using Xunit;

namespace CyroTix.Tests.Part008
{
    public class CollectionTests
    {
        [Fact]
        public void Dictionary_TryGetValueOrCreate_CreatesOncePerKey_UnderConcurrency()
        {
            var dict = new ThreadSafeDictionary<string, object>();
            var created = 0;
            var results = new object[64];
            // With 64 parallel callers on one key, the factory runs once and every caller gets the
            // same instance.
            Parallel.For(0, results.Length, i =>
                results[i] = dict.TryGetValueOrCreate("k", () => { Interlocked.Increment(ref created); return new object(); }));

            Assert.Equal(1, created);
            Assert.All(results, r => Assert.Same(results[0], r));
        }

        [Fact]
        public void Dictionary_CreateWithFlag_StoresOnlyWhenFlagged()
        {
            var dict = new ThreadSafeDictionary<int, string>();
            // The out flag decides storage: with false the value is returned but not kept.
            Assert.Equal("temp", dict.TryGetValueOrCreate(1, (out bool store) => { store = false; return "temp"; }));
            Assert.False(dict.ContainsKey(1));
            Assert.Equal("kept", dict.TryGetValueOrCreate(1, (out bool store) => { store = true; return "kept"; }));
            Assert.Equal("kept", dict[1]);
        }

        [Fact]
        public void Dictionary_Replace_IsAtomic_AndStartsMissingKeysFromDefault()
        {
            var dict = new ThreadSafeDictionary<string, int>();
            // 1000 parallel increments that start from the int default of 0 must all land, so no
            // update may be lost.
            Parallel.For(0, 1000, i => dict.Replace("n", v => v + 1));
            Assert.Equal(1000, dict["n"]);

            // A missing key stores the factory value, 10, without applying the function. The
            // second call applies it, giving 11.
            Assert.Equal(10, dict.ReplaceOrDefault("m", v => v + 1, () => 10));
            Assert.Equal(11, dict.ReplaceOrDefault("m", v => v + 1, () => 10));

            // Removing an absent key does not throw. MergeSafe then overwrites 1000 with 5.
            dict.RemoveSafe("absent");
            dict.MergeSafe("n", 5);
            Assert.Equal(5, dict.TryGetValueOrDefault("n", -1));
            Assert.Equal(-1, dict.TryGetValueOrDefault("absent", -1));
            // A null key yields false rather than an exception.
            Assert.False(dict.ContainsKey(null));
            // Where tests key and value. Only m, at 11, is above 10.
            Assert.Equal(new[] { "m" }, dict.Where((k, v) => v > 10));
        }

        [Fact]
        public void SortedDictionary_KeepsKeyOrder()
        {
            var dict = new ThreadSafeSortedDictionary<int, string>();
            // An empty dictionary returns the given default.
            Assert.Equal("none", dict.FirstValueOrDefault("none"));
            dict[5] = "five";
            dict[1] = "one";
            dict[3] = "three";
            Assert.Equal(1, dict.First().Key);
            Assert.Equal("five", dict.LastValueOrDefault(null));
            // At counts positions in key order 1, 3, 5, not in insertion order.
            Assert.Equal(3, dict.At(1).Key);
            dict.RemoveSafe(1);
            Assert.Equal(3, dict.FirstKeyOrDefault(-1));
        }

        [Fact]
        public void List_TryDequeue_TakesInInsertionOrder()
        {
            var list = new ThreadSafeList<string>();
            list.Add("a");
            list.Add("b");
            // TryDequeue takes from the front and returns null once the list is empty.
            Assert.Equal("a", list.TryDequeue());
            Assert.Equal(new[] { "b" }, list.ToArray());
            Assert.Equal("b", list.TryDequeue());
            Assert.Null(list.TryDequeue());
        }

        [Fact]
        public void Queue_DequeueOrCreate_DoesNotQueueTheCreatedItem()
        {
            var queue = new ThreadSafeQueue<int>();
            // On an empty queue the created value is returned but never enqueued.
            Assert.Equal(9, queue.DequeueOrCreate(() => 9));
            Assert.Equal(0, queue.Count);
            queue.Enqueue(1);
            queue.Enqueue(2);
            Assert.Equal(1, queue.DequeueOrCreate(() => 9));
            Assert.Equal(2, queue.DequeueSafe(-1));
            // DequeueSafe returns the default when the queue is empty, whereas Dequeue throws.
            Assert.Equal(-1, queue.DequeueSafe(-1));
            Assert.Throws<System.InvalidOperationException>(() => queue.Dequeue());
        }
    }
}
