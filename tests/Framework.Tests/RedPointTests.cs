using System.Collections.Generic;
using FrameworkNs.RedPointNs;
using Xunit;

namespace Framework.Tests
{
    public class RedPointTests : TestBase
    {
        [Fact]
        public void PointsUnderDottedPathsAreCountedQueriedAndNotifiedUpTheTree()
        {
            var container = new RedPointContainer();
            var calls = new List<string>();
            container.AddListener("mail", n => calls.Add("mail"));
            container.AddListener("mail.system", n => calls.Add("system"));
            container.AddListener("mail.friend", n => calls.Add("friend"));

            var notice = new Point(1);
            container.AddRedPoint("mail.system", notice);
            // Adding under mail.system notifies that node first, then its parent mail; mail.friend
            // is not called.
            Assert.Equal(new[] { "system", "mail" }, calls);
            container.AddRedPoint("mail.friend", 2, () => new Point(2));
            container.AddRedPoint("mail.friend", 1, () => new OtherPoint(1));

            // Two Point(2) from the factory, one OtherPoint and notice make four under mail.
            Assert.Equal(4, container.GetRedPointCount("mail", 0));
            Assert.Equal(2, container.GetRedPointCount("mail", 1));
            Assert.Equal(1, container.GetRedPointCount<OtherPoint>("mail"));
            Assert.True(container.HasRedPoint("mail", notice));
            Assert.True(container.HasRedPoint<OtherPoint>("mail", 1));
            Assert.False(container.HasRedPoint<OtherPoint>("mail", 2));
            var found = new List<Point>();
            Assert.True(container.GetRedPoints("mail", 2, found));
            Assert.Equal(2, found.Count);

            calls.Clear();
            // notice lives under mail.system, so removing it from mail.friend fails and notifies
            // nobody.
            Assert.False(container.RemoveRedPoint("mail.friend", notice));
            var removed = new List<Point>();
            // One Point leaves mail.friend and is passed to the callback.
            Assert.True(container.RemoveRedPoint<Point>("mail.friend", 1, removed.Add));
            Assert.Single(removed);
            Assert.True(container.ClearRedPoint<OtherPoint>("mail.friend", null));
            // Each successful removal notifies mail.friend, then mail.
            Assert.Equal(new[] { "friend", "mail", "friend", "mail" }, calls);

            calls.Clear();
            Assert.True(container.ClearAllRedPoint("mail"));
            // Clearing the parent notifies each child, then the parent once.
            Assert.Equal(new[] { "system", "friend", "mail" }, calls);
            Assert.False(container.HasRedPoint("mail"));
            // A second clear finds nothing and returns false.
            Assert.False(container.ClearAllRedPoint("mail"));
        }

        [Fact]
        public void GroupListenerFollowsSeveralPathsUntilRemoved()
        {
            var container = new RedPointContainer();
            var paths = new List<string> { "bag", "shop.daily", "" };
            int first = 0, second = 0;
            OnPointChanged onFirst = n => first++;
            var group = container.AddListener(paths, onFirst);
            // The same path list returns the same group, which now holds both callbacks.
            Assert.Same(group, container.AddListener(paths, n => second++));

            container.AddRedPoint("shop.daily", new Point(1));
            container.AddRedPoint("bag", new Point(1));
            Assert.Equal(2, first);
            Assert.Equal(2, group.GetRedPointCount());
            Assert.True(group.HasRedPoint);

            container.RemoveListener(paths, onFirst);
            container.AddRedPoint("bag", new Point(1));
            Assert.Equal(2, first);
            // onFirst is gone, but the second callback still fires: 2 earlier plus this add gives
            // 3.
            Assert.Equal(3, second);
        }

        [Fact]
        public void RemoveEmptyHolderRecyclesOnlyEmptyHolders()
        {
            var container = new RedPointContainer { RemoveEmptyHolder = true };
            Point a = new Point(1), b = new Point(1);
            container.AddRedPoint("task.main", a);
            container.AddRedPoint("task.main", b);
            container.AddRedPoint("task.side", new Point(1));

            Assert.True(container.RemoveRedPoint("task.main", a));
            // Three points minus a.
            Assert.Equal(3 - 1, container.GetRedPointCount("task", 0));
            Assert.True(container.RemoveRedPoint("task.main", b));
            // task.main is now empty, but task still holds the point under task.side.
            Assert.True(container.HasRedPoint("task"));

            container.AddRedPoint("event", new Point(1));
            Assert.False(container.HasRedPoint("task.main"));
            Assert.Equal(1, container.GetRedPointCount("task", 0));

            Assert.True(container.ClearRedPoint<Point>("task.side", null));
            Assert.True(container.ClearAllRedPoint("event"));
            Assert.False(container.HasRedPoint("task"));
            // Adding under task.main works again after its empty holder may have been recycled.
            container.AddRedPoint("task.main", a);
            Assert.True(container.HasRedPoint("task"));
        }

        private class Point : IRedPoint
        {
            public Point(int typeId) => TypeId = typeId;

            public int TypeId { get; }
        }

        private class OtherPoint : IRedPoint
        {
            public OtherPoint(int typeId) => TypeId = typeId;

            public int TypeId { get; }
        }
    }
}
