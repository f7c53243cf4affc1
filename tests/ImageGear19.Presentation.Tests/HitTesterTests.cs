/*
 * Checks each annotation hit tester by building a mark in image coordinates, choosing a device
 * point and making a fresh placement, then comparing the tester's Inside or Outside answer. Every
 * placement comes from the Placement helper, which wraps the shared 100 x 100 page and a fixed 200
 * x 200 view, so changing the page before calling it, as the orientation test does, changes how
 * device points map back. The curve test drives the spline rule directly. The last test checks
 * that a custom mark's hit test is routed to the controller registered under its type name. xUnit
 * builds a new instance for each test, so fields changed in one test start fresh in the next.
 */
using CalloutHitTesting;
using Drawing;
using Drawing.Geometry;
using Drawing.Rendering;
using Drawing2;
using HitTesting;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using Xunit;

namespace ImageGear19.Presentation.Tests
{
    /// <summary>
    /// Each mark's hit tester, with device points placed as the dispatcher places them: a 100 x 100
    /// page fitted into a 200 x 200 view, so a device point is twice its image point.
    /// </summary>
    public class HitTesterTests
    {
        /// <summary>
        /// Stands in for the scrollable view and supplies only its fixed 200 x 200 client area,
        /// which the placement pairs with the 100 x 100 page.
        /// </summary>
        private class View : IImGearScrollableView
        {
            public ImGearRectangle ClientRectangle { get { return new ImGearRectangle(0, 0, 200, 200); } }
        }

        private static readonly IImGearRGBQuad Red = new ImGearRGBQuad(255, 0, 0);
        /// <summary>
        /// Passed to every tester as the view argument; the custom-mark test shows that the
        /// controller receives it as the presentation state's Resolution.
        /// </summary>
        private readonly CalloutView view = new CalloutView(false);
        /// <summary>
        /// Page read by the Placement helper; a test may change it, such as its Orientation, before
        /// it builds a placement.
        /// </summary>
        private readonly ImGearRasterPage page = new ImGearRasterPage(100, 100, new ImGearColorSpace(ImGearColorSpaceIDs.ColorNEWSRGB), new[] { 8, 8, 8 }, true);

        private ArtPlacement Placement()
        {
            // Builds a new page display on each call, so a placement made after a page change sees
            // that change.
            return new ArtPlacement(new ImGearPageDisplay(page), new View(), null);
        }

        private static ImGearDoublePoint Device(double x, double y)
        {
            return new ImGearDoublePoint(x, y);
        }

        private static ImGearPoint[] Points(params int[] xy)
        {
            // Reads the values as x, y pairs, so Points(10, 10, 50, 10) gives (10, 10) and (50,
            // 10); with an odd count, integer division drops the last value.
            ImGearPoint[] points = new ImGearPoint[xy.Length / 2];
            for (int i = 0; i < points.Length; i++)
                points[i] = new ImGearPoint(xy[2 * i], xy[2 * i + 1]);
            return points;
        }

        [Fact]
        public void Line()
        {
            ImGearARTLine line = new ImGearARTLine(new ImGearPoint(10, 10), new ImGearPoint(50, 10), Red);
            // The line runs from device (20, 20) to (100, 20), so (60, 20) lies on it, while (60,
            // 40) is 20 device units, or 10 image units, away.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new LineHitTester(Device(60, 20), line, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new LineHitTester(Device(60, 40), line, view, Placement()).HitTest());
        }

        [Fact]
        public void LineWithArrowHead()
        {
            ImGearARTLine line = new ImGearARTLine(new ImGearPoint(10, 10), new ImGearPoint(50, 10), Red);
            // Image (42, 7) is 3 image units off the shaft near its end at (50, 10), too far for
            // the bare line, so only a head can make it a hit.
            ImGearDoublePoint besideTheTip = Device(84, 14);
            Assert.Equal(ImGearARTMarkHitTest.Outside, new LineHitTester(besideTheTip, line, view, Placement()).HitTest());
            line.EndHeadType = ImGearARTLineHeadType.SolidTriangle;
            Assert.Equal(ImGearARTMarkHitTest.Inside, new LineHitTester(besideTheTip, line, view, Placement()).HitTest());
            // Image (42, 2) is 8 units off the axis and lies outside the head as well.
            Assert.Equal(ImGearARTMarkHitTest.Outside, new LineHitTester(Device(84, 4), line, view, Placement()).HitTest());
        }

        [Fact]
        public void Rectangle()
        {
            ImGearARTRectangle rectangle = new ImGearARTRectangle(new ImGearRectangle(10, 10, 20, 20), Red);
            // Device (40, 40) is image (20, 20), in the middle of the rectangle spanning x 10 to
            // 30; device (62, 40) is image (31, 20), one image unit past the right edge, and it is
            // not a hit.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new RectangleHitTester(Device(40, 40), rectangle, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new RectangleHitTester(Device(62, 40), rectangle, view, Placement()).HitTest());
        }

        [Fact]
        public void Ellipse()
        {
            ImGearARTEllipse ellipse = new ImGearARTEllipse(new ImGearRectangle(10, 10, 40, 20), Red);
            // The ellipse fills x 10 to 50 and y 10 to 30. Device (60, 40) is its centre at image
            // (30, 20), and device (24, 24) is image (12, 12), inside the bounding box but past
            // the curve near its corner.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new EllipseHitTester(Device(60, 40), ellipse, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new EllipseHitTester(Device(24, 24), ellipse, view, Placement()).HitTest());
        }

        [Fact]
        public void Polygon()
        {
            ImGearARTPolygon polygon = new ImGearARTPolygon(Points(10, 10, 50, 10, 10, 50), Red);
            // Image (20, 20) is inside the triangle because x + y = 40 stays under 60; image (35,
            // 35) gives 70 and falls outside.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PolygonHitTester(Device(40, 40), polygon, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new PolygonHitTester(Device(70, 70), polygon, view, Placement()).HitTest());
            polygon.Border = new ImGearARTBorder(4, Red);
            // Just outside the closing edge from (10, 50) back to (10, 10), within the border's reach.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PolygonHitTester(Device(16, 60), polygon, view, Placement()).HitTest());
        }

        [Fact]
        public void Polyline()
        {
            ImGearARTPolyline polyline = new ImGearARTPolyline(Points(10, 10, 50, 10, 50, 50), Red);
            // Device (100, 60) is image (50, 30), on the vertical segment; device (60, 60) is
            // image (30, 30), 20 units from both segments.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PolylineHitTester(Device(100, 60), polyline, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new PolylineHitTester(Device(60, 60), polyline, view, Placement()).HitTest());
            polyline.IsClosed = true;
            // Closing adds the segment from (50, 50) back to (10, 10), which passes through image
            // (30, 30), so the same point now hits.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PolylineHitTester(Device(60, 60), polyline, view, Placement()).HitTest());
        }

        [Fact]
        public void PolylineHeadsAreTestedByTheirKind()
        {
            // The start head points at (10, 10) from (50, 10); its wings reach back 15 at 30 degrees.
            ImGearARTPolyline polyline = new ImGearARTPolyline(Points(10, 10, 50, 10, 50, 50), Red);
            // Image (16.5, 14): the upper wing at x 16.5 sits near y 13.75, so this point is a
            // quarter unit off the stroke.
            ImGearDoublePoint onTheWing = Device(2 * 16.5, 2 * 14);
            // Image (21, 13) lies between the axis at y 10 and the wing near y 16.35, about 3
            // units from each stroke, so only a filled head covers it.
            ImGearDoublePoint insideTheHead = Device(2 * 21, 2 * 13);
            polyline.StartHeadType = ImGearARTLineHeadType.Arrow;
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PolylineHitTester(onTheWing, polyline, view, Placement()).HitTest());
            // An open arrow is only its strokes, so the inside of the head misses.
            Assert.Equal(ImGearARTMarkHitTest.Outside, new PolylineHitTester(insideTheHead, polyline, view, Placement()).HitTest());
            polyline.StartHeadType = ImGearARTLineHeadType.SolidTriangle;
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PolylineHitTester(insideTheHead, polyline, view, Placement()).HitTest());
        }

        [Fact]
        public void CurveSpline()
        {
            // CurveHitTester itself calls CurvePointConverter, a WPF renderer that Mono can't load;
            // this is the rule it applies to each segment of the curve, in device points.
            ImGearDoublePoint[] segment = { Device(0, 0), Device(0, 0), Device(60, 40), Device(120, 0) };
            // The same X with two Y values 8 device units apart: Y 24 is a hit and Y 32 is not.
            Assert.True(new ShapeHelpers.CubicSpline(segment, Device(30, 24), 0.5, 2).IsHit());
            Assert.False(new ShapeHelpers.CubicSpline(segment, Device(30, 32), 0.5, 2).IsHit());

            // Here the X polynomial's slope is linear in t: one root.
            ImGearDoublePoint[] linear = { Device(0, 0), Device(0, 0), Device(10, 10), Device(30, 0) };
            Assert.True(new ShapeHelpers.CubicSpline(linear, Device(10, 10), 0.5, 2).IsHit());
            Assert.False(new ShapeHelpers.CubicSpline(linear, Device(10, 20), 0.5, 2).IsHit());
        }

        [Fact]
        public void Point()
        {
            ImGearARTPoint point = new ImGearARTPoint(20, 20, 4, Red);
            // Device (40, 40) is the mark's own position at image (20, 20); device (56, 40) is 8
            // image units to its right and misses.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new PointMarkHitTester(Device(40, 40), point, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new PointMarkHitTester(Device(56, 40), point, view, Placement()).HitTest());
        }

        [Fact]
        public void PlacementFollowsThePageOrientationAndScroll()
        {
            // Rotated a quarter turn clockwise, image (x, y) lies at device ((100 - y) * 2, x * 2).
            page.Orientation.Value = ImGearOrientationModes.RIGHT_TOP;
            // Spans image x 10 to 30 and y 70 to 90, which under the rotation above covers device
            // x 20 to 60 and device y 20 to 60.
            ImGearARTRectangle rectangle = new ImGearARTRectangle(new ImGearRectangle(10, 70, 20, 20), Red);
            // Device (40, 40) is image (20, 80), inside the rectangle; device (40, 160) is image
            // (80, 80), beyond x 30.
            Assert.Equal(ImGearARTMarkHitTest.Inside, new RectangleHitTester(Device(40, 40), rectangle, view, Placement()).HitTest());
            Assert.Equal(ImGearARTMarkHitTest.Outside, new RectangleHitTester(Device(40, 160), rectangle, view, Placement()).HitTest());

            // A separate display with zoom 4 and a scroll applied. At the plain rotated factor of
            // two, device (100, 100) would be image (50, 50), outside the rectangle, so the hit
            // proves that the placement uses both the zoom and the scroll.
            ImGearPageDisplay display = new ImGearPageDisplay(page);
            display.UpdateZoomFrom(new ImGearZoomInfo { Horizontal = 4, Vertical = 4 });
            display.ScrollTo(new View(), 20, 80);
            ArtPlacement placement = new ArtPlacement(display, new View(), null);
            Assert.Equal(ImGearARTMarkHitTest.Inside, new RectangleHitTester(Device(100, 100), rectangle, view, placement).HitTest());
        }

        [Fact]
        public void CustomMarkGoesThroughItsRegisteredController()
        {
            // Registration is by name, and the mark's UserType must match it for the lookup below
            // to find this controller.
            ProbeController controller = new ProbeController();
            ImGearARTCustomPresentationController.RegisterCustomController("probe", controller);
            ImGearARTCustomMark mark = new ImGearARTCustomMark("probe", new ImGearRectangle(10, 10, 20, 20));

            ImGearARTCustomPresentationController found = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
            Assert.Same(controller, found);
            // ProbeHitTest must reach the overridden HitTest, because Handle is what the probe
            // returns and differs from any answer the shape testers give here.
            Assert.Equal(ImGearARTMarkHitTest.Handle, found.ProbeHitTest(mark, view, Placement(), Device(5, 6)));
            // The controller receives the device point unchanged, and the presentation state
            // carries the view as its Resolution.
            Assert.Equal(Device(5, 6), controller.Point);
            Assert.Same(view, controller.State.Resolution);
            // A name with no registration yields null rather than a default controller.
            Assert.Null(ImGearARTCustomPresentationController.GetCustomController("unregistered"));
        }

        /// <summary>
        /// Records what the presentation layer hands to HitTest and answers Handle, so the test can
        /// tell that the call came through; Draw does nothing.
        /// </summary>
        private class ProbeController : ImGearARTCustomPresentationController
        {
            public ImGearDoublePoint Point;
            public ImGearARTPresentationState State;

            public override void Draw(ImGearARTCustomMark mark, ImGearARTPresentationState presentationState) { }

            public override ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark, ImGearARTPresentationState presentationState, ImGearDoublePoint devicePoint)
            {
                State = presentationState;
                Point = devicePoint;
                return ImGearARTMarkHitTest.Handle;
            }
        }
    }
}
