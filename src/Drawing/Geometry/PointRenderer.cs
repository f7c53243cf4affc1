/*
 * Draws a point mark as a filled circle on the device, sized by the mark's width and coloured from
 * its opacity and colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal class PointRenderer :
        Drawing.Rendering.MarkOverlay<ImGearARTPoint, object>
    {
        public PointRenderer(ImGearARTPoint mark, HitTesting.NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement)
            : base(mark, canvasFinder, placement)
        {
        }

        protected override object BuildElements(IList<UIElement> elements)
        {
            // At least one device unit across, so a zero-width mark still shows.
            double diameter = Math.Max(1, Placement.ToDevice(Mark.Width));
            IImGearDoublePoint center = Placement.ToDevice(new ImGearDoublePoint(Mark.X, Mark.Y));
            Ellipse dot = new Ellipse();
            dot.Width = diameter;
            dot.Height = diameter;
            dot.Fill = new SolidColorBrush(ShapeHelpers.ToMediaColor(Mark.Opacity, Mark.Color));
            // Canvas places the top-left corner, so half the diameter is subtracted: a centre at
            // 50 with diameter 10 gives 45.
            Canvas.SetLeft(dot, center.X - diameter / 2);
            Canvas.SetTop(dot, center.Y - diameter / 2);
            elements.Add(dot);
            return null;
        }
    }
}
