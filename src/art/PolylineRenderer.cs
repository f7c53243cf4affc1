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

        public static Line CreateLine(ImGearPoint start, ImGearPoint end, int thickness, int opacity, IImGearRGBQuad color)
        {
            Line line = new Line();
            line.X1 = Convert.ToDouble(start.X);
            line.Y1 = Convert.ToDouble(start.Y);
            line.X2 = Convert.ToDouble(end.X);
            line.Y2 = Convert.ToDouble(end.Y);
            line.StrokeThickness = (thickness == 1) ? 0.5 : ((double) thickness);
            if (color != null)
            {
                line.Stroke = new SolidColorBrush(ShapeHelpers.ToMediaColor(opacity, color));
            }
            return line;
        }
    }
}
