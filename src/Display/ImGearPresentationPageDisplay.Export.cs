using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ImageGear.Core;
using Drawing.Rendering;

namespace ImageGear.Display
{
    public sealed partial class ImGearPresentationPageDisplay
    {
        /// <summary>
        /// Draws the page and its annotations onto a canvas surface, or, for a bitmap surface,
        /// renders them into its bitmap.
        /// </summary>
        private void ExportToCanvas(IImGearScrollableView pageView, PageRenderSurface surface, ImGearRenderSettings renderSettings, bool visualContextIsSameAsPageView)
        {
            // Null settings mean defaults. Channels and annotation scale are written to shared
            // state and stay set after the call. Helper is static, so its scale setting applies to
            // every display.
            ImGearRenderSettings settings = renderSettings ?? new ImGearRenderSettings();
            _imGearPageDisplay.Channels.Image = settings.DrawImage;
            _imGearPageDisplay.Channels.Annotations = settings.DrawAnnotations;
            Helper.AnnotationScaleSettings = settings.AnnotationScaleSettings;

            // The surface takes the view's own client area, so one device pixel is one surface unit (size ratio 1).
            ImGearRectangle area = surface.Area;
            // Canvas surfaces are drawn directly. Other surfaces get an intermediate canvas that
            // is laid out and then handed to the surface.
            if (surface is PageCanvasView)
            {
                DrawForExport(pageView, surface, area.Left, area.Top, visualContextIsSameAsPageView, settings.ImageScaleSettings, 1.0, _isRunningOnDispatcher);
                return;
            }

            // For example, a 600x800 page with a rotated orientation gives an 800x600 area.
            if (pageView == null && Page != null)
            {
                // No view: the canvas takes the page as oriented, as Export() sizes its canvas.
                int width, height;
                GetTransformMatrix(Page.DIB.Width, Page.DIB.Height, Page.Orientation.Value, out width, out height);
                area = new ImGearRectangle(width, height);
            }

            Canvas canvas = new Canvas();
            canvas.Width = area.Width;
            canvas.Height = area.Height;
            DrawForExport(pageView, new PageCanvasView(pageView, canvas), area.Left, area.Top, visualContextIsSameAsPageView, settings.ImageScaleSettings, 1.0, _isRunningOnDispatcher);
            // Measure and Arrange give the canvas its layout size before the surface renders it.
            canvas.Measure(new Size(area.Width, area.Height));
            canvas.Arrange(new Rect(0, 0, area.Width, area.Height));
            surface.DrawElement(canvas, Transform.Identity, settings.ImageScaleSettings, area, null);
        }
    }
}
