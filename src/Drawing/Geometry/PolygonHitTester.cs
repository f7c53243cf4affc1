/*
 * Hit tests a polygon mark. The point is converted with the placement and counts as inside when it
 * lies in the polygon's area. If the polygon has a border, the point also counts when it hits the
 * closed outline at the border's width. The area is checked first, so the border test runs only
 * for points outside it.
 */
using System;
using System.Windows;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal class PolygonHitTester
    {
        private ImGearDoublePoint point;
        private ImGearARTPolygon polygon;
        private Drawing.CalloutView view;
        private Drawing2.ArtPlacement placement;

        public PolygonHitTester(ImGearDoublePoint point, ImGearARTPolygon polygon, Drawing.CalloutView view, Drawing2.ArtPlacement placement)
        {
            this.point = point;
            this.polygon = polygon;
            this.view = view;
            this.placement = placement;
        }

        public ImGearARTMarkHitTest HitTest()
        {
            Point location;
            Point[] points;
            ShapeHelpers.ShapeRegion region;
            ShapeHelpers.HandleState border;
            int width;

            location = ShapeHelpers.ToWindowsPoint(this.placement.ToImage(this.point));

            points = ShapeHelpers.ToWindowsPoints(polygon.Points);
            region = new ShapeHelpers.ShapeRegion(location, points);
            if (region.Contains())
            {
                return ImGearARTMarkHitTest.Inside;
            }

            // Without a border, only the area counts.
            if (polygon.Border != null)
            {
                width = polygon.Border.Width;
                // The border runs on from the last point back to the first.
                Array.Resize(ref points, points.Length + 1);
                points[points.Length - 1] = points[0];
                // The closed outline is tested with the border's width.
                border = new ShapeHelpers.HandleState(location, points, width);
                if (border.IsHit())
                {
                    return ImGearARTMarkHitTest.Inside;
                }
            }

            // Outside both the area and any border.
            return ImGearARTMarkHitTest.Outside;
        }
    }
}
