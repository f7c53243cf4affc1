using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Drawing2;
using HitTesting;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace Drawing.Rendering
{
    /// <summary>
    /// Draws a page display's page and annotations onto a drawing surface, and hit-tests them.
    /// </summary>
    internal class PresentationDispatcher
    {
        /// <summary>Scale settings for the annotations of the next draw.</summary>
        public ImGearDisplayScaleSettings AnnotationScaleSettings { get; set; }

        /// <summary>
        /// visualContext must be a PageCanvasView; any other type throws on the cast. BeginRender
        /// and EndRender bracket the page and every mark.
        /// </summary>
        public void Draw(IImGearScrollableView pageView, ImGearPageDisplay display, ElementContext visualContext, int offsetLeft, int offsetTop, bool visualContextIsSameAsPageView, ImGearDisplayScaleSettings scale, double sizeRatio, bool isRunningOnDispatcher)
        {
            PageCanvasView surface = (PageCanvasView)visualContext;
            ArtPlacement placement = new ArtPlacement(display, pageView, surface);
            ImGearPage page = display.Page;

            surface.BeginRender();
            if (page != null && display.Channels.Image)
            {
                if (page is ImGearRasterPage)
                {
                    BitmapSource bitmap = surface.RenderPage(page);
                    ImGearDoubleRectangle displayRectangle = GetDisplayRectangle(placement, page);
                    if (!(scale is ImGearWpfDisplayScaleSettings))
                    {
                        // Native scaling: the bitmap itself is resampled to its size on the device.
                        bool sidesSwapped = placement.GetOrientation() >= ImGearOrientationModes.LEFT_TOP;
                        // LEFT_TOP and every later orientation are treated as swapping sides,
                        // matching the four that CreateTransform lists.
                        double width = sidesSwapped ? displayRectangle.Height : displayRectangle.Width;
                        double height = sidesSwapped ? displayRectangle.Width : displayRectangle.Height;
                        // A page 1000 pixels wide shown 500 wide is scaled by 0.5.
                        bitmap = new TransformedBitmap(bitmap, new ScaleTransform(width / page.DIB.Width, height / page.DIB.Height));
                    }
                    Transform transform = PageRenderSurface.CreateTransform(placement.GetOrientation(), new ImGearRectangle(page.DIB.Width, page.DIB.Height), displayRectangle, scale, new System.Windows.Point(sizeRatio, sizeRatio));
                    surface.DrawBitmap(bitmap, transform, scale, surface.Area, null);
                }
                else
                    Renderer.DrawPlaceholder(CreateView(surface, false), placement, new ImGearRectangle(page.DIB.Width, page.DIB.Height));
            }

            ImGearARTPage artPage = display.ARTPage as ImGearARTPage;
            if (artPage != null && display.Channels.Annotations)
            {
                NamedCanvasFinder view = CreateView(surface, false);
                view.ScrollableView = pageView;
                view.ScaleSettings = AnnotationScaleSettings;
                // Marks draw in list order, so later marks lie on top.
                foreach (ImGearARTMark mark in artPage.Marks)
                    Draw(mark, view, placement);
            }
            surface.EndRender();
        }

        /// <summary>
        /// -1 for a point on the page, 0 for one off it, else the Z-order of the topmost mark under it.
        /// </summary>
        public int HitTestCanvas(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay display, PageCanvasView view, int offsetLeft, int offsetTop, bool isRunningOnDispatcher)
        {
            ArtPlacement placement = new ArtPlacement(display, pageView, view);
            // The offsets are subtracted from the device point before any test.
            ImGearDoublePoint point = new ImGearDoublePoint(devicePoint.X - offsetLeft, devicePoint.Y - offsetTop);

            ImGearARTPage artPage = display.ARTPage as ImGearARTPage;
            if (artPage != null)
            {
                NamedCanvasFinder canvasView = CreateView(view, false);
                canvasView.ScrollableView = pageView;
                IList<ImGearARTMark> marks = artPage.Marks;
                // Marks are tested from last to first so the topmost one wins, and they are tested
                // before the page.
                for (int index = marks.Count - 1; index >= 0; index--)
                    if (HitTest(marks[index], point, canvasView, placement) != ImGearARTMarkHitTest.Outside)
                        return marks[index].ZOrder;
            }

            // With no page, only a mark can be hit.
            if (display.Page == null)
                return 0;
            IImGearDoublePoint imagePoint = placement.ToImage(point);
            // The range is half-open on both axes: on a page 100 pixels wide, X from 0 up to but
            // not including 100 counts.
            bool onPage = imagePoint.X >= 0 && imagePoint.Y >= 0 && imagePoint.X < display.Page.DIB.Width && imagePoint.Y < display.Page.DIB.Height;
            return onPage ? -1 : 0;
        }

        private static AnnotationRenderer Renderer
        {
            // Throws InvalidCastException if the renderer set on ImGearARTPage is not an
            // AnnotationRenderer.
            get { return (AnnotationRenderer)ImGearARTPage.Renderer; }
        }

        private static NamedCanvasFinder CreateView(PageCanvasView surface, bool showHandles)
        {
            return new NamedCanvasFinder(surface.Canvas, showHandles);
        }

        /// <summary>Where the whole page lies on the device.</summary>
        private static ImGearDoubleRectangle GetDisplayRectangle(ArtPlacement placement, ImGearPage page)
        {
            // The far corner is the exclusive one at (Width, Height). Min and Abs keep the
            // rectangle positive when the orientation mirrors the corners.
            ImGearDoublePoint[] corners = { new ImGearDoublePoint(0, 0), new ImGearDoublePoint(page.DIB.Width, page.DIB.Height) };
            placement.ScalePoints(corners);
            double left = Math.Min(corners[0].X, corners[1].X), top = Math.Min(corners[0].Y, corners[1].Y);
            return new ImGearDoubleRectangle(left, top, Math.Abs(corners[1].X - corners[0].X), Math.Abs(corners[1].Y - corners[0].Y));
        }

        // The renderer has one Draw and one HitTest for each mark type; the mark's own type picks it.
        private static void Draw(ImGearARTMark mark, CalloutView view, ArtPlacement placement)
        {
            // The overload is bound at run time, so a mark type with no matching overload throws
            // there rather than at compile time.
            Renderer.Draw((dynamic)mark, view, placement);
        }

        private static ImGearARTMarkHitTest HitTest(ImGearARTMark mark, ImGearDoublePoint point, CalloutView view, ArtPlacement placement)
        {
            return Renderer.HitTest((dynamic)mark, point, view, placement, true);
        }
    }
}
