/*
 * Draws a polygon mark as a filled WPF Polygon in device coordinates, then applies the mark's
 * border. CreatePolygon is static and takes opacity, fill, an optional stroke and the points.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal class PolygonRenderer :
        Drawing.Rendering.MarkOverlay<ImGearARTPolygon, object>
    {
        public PolygonRenderer(ImGearARTPolygon mark, HitTesting.NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement)
            : base(mark, canvasFinder, placement)
        {
        }

        protected override object BuildElements(IList<UIElement> elements)
        {
            // Stroke thickness and colour are passed as null so CreatePolygon leaves them unset;
            // the border is applied next.
            Polygon polygon = CreatePolygon(Mark.Opacity, Mark.Color, null, null, ToDevicePoints(ShapeHelpers.ToWindowsPoints(Mark.Points)));
            ApplyBorder(polygon, Mark.Border);
            elements.Add(polygon);
            return null;
        }

        public static Polygon CreatePolygon(int opacity, IImGearRGBQuad fillColor, int? strokeThickness, Color? strokeColor, Point[] points)
        {
            Polygon polygon;
            int i;
            Color color;

            polygon = new Polygon();
            for (i = 0; i < points.Length; i++)
            {
                polygon.Points.Add(points[i]);
            }

            // Opacity and fill colour are combined into one colour for the fill brush.
            color = ShapeHelpers.ToMediaColor(opacity, fillColor);
            polygon.Fill = new SolidColorBrush(color);

            // A null thickness or colour leaves the Polygon's own default.
            if (strokeThickness.HasValue)
            {
                polygon.StrokeThickness = strokeThickness.Value;
            }

            if (strokeColor.HasValue)
            {
                polygon.Stroke = new SolidColorBrush(strokeColor.Value);
            }

            return polygon;
        }
    }
}
