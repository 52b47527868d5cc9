/*
 * Checks the navigation bounds box, the id and Guid helpers, and the null helpers on Unity game
 * objects. A shared helper builds a NavTargetBounds box. The first two tests measure and sample
 * that box, and the second also runs a NavTest component toward it for one frame. The last two
 * tests check generated ids and Guid conversion, and how null checks and GetOrAddComponent behave
 * once an object is destroyed.
 */
using System;
using System.Linq;
using System.Reflection;
using FrameworkNs.NavMeshNs;
using FrameworkNs.UtilitiesNs;
using UnityEngine;
using Xunit;

namespace Framework.Tests
{
    public class UtilityTests : TestBase
    {
        /// <summary>
        /// Position (10,0,0) plus offset (1,0,0) centres the box at (11,0,0), and size (2,4,6)
        /// gives half-extents (1,2,3), so it spans x 10..12, y -2..2 and z -3..3, the ranges every
        /// assertion below relies on.
        /// </summary>
        private static BoundsBase Box(GameObject go)
        {
            go.transform.position = new Vector3(10, 0, 0);
            var box = go.AddComponent<NavTargetBounds>();
            box.Offset = new Vector3(1, 0, 0);
            box.Size = new Vector3(2, 4, 6);
            return box;
        }

        [Fact]
        public void BoundsBaseMeasuresItsBoxAroundTheOffset()
        {
            var box = Box(new GameObject("Box"));

            var bounds = box.GetBounds();
            Assert.Equal(new Vector3(12, 0, 0), bounds.ClosestPoint(new Vector3(20, 0, 0)));
            // Each axis is clamped separately: 20 becomes 12, 5 becomes 2 and -9 becomes -3, while
            // a point already inside comes back unchanged.
            Assert.Equal(new Vector3(12, 2, -3), box.ClosestPoint(new Vector3(20, 5, -9)));
            Assert.Equal(new Vector3(11, 1, 1), box.ClosestPoint(new Vector3(11, 1, 1)));
            // InOutSide is true only outside the box: 12.1 passes the upper x face, -2.1 the lower
            // y face and 3.1 the upper z face.
            Assert.False(box.InOutSide(new Vector3(11, 0, 0)));
            Assert.False(box.InOutSide(new Vector3(10.1f, 1.9f, -2.9f)));
            Assert.True(box.InOutSide(new Vector3(12.1f, 0, 0)));
            Assert.True(box.InOutSide(new Vector3(11, -2.1f, 0)));
            Assert.True(box.InOutSide(new Vector3(11, 0, 3.1f)));
        }

        [Fact]
        public void NavTargetBoundsPicksPositionsInItsBoxOnTheNavMesh()
        {
            var target = new GameObject("Target");
            var box = (NavTargetBounds)Box(target);
            for (int i = 0; i < 50; i++)
            {
                Assert.False(box.InOutSide(box.GetRandomPosition()));
            }
            box.SamplePosition = false;
            Assert.False(box.InOutSide(box.GetRandomPosition()));
            Assert.Equal(new Vector3(12, 0, 0), box.ClosestPointInNavMesh(new Vector3(30, 0, 0)));

            var nav = new GameObject("Nav").AddComponent<NavTest>();
            nav.StartPoint = nav.gameObject;
            nav.TargetPoint = target;
            nav.AutoUpdate = nav.UseBounds = nav.SamplePosition = true;
            RunFrames(1);
            // findPath is private, so reflection reads it to confirm that one frame with bounds
            // enabled made NavTest find a path.
            Assert.True((bool)typeof(NavTest).GetField("findPath", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(nav));
        }

        [Fact]
        public void UtilitiesMakeUniqueIdsAndConvertGuids()
        {
            Assert.Equal(100, Enumerable.Range(0, 100).Select(_ => Utilities.NewUniqueUlongId()).Distinct().Count());
            Assert.Equal(100, Enumerable.Range(0, 100).Select(_ => Utilities.NewUniqueLongId()).Distinct().Count());
            var id = Utilities.NewUniqueStringId();
            Assert.Matches("^[0-9a-f]{32}$", id);
            Assert.Equal(Utilities.ConvertGuid2Int64(Guid.Parse(id)), Utilities.ConvertGuid2Int64(id));
            Assert.NotEqual(0, Utilities.ConvertGuid2Int64(id));
            // Unparseable text yields 0, which is why the nonzero check above matters.
            Assert.Equal(0, Utilities.ConvertGuid2Int64("not a guid"));
        }

        [Fact]
        public void ObjectUtilityTreatsDestroyedObjectsAsNull()
        {
            var go = new GameObject("Go");
            var collider = go.GetOrAddComponent<BoundsBase>();
            Assert.Same(collider, go.GetOrAddComponent<BoundsBase>());
            Assert.Same(collider, go.transform.GetOrAddComponent<BoundsBase>());
            Assert.True(go.IsNotNull(out var same) && same == go);
            Assert.False("text".IsNull());
            Assert.True(((string)null).IsNull(out _));

            // Unity destroys objects only at the end of a frame, so a frame must run before the
            // checks below see the object as gone.
            UnityEngine.Object.Destroy(go);
            RunFrames(1);
            Assert.True(go.IsNull());
            Assert.True(collider.IsNull(out _));
            Assert.False(collider.IsNotNull());
            Assert.Null(go.GetOrAddComponent<BoundsBase>());
            Assert.Null(collider.GetOrAddComponent<BoundsBase>());
        }
    }
}
