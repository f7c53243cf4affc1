/*
 * Decides whether a point falls inside an ellipse mark. The constructor only stores the point, the
 * ellipse, a view and a placement. HitTest maps the point into image coordinates through the
 * placement, then widens the ellipse's bounding box by half its border width. It tests the
 * normalised ellipse inequality against that widened box and returns Inside or Outside.
 */
using System;
using Drawing.Geometry;
using Drawing2;

namespace Drawing.Rendering
{
    internal class EllipseHitTester
    {
        private ImageGear.Core.ImGearDoublePoint point;
        private ImageGear.ART.ImGearARTEllipse ellipse;
        private CalloutView view;
        private ArtPlacement placement;

        public EllipseHitTester(ImageGear.Core.ImGearDoublePoint point, ImageGear.ART.ImGearARTEllipse ellipse, CalloutView view, ArtPlacement placement)
        {
            this.point = point;
            this.ellipse = ellipse;
            this.view = view;
            this.placement = placement;
        }

        public ImageGear.ART.ImGearARTMarkHitTest HitTest()
        {
            System.Windows.Point hitPoint = ShapeHelpers.ToWindowsPoint(this.placement.ToImage(this.point));
            int left = this.ellipse.X;
            int top = this.ellipse.Y;
            int right = this.ellipse.X + this.ellipse.Width;
            int bottom = this.ellipse.Y + this.ellipse.Height;

            // Half the border width is added on every side so a point on the stroke still counts;
            // integer division drops any odd remainder, e.g. a width of 5 widens each side by 2.
            if (this.ellipse.Border != null)
            {
                left -= this.ellipse.Border.Width / 2;
                top -= this.ellipse.Border.Width / 2;
                right += this.ellipse.Border.Width / 2;
                bottom += this.ellipse.Border.Width / 2;
            }

            // Example: X=10, Y=20, Width=100, Height=50 with a border of 5 give a box of 8..112 by
            // 18..72, so the centre is (60,45) and the radii are 52 and 27; all are integers, so
            // odd spans lose half a unit.
            int centerX = (left + right) / 2;
            int centerY = (top + bottom) / 2;
            int radiusX = (right - left) / 2;
            int radiusY = (bottom - top) / 2;

            // hitPoint is a double, so each quotient is floating point; a sum of at most 1,
            // boundary included, counts as Inside.
            if (Math.Pow((hitPoint.X - centerX) / radiusX, 2) + Math.Pow((hitPoint.Y - centerY) / radiusY, 2) <= 1)
            {
                return ImageGear.ART.ImGearARTMarkHitTest.Inside;
            }

            return ImageGear.ART.ImGearARTMarkHitTest.Outside;
        }
    }
}
