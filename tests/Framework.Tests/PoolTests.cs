/*
 * Tests the framework's static pools: CollectionPool returns the same collection, emptied, after
 * Recycle or a disposed scope; ObjectPool calls both the item's hooks and the pool's delegates;
 * StringUtility pools StringBuilders and splits strings. Tests clear the pool type they rely on
 * first, since the pools are static and keep objects between tests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FrameworkNs.PoolNs;
using FrameworkNs.UtilitiesNs;
using Xunit;

namespace Framework.Tests
{
    public class PoolTests : TestBase
    {
        [Fact]
        public void CollectionPoolReusesClearedCollectionsThroughScopesAndVariants()
        {
            // Clearing first makes sure the list taken next is fresh, not one left by another
            // test.
            CollectionPool.ClearPool<List<int>>();
            var list = CollectionPool.GetCollection<List<int>>();
            list.Add(1);
            list.Recycle();
            // Recycle puts the list back, and the next Get returns that same instance, cleared.
            Assert.Same(list, CollectionPool.GetCollection<List<int>>());
            Assert.Empty(list);

            // Disposing the scope recycles the list it gave out.
            using (CollectionPool.GetCollectionScope<List<int>>(out var scoped))
            {
                scoped.Add(2);
                list = scoped;
            }
            Assert.Same(list, CollectionPool.GetCollection<List<int>>());
            Assert.Empty(list);

            // The concurrent variant has its own take and recycle pair.
            var queue = CollectionPool.GetConcurrentCollection<Queue<int>>();
            queue.Enqueue(1);
            queue.ConcurrentRecycle();
            Assert.Same(queue, CollectionPool.GetConcurrentCollection<Queue<int>>());
            Assert.Empty(queue);

            CollectionPool.ClearHashSetPool<string>();
            HashSet<string> set;
            using (var setScope = new[] { "a", null, "b" }.ToPoolHashSet(out set))
            {
                Assert.True(setScope.Contains("a"));
                // ToPoolHashSet leaves out the null, so three inputs give two members.
                Assert.Equal(2, set.Count);
            }
            Assert.Same(set, CollectionPool.GetHashSet<string>());
            Assert.Empty(set);

            list.Recycle();
            // ClearPool drops the pooled instances, so the next Get builds a different list.
            CollectionPool.ClearPool<List<int>>();
            Assert.NotSame(list, CollectionPool.GetCollection<List<int>>());

            using (new[] { "x", null, "y" }.ToPoolListScope(out var names))
            {
                // The list scope also skips null entries.
                Assert.Equal(new[] { "x", "y" }, names);
            }
        }

        [Fact]
        public void ObjectPoolRunsHooksScopesAndTheStaticPool()
        {
            var log = new List<string>();
            var pool = new ObjectPool<Item>(() => new Item(log), i => log.Add("take"), i => log.Add("recycle"),
                i => throw new InvalidOperationException("destroy"));

            var first = pool.TakeOne();
            Assert.Equal(new[] { "create" }, log);
            // On recycle the item's OnRecycle runs before the pool's delegate; on take, OnTake
            // runs before the delegate.
            pool.Recycle(first);
            Assert.Equal(new[] { "create", "OnRecycle", "recycle" }, log);
            Assert.Same(first, pool.TakeOne());
            Assert.Equal(new[] { "create", "OnRecycle", "recycle", "OnTake", "take" }, log);
            Assert.Equal(1, pool.TakeCount);

            // first is still taken, so the scope has to create a new Item; disposing the scope
            // puts it back, giving Count 1.
            using (pool.TakeScope(out var scoped))
            {
                Assert.NotSame(first, scoped);
            }
            Assert.Equal(1, pool.Count);
            // This scope takes the pooled Item and returns it, so Count stays 1.
            using (pool.TakeScope())
            {
            }
            Assert.Equal(1, pool.Count);
            pool.Clear();
            Assert.Equal(0, pool.Count);

            ObjectPool.Clear<StringBuilder>();
            var sb = ObjectPool.TakeOne<StringBuilder>();
            ObjectPool.Recycle(sb);
            Assert.Equal(1, ObjectPool.GetCount<StringBuilder>());
            // The scope hands out the builder recycled just above.
            using (var scope = ObjectPool.TakeScope<StringBuilder>())
            {
                Assert.Same(sb, scope.Object);
            }
            // Clean empties the static pool, so the StringBuilder count drops to 0.
            ObjectPool.Clean();
            Assert.Equal(0, ObjectPool.GetCount<StringBuilder>());
        }

        [Fact]
        public void StringUtilityPoolsBuildersAndSplitsWithoutAllocation()
        {
            StringBuilder sb;
            using (StringUtility.TakeStringBuilderScope(out sb))
            {
                sb.Append("abc");
            }
            // The disposed scope returned sb, and the next take gives it back with its length
            // reset to 0.
            Assert.Same(sb, StringUtility.TakeStringBuilder());
            Assert.Equal(0, sb.Length);
            // Recycling again leaves the pool as it was found.
            StringUtility.Recycle(sb);

            var scope = StringUtility.NewStringBuilderScope();
            // An unused scope yields an empty string, and the variable still accepts +=
            // afterwards.
            Assert.Equal(string.Empty, scope.ToStringAndDispose());
            scope += "a";
            scope += "b";
            Assert.Equal("ab", scope.ToStringAndDispose());
            Assert.False(scope.HasBeenUsed);

            // With false, empty fields are kept: "a,,b," gives a, "", b, ""; with true they are
            // dropped; null input gives no elements.
            Assert.Equal(new[] { "a", "", "b", "" }, new List<string>(StringUtility.Split("a,,b,", ',', false)));
            Assert.Equal(new[] { "a", "b" }, new List<string>(StringUtility.Split(",a,,b,", ',', true)));
            Assert.Empty(new List<string>(StringUtility.Split(null, ',', false)));
        }

        /// <summary>
        /// Logs its creation and both pool hooks into the test's shared list, so the order of calls
        /// can be asserted.
        /// </summary>
        private class Item : IPoolObject
        {
            private readonly List<string> log;

            public Item(List<string> log)
            {
                this.log = log;
                log.Add("create");
            }

            public void OnTake() => log.Add("OnTake");

            public void OnRecycle() => log.Add("OnRecycle");
        }
    }
}
