/*
 * Base for drawing one ImageGear ART mark as WPF elements on a canvas supplied by CanvasFinder,
 * with stroke widths and points converted to device units through Placement. Render runs
 * OnBeforeRender, gathers elements through AppendShapes, adds them to the canvas in order, then
 * runs OnAfterRender. AppendShapes takes the optional primary and secondary shapes, then whatever
 * BuildElements adds, and tags everything with the mark.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using ImageGear.Core;
using ImageGear.ART;

namespace Drawing.Rendering
{
    abstract partial class MarkOverlay<TMark, TResult> where TMark:ImGearARTMark
    {
        protected TMark Mark { get { return mark; } private set { mark = value; } }
        protected HitTesting.NamedCanvasFinder CanvasFinder { get { return canvasFinder; } private set { canvasFinder = value; } }
        protected Drawing2.ArtPlacement Placement { get { return placement; } private set { placement = value; } }

        private TMark mark;
        private HitTesting.NamedCanvasFinder canvasFinder;
        private Drawing2.ArtPlacement placement;

        /// <summary>
        /// Values are fixed at construction, since the property setters are private.
        /// </summary>
        protected MarkOverlay(TMark mark, HitTesting.NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement)
        {
            Mark = mark;
            CanvasFinder = canvasFinder;
            Placement = placement;
        }

        /// <summary>
        /// Draws the mark: builds its elements and puts them on the view's canvas.
        /// </summary>
        public void Render()
        {
            Canvas canvas = CanvasFinder.Canvas;
            List<UIElement> elements = new List<UIElement>();
            OnBeforeRender(canvas);
            AppendShapes(elements);
            // Later children are drawn above earlier ones, so the primary shape lies below the
            // secondary and both lie below built elements.
            foreach (UIElement element in elements)
                canvas.Children.Add(element);
            OnAfterRender(canvas);
        }

        /// <summary>
        /// Tags every element with the mark it shows.
        /// </summary>
        protected void CompleteElements(IList<UIElement> elements)
        {
            foreach (UIElement element in elements)
            {
                FrameworkElement framework = element as FrameworkElement;
                // Elements that are not FrameworkElements have no Tag and stay untagged.
                if (framework != null)
                    framework.Tag = Mark;
            }
        }

        /// <summary>
        /// Returning null, the default, leaves that shape out.
        /// </summary>
        protected virtual Shape CreatePrimaryShape() { return null; }
        protected virtual Shape CreateSecondaryShape() { return null; }
        protected virtual void OnBeforeRender(Canvas canvas) { }
        protected virtual void OnAfterRender(Canvas canvas) { }

        protected abstract TResult BuildElements(IList<UIElement> elements);
        public void AppendShapes(IList<UIElement> elements)
        {
            Shape primary = CreatePrimaryShape();
            if (primary !=null)
                elements.Add(primary);
            Shape secondary = CreateSecondaryShape();
            if (secondary != null)
                elements.Add(secondary);
            // BuildElements' result is not used here. The tagging afterwards also covers any
            // elements the list held before this call.
            BuildElements(elements);
            this.CompleteElements(elements);
        }

        protected static void ApplyDashPattern(DoubleCollection dashes, ImGearARTPenStyle penStyle)
        {
            double[] pattern = Drawing.Geometry.ShapeHelpers.GetDashPattern(penStyle);
            // An empty dash collection draws a solid stroke; a pattern's values are appended in
            // order.
            if (pattern == null)
                dashes.Clear();
            else 
                for (Int32 index = 0; index < pattern.Length; index++)
                    dashes.Add(pattern[index]);
        }

        /// <summary>
        /// Strokes the shape in the colour, with the image width placed on the device and the pen style.
        /// </summary>
        protected void ApplyStroke(Shape shape, IImGearRGBQuad color, int width, ImGearARTPenStyle penStyle)
        {
            shape.Stroke = new SolidColorBrush(Drawing.Geometry.ShapeHelpers.ToMediaColor(Mark.Opacity, color));
            shape.StrokeThickness = Placement.ToDevice((double)width);
            ApplyDashPattern(shape.StrokeDashArray, penStyle);
        }

        /// <summary>
        /// Strokes the shape with the border, when there is one.
        /// </summary>
        protected void ApplyBorder(Shape shape, ImGearARTBorder border)
        {
            // A null border leaves the shape's stroke untouched.
            if (border != null)
                ApplyStroke(shape, border.Color, border.Width, border.PenStyle);
        }

        /// <summary>
        /// The image points placed on the device.
        /// </summary>
        protected Point[] ToDevicePoints(params Point[] points)
        {
            ImGearDoublePoint[] placed = Array.ConvertAll(points, point => new ImGearDoublePoint(point.X, point.Y));
            // The array given to ScalePoints is the one read back, so the result depends on
            // ScalePoints changing it in place.
            Placement.ScalePoints(placed);
            return Array.ConvertAll(placed, point => new Point(point.X, point.Y));
        }
    }
}
