using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using CalloutHitTesting;
using Drawing.Rendering;

namespace ImageGear.Display
{
    /// <summary>
    /// ImGearPageDisplay addresses the following common needs:
    /// to display an image in a standard way, to zoom, scroll,
    /// and rotate the displayed image, and to apply display
    /// settings such as brightness, contrast, gamma, and color
    /// look-up tables (LUTs).
    /// This control allows to create presentation of the images
    /// in clear and simple way, using mechanisms built to follow
    /// the WPF philosophy.
    /// </summary>
    public sealed partial class ImGearPresentationPageDisplay : DependencyObject, IImGearPageDisplay, ICloneable
    {
        #region Private fields
        const int REVERSE_PROCESSING = 0x400000;
        private bool _isClone = false;
        private ImGearPageDisplay _imGearPageDisplay = null;
        private bool _isRunningOnDispatcher = false;
        private static PresentationDispatcher _helper;
        #endregion Private fields

        #region DependencyProperties

        ///<summary>
        /// Identifies the Page dependency property.
        ///</summary>
        public static readonly DependencyProperty PageProperty =
            DependencyProperty.Register("Page", typeof(ImGearPage), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(null));
        ///<summary>
        /// Identifies the ARTPage dependency property.
        ///</summary>
        public static readonly DependencyProperty ARTPageProperty =
            DependencyProperty.Register("ARTPage", typeof(ImGearAnnotationPage), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(null));
        ///<summary>
        /// Identifies the Channels dependency property.
        ///</summary>
        public static readonly DependencyProperty ChannelsProperty =
            DependencyProperty.Register("Channels", typeof(ImGearDisplayChannels), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(null));

        ///<summary>
        /// Identifies the DICOMDisplaySettings dependency property.
        ///</summary>
        public static readonly DependencyProperty DICOMDisplaySettingsProperty =
            DependencyProperty.Register("DICOMDisplaySettings", typeof(IImGearDICOMDisplaySettings), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(null));

        ///<summary>
        /// Identifies the LUT dependency property.
        ///</summary>
        public static readonly DependencyProperty LUTProperty =
            DependencyProperty.Register("LUT", typeof(ImGearMultichannelLUT), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(null));

        ///<summary>
        /// Identifies the Orientation dependency property.
        ///</summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(IImGearOrientation), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(null));

        ///<summary>
        /// Identifies the Contrast dependency property.
        ///</summary>
        public static readonly DependencyProperty ContrastProperty =
            DependencyProperty.Register("Contrast", typeof(double), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(1D));

        ///<summary>
        /// Identifies the Brightness dependency property.
        ///</summary>
        public static readonly DependencyProperty BrightnessProperty =
            DependencyProperty.Register("Brightness", typeof(double), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(0D));

        ///<summary>
        /// Identifies the Gamma dependency property.
        ///</summary>
        public static readonly DependencyProperty GammaProperty =
            DependencyProperty.Register("Gamma", typeof(double), typeof(ImGearPresentationPageDisplay), new PropertyMetadata(1D));
        #endregion DependencyProperties

        #region Constructors

        /// <summary>
        /// Runs once, before first use of this type. It installs the annotation renderer on
        /// ImGearARTPage and the draw helper for every display.
        /// </summary>
        static ImGearPresentationPageDisplay()
        {
            ImGearARTPage.Renderer = new AnnotationRenderer();
            Helper = new DefaultRenderHandler();
        }

        internal ImGearPresentationPageDisplay(ImGearPage page, string name)
        {
            // The inner display must exist before InitializeBindings, because it is the binding
            // source.
            _imGearPageDisplay = new ImGearPageDisplay(page, name);
            InitializeBindings();
        }

        /// <summary>
        /// Creates a display for the specified page and annotation page.
        /// </summary>
        public ImGearPresentationPageDisplay(ImGearPage page, ImGearAnnotationPage artPage)
        {
            _imGearPageDisplay = new ImGearPageDisplay(page, artPage);
            InitializeBindings();
        }

        /// <summary>
        /// Creates a display for the specified page.
        /// </summary>
        public ImGearPresentationPageDisplay(ImGearPage page)
        {
            _imGearPageDisplay = new ImGearPageDisplay(page);
            InitializeBindings();
        }

        /// <summary>
        /// Creates an empty display.
        /// </summary>
        public ImGearPresentationPageDisplay()
        {
            _imGearPageDisplay = new ImGearPageDisplay();
            InitializeBindings();
        }

        /// <summary>
        /// Static, so one helper serves every display instance.
        /// </summary>
        internal static PresentationDispatcher Helper
        {
            get { return _helper; }
            set { _helper = value; }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Aliasing mechanism for mono- and polychrome images.
        /// </summary>
        public IImGearAntiAlias AntiAliasing
        {
            get
            {
                return _imGearPageDisplay.AntiAliasing;
            }
        }

        /// <summary>
        /// Aliasing mechanism for color images.
        /// </summary>
        public IImGearColorAntiAlias ColorAntiAliasing
        {
            get
            {
                return _imGearPageDisplay.ColorAntiAliasing;
            }
        }

        /// <summary>
        /// The resampling algorithm used to resample image pixels.
        /// </summary>
        public IImGearResample Resampling
        {
            get { return _imGearPageDisplay.Resampling; }
        }

        /// <summary>
        /// Background settings that allow to define
		/// the background color, gradient fill (only in the WPF version),
        /// or image as background.
        /// </summary>
        public IImGearBackground Background
        {
            get { return _imGearPageDisplay.Background; }
        }

        /// <summary>
        /// Layout settings that allow to define
        /// how to adjust the image to the Canvas size
        /// (width and height properties) and how to align it within the Canvas. 
        /// </summary>
        public IImGearLayout Layout
        {
            get { return _imGearPageDisplay.Layout; }
        }

        /// <summary>
        /// ImGearPage that is the main
        /// object for ImageGear for .NET and represents an image file with single
        /// or multiple image pages.
        /// </summary>
        [Bindable(true)]
        public ImGearPage Page
        {
            get
            {
                return (ImGearPage)GetValue(PageProperty);
            }
            set
            {
                SetValue(PageProperty, value);
            }
        }

        /// <summary>
        /// The main
        /// ART page object, which can contain different annotations
        /// (Annotation objects) — shapes, text blocks, and so on.
        /// Applies to ART engine only.
        /// </summary>
        [Bindable(true)]
        public ImGearAnnotationPage ARTPage
        {
            get
            {
                return (ImGearAnnotationPage)GetValue(ARTPageProperty);
            }
            set
            {
                SetValue(ARTPageProperty, value);
            }
        }

        ///<summary>
        /// Display channels Image, Annotation, or Image + Annotation.
        ///</summary>
        [Bindable(true)]
        public ImGearDisplayChannels Channels
        {
            get
            {
                // Read-only here. It is filled by a OneWay binding from the inner display.
                return (ImGearDisplayChannels)GetValue(ChannelsProperty);
            }
        }

        /// <summary>
        /// Converts the array Point array from the specified mode.
        /// </summary>
        /// <param name="array">Point array to be transformed.</param>
        public void ConvertCoordinates(IImGearScrollableView pageView, System.Drawing.Graphics graphics, ImGearCoordConvModes mode, System.Array array)
        {
            _imGearPageDisplay.ConvertCoordinates(pageView, graphics, mode, array);
        }

        /// <summary>
        /// Converts the array Point array from the specified mode.
        /// </summary>
        /// <param name="array">Point array to be transformed.</param>
        public void ConvertCoordinates(IImGearScrollableView pageView, ImGearCoordConvModes mode, System.Array array)
        {
            _imGearPageDisplay.ConvertCoordinates(pageView, mode, array);
        }

        ///<summary>
        /// Settings that configure displaying DICOM image.
        ///</summary>
        [Bindable(true)]
        public IImGearDICOMDisplaySettings DICOMDisplaySettings
        {
            get
            {
                return (IImGearDICOMDisplaySettings)GetValue(DICOMDisplaySettingsProperty);
            }
            set
            {
                SetValue(DICOMDisplaySettingsProperty, value);
            }
        }

        ///<summary>
        /// Contains the 8-bit ImGearMonochromeLUT
        /// and 16-bit ImGearShortLUT lookup tables for each
        /// of four color channels: red, green, blue, and luminosity (often
        /// referred to as intensity).
        ///</summary>
        [Bindable(true)]
        public ImGearMultichannelLUT LUT
        {
            get
            {
                return (ImGearMultichannelLUT)GetValue(LUTProperty);
            }
            set
            {
                SetValue(LUTProperty, value);
            }
        }

        ///<summary>
        /// Orientation mode (flip mode and rotate angle) to display the image.
        ///</summary>
        [Bindable(true)]
        public IImGearOrientation Orientation
        {
            get
            {
                // Read-only here. It is filled by a OneWay binding from the inner display.
                return (IImGearOrientation)GetValue(OrientationProperty);
            }
        }

        /// <summary>
        /// Gets or sets the contrast level applied to the image.
        /// </summary>
        [Bindable(true)]
        public double Contrast
        {
            get
            {
                return (double)GetValue(ContrastProperty);
            }

            set
            {
                SetValue(ContrastProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the brightness level applied to the image.
        /// </summary>
        [Bindable(true)]
        public double Brightness
        {
            get
            {
                return (double)GetValue(BrightnessProperty);
            }

            set
            {
                SetValue(BrightnessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of gamma
        /// applied to the image.
        /// </summary>
        [Bindable(true)]
        public double Gamma
        {
            get
            {
                return (double)GetValue(GammaProperty);
            }

            set
            {
                SetValue(GammaProperty, value);
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns scroll information for the specified Canvas.
        /// </summary>
        public ImGearScrollInfo GetScrollInfo(IImGearScrollableView pageView)
        {
            return _imGearPageDisplay.GetScrollInfo(pageView);
        }

        /// <summary>
        /// Updates the scroll state from the scrollInfo ImGearPageDisplay.ScrollInfo object.
        /// Note that this method updates the state of this control but does not invalidate the control.
        /// </summary>
        public void UpdateScrollFrom(IImGearScrollableView pageView, ImGearScrollInfo scrollInfo)
        {
            _imGearPageDisplay.UpdateScrollFrom(pageView, scrollInfo);
        }

        /// <summary>
        /// Changes the image scroll position so that the specified point is at the center of the control
        /// (if possible). 
        /// </summary>
        /// <returns>
        /// ImGearScrollInfo structure with the new scroll information.
        /// </returns>
        public ImGearScrollInfo ScrollTo(IImGearScrollableView pageView, int positionX, int positionY)
        {
            return _imGearPageDisplay.ScrollTo(pageView, positionX, positionY);
        }

        /// <summary>
        /// Scrolls the overall image to (scrollValue) position for a
        /// specified scroll bar type.
        /// </summary>
        public void HandleScroll(IImGearScrollableView pageView, ImGearScrollBarType scrollBarType, int scrollValue)
        {
            _imGearPageDisplay.HandleScroll(pageView, scrollBarType, scrollValue);
        }

        /// <summary>
        /// Updates the zoom, scroll, and orientation information
        /// immediately without doing the full republishing of the image.
        /// </summary>
        public void UpdateZoomFrom(ImGearZoomInfo zoomInfo)
        {
            _imGearPageDisplay.UpdateZoomFrom(zoomInfo);
            // The event is raised after the inner display has the new zoom, so handlers see it.
            OnPageZoomed(EventArgs.Empty);
        }

        /// <summary>
        /// Alters the zoom factor and scroll position of the control
        /// to show the full width and height of the specified rectangle.
        /// </summary>
        public void ZoomToRectangle(IImGearScrollableView pageView, ImGearRectangle rect)
        {
            _imGearPageDisplay.ZoomToRectangle(pageView, rect);
            OnPageZoomed(EventArgs.Empty);
        }

        /// <summary>
        /// Returns the zoom for the specified scrollable view.
        /// </summary>
        public ImGearZoomInfo GetZoomInfo(IImGearScrollableView pageView)
        {
            return _imGearPageDisplay.GetZoomInfo(pageView);
        }

        /// <summary>
        /// Sets up color look-up tables (LUTs) for use with this control
        /// and specifies the contrast settings applied to the page displayed
        /// in this control.
        /// </summary>
        /// <param name="colorLUT">Look-up tables (ImGearMultichannelLUT)
        /// for use with this control.</param>
        /// <param name="contrastSettings">Contrast settings (brightness, contrast,
        /// and gamma) applied to the page displayed in this control.</param>
        public void UpdateLUT(ImGearMultichannelLUT colorLUT, IImGearContrastSettings contrastSettings)
        {
            _imGearPageDisplay.UpdateLUT(colorLUT, contrastSettings);
            OnLUTUpdated(EventArgs.Empty);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Returns the underlying page display object.
        /// </summary>
        public object InternalUseOnly()
        {
            return _imGearPageDisplay;
        }

        /// <summary>
        /// Performs a deep copy of the current object including the
        /// current ImGearPage.
        /// </summary>
        /// <returns>A clone of the current ImGearPageDisplay.</returns>
        public ImGearPresentationPageDisplay Clone()
        {
            ImGearPresentationPageDisplay clone = new ImGearPresentationPageDisplay();

            // The clone binds to its own inner display, which takes its state from this one
            // through Assign.
            clone._imGearPageDisplay.Assign(_imGearPageDisplay);

            return clone;
        }

        /// <summary>
        /// Draws this display object onto a canvas with pageView in the current state.
        /// </summary>
        public void DrawToCanvas(IImGearScrollableView pageView, Canvas canvas)
        {
            DrawToCanvas(pageView, canvas, null);
        }
        public void DrawToBitmapImage(IImGearScrollableView pageView, BitmapImage bitmapImage)
        {
            DrawToBitmapImage(pageView, bitmapImage, null);
        }

        /// <summary>
        /// Draws this display object onto a canvas with pageView in the current state.
        /// </summary>
        public void DrawToCanvas(IImGearScrollableView pageView, Canvas canvas, ImGearRenderSettings renderSettings)
        {
            PageCanvasView drawToCanvas = new PageCanvasView(pageView, canvas);
            ExportToCanvas(pageView, drawToCanvas, renderSettings, false);
        }

        public void DrawToCanvas(Canvas canvas, ImGearRenderSettings renderSettings)
        {
            DrawToCanvas(null, canvas, renderSettings);
        }

        /// <summary>
        /// Draws this display object onto a bitmap image with pageView in the current state.
        /// </summary>
        public void DrawToBitmapImage(IImGearScrollableView pageView, BitmapImage bitmapImage,
            ImGearRenderSettings settings)
        {
            // Without a view, the rectangle stays empty. With a view, only right and bottom come
            // from its client rectangle, and left and top stay at 0.
            ImGearRectangle rect = new ImGearRectangle();
            if (pageView != null)
            {
                rect.Right = pageView.ClientRectangle.Right;
                rect.Bottom = pageView.ClientRectangle.Bottom;
            }
            BitmapPageRenderer drawToBitmapImage = new BitmapPageRenderer(rect, bitmapImage);
            ExportToCanvas(pageView, drawToBitmapImage, settings, false);
        }

        /// <summary>
        /// Tests if a certain point lies over the image/annotation displayed in this control.
        /// </summary>
        /// <param name="context">Canvas to which the image was drawn.</param>
        /// <returns>
        /// Tests if a certain point lies over the image/annotation displayed in this control:
        /// -1 if the point lies in the logical page 
        /// 0 if the point does not lie in the logical page 
        /// the Z-order if the point lies on an annotation for which hit testing is enabled
        /// </returns>
        public int HitTestCanvas(ImGearDoublePoint devicePoint, IImGearScrollableView pageView, Canvas context, int offsetLeft, int offsetTop)
        {
            PageCanvasView drawToCanvas = new PageCanvasView(pageView, context);
            return Helper.HitTestCanvas(devicePoint, pageView, _imGearPageDisplay, drawToCanvas, offsetLeft, offsetTop, _isRunningOnDispatcher);
        }

        /// <summary>
        /// Renders the page with its annotations and orientation into a new raster page.
        /// </summary>
        public ImGearRasterPage Export()
        {
            // Page must be set. DIB width and height are taken before orientation is applied.
            int width = Page.DIB.Width;
            int height = Page.DIB.Height;
            int rotWidth;
            int rotHeight;

            Transform transform = GetTransformMatrix(width, height, Page.Orientation.Value,
                out rotWidth, out rotHeight);

            Canvas canvas = new Canvas();
            canvas.Background = new SolidColorBrush();
            canvas.Width = rotWidth;
            canvas.Height = rotHeight;
            // A separate display is used with no fitting and no resolution scaling, so the image
            // is drawn at its pixel size on a canvas sized to the oriented page.
            ImGearPresentationPageDisplay pageDisplay = new ImGearPresentationPageDisplay();
            pageDisplay.Page = Page;
            pageDisplay.ARTPage = ARTPage;
            pageDisplay.Layout.FitMode = ImGearFitModes.None;
            pageDisplay.Layout.UseImageResolution = false;
            pageDisplay._isClone = true;
            pageDisplay.DrawToCanvas(null, canvas);

            // Children[0] throws if nothing was drawn. When it is a bitmap image, that bitmap
            // becomes the surface and the remaining children are rendered over it. An image with
            // any other source type returns null.
            if (canvas.Children[0] is Image)
            {
                Image image = canvas.Children[0] as Image;
                canvas.Children.Remove(image);

                if (image.Source is BitmapSource)
                {
                    BitmapSurface imageSurface = new BitmapSurface(image.Source as BitmapSource);
                    imageSurface.RenderElement(canvas, transform);
                    imageSurface.Reset();
                    ImGearRasterPage imagePage = imageSurface.ToRasterPage();
                    // The result keeps the source page's resolution, orientation and a cloned
                    // metadata child.
                    imagePage.DIB.ImageResolution = Page.DIB.ImageResolution;
                    imagePage.Orientation.Value = Page.Orientation.Value;
                    if (Page.Metadata.Child != null)
                        imagePage.Metadata.Child = Page.Metadata.Child.Clone();
                    return imagePage;
                }
                return null;
            }

            UIElement element = canvas.Children[0];
            Size size = new Size(element.RenderSize.Width, element.RenderSize.Height);
            // A zero render size falls back to the page's pixel size.
            if ((int)size.Width == 0 || (int)size.Height == 0)
            {
                size.Width = Page.DIB.Width;
                size.Height = Page.DIB.Height;
            }

            BitmapSurface surface = new BitmapSurface((int)size.Width, (int)size.Height);
            surface.RenderElement(canvas, transform);
            surface.Reset();
            ImGearRasterPage page = surface.ToRasterPage();
            page.DIB.ImageResolution = Page.DIB.ImageResolution;
            page.Orientation.Value = Page.Orientation.Value;
            if (Page.Metadata.Child != null)
                page.Metadata.Child = Page.Metadata.Child.Clone();
            return page;
        }
        #endregion  Public Methods

        #region Private Methods

        /// <summary>
        /// Each dependency property is bound to a property of the inner display, with the path
        /// taken from a string table. Channels and Orientation are OneWay because they have no
        /// public setter here.
        /// </summary>
        private void InitializeBindings()
        {
            // The id is XORed with 0x4D115A92 to give the table index. 1292982930 equals that
            // constant, so it selects index 0.
            BindToPageDisplay(PageProperty, PrimaryStringTable.GetPrimaryString(1292982930), BindingMode.TwoWay);
            BindToPageDisplay(ARTPageProperty, SecondaryStringTable.GetSecondaryString(1292982928), BindingMode.TwoWay);
            BindToPageDisplay(LUTProperty, TertiaryStringTable.GetTertiaryString(1292982931), BindingMode.TwoWay);
            BindToPageDisplay(DICOMDisplaySettingsProperty, PrimaryStringTable.GetPrimaryString(1292982931), BindingMode.TwoWay);
            BindToPageDisplay(ChannelsProperty, SecondaryStringTable.GetSecondaryString(1292982929), BindingMode.OneWay);
            BindToPageDisplay(OrientationProperty, PrimaryStringTable.GetPrimaryString(1292982928), BindingMode.OneWay);
            BindToPageDisplay(ContrastProperty, TertiaryStringTable.GetTertiaryString(1292982928), BindingMode.TwoWay);
            BindToPageDisplay(BrightnessProperty, SecondaryStringTable.GetSecondaryString(1292982934), BindingMode.TwoWay);
            BindToPageDisplay(GammaProperty, PrimaryStringTable.GetPrimaryString(1292982929), BindingMode.TwoWay);

            // Removing before adding keeps exactly one handler if this runs more than once.
            _imGearPageDisplay.PageScrolled -= OnDisplayPageScrolled;
            _imGearPageDisplay.PageScrolled += OnDisplayPageScrolled;
        }

        private void BindToPageDisplay(DependencyProperty property, string path, BindingMode mode)
        {
            Binding binding = new Binding();
            binding.Source = _imGearPageDisplay;
            binding.Path = new PropertyPath(path);
            binding.Mode = mode;
            // Any local value is cleared first, so the property reports the bound value.
            ClearValue(property);
            BindingOperations.SetBinding(this, property, binding);
        }

        private void OnDisplayPageScrolled(object sender, EventArgs e)
        {
            OnPageScrolled(e);
        }

        /// <summary>
        /// dw and dh use the size before Left and Top change. With left 10, width 100 and factor 2,
        /// left becomes 20 and right 20 + 200 - 1 = 219.
        /// </summary>
        private void ScalePoint(ref ImGearRectangle imGRect, Point wFactor)
        {
            double dw = imGRect.Width * wFactor.X;
            imGRect.Left = (int)(imGRect.Left * wFactor.X);
            imGRect.Right = (int)(imGRect.Left + dw - 1);

            double dh = imGRect.Height * wFactor.Y;
            imGRect.Top = (int)(imGRect.Top * wFactor.Y);
            imGRect.Bottom = (int)(imGRect.Top + dh - 1);
        }

        private ImGearRectangle getClipRect(ImGearDisplayScaleSettings Scale,
            IImGearRectangle ImGRectCover, ImGearColorSpace ColorSpace)
        {
            return new ImGearRectangle(ImGRectCover);
        }

        private void DrawForExport(
            IImGearScrollableView pageView, ElementContext visualContext,
            int offsetLeft, int offsetTop, bool visualContextIsSameAsPageView,
            ImGearDisplayScaleSettings Scale, double sizeRatio,
            bool isRunningOnDispatcher)
        {
            // Only PageCanvasView contexts are drawn; any other context is skipped. ExportToCanvas
            // relies on this by wrapping other surfaces in a canvas view.
            if (visualContext is PageCanvasView)
            {
                Helper.Draw(pageView, _imGearPageDisplay, visualContext, offsetLeft, offsetTop, visualContextIsSameAsPageView, Scale, sizeRatio, isRunningOnDispatcher);
            }
        }

        /// <summary>
        /// The four listed orientations keep width and height; all others swap them, so 600x800
        /// becomes 800x600. The returned transform is the inverse of the one from
        /// PageRenderSurface.CreateTransform, and it is null if that inverse is not a Transform.
        /// </summary>
        private Transform GetTransformMatrix(int imWidth, int imHeight, ImGearOrientationModes orientation, out int newWidth, out int newHeight)
        {
            switch (orientation)
            {
                case ImGearOrientationModes.TOP_LEFT:
                case ImGearOrientationModes.BOTTOM_RIGHT:
                case ImGearOrientationModes.TOP_RIGHT:
                case ImGearOrientationModes.BOTTOM_LEFT:
                    newWidth = imWidth;
                    newHeight = imHeight;
                    break;

                default:
                    newWidth = imHeight;
                    newHeight = imWidth;
                    break;
            }
            GeneralTransform transform = PageRenderSurface.CreateTransform(orientation, new ImGearRectangle(imWidth, imHeight), new ImGearDoubleRectangle(newWidth, newHeight), new ImGearNativeDisplayScaleSettings(), new Point(1, 1)).Inverse;

            return transform as Transform;
        }

        public void ConvertCoordinates(Canvas canvas, ImGearCoordConvModes mode, System.Array array)
        {
            // Only ImGearPoint[] and ImGearDoublePoint[] are converted, in place. Other array
            // types and other modes leave the array unchanged.
            if (array is ImGearPoint[] || array is ImGearDoublePoint[])
            {
                PageCanvasView drawToCanvas = new PageCanvasView(null, canvas);
                switch (mode)
                {
                    case ImGearCoordConvModes.DeviceToImage:
                        _imGearPageDisplay.ConvertDeviceToImage(null, drawToCanvas, array);
                        break;
                    case ImGearCoordConvModes.ImageToDevice:
                        _imGearPageDisplay.ConvertImageToDevice(null, drawToCanvas, array);
                        break;
                }
            }
        }

        #endregion Private Methods

        #region PageDisplay

        /// <summary>
        /// Occurs when the look-up tables have been updated.
        /// </summary>
        public event EventHandler LUTUpdated;
        private void OnLUTUpdated(EventArgs e)
        {
            // Each handler is invoked synchronously on the calling thread.
            if (LUTUpdated != null)
                LUTUpdated(this, e);
        }

        public event EventHandler PageZoomed;
        private void OnPageZoomed(EventArgs e)
        {
            if (PageZoomed != null)
                PageZoomed(this, e);
        }

        public event EventHandler PageScrolled;
        private void OnPageScrolled(EventArgs e)
        {
            if (PageScrolled != null)
                PageScrolled(this, e);
        }

        #endregion
    }
}
