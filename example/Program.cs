/*
 * Builds a 400×300 RGB page with a gray gradient, attaches a line, a bordered text box with a
 * callout and a ruler as annotations, and shows both on a WPF canvas. The display redraws whenever
 * the canvas resizes, using a view that reports the canvas's current size. A left click hit-tests
 * the point and reports the result in the window title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear19.Presentation.Example
{
    /// <summary>
    /// A window whose canvas shows a page with a few annotations; a click shows what it hits.
    /// </summary>
    internal static class Program
    {
        private class CanvasView : IImGearScrollableView
        {
            private readonly Canvas canvas;

            public CanvasView(Canvas canvas) { this.canvas = canvas; }

            public ImGearRectangle ClientRectangle
            {
                // The size is read on every access, so it follows resizes; before layout,
                // ActualWidth and ActualHeight are 0, which gives an empty rectangle.
                get { return new ImGearRectangle(0, 0, (int)canvas.ActualWidth, (int)canvas.ActualHeight); }
            }
        }

        [STAThread]
        private static void Main()
        {
            ImGearRasterPage page = new ImGearRasterPage(400, 300, new ImGearColorSpace(ImGearColorSpaceIDs.ColorNEWSRGB), new[] { 8, 8, 8 }, true);
            for (int row = 0; row < page.DIB.Height; row++)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(row);
                byte[] pixels = (byte[])raster.Content;
                // All three bytes of each pixel get the same value, and integer division darkens
                // the gray one step every three rows: row 0 gets 255 and row 299 gets 255 − 99 =
                // 156.
                for (int x = 0; x < page.DIB.Width * 3; x++)
                    pixels[raster.Offset + x] = (byte)(255 - row / 3);
            }

            ImGearARTPage artPage = new ImGearARTPage();
            ImGearARTLine line = new ImGearARTLine(new ImGearPoint(40, 40), new ImGearPoint(200, 120), new ImGearRGBQuad(200, 0, 0));
            line.Width = 3;
            line.EndHeadType = ImGearARTLineHeadType.SolidArrow;
            artPage.AddMark(line);
            ImGearARTText text = new ImGearARTText(new ImGearRectangle(230, 40, 140, 50), "A text with a callout", new ImGearRGBQuad(0, 0, 0));
            text.Border = new ImGearARTBorder(1, new ImGearRGBQuad(0, 0, 160));
            text.Callout = new ImGearARTCallout(ImGearARTCalloutType.Straight, -40, 90);
            artPage.AddMark(text);
            artPage.AddMark(new ImGearARTRuler(new ImGearPoint(40, 240), new ImGearPoint(360, 240), new ImGearRGBQuad(0, 120, 0)) { Label = "px" });

            ImGearPresentationPageDisplay display = new ImGearPresentationPageDisplay(page, artPage);
            Canvas canvas = new Canvas { ClipToBounds = true };
            CanvasView view = new CanvasView(canvas);
            Window window = new Window { Title = "ImageGear19.Presentation", Width = 640, Height = 480, Content = canvas };

            // Drawing happens only here; the first layout pass changes the size from zero and
            // raises this event, so it also produces the first picture.
            canvas.SizeChanged += (sender, e) => display.DrawToCanvas(view, canvas);
            canvas.MouseLeftButtonDown += (sender, e) =>
            {
                Point position = e.GetPosition(canvas);
                int hit = display.HitTestCanvas(new ImGearDoublePoint(position.X, position.Y), view, canvas, 0, 0);
                // A positive result is taken as a mark number, a negative one as a hit on the
                // page, and zero as a miss.
                window.Title = hit > 0 ? "Mark " + hit : hit < 0 ? "On the page" : "Off the page";
            };
            new Application().Run(window);
        }
    }
}
