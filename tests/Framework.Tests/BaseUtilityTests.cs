/*
 * Exercises the framework's general helpers: collection and dictionary extension methods, a
 * tracker that reports which items a scope left unused, a growable struct list, a time-budgeted
 * updater that spreads work over frames, an eased value and a newest-first string history. Each
 * test builds its own inputs, and only the frame-spread test drives the simulated PlayerLoop and
 * Time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FrameworkNs;
using FrameworkNs.UtilitiesNs;
using UnityEngine;
using Xunit;

namespace Framework.Tests
{
    public class BaseUtilityTests : TestBase
    {
        [Fact]
        public void CollectionUtilityQueriesAndEditsCollectionsSafely()
        {
            var list = new List<string> { "bb", "a", "ccc", "a" };
            IReadOnlyList<string> read = list;
            // Index 3 is the last valid one in this four-item list and 4 is one past the end; a
            // null list counts as null-or-empty instead of throwing.
            Assert.True(read.IsValidIndex(3) && read.IsInvalidIndex(4) && ((IReadOnlyList<int>)null).IsNullOrEmpty());
            Assert.False(read.TryGetValue(-1, out _));
            // Index 9 is clamped to the last index, 3, which holds "a".
            Assert.Equal("a", read.GetClamped(9));
            // The list is bb, a, ccc, a, so the first match is at 1 and the last at 3.
            Assert.Equal((1, 3), (read.FirstIndexOf(s => s == "a"), read.LastIndexOf(s => s == "a")));
            Assert.Equal(("a", "ccc"), (read.MinOne(s => s.Length), read.MaxOne(s => s.Length)));
            Assert.False(new HashSet<int>().TryFindMinOne(i => i, out _));
            // MaxOne also works on dictionary pairs: the largest value, 1, belongs to key -4.
            Assert.Equal(-4, new Dictionary<int, int> { { 3, 0 }, { -4, 1 } }.MaxOne(p => p.Value).Key);

            CollectionUtility.AddRange(list, new[] { null, "d" });
            // Removing by value drops both "a" entries, not just the first.
            list.RemoveAll("a");
            Assert.Equal(new[] { "bb", null, "ccc", null, "d" }, list);
            // The selector maps null to length 0, so both nulls sort first, then lengths 1, 2 and
            // 3.
            list.SortWithGC(s => s?.Length ?? 0);
            Assert.Equal(new[] { null, null, "d", "bb", "ccc" }, list);
            // The two leading nulls are not string instances, so the first string found is "d".
            Assert.Equal("d", list.FirstT<string>());
            list.Sort(ComparerUtil.CreateComparison<string, string>(s => s));
            Assert.Equal(new[] { null, null, "bb", "ccc", "d" }, list);
            Assert.Equal(new[] { CompareType.Equal, CompareType.Greater }, EnumUtility.GetEnumValues<CompareType>().Take(2));
            Assert.InRange(new System.Random(1).Range(2f, 3f), 2f, 3f);

            var dict = new Dictionary<string, int>();
            dict.AddRange(new[] { 1, 22 }, v => v.ToString());
            // AddValue adds to the stored value instead of replacing it: 1 + 4 gives 5.
            dict.AddValue("1", 4);
            Assert.Equal(5, dict.GetValueSafe("1"));
            // A null key returns the given default, -1, instead of throwing.
            Assert.Equal(-1, dict.GetValueOrDefaultValue(null, -1));
            Assert.False(dict.TryGetValueSafe("", out _));

            // A lazy sequence of 0, "s", 2 tests the WithGC variants, which take a plain
            // IEnumerable and not an indexed list.
            IEnumerable<object> lazy = Enumerable.Range(0, 3).Select(i => (object)(i == 1 ? "s" : i));
            Assert.True(lazy.IsValidIndexWithGC(2) && lazy.IsInvalidIndexWithGC(3));
            Assert.Equal(new[] { "s" }, lazy.FilterCastWithGC<string>());
        }

        [Fact]
        public void DataUsageTrackerReportsWhatAScopeDidNotUse()
        {
            var unused = new List<string>();
            var used = new List<string>();
            // The first callback receives each recorded item and the second each item left
            // unrecorded once the scope is disposed.
            var tracker = new DataUsageTracker<string>(used.Add, unused.Add);
            tracker.AddData("a", "b");
            tracker.AddData(new List<string> { "c" });
            using (var scope = tracker.TakeScope())
            {
                scope.Record("b");
            }
            // Disposing the scope reports "b" as used and "a" and "c" as unused, in the order they
            // were added.
            Assert.Equal(new[] { "b" }, used);
            Assert.Equal(new[] { "a", "c" }, unused);
        }

        [Fact]
        public void FastStructListGrowsAndEditsInPlace()
        {
            // Capacity starts at 1, so the second and third Add calls must grow the storage.
            var list = new FastStructList<Vector2>(1);
            list.Add(new Vector2(1, 0));
            list.Add(new Vector2(2, 0));
            list.Add(new Vector2(3, 0));
            // The indexer gives access to the stored element itself, so setting y changes the list
            // contents, as RawArray confirms.
            list[1].y = 5;
            Assert.Equal(3, list.Count);
            Assert.Equal(new Vector2(2, 5), list.RawArray[1]);
            list.Clear();
            list.Add(new Vector2(9, 9));
            Assert.Equal(new Vector2(9, 9), list[0]);
            Assert.Equal(1, list.Count);
        }

        [Fact]
        public void FrameSpreadUpdaterKeepsEachBatchNearItsTimeBudget()
        {
            // each element costs about 1 ms: a 0.1 s budget holds about 90 of them, a loaded machine fewer
            var batches = new List<int> { 0 };
            // Each entry of batches counts the elements handled in one Update: the callback bumps
            // the newest counter and the loop appends a fresh zero after each call.
            var updater = new FrameSpreadUpdater<int>(new int[1000], (dt, e) =>
            {
                batches[batches.Count - 1]++;
                Thread.Sleep(1);
            })
            {
                UpdateDuration = 0.1, MaxDurationFrame = 2, MaxElementsPerUpdate = 1000,
            };
            for (var frame = 0; frame < 5; frame++)
            {
                PlayerLoop.RunFrame();
                updater.Update(Time.deltaTime);
                batches.Add(0);
            }

            // The first Update is expected to handle exactly one element.
            Assert.Equal(1, batches[0]);
            Assert.All(batches.Skip(1).Take(4), b => Assert.InRange(b, 3, 120));

            var pair = new List<Element> { new Element(), new Element() };
            var one = new FrameSpreadElementUpdater<Element>(pair, (dt, e) => e.Dt = dt);
            for (var frame = 0; frame < 3; frame++)
            {
                PlayerLoop.RunFrame();
                one.Update(Time.deltaTime);
            }

            // With frames of 1/60 s, these values mean each element receives the time since its
            // own last update, not the frame delta.
            Assert.Equal(2 / 60f, pair[0].Dt, 4);
            Assert.Equal(1 / 60f, pair[1].Dt, 4);
        }

        [Fact]
        public void SmoothValueHoldsThenEasesToTheTarget()
        {
            // Going from 1 to 3, the value stays at 1 through 0.4 s, reaches the midpoint 2 once 1
            // s has built up, and settles at 3 well past the end.
            var smooth = new SmoothValue(1, 3, 0.5f, 1.5f);
            Assert.Equal(1, smooth.Update(0.4f));
            Assert.Equal(2, smooth.Update(0.6f), 4);
            Assert.Equal(3, smooth.Update(5));
            // Reset restarts the hold, so a 0.1 s step reads 1 again.
            smooth.Reset();
            Assert.Equal(1, smooth.Update(0.1f));
        }

        [Fact]
        public void StringUsageHistoryListsNewestFirst()
        {
            // Arguments run oldest to newest, so the last one is Current.
            var history = new StringUsageHistory("old", "mid", "new");
            Assert.Equal("new", history.Current);
            Assert.Equal("new", history.ToString());
            Assert.Equal(new[] { "new", "mid", "old" }, history.ToList());
            Assert.False(default(StringUsageHistory).IsValid);
            Assert.Throws<NullReferenceException>(() => default(StringUsageHistory)[0]);
            // Rebuilding from History gives an equal value.
            Assert.Equal(history, new StringUsageHistory(history.History));
        }

        private class Element : IFrameSpreadElement
        {
            public float Dt;

            public float LastUpdateTime { get; set; }
        }
    }
}
