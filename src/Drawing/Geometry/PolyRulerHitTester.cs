/*
 * Hit tests a poly ruler. The point is first checked against each segment of the ruler's lines
 * using the ruler width, and then against the rectangle of its label. Both the lines and the label
 * come from PolyRulerRenderer with the same placement. The first hit returns Inside, and anything
 * else returns Outside.
 */
using System.Windows;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal class PolyRulerHitTester
    {
        private ImGearDoublePoint point;
        private ImGearARTPolyRuler ruler;
        private Drawing2.ArtPlacement placement;

        public PolyRulerHitTester(ImGearDoublePoint point, ImGearARTPolyRuler ruler, Drawing.CalloutView view, Drawing2.ArtPlacement placement)
        {
            this.point = point;
            this.ruler = ruler;
            this.placement = placement;
        }

        public ImGearARTMarkHitTest HitTest()
        {
            Point location = ShapeHelpers.VectorMath.ToWindowsPoint(placement.ToImage(point));
            ImGearPoint[][] lines = PolyRulerRenderer.GetRulerLinePoints(ruler, placement);

            for (int line = 0; line < lines.Length; line++)
            {
                // Consecutive points form segments, so a line of n points gives n - 1, and a line
                // with fewer than two points gives none.
                for (int index = 0; index < lines[line].Length - 1; index++)
                {
                    Point[] segment = new Point[]
                        {
                            ShapeHelpers.VectorMath.ToWindowsPoint(lines[line][index]),
                            ShapeHelpers.VectorMath.ToWindowsPoint(lines[line][index + 1])
                        };
                    // Each segment is tested with the ruler's width.
                    ShapeHelpers.SegmentState segmentState = new ShapeHelpers.SegmentState(location, segment, ruler.Width
                    );
                    if (segmentState.IsHit())
                    {
                        return ImGearARTMarkHitTest.Inside;
                    }
                }
            }
            ImGearARTText label = PolyRulerRenderer.CreateLabelText(ruler, placement);
            // Corners of the label box in order around its edge, taken from its X, Y, Width and
            // Height.
            var corners = new Point[]
                {
                    new Point(label.X, label.Y),
                    new Point(label.X + label.Width, label.Y),
                    new Point(label.X + label.Width, label.Y + label.Height),
                    new Point(label.X, label.Y + label.Height)
                };

            ShapeHelpers.ShapeRegion region = new ShapeHelpers.ShapeRegion(location, corners);
            if (region.Contains())
            {
                return ImGearARTMarkHitTest.Inside;
            }

            return ImGearARTMarkHitTest.Outside;
        }
    }
}
