/*
 * Draws a ruler mark as three line segments and a text label showing its measured length.
 * ComputeTickPoints builds the main line and a tick across each end. CreateLabel builds a text
 * mark whose text comes from FormatLength and whose position comes from GetLabelPosition.
 * BuildElements adds the line elements first and then the label's shapes to the caller's list;
 * points stay in image space until AddTickLines converts them to device space.
 */
namespace HitTesting
{
    using ImageGear.ART;
    using ImageGear.Core;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    internal class RulerRenderer : Drawing.Rendering.MarkOverlay<ImGearARTRuler, object>
    {
        public RulerRenderer(ImGearARTRuler ruler, NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement) : base(ruler, canvasFinder, placement)
        {
        }

        /// <summary>
        /// Index 0 of the result is the ruler line, index 1 the start tick and index 2 the end
        /// tick; each tick is centred on its endpoint and reaches half its length each way along
        /// the normal.
        /// </summary>
        public static ImGearPoint[][] ComputeTickPoints(ImGearARTRuler ruler, Drawing2.ArtPlacement placement)
        {
            ImGearPoint[][] result = new ImGearPoint[3][];
            ImGearPoint start = ruler.StartPoint;
            ImGearPoint end = ruler.EndPoint;
            // The tick lengths are converted with ToImage so they share the image units of
            // StartPoint and EndPoint.
            double startLength = placement.ToImage((double) ruler.StartLineLength);
            double endLength = placement.ToImage((double) ruler.EndLineLength);
            ImGearPoint[] line = new ImGearPoint[] { start, end };
            result[0] = line;
            double[] startVector = new double[] { start.X, start.Y };
            double[] endVector = new double[] { end.X, end.Y };
            double[] normal = Drawing.Geometry.ShapeHelpers.VectorMath.UnitNormal(Drawing.Geometry.ShapeHelpers.VectorMath.Subtract(endVector, startVector));
            double[] opposite = Drawing.Geometry.ShapeHelpers.VectorMath.Scale(normal, -1.0);
            // Example: if the normal is (0,1) and startLength is 4, the start tick runs from (x,
            // y+2) to (x, y-2).
            double[] forwardOffset = Drawing.Geometry.ShapeHelpers.VectorMath.Scale(normal, startLength / 2.0);
            double[] backwardOffset = Drawing.Geometry.ShapeHelpers.VectorMath.Scale(opposite, startLength / 2.0);
            ImGearPoint[] startTick = new ImGearPoint[] { Drawing.Geometry.ShapeHelpers.VectorMath.ToPoint(Drawing.Geometry.ShapeHelpers.VectorMath.Add(startVector, forwardOffset)), Drawing.Geometry.ShapeHelpers.VectorMath.ToPoint(Drawing.Geometry.ShapeHelpers.VectorMath.Add(startVector, backwardOffset)) };
            result[1] = startTick;
            // The end tick reuses the same normal and only rescales it, so both ticks are
            // parallel.
            forwardOffset = Drawing.Geometry.ShapeHelpers.VectorMath.Scale(normal, endLength / 2.0);
            backwardOffset = Drawing.Geometry.ShapeHelpers.VectorMath.Scale(opposite, endLength / 2.0);
            ImGearPoint[] endTick = new ImGearPoint[] { Drawing.Geometry.ShapeHelpers.VectorMath.ToPoint(Drawing.Geometry.ShapeHelpers.VectorMath.Add(endVector, forwardOffset)), Drawing.Geometry.ShapeHelpers.VectorMath.ToPoint(Drawing.Geometry.ShapeHelpers.VectorMath.Add(endVector, backwardOffset)) };
            result[2] = endTick;
            return result;
        }

        public static ImGearARTText CreateLabel(ImGearARTRuler ruler, Drawing2.ArtPlacement placement)
        {
            string text = RulerRenderer.FormatLength(ruler);
            // The label starts with an empty rectangle because its size is only known after
            // measuring the text below.
            ImGearARTText label = new ImGearARTText(new ImGearRectangle(0, 0, 0, 0), text, ruler.Color, default(ImGearARTTextType), ruler.Opacity, null, null, false, 0, ruler.FontName, ruler.FontSize, ruler.FontStyleART, null, null);
            Size size = ArtTextView.MeasureText(label, placement);
            double width = placement.ToImage(size.Width);
            double height = placement.ToImage(size.Height);
            IImGearPoint position = RulerRenderer.GetLabelPosition(ruler, placement);
            // For the four listed orientation modes the measured width and height are exchanged;
            // other modes keep them as measured.
            switch (placement.GetOrientation())
            {
                case ImGearOrientationModes.LEFT_TOP:
                case ImGearOrientationModes.RIGHT_TOP:
                case ImGearOrientationModes.RIGHT_BOTTOM:
                case ImGearOrientationModes.LEFT_BOTTOM:
                {
                    double swap = width;
                    width = height;
                    height = swap;
                }
                    break;
            }
            label.X = position.X;
            label.Y = position.Y;
            // Truncating and adding one never yields a box smaller than the measured size: 12.7
            // becomes 13, and 12.0 also becomes 13.
            label.Width = ((int) width) + 1;
            label.Height = ((int) height) + 1;
            return label;
        }

        /// <summary>
        /// The base class's second type argument is object, and this override always returns null.
        /// </summary>
        protected override object BuildElements(IList<UIElement> elements)
        {
            this.AddTickLines(elements);
            this.AddLabel(elements);
            return null;
        }

        private void AddTickLines(IList<UIElement> elements)
        {
            foreach (ImGearPoint[] segment in RulerRenderer.ComputeTickPoints(this.Mark, this.Placement))
            {
                // Each of the three segments uses the ruler's width converted to device units,
                // together with its opacity, colour and pen style.
                elements.Add(LineVisualBuilder.CreateLine(this.Placement.ToDevice(segment[0]), this.Placement.ToDevice(segment[1]), this.Placement.ToDevice(this.Mark.Width), this.Mark.Opacity, this.Mark.Color, this.Mark.PenStyle));
            }
        }

        private void AddLabel(IList<UIElement> elements)
        {
            new ArtTextView(RulerRenderer.CreateLabel(this.Mark, this.Placement), this.CanvasFinder, this.Placement).AppendShapes(elements);
        }

        private static IImGearPoint GetLabelPosition(ImGearARTRuler ruler, Drawing2.ArtPlacement placement)
        {
            ImGearPoint position = new ImGearPoint();
            // Y is always the lower endpoint's Y value.
            position.Y = Math.Max(ruler.StartPoint.Y, ruler.EndPoint.Y);
            // When X and Y change in the same direction, the larger X is used, otherwise the
            // smaller. Example: (10,20) to (30,50) gives (30,50), then (35,55); (30,20) to (10,50)
            // gives (10,50), then (15,55).
            if ((ruler.StartPoint.X > ruler.EndPoint.X) == (ruler.StartPoint.Y > ruler.EndPoint.Y))
            {
                position.X = Math.Max(ruler.StartPoint.X, ruler.EndPoint.X);
            }
            else
            {
                position.X = Math.Min(ruler.StartPoint.X, ruler.EndPoint.X);
            }
            position.Y += 5;
            position.X += 5;
            return position;
        }

        private static string FormatLength(ImGearARTRuler ruler)
        {
            // Each axis distance is scaled by its own numerator/denominator ratio before the
            // Euclidean length is taken. With a 1/1 ratio, (0,0) to (3,4) gives 5.
            double dx = ((double) Math.Abs(ruler.StartPoint.X - ruler.EndPoint.X)) * ruler.AspectNumeratorX;
            dx /= ruler.AspectDenominatorX;
            double dy = ((double) Math.Abs(ruler.StartPoint.Y - ruler.EndPoint.Y)) * ruler.AspectNumeratorY;
            dy /= ruler.AspectDenominatorY;
            double length = Math.Sqrt((dx * dx) + (dy * dy));
            string format = CalloutHitTesting.PrimaryStringTable.GetPrimaryString(1292982932);
            // One fragment is appended per digit of Precision, capped at 10; zero or a negative
            // value appends none, and a Precision of 3 runs the loop three times.
            for (int digits = Math.Min(ruler.Precision, 10); digits-- > 0; )
            {
                format += CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982938);
            }
            string value = length.ToString(format);
            string labelText = ruler.Label;
            // Two substitutions are applied to the ruler's Label, and then the formatted value and
            // the label are combined through a composite format string.
            labelText = labelText.Replace(CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982939), CalloutHitTesting.PrimaryStringTable.GetPrimaryString(1292982937));
            labelText = labelText.Replace(CalloutHitTesting.SecondaryStringTable.GetSecondaryString(1292982933), CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982936));
            return string.Format(CalloutHitTesting.TertiaryStringTable.GetTertiaryString(1292982937), value, labelText);
        }
    }
}
