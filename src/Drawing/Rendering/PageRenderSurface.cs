/*
 * Provides a base rendering surface for pages that keeps a fixed area rectangle and exposes it
 * through Area. Its helpers turn a raster page into a BitmapImage and build the WPF transform that
 * places an image inside a display rectangle. Several members here return fixed values or have
 * empty bodies, and the virtual draw, load, render and BeginRender/EndRender members can be
 * overridden by derived surfaces. The bitmap helpers follow BitmapImage's BeginInit, set
 * StreamSource, EndInit sequence. CreateTransform is static and shares no state with instances.
 */
using System;
using ImageGear.Core;
using ImageGear.Display;
using System.Windows.Media;

namespace Drawing.Rendering
{
    internal abstract class PageRenderSurface : ElementContext
    {
        /// <summary>
        /// The rectangle reported by Area; a constructor sets it and nothing in this class changes
        /// it afterward.
        /// </summary>
        private ImGearRectangle area;

        public PageRenderSurface(ImGearRectangle area)
        {
            this.area = area;
        }

        /// <summary>
        /// Leaves the area as a default-constructed rectangle.
        /// </summary>
        public PageRenderSurface()
        {
            area = new ImGearRectangle();
        }

        public System.Drawing.GraphicsUnit PageUnit
        {
            get { return System.Drawing.GraphicsUnit.World; }
            set { }
        }

        public void DrawImage(System.Drawing.Image image, int x, int y)
        {
        }

        /// <summary>
        /// Returns the same stream it receives, so InitializeBitmap loads the data as given.
        /// </summary>
        protected System.IO.MemoryStream ApplyTransparency(System.IO.MemoryStream stream, ImGearTransparency transparency)
        {
            return stream;
        }

        /// <summary>
        /// Only ImGearRasterPage instances yield a stream, built over the bytes of a
        /// RasterPageContent; any other page type returns null, which InitializeBitmapFromPage then
        /// assigns as the StreamSource.
        /// </summary>
        protected System.IO.MemoryStream GetPageStream(ImGearPage page)
        {
            if (page is ImGearRasterPage)
            {
                PageCanvasView.RasterPageContent content = new PageCanvasView.RasterPageContent(page as ImGearRasterPage);
                return new System.IO.MemoryStream(content.Content);
            }
            return null;
        }

        protected void InitializeBitmap(System.Windows.Media.Imaging.BitmapImage bitmap, System.IO.MemoryStream stream, ImGearTransparency transparency)
        {
            // StreamSource has to be set between BeginInit and EndInit, because BitmapImage
            // rejects property changes once EndInit has run.
            bitmap.BeginInit();
            bitmap.StreamSource = ApplyTransparency(stream, transparency);
            bitmap.EndInit();
        }

        protected void InitializeBitmapFromPage(System.Windows.Media.Imaging.BitmapImage bitmap, ImGearPage page)
        {
            bitmap.BeginInit();
            bitmap.StreamSource = GetPageStream(page);
            bitmap.EndInit();
        }

        /// <summary>
        /// Builds a group whose children apply in insertion order: an optional fit scale, a move of
        /// the footprint's centre to the origin, a flip, a rotation, a move to the display
        /// rectangle's centre, then a scale by resolutionScale.
        /// </summary>
        public static Transform CreateTransform(ImGearOrientationModes orientation, ImGearRectangle imageRectangle, ImGearDoubleRectangle displayRectangle, ImGearDisplayScaleSettings scaleSettings, System.Windows.Point resolutionScale)
        {
            TransformGroup group = new TransformGroup();

            double width, height;

            // The four quarter-turn orientations swap width and height, so fitting and centring
            // work on the footprint before rotation; e.g. a 200x100 display rectangle becomes 100
            // wide by 200 tall.
            if (orientation == ImGearOrientationModes.LEFT_TOP ||
                orientation == ImGearOrientationModes.RIGHT_TOP ||
                orientation == ImGearOrientationModes.RIGHT_BOTTOM ||
                orientation == ImGearOrientationModes.LEFT_BOTTOM)
            {
                width = displayRectangle.Height;
                height = displayRectangle.Width;
            }
            else
            {
                width = displayRectangle.Width;
                height = displayRectangle.Height;
            }

            // Only WPF scale settings add the fit scale; e.g. a 50x100 image in that 100x200
            // footprint scales by 2 on both axes. With other settings, image units are left
            // unscaled.
            if (scaleSettings is ImGearWpfDisplayScaleSettings)
            {
                ScaleTransform imageScale = new ScaleTransform();
                imageScale.ScaleX = width / imageRectangle.Width;
                imageScale.ScaleY = height / imageRectangle.Height;
                group.Children.Add(imageScale);
            }

            // Flip and rotation start as identity and are added even when no branch below changes
            // them, so any orientation not matched there passes through unchanged.
            ScaleTransform flip = new ScaleTransform();
            flip.ScaleX = 1;
            flip.ScaleY = 1;

            RotateTransform rotation = new RotateTransform();
            rotation.Angle = 0;

            TranslateTransform centering = new TranslateTransform();
            // Centring first makes the flip and rotation act about the middle of the footprint
            // rather than its corner.
            centering.X = -width / 2;
            centering.Y = -height / 2;
            group.Children.Add(centering);

            if (orientation == ImGearOrientationModes.TOP_RIGHT)
            {
                flip.ScaleX = -flip.ScaleX;
            }
            else if (orientation == ImGearOrientationModes.BOTTOM_RIGHT)
            {
                rotation.Angle = 180;
            }
            else if (orientation == ImGearOrientationModes.BOTTOM_LEFT)
            {
                flip.ScaleY = -flip.ScaleY;
            }
            else if (orientation == ImGearOrientationModes.LEFT_TOP)
            {
                // The mirror is added before the rotation, so x is negated first and the -90
                // degree turn then maps (x, y) to (y, x), a transpose.
                flip.ScaleX = -flip.ScaleX;
                rotation.Angle = -90;
            }
            else if (orientation == ImGearOrientationModes.RIGHT_TOP)
            {
                rotation.Angle = 90;
            }
            else if (orientation == ImGearOrientationModes.RIGHT_BOTTOM)
            {
                flip.ScaleX = -flip.ScaleX;
                rotation.Angle = 90;
            }
            else if (orientation == ImGearOrientationModes.LEFT_BOTTOM)
            {
                rotation.Angle = -90;
            }

            group.Children.Add(flip);
            group.Children.Add(rotation);

            TranslateTransform placement = new TranslateTransform();
            // Moves the origin-centred result to the centre of the display rectangle; in the
            // 200x100 example this is (100+Left, 50+Top), where the rotated 100x200 footprint now
            // spans 200x100.
            placement.X = displayRectangle.Width / 2 + displayRectangle.Left;
            placement.Y = displayRectangle.Height / 2 + displayRectangle.Top;
            group.Children.Add(placement);

            // Resolution scaling is added last, so it also scales the display offsets applied
            // above.
            ScaleTransform resolution = new ScaleTransform();
            resolution.ScaleX = resolutionScale.X;
            resolution.ScaleY = resolutionScale.Y;

            group.Children.Add(resolution);

            return group;
        }

        public virtual void DrawBitmap(System.Windows.Media.Imaging.BitmapSource bitmap, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string name)
        {
        }

        public virtual void DrawElement(System.Windows.UIElement element, Transform transform, ImGearDisplayScaleSettings scaleSettings, ImGearRectangle clipRectangle, string name)
        {
        }

        public virtual void ApplyTransform(Transform transform, ImGearRectangle clipRectangle, string name)
        {
        }

        public virtual System.Windows.Media.Imaging.BitmapImage LoadBitmap(byte[] data, ImGearTransparency transparency)
        {
            return null;
        }

        public virtual System.Windows.Media.Imaging.BitmapImage RenderPage(ImGearPage page)
        {
            return null;
        }

        /// <summary>
        /// Reports the rectangle given to the constructor, or a default one from the parameterless
        /// constructor.
        /// </summary>
        public override ImGearRectangle Area
        {
            get { return area; }
        }

        public IntPtr GetHdc()
        {
            return IntPtr.Zero;
        }

        public void ReleaseHdc(IntPtr hdc)
        {
        }

        public float HorizontalResolution
        {
            get { return 3779.5276f; }
        }

        public float VerticalResolution
        {
            get { return 3779.5276f; }
        }

        public void FillRectangle(System.Drawing.Color color, int x, int y, int width, int height)
        {
        }

        public virtual void BeginRender()
        {
        }

        public virtual void EndRender()
        {
        }
    }
}
