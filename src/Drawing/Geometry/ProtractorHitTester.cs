/*
 * Decides whether a point lands on a protractor mark: either of its two arms, the arc around the
 * head point, or its label. HitTest checks the StartPoint–HeadPoint and HeadPoint–EndPoint arms in
 * image space. It then calls IsOnArc, and finally tests the label rectangle that
 * ProtractorRenderer.CreateLabel produces. IsOnArc works in device units: it first limits the
 * point to a ring around the head, then compares its angle with the arm angles returned by
 * GetAngles.
 */
using ImageGear.ART;
using ImageGear.Core;
using System;
using System.Windows;
using System.Windows.Media;

namespace Drawing.Geometry
{
#pragma warning disable CS1591
    internal class ProtractorHitTester
    {
        public ProtractorHitTester(ImGearDoublePoint point, ImGearARTProtractor mark, Drawing.CalloutView calloutView, Drawing2.ArtPlacement artPlacement) 
        { 
            hitPoint = point; 
            protractor = mark; 
            view = calloutView; 
            placement = artPlacement; 
        }

        public ImGearARTMarkHitTest HitTest()
        {
            // Arms and label are tested in image space, so the point is converted here. IsOnArc
            // instead uses hitPoint unconverted against device-space geometry.
            Point point = ShapeHelpers.VectorMath.ToWindowsPoint(placement.ToImage(hitPoint));
            
            ShapeHelpers.SegmentState segment = new ShapeHelpers.SegmentState(point, new Point[] { ShapeHelpers.VectorMath.ToWindowsPoint(protractor.StartPoint), ShapeHelpers.VectorMath.ToWindowsPoint(protractor.HeadPoint) }, protractor.Width);
            if (segment.IsHit())
                return ImGearARTMarkHitTest.Inside;
            segment = new ShapeHelpers.SegmentState(point, new Point[] { ShapeHelpers.VectorMath.ToWindowsPoint(protractor.HeadPoint), ShapeHelpers.VectorMath.ToWindowsPoint(protractor.EndPoint) }, protractor.Width);
            if (segment.IsHit())
                return ImGearARTMarkHitTest.Inside;

            // Check if collision with annotation arc
            if (this.IsOnArc())
                return ImGearARTMarkHitTest.Inside;

            // Check if collision with annotation text
            ImGearARTText label = ProtractorRenderer.CreateLabel(this.protractor, this.placement);

            // The label's box, given corner by corner as a four-point region in image coordinates.
            ShapeHelpers.ShapeRegion region = new ShapeHelpers.ShapeRegion(point, new Point[] { 
                new Point(label.X, label.Y), 
                new Point(label.X + label.Width, label.Y), 
                new Point(label.X + label.Width, label.Y + label.Height),
                new Point(label.X, label.Y + label.Height)});

            
            if (region.Contains())
                return ImGearARTMarkHitTest.Inside;

            return ImGearARTMarkHitTest.Outside;   
        }

        private bool IsOnArc() 
        {
            // With no positive ArcRadius there is no arc to hit. Otherwise the point must fall
            // within width/2 + 2 of the radius, where width/2 is integer division: width 5 and
            // radius 40 accept distances from 36 to 44.
            if (protractor.ArcRadius <= 0)
                return false;

            // Get arc width
            int width = placement.ToDevice(protractor.Width);

            // Get arc radius
            double radius = placement.ToDevice(ProtractorRenderer.GetEffectiveRadius(protractor));

            // Get head point
            IImGearPoint head = placement.ToDevice(protractor.HeadPoint);

            // Check if the point is inside the outer circle
            if ((Math.Pow(hitPoint.X - head.X , 2) + Math.Pow(hitPoint.Y - head.Y,2)) > Math.Pow(radius + width / 2 + 2, 2))
                return false;
            
            // Check if the point is inside the inner circle
            if ((Math.Pow(hitPoint.X - head.X , 2) + Math.Pow(hitPoint.Y - head.Y,2)) < Math.Pow(radius - width / 2 - 2, 2))
                return false;
                        
            // so the point is between the 2 circles, check if 
            // its angle is between the start angle and the end angle
            double[] angles = this.GetAngles();
            double difference = Math.Abs(angles[0] - angles[1]);

            // A difference above 180 means the arc crosses the 0/360 direction. All angles are
            // shifted so the larger arm angle reaches 360, which wraps to 0. With arms at 350 and
            // 10 the shift is 10 and the range is 0..20; a point at 355 becomes 365, wraps to 5
            // and hits, while 180 becomes 190 and misses.
            if (difference > 180)
            {
                // shift angles 
                double shift = 360 - Math.Max(angles[0], angles[1]);

                double low = 0;
                double high = Math.Min(angles[0], angles[1]) + shift;
                double angle = angles[2] + shift;
                if (angle > 360)
                    angle -= 360;

                return low <= angle && angle <= high;
            }
            else
            {
                // Otherwise the arc is the sweep between the two arm angles, inclusive at both
                // ends.
                double low = Math.Min(angles[0], angles[1]);
                double high = Math.Max(angles[0], angles[1]);
                double angle = angles[2];

                return low <= angle && angle <= high;
            }
        }
        
        //computes the angles of the start point, the end point and this point
        //around the head point
        private double[] GetAngles()
        {
            if (protractor.ArcRadius <= 0)
                return null;

            // return angles from measuring XY position of each point with respect to circle(arc) center

            ShapeHelpers.BinaryCombiner<double[], double[], double> dot = (double[] first, double[] second) =>
                first[0] * second[0] + first[1] * second[1];
            
            ShapeHelpers.BinaryCombiner<double[], double[], double[]> subtract = ShapeHelpers.VectorMath.Subtract;
            ShapeHelpers.ValueMapper<double[], double> length = ShapeHelpers.VectorMath.Length;
            ShapeHelpers.ValueMapper<IImGearPoint, double[]> toVector = ShapeHelpers.VectorMath.ToVector;

            // Quadrants use screen axes where Y grows downward. Quadrants 2 and 3 are the upper
            // half, except that a point straight left with Y 0 also lands in quadrant 3.
            ShapeHelpers.BinaryCombiner<double[], double[], int> getQuadrant = delegate(double[] point, double[] circleCenter)
            {
                double[] offset = subtract(point, circleCenter);

                if (offset[0] >= 0)
                    if (offset[1] >= 0)
                        return 1; //lower right quarter
                    else
                        return 2; //upper right quarter
                else
                    if (offset[1] <= 0)
                        return 3; //upper left quarter
                    else
                        return 4; //lower left quarter
            };

            double[] start = toVector(placement.ToDevice(protractor.StartPoint));
            double[] center = toVector(placement.ToDevice(protractor.HeadPoint));
            double[] end = toVector(placement.ToDevice(protractor.EndPoint));
            double[] mouse = new double[2] { hitPoint.X, hitPoint.Y };
            double[] startOffset = subtract(start, center);
            double[] endOffset = subtract(end, center);
            double[] mouseOffset = subtract(mouse, center);

            double[] axis = new double[2];
            axis[0] = 1;
            // Acos of the X component over the length only yields 0..180 degrees, so angles in
            // quadrants 2 and 3 are later mirrored to 360 minus the angle. An offset of (0,-10)
            // gives 90, falls in quadrant 2 and becomes 270, while (0,10) stays 90. A zero-length
            // offset gives 0/0, which is NaN, and NaN fails every comparison in IsOnArc.
            double startAngle = Math.Acos(dot(axis, startOffset) / length(startOffset));
            double endAngle = Math.Acos(dot(axis, endOffset) / length(endOffset));
            double mouseAngle = Math.Acos(dot(axis, mouseOffset) / length(mouseOffset));

            // convert to degrees
            startAngle *= 57.29577951308232;
            endAngle *= 57.29577951308232;
            mouseAngle *= 57.29577951308232;

            // compute first angle
            int startQuadrant = getQuadrant(start, center);
            
            // compute second angle
            int endQuadrant = getQuadrant(end, center);

            // compute mouse angle
            int mouseQuadrant = getQuadrant(mouse, center);

            if (startQuadrant == 2 || startQuadrant == 3)
                startAngle = 360 - startAngle;
            if (endQuadrant == 2 || endQuadrant == 3)
                endAngle = 360 - endAngle;
            if (mouseQuadrant == 2 || mouseQuadrant == 3)
                mouseAngle = 360 - mouseAngle;

            // The order is start, end, then the hit point, matching the indexes IsOnArc reads.
            return new double[3] { startAngle, endAngle, mouseAngle };
        }

        private ImGearARTProtractor protractor;
        private ImGearDoublePoint hitPoint;
        private Drawing.CalloutView view;
        private Drawing2.ArtPlacement placement;
    }
#pragma warning restore CS1591
}
