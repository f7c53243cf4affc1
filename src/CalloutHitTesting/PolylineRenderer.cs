/*
 * Draws a polyline mark as WPF elements: one Line per segment in device coordinates, plus arrow
 * heads at both ends of an open polyline. BuildElements works on a copy of the mark's points and
 * lets AddHead replace each end point with the point where the line should stop at that head. The
 * MarkOverlay base supplies Mark and Placement. CreateLine is public and static, so it can build a
 * stroked line on its own.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;
using Drawing.Geometry;
using Drawing.Rendering;
using HitTesting;

namespace CalloutHitTesting
{
    internal class PolylineRenderer : MarkOverlay<ImGearARTPolyline, object>
    {
        public PolylineRenderer(ImGearARTPolyline polyline, NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement)
            : base(polyline, canvasFinder, placement)
        {
        }

        protected override object BuildElements(IList<UIElement> elements)
        {
            // Copying lets the end points be moved for the heads without changing Mark.Points.
            ImGearPoint[] points = (ImGearPoint[])Mark.Points.Clone();
            int last = points.Length - 1;
            int thickness = Placement.ToDevice(Mark.Width);
            // Heads are added only for open polylines with at least two points, since last > 0
            // means two or more points.
            if (!Mark.IsClosed && last > 0)
            {
                Color color = ShapeHelpers.ToMediaColor(Mark.Opacity, Mark.Color);
                // Heads read the original points, so each end's direction comes from its unmoved
                // neighbour.
                points[0] = AddHead(elements, Mark.Points[0], Mark.Points[1], Mark.StartHeadAngle, Mark.StartHeadLength, Mark.StartHeadType, color, thickness);
                // The end head reuses the start-head geometry by treating the last point as the
                // tip and the one before it as the neighbour.
                points[last] = AddHead(elements, Mark.Points[last], Mark.Points[last - 1], Mark.EndHeadAngle, Mark.EndHeadLength, Mark.EndHeadType, color, thickness);
            }

            ImGearPoint[] device = Array.ConvertAll(points, point => { IImGearPoint placed = Placement.ToDevice(point); return new ImGearPoint(placed.X, placed.Y); });
            // A closed polyline draws one segment per point, and the modulo wraps the final
            // segment back to the first point; 4 closed points give 4 segments, the last joining
            // device[3] to device[0]. An open polyline draws one fewer segment than it has points,
            // and an empty one draws none.
            int segments = Mark.IsClosed ? device.Length : last;
            for (int index = 0; index < segments; index++)
            {
                Line line = CreateLine(device[index], device[(index + 1) % device.Length], thickness, Mark.Opacity, Mark.Color);
                // The pen style is written into the line's existing dash array.
                ApplyDashPattern(line.StrokeDashArray, Mark.PenStyle);
                elements.Add(line);
            }
            return null;
        }

        /// <summary>
        /// Adds the head whose tip lies at the given end, and gives the point the line ends at.
        /// </summary>
        private ImGearPoint AddHead(IList<UIElement> elements, ImGearPoint tip, ImGearPoint neighbour, int angle, int length, ImGearARTLineHeadType headType, Color color, double thickness)
        {
            ArrowGeometryBuilder builder = new ArrowGeometryBuilder(tip, neighbour);
            builder.CreateHeadGeometry(ArrowGeometryBuilder.LineEnd.start, angle, length, headType);
            builder.AddHeadShapes(elements, Placement, color, thickness);
            return builder.StartPoint;
        }

        public static Line CreateLine(ImGearPoint start, ImGearPoint end, int thickness, int opacity, IImGearRGBQuad color)
        {
            Line line = new Line();
            line.X1 = start.X;
            line.Y1 = start.Y;
            line.X2 = end.X;
            line.Y2 = end.Y;
            // A thickness of 1 is drawn as 0.5; any other value is used as given.
            line.StrokeThickness = (thickness == 1) ? 0.5 : thickness;
            // A null color leaves Stroke unset, so the line draws nothing.
            if (color != null)
            {
                line.Stroke = new SolidColorBrush(ShapeHelpers.ToMediaColor(opacity, color));
            }
            return line;
        }
    }
}
