/*
 * Draws an ellipse annotation mark as a WPF Ellipse on a canvas, sizing and placing it by the
 * mark's bounds after Placement converts them to device coordinates, and filling it with the
 * mark's color and opacity. A render handler with only an empty constructor shares the file.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;
using HitTesting;
using Drawing2;
namespace Drawing.Rendering
{
    internal class EllipseArtBinding : MarkOverlay<ImGearARTEllipse, object>
    {
        public EllipseArtBinding(ImGearARTEllipse ellipse, NamedCanvasFinder canvasFinder, ArtPlacement placement)
            : base(ellipse, canvasFinder, placement)
        { }

        /// <summary>
        /// Adds exactly one element to the caller's list and returns null, because the ellipse
        /// needs no extra state.
        /// </summary>
        protected override object BuildElements(IList<UIElement> elements)
        {
            IImGearRectangle bounds = Placement.ToDevice(Mark.Bounds);
            Ellipse ellipse = new Ellipse();
            ellipse.Width = bounds.Width;
            ellipse.Height = bounds.Height;
            // Fill color combines the mark's opacity with its color, so a semi-transparent mark
            // stays see-through.
            ellipse.Fill = new SolidColorBrush(Drawing.Geometry.ShapeHelpers.ToMediaColor(Mark.Opacity, Mark.Color));
            ApplyBorder(ellipse, Mark.Border);
            // Canvas offsets take the device-space top-left corner, so the element matches where
            // the mark sits on the page.
            Canvas.SetLeft(ellipse, bounds.Left);
            Canvas.SetTop(ellipse, bounds.Top);
            elements.Add(ellipse);
            return null;
        }
    }
    internal class DefaultRenderHandler : PresentationDispatcher
    {
        public DefaultRenderHandler()
        { }
    }
}
