/*
 * Implements a page render surface on a WPF Canvas, optionally clipped to a scrollable view's
 * client rectangle. Page bitmaps are shown as Image children, either on the root canvas or on
 * named child canvases that act as layers and are created on first use. BeginRender strips every
 * child except named canvases and sets the clip. The draw methods replace or update images and
 * clips, and EndRender removes every child canvas.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;

using ImageGear.Display;
using ImageGear.Core;

namespace Drawing.Rendering
{
    class PageCanvasView : PageRenderSurface
    {
        public PageCanvasView(IImGearScrollableView view, Canvas canvas)
        { 
            this.canvas = canvas;
            scrollableView = view;
        }

        /// <summary>
        /// Returns an inclusive rectangle from 0,0: a view client width of 800 gives Right 799. The
        /// view wins over the canvas. A canvas with unset Width or Height, which is NaN, fails the
        /// &gt; 0 tests, so the area stays the default rectangle.
        /// </summary>
        private static ImGearRectangle GetClientArea(IImGearScrollableView view, Canvas canvas)
        {
            ImGearRectangle area = new ImGearRectangle();

            if (view != null)
            {
                ImGearRectangle client = view.ClientRectangle;
                area.Right = client.Width - 1;
                area.Bottom = client.Height - 1;
            }
            else if (canvas != null && (canvas.Width > 0) && (canvas.Height > 0))
            {
                area.Right = (Int32)(canvas.Width - 1);
                area.Bottom = (Int32)(canvas.Height - 1);
            }

            return area;
        }
         

        private Canvas canvas;
        private IImGearScrollableView scrollableView;
          

        public override BitmapImage LoadBitmap(Byte[] data, ImGearTransparency transparency)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.CreateOptions = BitmapCreateOptions.None;

            InitializeBitmap(bitmap, new MemoryStream(data), transparency);
            return bitmap;
        }
        public override BitmapImage RenderPage(ImGearPage page)
        {
            BitmapImage bitmap = new BitmapImage();
            InitializeBitmapFromPage(bitmap, page); 
            return bitmap;
        }

        public override ImGearRectangle Area { get { return GetClientArea(scrollableView, canvas); } }
          
        public override void DrawBitmap(BitmapSource bitmap, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, String name)
        {
            if (canvas == null)
                return;

            Canvas target;
            Image image;

            // A null name draws on the root canvas. Otherwise the named child canvas is looked up
            // and, if missing, created and appended as the topmost layer.
            if (name == null)
                target = canvas;
            else
            {
                target = FindCanvas(name);
                if (target == null)
                {
                    target = new Canvas();
                    target.Name = name;
                    canvas.Children.Add(target);
                }
            }

            // Unnamed non-image elements in the layer are cleared, keeping named ones and images.
            // The first Image is then reused, so only its source and transform change.
            this.RemoveUnnamedElements(target);

            image = FindImage(target);
            if (image == null)
            {
                image = new Image();
                target.Children.Add(image);
            }

            image.Source = bitmap;
            image.RenderTransform = transform;

            // Only WPF scale settings switch the image to uniform stretch; otherwise a reused
            // image keeps whatever stretch it had.
            if (scaleSettings is ImGearWpfDisplayScaleSettings)
                image.Stretch = Stretch.Uniform;

            RectangleGeometry clip = new RectangleGeometry();
            clip.Rect = new Rect(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
            // The clip is set on the layer, not the image, in the layer's coordinates.
            target.Clip = clip;

            image.Width = bitmap.PixelWidth;
            image.Height = bitmap.PixelHeight;
        }
        public override void DrawElement(UIElement element, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, String name)
        {
            if (canvas == null)
                return;

            // Always draws on the root canvas; scaleSettings and name are not used.
            Canvas target = canvas;
            element.RenderTransform = transform;

            if (target.Children != null && target.Children.Count > 0)
            {
                // The bottom-most child is removed whatever its type, then every remaining Image;
                // iterating backwards keeps unvisited indices valid. Inserting at 0 then puts the
                // element beneath all other children.
                target.Children.RemoveAt(0);
                for (Int32 index = target.Children.Count - 1; index >= 0; index--)
                {
                    if (!(target.Children[index] is Image))
                        continue;
                    target.Children.RemoveAt(index);
                }
            }

            target.Children.Insert(0, element);
            RectangleGeometry clip = new RectangleGeometry();
            clip.Rect = new Rect(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
            target.Clip = clip;
        }
        public override void ApplyTransform(Transform transform, ImGearRectangle clipRectangle, String name)
        {
            if (canvas == null)
                return;

            // Updates the transform and clip of an image already shown, without changing its
            // source. With no such layer or image, nothing happens and the clip stays as before.
            Canvas target = null;
            if (name != null)
                target = FindCanvas(name);
            else
                target = canvas;

            if (target != null)
            {
                Image image = FindImage(target);
                if (image != null)
                {
                    image.RenderTransform = transform;
                    RectangleGeometry clip = new RectangleGeometry();
                    clip.Rect = new Rect(clipRectangle.Left, clipRectangle.Top, clipRectangle.Width, clipRectangle.Height);
                    target.Clip = clip;
                }
            }
        }

        public Canvas Canvas { get { return canvas; } }

        public override void BeginRender()
        {
            if (canvas == null)
                return;

            // Only child canvases with a non-empty name survive, so named layers keep their images
            // between passes. Stepping index back after a removal re-checks the element that moved
            // into that slot.
            for (Int32 index = 0; index < canvas.Children.Count; index++)
            {
                if (canvas.Children[index] is Canvas && !String.IsNullOrEmpty((canvas.Children[index] as Canvas).Name))
                    continue;
                canvas.Children.RemoveAt(index);
                index--;
            }

            // Without a view the canvas is unclipped; with one, it is clipped to the client
            // rectangle at its left and top position.
            if (scrollableView == null)
                canvas.Clip = null;
            else
            {
                RectangleGeometry clip = new RectangleGeometry();
                ImGearRectangle client = scrollableView.ClientRectangle;
                clip.Rect = new Rect(client.Left, client.Top, client.Width, client.Height);
                canvas.Clip = clip;
            }
        }
        public override void EndRender()
        {
            if (canvas == null)
                return;

            // Removes every child canvas, named or not, including the layers BeginRender keeps;
            // other children stay.
            for (Int32 index = 0; index < canvas.Children.Count; index++)
            {
                if (!(canvas.Children[index] is Canvas))
                    continue;
                canvas.Children.RemoveAt(index);
                index--;
            }
        }

        private Canvas FindCanvas(String name)
        {
            Canvas candidate = null;
            Canvas found = null;
            // Only children of exactly type Canvas count, not subclasses, and the first match
            // wins. A null name picks the first canvas whose first child is an Image. Otherwise
            // names compare ordinally, so case matters.
            foreach (UIElement child in canvas.Children)
                if (child.GetType() == typeof(Canvas))
                {
                    candidate = child as Canvas;

                    if (name == null)
                    {
                        if (!(candidate.Children[0] is Image))
                            continue;
                        found = candidate;
                        break;
                    }
                    else
                        if (String.CompareOrdinal(candidate.Name, name) == 0)
                        {
                            found = candidate;
                            break;
                        }
                }
            return found;
        }
        private static Image FindImage(Canvas container)
        {
            Image found = null;
            foreach (UIElement child in container.Children)
                if (child.GetType() == typeof(Image))
                {
                    found = child as Image;
                    break;
                }
            return found;
        }
 
        private void RemoveUnnamedElements(Canvas container)
        {
            for (Int32 index = container.Children.Count - 1; index > -1; index--)
            {
                UIElement child = container.Children[index];
                if (!(child is Image) && (child is FrameworkElement))
                    if (string.IsNullOrEmpty((child as FrameworkElement).Name))
                        container.Children.RemoveAt(index);
            }
        }

        /// <summary>
        /// A raster page as the bytes of a BMP file: 8-bit with a 256-entry gray palette, else 24-bit.
        /// </summary>
        internal class RasterPageContent
        {
            /// <summary>
            /// 3780 pixels per metre is about 96 per inch, the DPI used for the WPF bitmaps here.
            /// </summary>
            private const Int32 PixelsPerMeter = 3780;

            public RasterPageContent(ImGearRasterPage page)
            {
                ImGearDIB dib = page.DIB;
                // Any depth other than 8 is written as 24-bit. Rows are padded to 4 bytes: width
                // 10 at 8 bits gives 111, masked to 96 bits, which is 12 bytes. Pixels start after
                // the 54 header bytes, plus 1024 palette bytes for 8-bit.
                Int32 bitsPerPixel = dib.BitsPerPixel == 8 ? 8 : 24;
                Int32 stride = (dib.Width * bitsPerPixel + 31 & ~31) >> 3;
                Int32 dataOffset = bitsPerPixel == 8 ? 1078 : 54;
                Byte[] row = new Byte[stride];

                using (MemoryStream stream = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write((Byte)'B');
                    writer.Write((Byte)'M');
                    // The file header holds the total size, two reserved 16-bit zeros written as
                    // one Int32, and the pixel offset. It is followed by a 40-byte info header
                    // with width, height, one plane, bit count and compression 0, which means
                    // uncompressed.
                    writer.Write(dataOffset + stride * dib.Height);
                    writer.Write(0);
                    writer.Write(dataOffset);
                    writer.Write(40);
                    writer.Write(dib.Width);
                    writer.Write(dib.Height);
                    writer.Write((Int16)1);
                    writer.Write((Int16)bitsPerPixel);
                    writer.Write(0);
                    writer.Write(stride * dib.Height);
                    writer.Write(PixelsPerMeter);
                    writer.Write(PixelsPerMeter);
                    // 8-bit files declare 256 palette colours, each a gray entry with equal blue,
                    // green and red.
                    writer.Write(bitsPerPixel == 8 ? 256 : 0);
                    writer.Write(0);
                    for (Int32 index = 0; bitsPerPixel == 8 && index < 256; index++)
                        writer.Write(new Byte[] { (Byte)index, (Byte)index, (Byte)index, 0 });

                    // Rows are written bottom-up as BMP expects. The row buffer is reused, and its
                    // padding bytes past the pixels are never written, so they stay zero.
                    for (Int32 y = dib.Height - 1; y >= 0; y--)
                    {
                        ImGearArrayRef raster = dib.GetRaster(y);
                        Byte[] pixels = (Byte[])raster.Content;
                        if (bitsPerPixel == 8)
                            Array.Copy(pixels, raster.Offset, row, 0, dib.Width);
                        else
                            for (Int32 x = 0; x < dib.Width; x++)
                            {
                                // Reverses each pixel's three bytes into BMP's blue, green, red
                                // order, the inverse of the swap in ToRasterPage.
                                row[x * 3] = pixels[raster.Offset + x * 3 + 2];
                                row[x * 3 + 1] = pixels[raster.Offset + x * 3 + 1];
                                row[x * 3 + 2] = pixels[raster.Offset + x * 3];
                            }
                        writer.Write(row);
                    }
                    writer.Flush();
                    Content = stream.ToArray();
                }
            }

            public Byte[] Content { get; private set; }
        }
    }
}
