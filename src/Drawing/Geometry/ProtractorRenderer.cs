/*
 * Draws a protractor mark as two arm lines from the head point, an arc between the arms and a text
 * label with the angle. The arc radius is ArcRadius capped by the shorter arm. The arc's ends are
 * found in image space, scaled by the placement, and ordered by the sign of a cross product so
 * that a clockwise small arc runs between them. The label shows the angle folded into 0 to 180
 * degrees, formatted to the mark's precision. It is placed at the head point and sized to the
 * measured text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal partial class ProtractorRenderer :
        Drawing.Rendering.MarkOverlay<ImGearARTProtractor, object>
    {
        public ProtractorRenderer(ImGearARTProtractor mark, HitTesting.NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement)
            : base(mark, canvasFinder, placement)
        {
        }

        protected override object BuildElements(IList<UIElement> elements)
        {
            this.AddArmLines(elements);
            this.AddArc(elements);
            AddLabel(elements);
            return null;
        }

        private void AddArmLines(IList<UIElement> elements)
        {
            // One line per arm, both starting at the head point, with width and end points
            // converted to device units.
            foreach (ImGearPoint end in new ImGearPoint[] { Mark.StartPoint, Mark.EndPoint })
            {
                elements.Add(HitTesting.LineVisualBuilder.CreateLine(Placement.ToDevice(Mark.HeadPoint), Placement.ToDevice(end), Placement.ToDevice(Mark.Width), Mark.Opacity, Mark.Color, Mark.PenStyle));
            }
        }

        private void AddArc(IList<UIElement> elements)
        {
            double radius;
            double[] head, arm;
            ImGearDoublePoint[] placed;
            Point[] ordered;
            PathFigure figure;
            Path arc;

            radius = GetEffectiveRadius(Mark);
            // No arc when ArcRadius is zero or negative or an arm has zero length; the last case
            // also keeps the scaling below from dividing by zero.
            if (radius <= 0)
            {
                return;
            }

            head = ShapeHelpers.VectorMath.ToVector(Mark.HeadPoint);
            // Slots 0 and 1 hold the arc's ends on the start and end arms, and slot 2 holds the
            // head.
            placed = new ImGearDoublePoint[3];
            placed[2] = ShapeHelpers.VectorMath.ToImGearDoublePoint(head);
            for (int index = 0; index < 2; index++)
            {
                arm = ShapeHelpers.VectorMath.Subtract(ShapeHelpers.VectorMath.ToVector(index == 0 ? Mark.StartPoint : Mark.EndPoint), head);
                // Each arm is scaled to the radius: with the head at (0,0) and the start at
                // (30,40), the arm length is 50, so a radius of 10 scales it by 0.2 to (6,8).
                arm = ShapeHelpers.VectorMath.Scale(arm, radius / ShapeHelpers.VectorMath.Length(arm));
                placed[index] = ShapeHelpers.VectorMath.ToImGearDoublePoint(ShapeHelpers.VectorMath.Add(head, arm));
            }

            Placement.ScalePoints(placed);
            // The ordering decides which end the clockwise sweep starts from.
            ordered = OrderArmPoints(new ImGearDoublePoint[] { placed[0], placed[1] }, placed[2]);
            radius = Placement.ToDevice(radius);

            figure = new PathFigure();
            figure.StartPoint = ordered[0];
            // An open figure, so the arc is not filled as a wedge.
            figure.IsFilled = false;
            // Rotation 0, not the large arc, clockwise and stroked: the shorter arc, matching an
            // angle of at most 180 degrees.
            figure.Segments.Add(new ArcSegment(ordered[1], new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
            arc = new Path();
            arc.Data = new PathGeometry(new PathFigure[] { figure });
            ApplyStroke(arc, Mark.Color, Mark.Width, Mark.PenStyle);
            elements.Add(arc);
        }

        private void AddLabel(IList<UIElement> elements)
        {
            new HitTesting.ArtTextView(CreateLabel(Mark, Placement), CanvasFinder, Placement).AppendShapes(elements);
        }

        public static ImGearARTText CreateLabel(ImGearARTProtractor protractor, Drawing2.ArtPlacement placement)
        {
            ImGearARTText label;
            double width, height;
            ImGearOrientationModes orientation;
            string text;
            Size size;
            double swap;

            text = FormatAngle(protractor);
            label = new ImGearARTText(
                default(ImGearRectangle), text, protractor.Color, ImGearARTTextType.Regular,
                protractor.Opacity, null, null, false, 0, protractor.FontName, protractor.FontSize,
                protractor.FontStyleART, null, null);
            label.FontDisablePPM = protractor.FontDisablePPM;

            // Measured on the device, then converted back into image units for the label box.
            size = HitTesting.ArtTextView.MeasureText(label, placement);
            width = placement.ToImage(size.Width);
            height = placement.ToImage(size.Height);

            orientation = placement.GetOrientation();
            // For the four LEFT and RIGHT orientations, width and height are swapped so the box
            // fits the text on the rotated view.
            if (orientation == ImGearOrientationModes.LEFT_BOTTOM
                || orientation == ImGearOrientationModes.LEFT_TOP
                || orientation == ImGearOrientationModes.RIGHT_BOTTOM
                || orientation == ImGearOrientationModes.RIGHT_TOP)
            {
                swap = width;
                width = height;
                height = swap;
            }

            // The label's corner is the head point, truncated to whole units.
            label.X = (int)(protractor.HeadPoint.X);
            label.Y = (int)(protractor.HeadPoint.Y);
            // Plus one so truncation never makes the box smaller than the text: 12.7 becomes 13.
            label.Width = (int)width + 1;
            label.Height = (int)height + 1;

            return label;
        }

        public static double GetEffectiveRadius(ImGearARTProtractor protractor)
        {
            if (protractor.ArcRadius == 0)
            {
                return 0;
            }

            // The smaller of the two arm lengths and ArcRadius: arms of 50 and 30 with an
            // ArcRadius of 40 give 30.
            return Math.Min(
                Math.Min(
                    Math.Sqrt(
                        Math.Pow(protractor.StartPoint.X - protractor.HeadPoint.X, 2) +
                        Math.Pow(protractor.StartPoint.Y - protractor.HeadPoint.Y, 2)
                    ),
                    Math.Sqrt(
                        Math.Pow(protractor.EndPoint.X - protractor.HeadPoint.X, 2) +
                        Math.Pow(protractor.EndPoint.Y - protractor.HeadPoint.Y, 2)
                    )
                ),
                protractor.ArcRadius
            );
        }

        private static Point[] OrderArmPoints(ImGearDoublePoint[] armPoints, ImGearDoublePoint headPoint)
        {
            double[] first, second, normal, up;
            int firstIndex, secondIndex;

            first = ShapeHelpers.VectorMath.Subtract(ShapeHelpers.VectorMath.ToVector(armPoints[0]), ShapeHelpers.VectorMath.ToVector(headPoint));
            second = ShapeHelpers.VectorMath.Subtract(ShapeHelpers.VectorMath.ToVector(armPoints[1]), ShapeHelpers.VectorMath.ToVector(headPoint));
            first = ToSpaceVector(first);
            second = ToSpaceVector(second);
            // Both vectors have z = 0, so only the z part of the cross product can be nonzero;
            // first (1,0) and second (0,1) give z = 1, and the order is kept.
            normal = Cross(first, second);
            up = new double[] { 0, 0, 1.0 };

            firstIndex = 0;
            secondIndex = 1;
            // The dot product with (0,0,1) is that z value, and a negative value swaps the ends.
            if (Dot(normal, up) < 0)
            {
                firstIndex = 1;
                secondIndex = 0;
            }

            return new Point[] { ToPoint(armPoints[firstIndex]), ToPoint(armPoints[secondIndex]) };
        }

        private static double GetAngle(ImGearARTProtractor protractor)
        {
            double angle;
            ImGearPoint[] line = new ImGearPoint[2];
            line[0].X = protractor.HeadPoint.X;
            line[0].Y = protractor.HeadPoint.Y;
            line[1].X = protractor.StartPoint.X;
            line[1].Y = protractor.StartPoint.Y;
            double startAngle = ImGearARTProtractor.GetLineAngle(protractor, line);

            line[0].X = protractor.HeadPoint.X;
            line[0].Y = protractor.HeadPoint.Y;
            line[1].X = protractor.EndPoint.X;
            line[1].Y = protractor.EndPoint.Y;
            double endAngle = ImGearARTProtractor.GetLineAngle(protractor, line);

            // The difference of the two arm angles is normalised into 0 to 360 and then folded to
            // at most 180: start 30 and end 300 give -270, then 90; start 350 and end 10 give 340,
            // then 20.
            angle = startAngle - endAngle;
            if (angle < 0)
            {
                angle += 360;
            }

            if (angle > 180)
            {
                angle = 360 - angle;
            }
            return angle;
        }

        private static string FormatAngle(ImGearARTProtractor protractor)
        {
            double angle;
            string format;
            int digits;

            angle = GetAngle(protractor);

            format = CalloutHitTesting.PrimaryStringTable.GetPrimaryString(1292982932);
            // Precision is capped at 10, and zero or negative adds nothing.
            digits = Math.Min(protractor.Precision, 10);
            // Runs digits times, appending one table entry each time, so a precision of 3 appends
            // three.
            for (; digits-- > 0; )
            {
                format += CalloutHitTesting.SecondaryStringTable.GetSecondaryString(1292982932);
            }

            // The angle is formatted with the built format string and placed into the table's
            // template.
            return string.Format(CalloutHitTesting.PrimaryStringTable.GetPrimaryString(1292982933), angle.ToString(format));
        }

        private static double[] Cross(double[] p1, double[] p2)
        {
            return new[] 
            {
                p1[1] * p2[2] - p1[2] * p2[1],
                p1[2] * p2[0] - p1[0] * p2[2],
                p1[0] * p2[1] - p1[1] * p2[0]
            };
        }

        private static double Dot(double[] p1, double[] p2)
        {
            return p1[0] * p2[0] + p1[1] * p2[1] + p1[2] * p2[2];
        }

        /// <summary>
        /// Lifts a 2D vector into 3D with z = 0 for Cross.
        /// </summary>
        private static double[] ToSpaceVector(double[] vec2D)
        {
            return new[] { vec2D[0], vec2D[1], 0.0 };
        }

        private static Point ToPoint(ImGearDoublePoint p)
        {
            return new Point(p.X, p.Y);
        }
    }
}
