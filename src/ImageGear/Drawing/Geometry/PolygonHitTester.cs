using System.Windows;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal class PolygonHitTester
    {
        private ImGearDoublePoint point;
        private ImGearARTPolygon polygon;
        private ႠႤ.CalloutView view;
        private Drawing2.ArtPlacement placement;

        public PolygonHitTester(ImGearDoublePoint point, ImGearARTPolygon polygon, ႠႤ.CalloutView view, Drawing2.ArtPlacement placement)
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

            location = ShapeHelpers.ToWindowsPoint(this.placement.Ⴅ(this.point));

            points = ShapeHelpers.ToWindowsPoints(polygon.Points);
            region = new ShapeHelpers.ShapeRegion(location, points);
            if (region.ႤႤႷ())
            {
                return ImGearARTMarkHitTest.InMarkBody;
            }

            if (polygon.Border != null)
            {
                width = polygon.Border.Width;
                border = new ShapeHelpers.HandleState(location, points, width);
                if (border.ႤႤႳ())
                {
                    return ImGearARTMarkHitTest.InMarkBody;
                }
            }

            return ImGearARTMarkHitTest.NotInMark;
        }
    }
}
