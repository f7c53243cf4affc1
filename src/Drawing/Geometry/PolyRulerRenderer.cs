/*
 * Draws a poly ruler mark as WPF shapes together with its measurement label. GetRulerLinePoints
 * yields the ruler path and, when there are two or more points, a short crossbar at each end.
 * AddRulerLines maps each of these to device points and strokes it with the mark's colour, width
 * and pen style. The label shows the summed, aspect-scaled segment length formatted to the ruler's
 * precision; CreateLabelText sizes it and places it near an endpoint, and ArtTextView draws it.
 * The static helpers take the ruler and placement directly, so they work without a renderer
 * instance.
 */
using ImageGear.ART;
using ImageGear.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Drawing.Geometry
{
#pragma warning disable CS1591
    internal partial class PolyRulerRenderer : Drawing.Rendering.MarkOverlay<ImGearARTPolyRuler, object>
    {
        public PolyRulerRenderer(ImGearARTPolyRuler ruler, HitTesting.NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement) : base(ruler, canvasFinder, placement) {}

        public static ImGearPoint[][] GetRulerLinePoints(ImGearARTPolyRuler ruler, Drawing2.ArtPlacement placement)
        {
            // The result holds either one array, the path, or three: path, start crossbar and end
            // crossbar. A one-point ruler therefore draws no crossbars.
            ImGearPoint[][] lines;
            if (ruler.Points.Length > 1)
                lines = new ImGearPoint[3][];
            else
                lines = new ImGearPoint[1][];

            // Crossbar lengths are converted with placement.ToImage so they match the image
            // coordinates of ruler.Points.
            double startLength = placement.ToImage((double)ruler.StartLineLength);
            double endLength = placement.ToImage((double)ruler.EndLineLength);

            lines[0] = new ImGearPoint[ruler.Points.Length];

            for (int i = 0; i < ruler.Points.Length; ++i)
            {
                lines[0][i] = ruler.Points[i];
            }

            if (ruler.Points.Length > 1)
            {
                lines[1] = GetEndLine(ruler.Points[0], ruler.Points[1], startLength);
                lines[2] = GetEndLine(ruler.Points[ruler.Points.Length - 1], ruler.Points[ruler.Points.Length - 2], endLength);
            }
            return lines;
        }

        public static ImGearARTText CreateLabelText(ImGearARTPolyRuler ruler, Drawing2.ArtPlacement placement)
        {
            // Starts from an empty rectangle because the text is measured first and only
            // positioned and sized afterwards.
            ImGearARTText text;

            string label = FormatLabel(ruler);

            text = new ImGearARTText(new ImGearRectangle(), label, ruler.Color, default(ImGearARTTextType), ruler.Opacity, null, null, false, 0, ruler.FontName, ruler.FontSize, ruler.FontStyleART, null, null);

            // The text is measured in device units and converted to image units, so its box shares
            // the ruler's coordinate space.
            System.Windows.Size size = HitTesting.ArtTextView.MeasureText(text, placement);
            double width = placement.ToImage(size.Width);
            double height = placement.ToImage(size.Height);

            IImGearPoint position = GetLabelPosition(ruler);
            ImGearOrientationModes orientation;
            orientation = placement.GetOrientation();
            // For the four listed orientations the measured width and height are exchanged, so the
            // box fits the rotated text in image space. Other orientations keep the measured size.
            if (orientation == ImGearOrientationModes.LEFT_BOTTOM)
            {
                double swap = width;
                width = height;
                height = swap;
            }
            if (orientation == ImGearOrientationModes.LEFT_TOP)
            {
                double swap = width;
                width = height;
                height = swap;
            }
            if (orientation == ImGearOrientationModes.RIGHT_BOTTOM)
            {
                double swap = width;
                width = height;
                height = swap;
            }
            if (orientation == ImGearOrientationModes.RIGHT_TOP)
            {
                double swap = width;
                width = height;
                height = swap;
            }

            text.X = position.X;
            text.Y = position.Y;
            // The cast truncates, so one is added to avoid clipping; a measured 37.6 becomes 38.
            text.Width = (int)width + 1;
            text.Height = (int)height + 1;

            return text;
        }

        protected override object BuildElements(IList<UIElement> elements)
        {
            AddRulerLines(elements);

            AddLabel(elements);

            // Nothing besides the added elements needs to be handed back, so the result is null.
            return null;
        }

        private void AddRulerLines(IList<UIElement> elements)
        {
            foreach (ImGearPoint[] line in GetRulerLinePoints(Mark, Placement))
            {
                Polyline polyline = new Polyline();
                polyline.Points = new PointCollection(ToDevicePoints(ShapeHelpers.ToWindowsPoints(line)));
                ApplyStroke(polyline, Mark.Color, Mark.Width, Mark.PenStyle);
                elements.Add(polyline);
            }
        }

        private void AddLabel(IList<UIElement> elements)
        {
            new HitTesting.ArtTextView(CreateLabelText(Mark, Placement), CanvasFinder, Placement).AppendShapes(elements);
        }

        /// <summary>
        /// Returns a crossbar centred on point that runs half of length each way along the unit
        /// normal of the direction toward neighbor. A length of 20 puts the two ends 10 units on
        /// either side.
        /// </summary>
        private static ImGearPoint[] GetEndLine(ImGearPoint point, ImGearPoint neighbor, double length)
        {
            double[] origin = new double[2] { point.X, point.Y };
            double[] next = new double[2] { neighbor.X, neighbor.Y };
            double[] normal = ShapeHelpers.VectorMath.UnitNormal(ShapeHelpers.VectorMath.Subtract(next, origin));
            double[] opposite = ShapeHelpers.VectorMath.Scale(normal, -1);
            double[] forward = ShapeHelpers.VectorMath.Scale(normal, length / 2);
            double[] backward = ShapeHelpers.VectorMath.Scale(opposite, length / 2);

            return new ImGearPoint[2] { ShapeHelpers.VectorMath.ToPoint(ShapeHelpers.VectorMath.Add(origin, forward)), ShapeHelpers.VectorMath.ToPoint(ShapeHelpers.VectorMath.Add(origin, backward)) };
        }

        /// <summary>
        /// Expects at least one point. The position starts at the larger X and larger Y of the two
        /// endpoints. When the path runs from upper right to lower left, the smaller X is used
        /// instead: first (10,0) and last (0,10) give (0,10) before the 5-unit offset.
        /// </summary>
        private static IImGearPoint GetLabelPosition(ImGearARTPolyRuler ruler)
        {
            ImGearPoint position = new ImGearPoint();

            ImGearPoint first = ruler.Points[0];
            ImGearPoint last = ruler.Points[ruler.Points.Length - 1];
            position.X = Math.Max(first.X, last.X);
            position.Y = Math.Max(first.Y, last.Y);
            if ((first.X > last.X && first.Y <= last.Y) || (first.X < last.X && first.Y > last.Y))
            {
                position.X = Math.Min(first.X, last.X);
            }

            position.Y += 5;
            position.X += 5;

            return position;
        }

        private static string FormatLabel(ImGearARTPolyRuler ruler)
        {
            double total = 0;
            int i;
            for (i = 0; i < ruler.Points.Length - 1; ++i)
            {
                // Each segment's dx and dy are scaled by their own numerator over denominator
                // before the Euclidean length is taken. (0,0) to (3,4) with both ratios 1/1 gives
                // 5; with an X ratio of 2/1 it gives sqrt(36+16) ≈ 7.21. A ruler with fewer than
                // two points leaves the total at 0.
                double dx = ((double)Math.Abs(ruler.Points[i].X - ruler.Points[i + 1].X)
                    * ruler.AspectNumeratorX / ruler.AspectDenominatorX);
                double dy = ((double)Math.Abs(ruler.Points[i].Y - ruler.Points[i + 1].Y)
                    * ruler.AspectNumeratorY / ruler.AspectDenominatorY);
                double segment = Math.Sqrt(dx * dx + dy * dy);
                total += segment;
            }

            string format = CalloutHitTesting.PrimaryStringTable.GetPrimaryString(1292982932);
            // Precision is clamped to 0..10, and the loop appends one table fragment per decimal.
            // Precision 3 appends three fragments, and a negative precision appends none.
            int decimals = Math.Min(ruler.Precision, 10);
            if (decimals < 0)
                decimals = 0;

            while (decimals-- > 0)
            {
                format += CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982938);
            }

            string result = total.ToString(format, CultureInfo.CurrentCulture);
            string label = ruler.Label;
            // The ruler's own label text is edited with table strings before the primary table's
            // format joins it with the formatted number, using the current culture.
            label = label.Replace(CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982939), String.Empty);
            label = label.Replace(CalloutHitTesting.SecondaryStringTable.GetSecondaryString(1292982933), CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982936));
            result = String.Format(CultureInfo.CurrentCulture, CalloutHitTesting.PrimaryStringTable.GetPrimaryString(1292982938), result, label);

            return result;
        }
    }
#pragma warning restore CS1591
}
