/*
 * Checks the shared geometry rules directly in WPF points: the reach around one segment, hits
 * along a polyline and containment in a filled region, each probed just inside and just outside
 * its edge.
 */
using System.Windows;
using Drawing.Geometry;
using Xunit;

namespace ImageGear19.Presentation.Tests
{
    /// <summary>
    /// The segment, polyline and region rules every hit tester rests on, at their edges.
    /// </summary>
    public class ShapeRuleTests
    {
        private static readonly Point[] Segment = { new Point(0, 0), new Point(10, 0) };

        [Fact]
        public void SegmentReachesHalfItsWidthPlusTwoOnEverySide()
        {
            // With width 2 the reach is 2 / 2 + 2 = 3, so y 3 hits and y 3.01 misses.
            Assert.True(new ShapeHelpers.SegmentState(new Point(5, 3), Segment, 2).IsHit());
            Assert.False(new ShapeHelpers.SegmentState(new Point(5, 3.01), Segment, 2).IsHit());
            // (13, -3) is 3 past the end and 3 to the side, about 4.24 away in straight distance
            // yet still a hit, so the reach forms a square-cornered box rather than round ends.
            Assert.True(new ShapeHelpers.SegmentState(new Point(13, -3), Segment, 2).IsHit());
            Assert.False(new ShapeHelpers.SegmentState(new Point(13.01, 0), Segment, 2).IsHit());
            // A zero-length segment with width 0 still reaches 2 along each axis, so (2, 2) hits.
            Assert.True(new ShapeHelpers.SegmentState(new Point(2, 2), new[] { new Point(0, 0), new Point(0, 0) }, 0).IsHit());
        }

        [Fact]
        public void PolylineIsHitAlongAnyOfItsSegments()
        {
            Point[] polyline = { new Point(0, 0), new Point(10, 0), new Point(10, 10) };
            // Width 0 gives a reach of 2 here too: x 12 is 2 to the right of the vertical segment,
            // and x 12.5 is beyond it.
            Assert.True(new ShapeHelpers.HandleState(new Point(12, 5), polyline, 0).IsHit());
            Assert.False(new ShapeHelpers.HandleState(new Point(12.5, 5), polyline, 0).IsHit());
            // (5, 5) sits inside the bend, 5 from both segments, and a polyline has no filled
            // inside.
            Assert.False(new ShapeHelpers.HandleState(new Point(5, 5), polyline, 0).IsHit());
            // A single point still counts as something to hit, while an empty array never hits,
            // not even at the origin.
            Assert.True(new ShapeHelpers.HandleState(new Point(1, 1), new[] { new Point(0, 0) }, 0).IsHit());
            Assert.False(new ShapeHelpers.HandleState(new Point(0, 0), new Point[0], 0).IsHit());
        }

        [Fact]
        public void RegionHoldsItsInsideAndOutline()
        {
            // A U shape: the notch between its arms is outside.
            Point[] shape = { new Point(0, 0), new Point(3, 0), new Point(3, 6), new Point(7, 6), new Point(7, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) };
            Assert.True(new ShapeHelpers.ShapeRegion(new Point(1, 1), shape).Contains());
            // Vertices and edges belong to the region: the corner (0, 0) and (5, 6) on the notch's
            // top edge both count.
            Assert.True(new ShapeHelpers.ShapeRegion(new Point(0, 0), shape).Contains());
            Assert.True(new ShapeHelpers.ShapeRegion(new Point(5, 6), shape).Contains());
            // (5, 3) lies in the notch and (10.01, 5) just past the right side; unlike segments,
            // the region adds no reach beyond its outline.
            Assert.False(new ShapeHelpers.ShapeRegion(new Point(5, 3), shape).Contains());
            Assert.False(new ShapeHelpers.ShapeRegion(new Point(10.01, 5), shape).Contains());
            Assert.False(new ShapeHelpers.ShapeRegion(new Point(-1, 0), shape).Contains());
        }
    }
}
