/*
 * Turns page data and WPF elements into one bitmap that is handed in at construction and reused.
 * LoadBitmap and RenderPage pass that bitmap to base-class helpers that reload it from bytes or
 * from a page, then return the same object; both return null when no bitmap was given. DrawElement
 * scales a UI element to the size a transform gives it, renders it offscreen, encodes the result
 * as BMP in memory, and loads that stream into the shared bitmap, replacing its contents.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using IGCore = ImageGear.Core;
using IGDisplay = ImageGear.Display;
namespace Drawing.Rendering
{
    internal class BitmapPageRenderer : PageRenderSurface
    {
        // private instance variable
        private BitmapImage m_Bitmap;

        public BitmapPageRenderer(ImGearRectangle rect, BitmapImage imageRep)
            : base(rect)
        {
            m_Bitmap = imageRep;
        }
        public override BitmapImage LoadBitmap(Byte[] fileArr, ImGearTransparency transparency)
        {
            if (m_Bitmap != null)
            {
                // The stream wraps the byte array without copying it, so the array must not change
                // while the bitmap is being initialized.
                MemoryStream stream = new MemoryStream(fileArr);
                InitializeBitmap(m_Bitmap, stream, transparency);
                return m_Bitmap;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Renders the specified page onto the existing m_Bitmap
        /// </summary>
        /// <returns>Rendered media bitmap source</returns>
        public override BitmapImage RenderPage(ImGearPage page)
        {
            if (m_Bitmap != null)
            {
                InitializeBitmapFromPage(m_Bitmap, page);
                return m_Bitmap;
            }
            else
                return null;
        }
        public override void DrawBitmap(BitmapSource source, Transform transformMatrix, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string name)
        { }
        public override void DrawElement(UIElement ui, Transform transformMatrix, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string name)
        {
            Point pts0 = transformMatrix.Transform(new Point(0, 0));
            Point pts1 = transformMatrix.Transform(new Point(ui.RenderSize.Width, ui.RenderSize.Height));
            double w1 = Math.Abs(pts1.X - pts0.X);
            double h1 = Math.Abs(pts1.Y - pts0.Y);
            // Compares aspect ratios to two decimals to catch quarter-turn rotations; a 200x100
            // element rotated by 90 degrees yields w1=100, h1=200 (ratios 2.00 vs 0.50), so the
            // sizes are swapped back to 200x100.
            if (Math.Round(ui.RenderSize.Width / ui.RenderSize.Height,2) != Math.Round(w1 / h1,2))
            {
                double x = w1;
                w1 = h1;
                h1 = x;
            }
            // Scale factors map the element's own size onto the transformed size; width 200
            // transformed to 400 gives a factor of 2.
            Transform itransform = new ScaleTransform(w1 / ui.RenderSize.Width, h1 / ui.RenderSize.Height);
            ui.RenderTransform = itransform;
            // Measure and Arrange at the element's own size give it a valid layout before it is
            // rendered offscreen.
            ui.Measure(new System.Windows.Size(ui.RenderSize.Width, ui.RenderSize.Height));
            ui.Arrange(new Rect(0, 0, ui.RenderSize.Width, ui.RenderSize.Height));
            // The surface size is the transformed size truncated to whole pixels.
            BitmapSurface surface = new BitmapSurface((int)w1, (int)h1);
            surface.RenderElement(ui, null);
            BmpBitmapEncoder encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            MemoryStream stream = new MemoryStream();
            encoder.Frames.Add(BitmapFrame.Create(surface.Bitmap));
            encoder.Save(stream);
            // Rewinds the stream so decoding starts at the BMP header rather than at the end of
            // the written data.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            InitializeBitmap(m_Bitmap, stream, null);
        }
        public override void ApplyTransform(Transform transformMatrix, ImGearRectangle clipRectangle, string name)
        { }
    }
}
