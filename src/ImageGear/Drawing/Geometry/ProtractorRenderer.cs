using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal partial class ProtractorRenderer :
        Drawing.Rendering.MarkOverlay<ImGearARTProtractor, object>
    {
        private static ShapeHelpers.BinaryCombiner<double[], double[], double[]> crossProduct;
        private static ShapeHelpers.BinaryCombiner<double[], double[], double> dotProduct;
        private static ShapeHelpers.ValueMapper<double[], double[]> spaceVector;
        private static ShapeHelpers.ValueMapper<ImGearDoublePoint, Point> windowsPoint;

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

            size = HitTesting.ArtTextView.MeasureText(label, placement);
            width = placement.Ⴅ(size.Width);
            height = placement.Ⴅ(size.Height);

            orientation = placement.Ⴅ();
            if (orientation == ImGearOrientationModes.LeftBottom
                || orientation == ImGearOrientationModes.LeftTop
                || orientation == ImGearOrientationModes.RightBottom
                || orientation == ImGearOrientationModes.RightTop)
            {
                swap = width;
                width = height;
                height = swap;
            }

            label.X = (int)(protractor.HeadPoint.X);
            label.Y = (int)(protractor.HeadPoint.Y);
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
            ShapeHelpers.BinaryCombiner<double[], double[], double[]> cross;
            ShapeHelpers.BinaryCombiner<double[], double[], double> dot;
            ShapeHelpers.ValueMapper<double[], double[]> toSpace;
            ShapeHelpers.ValueMapper<ImGearDoublePoint, Point> toPoint;
            double[] first, second, normal, up;
            int firstIndex, secondIndex;

            if (crossProduct == null)
            {
                crossProduct = new ShapeHelpers.BinaryCombiner<double[], double[], double[]>(Cross);
            }

            cross = crossProduct;

            if (dotProduct == null)
            {
                dotProduct = new ShapeHelpers.BinaryCombiner<double[], double[], double>(Dot);
            }

            dot = dotProduct;

            if (spaceVector == null)
            {
                spaceVector = new ShapeHelpers.ValueMapper<double[], double[]>(ToSpaceVector);
            }

            toSpace = spaceVector;

            if (windowsPoint == null)
            {
                windowsPoint = new ShapeHelpers.ValueMapper<ImGearDoublePoint, Point>(ToPoint);
            }

            toPoint = windowsPoint;

            first = ShapeHelpers.VectorMath.Subtract(ShapeHelpers.VectorMath.ToVector(armPoints[0]), ShapeHelpers.VectorMath.ToVector(headPoint));
            second = ShapeHelpers.VectorMath.Subtract(ShapeHelpers.VectorMath.ToVector(armPoints[1]), ShapeHelpers.VectorMath.ToVector(headPoint));
            first = toSpace(first);
            second = toSpace(second);
            normal = cross(first, second);
            up = new double[] { 0, 0, 1.0 };

            firstIndex = 0;
            secondIndex = 1;
            if (dot(normal, up) < 0)
            {
                firstIndex = 1;
                secondIndex = 0;
            }

            return new Point[] { toPoint(armPoints[firstIndex]), toPoint(armPoints[secondIndex]) };
        }

        private static double GetAngle(ImGearARTProtractor protractor)
        {
            double angle;
            ImGearPoint[] line = new ImGearPoint[2];
            line[0].X = protractor.HeadPoint.X;
            line[0].Y = protractor.HeadPoint.Y;
            line[1].X = protractor.StartPoint.X;
            line[1].Y = protractor.StartPoint.Y;
            double startAngle = ImGearARTProtractor.Ⴗ(protractor, line);

            line[0].X = protractor.HeadPoint.X;
            line[0].Y = protractor.HeadPoint.Y;
            line[1].X = protractor.EndPoint.X;
            line[1].Y = protractor.EndPoint.Y;
            double endAngle = ImGearARTProtractor.Ⴗ(protractor, line);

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
            digits = Math.Min(protractor.Precision, 10);
            for (; digits-- > 0; )
            {
                format += CalloutHitTesting.SecondaryStringTable.GetSecondaryString(1292982932);
            }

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
