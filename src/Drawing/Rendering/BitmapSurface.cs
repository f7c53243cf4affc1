/*
 * Holds a 96-DPI Pbgra32 RenderTargetBitmap that WPF elements and bottom-up BMP pixel blocks are
 * drawn onto, and copies it out to an ImageGear raster page. LoadPixels decodes a block into a
 * lazily created WriteableBitmap and renders it through a translated Image. RenderElement draws
 * any element with an optional extra transform. Each render adds to what the target already shows,
 * so calls layer their output.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using ImageGear.Core;
using System.Windows;

namespace Drawing.Rendering
{
    class BitmapSurface
    {
        public BitmapSurface(Int32 width, Int32 height)
        {
            target = new RenderTargetBitmap(width,height,96d,96d,PixelFormats.Pbgra32);
        }

        /// <summary>
        /// A source that is already a RenderTargetBitmap is kept by reference, so later drawing
        /// changes the caller's bitmap. Any other source is drawn once into a new target of its
        /// pixel size.
        /// </summary>
        public BitmapSurface(BitmapSource source)
        {
            if (source is RenderTargetBitmap)
            {
                target = source as RenderTargetBitmap;
                return;
            }
            target = new RenderTargetBitmap(source.PixelWidth, source.PixelHeight,96d,96d,PixelFormats.Pbgra32);
            Image image = new Image();
            image.Source = source;
            RenderElement(image, null);
        }

        /// <summary>
        /// Created by the first LoadPixels call from that call's size and bit depth, then reused,
        /// so later blocks must match them.
        /// </summary>
        private WriteableBitmap pixels;
        private RenderTargetBitmap target;

        public BitmapSource Bitmap { get { return target; } }

        public ImGearRasterPage ToRasterPage()
        {
            Int32 row, width = target.PixelWidth;
            Int32 height = target.PixelHeight;

            ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.ColorNEWSRGB);
            ImGearRasterPage page = new ImGearRasterPage(width, height, colorSpace, new int[] { 8, 8, 8 }, true);

            Byte[] buffer = new Byte[width * 4];
            Int32Rect rowRect = new Int32Rect(0, 0, width, 1);

            for (row = 0; row < height; row++)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(row);
                Byte[] content = (Byte[])raster.Content;
                Int32 offset = raster.Offset;

                target.CopyPixels(rowRect, buffer, width * 4, 0);

                // Each 3-byte page pixel takes blue, green and red in reverse order, red first.
                // Alpha is dropped and the premultiplied Pbgra32 values are copied unchanged.
                for (Int32 x = 0; x < width; x++)
                {
                    content[offset + x * 3 + 2] = buffer[x * 4];
                    content[offset + x * 3 + 1] = buffer[x * 4 + 1];
                    content[offset + x * 3] = buffer[x * 4 + 2];
                }

                rowRect.Y++;
            }
            return page;
        }

        public void Reset()
        {

        }

        public void LoadPixels(Byte[] data, Int32 offsetY, ImGearTransparency transparency)
        {
            Int32 bitsPerPixel = 0, width = 0, height = 0, stride = 0, paletteOffset, dataOffset, index;
            BitmapPalette palette;
            PixelFormat format;
            List<Color> colors;
            Int32Rect rowRect;
            Image image;

            if (target == null)
                return;

            // Little-endian fields at the positions RasterPageContent writes them: width at 18 and
            // height at 22, after the 14-byte file header and the header size, and bit count at
            // 28, after the plane count.
            bitsPerPixel = data[28] + (data[29] << 8);
            width = data[18] + (data[19] << 8) + (data[20] << 16) + (data[21] << 24);
            height = data[22] + (data[23] << 8) + (data[24] << 16) + (data[25] << 24);
            // Rows are padded to 4 bytes: width 10 at 24 bits gives 271, masked to 256 bits, which
            // is 32 bytes.
            stride = (width * bitsPerPixel + 31 & ~31) >> 3;

            // Data offsets depend only on whether the depth is 24 bits. 24-bit pixels follow the
            // 54 header bytes. For any other depth, a 256-entry, 4-byte palette is assumed at 54,
            // so pixels start at 1078.
            paletteOffset = bitsPerPixel == 24 ? 0 : 54;
            dataOffset = bitsPerPixel == 24 ? 54 : 1078;

            if (pixels == null)
            {
                if (bitsPerPixel == 8)
                {
                    colors = new List<Color>();
                    for (index = 0; index < 256; index++)
                        colors.Add(Color.FromRgb(data[paletteOffset + index * 4 + 2], data[paletteOffset + index * 4 + 1], data[paletteOffset + index * 4]));

                    palette = new BitmapPalette(colors);
                    format = PixelFormats.Indexed8;
                }
                else
                {
                    palette = null;
                    format = PixelFormats.Bgr24;
                }

                pixels = new WriteableBitmap(width, height, 96d, 96d, format, palette);
            }

            // BMP rows run bottom-up, so the first data row goes to the bitmap's last row.
            rowRect = new Int32Rect(0, height - 1, width, 1);

            for (index = 0; index < height; index++)
            {
                pixels.WritePixels(rowRect, data, stride, dataOffset);
                rowRect.Y--;
                dataOffset += stride;
            }

            image = new Image();
            image.RenderTransform = new TranslateTransform(0, offsetY);
            image.Source = pixels;
            image.Arrange(new Rect(0, 0, width, height));
            target.Render(image);
        }
        public void RenderElement(UIElement element, Transform transform)
        {
            if (target == null)
                return;

            // The extra transform follows the element's own and is removed again after rendering,
            // leaving the element as it was.
            Transform original = element.RenderTransform;

            if (transform != null)
            {
                TransformGroup group = new TransformGroup();
                group.Children.Add(original);
                group.Children.Add(transform);
                element.RenderTransform = group;
            }

            if (!element.IsArrangeValid)
            {
                if (element is Canvas)
                {
                    Canvas canvas = element as Canvas;
                    element.Arrange(new Rect(0, 0, canvas.Width, canvas.Height));
                }
                else
                    element.Arrange(new Rect(0, 0, target.PixelWidth, target.PixelHeight));
            }

            target.Render(element);
            element.RenderTransform = original;
        }
    }
}
