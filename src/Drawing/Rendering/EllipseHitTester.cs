using System;
using Drawing.Geometry;
using Drawing2;

namespace Drawing.Rendering
{
    internal class EllipseHitTester
    {
        private ImageGear.Core.ImGearDoublePoint point;
        private ImageGear.ART.ImGearARTEllipse ellipse;
        private CalloutView callout;
        private ArtPlacement placement;

        public EllipseHitTester(ImageGear.Core.ImGearDoublePoint point, ImageGear.ART.ImGearARTEllipse ellipse, CalloutView callout, ArtPlacement placement)
        {
            this.point = point;
            this.ellipse = ellipse;
            this.callout = callout;
            this.placement = placement;
        }

        public ImageGear.ART.ImGearARTMarkHitTest HitTest()
        {
            System.Windows.Point hitPoint = ShapeHelpers.ToWindowsPoint(this.placement.ToImage(this.point));
            int X = this.ellipse.X;
            int Y = this.ellipse.Y;
            int Width = this.ellipse.X + this.ellipse.Width;
            int Height = this.ellipse.Y + this.ellipse.Height;

            if (this.ellipse.Border != null)
            {
                X -= this.ellipse.Border.Width / 2;
                Y -= this.ellipse.Border.Width / 2;
                Width += this.ellipse.Border.Width / 2;
                Height += this.ellipse.Border.Width / 2;
            }

            int centerX = (X + Width) / 2;
            int centerY = (Y + Height) / 2;
            int radiusX = (Width - X) / 2;
            int radiusY = (Height - Y) / 2;

            if (Math.Pow((hitPoint.X - centerX) / radiusX, 2) + Math.Pow((hitPoint.Y - centerY) / radiusY, 2) <= 1)
            {
                return ImageGear.ART.ImGearARTMarkHitTest.Inside;
            }

            return ImageGear.ART.ImGearARTMarkHitTest.Outside;
        }
    }
}
