/*
 * Tests whether a point lands on a point mark by treating the mark as a disc in device units,
 * enlarged by a fixed two-unit tolerance.
 */
using ImageGear.ART;
using ImageGear.Core;
using System;
using System.Windows;

namespace Drawing.Geometry
{
#pragma warning disable CS1591
    internal class PointMarkHitTester
    {
        public PointMarkHitTester(ImGearDoublePoint point, ImGearARTPoint mark, Drawing.CalloutView calloutView, Drawing2.ArtPlacement artPlacement) 
        { 
            hitPoint = point; 
            pointMark = mark; 
            view = calloutView; 
            placement = artPlacement; 
        }
        public ImGearARTMarkHitTest HitTest()
        {
            int width;
            double radius;
            double centerX;
            double centerY;

            // Width and centre are converted to device units, while hitPoint is compared as
            // stored.
            width = placement.ToDevice(this.pointMark.Width);
            IImGearDoublePoint center = placement.ToDevice(new ImGearDoublePoint(this.pointMark.X, this.pointMark.Y));
            var tolerance = 2.0;
            // The condition reduces to width <= 1, which gives a one-unit radius. Width 4 gives
            // radius 3.5, a centre shift of -2 + 3.5 = +1.5 on each axis and a final radius of
            // 5.5. Width 1 gives a shift of +0.5 and a final radius of 3.
            if (width * 2 - 1 <= 1)
            {
                radius = 1;
            }
            else
            {
                radius = width - 0.5;
            }
            centerX = center.X - width / 2.0 + radius;
            centerY = center.Y - width / 2.0 + radius;
            radius += tolerance;

            if (Math.Pow(hitPoint.X - centerX,2) + Math.Pow(hitPoint.Y - centerY,2) <= radius * radius)
                return ImGearARTMarkHitTest.Inside;
            return ImGearARTMarkHitTest.Outside;       
        }

        private ImGearDoublePoint hitPoint;
        private ImGearARTPoint pointMark;
        private Drawing.CalloutView view;
        private Drawing2.ArtPlacement placement;
    }
#pragma warning restore CS1591
}
