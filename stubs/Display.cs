// Stand-in for the ImageGear core page display (ImageGear.Display): the maker's engine is not
// published with this library. It keeps zoom, scroll, layout and LUT state and converts image and
// device coordinates from that state; it does not render.
using System;
using System.ComponentModel;
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Display
{
    public interface IImGearPageDisplay { }
    public interface IImGearScrollableView
    {
        ImGearRectangle ClientRectangle { get; }
    }
    public interface IImGearAntiAlias { }
    public interface IImGearColorAntiAlias { }
    public interface IImGearResample { }
    public interface IImGearBackground { }
    public interface IImGearDICOMDisplaySettings { }
    public interface IImGearContrastSettings
    {
        double Contrast { get; }
        double Brightness { get; }
        double Gamma { get; }
    }
    public interface IImGearOrientation { }
    public class ImGearMultichannelLUT { }

    public enum ImGearFitModes { None, FitToWindow }
    public enum ImGearCoordConvModes { DeviceToImage, ImageToDevice }
    public enum ImGearScrollBarType { Horizontal, Vertical }
    public enum ImGearAlignmentHModes { Left, Center, Right }
    public enum ImGearAlignmentVModes { Top, Middle, Bottom }

    public interface IImGearLayout
    {
        ImGearFitModes FitMode { get; set; }
        bool UseImageResolution { get; set; }
    }

    internal class ImGearLayout : IImGearLayout
    {
        public ImGearFitModes FitMode { get; set; }
        public bool UseImageResolution { get; set; }
    }

    internal class ImGearDisplayOption : IImGearAntiAlias, IImGearColorAntiAlias, IImGearResample, IImGearBackground { }

    /// <summary>Which channels a draw shows: the image, the annotations, or both.</summary>
    public class ImGearDisplayChannels
    {
        public bool Image { get; set; }
        public bool Annotations { get; set; }
    }

    public class ImGearScrollInfo
    {
        public int HorizontalPosition { get; set; }
        public int VerticalPosition { get; set; }
        public int HorizontalMaximum { get; set; }
        public int VerticalMaximum { get; set; }
    }

    public class ImGearZoomInfo
    {
        public double Horizontal { get; set; }
        public double Vertical { get; set; }
    }

    public class ImGearPageDisplay : INotifyPropertyChanged
    {
        private ImGearLayout layout = new ImGearLayout { FitMode = ImGearFitModes.FitToWindow, UseImageResolution = true };
        private double zoomX = 1, zoomY = 1;
        private int scrollX, scrollY;
        private ImGearPage page;
        private ImGearAnnotationPage artPage;
        private ImGearMultichannelLUT lut;
        private IImGearDICOMDisplaySettings dicomDisplaySettings;
        private ImGearDisplayChannels channels;
        private double contrast, brightness, gamma;

        public ImGearPageDisplay()
        {
            AntiAliasing = new ImGearDisplayOption();
            ColorAntiAliasing = new ImGearDisplayOption();
            Resampling = new ImGearDisplayOption();
            Background = new ImGearDisplayOption();
            Channels = new ImGearDisplayChannels { Image = true, Annotations = true };
            Contrast = 1; Gamma = 1;
        }
        public ImGearPageDisplay(ImGearPage page) : this() { Page = page; }
        public ImGearPageDisplay(ImGearPage page, ImGearAnnotationPage artPage) : this(page) { ARTPage = artPage; }
        public ImGearPageDisplay(ImGearPage page, string name) : this(page) { }

        public IImGearAntiAlias AntiAliasing { get; private set; }
        public IImGearColorAntiAlias ColorAntiAliasing { get; private set; }
        public IImGearResample Resampling { get; private set; }
        public IImGearBackground Background { get; private set; }
        public IImGearLayout Layout { get { return layout; } }

        // Each setter tells bound properties of the change; a new page also brings its orientation.
        public ImGearPage Page { get { return page; } set { Set(ref page, value, nameof(Page), nameof(Orientation)); } }
        public ImGearAnnotationPage ARTPage { get { return artPage; } set { Set(ref artPage, value, nameof(ARTPage)); } }
        public ImGearMultichannelLUT LUT { get { return lut; } set { Set(ref lut, value, nameof(LUT)); } }
        public IImGearDICOMDisplaySettings DICOMDisplaySettings { get { return dicomDisplaySettings; } set { Set(ref dicomDisplaySettings, value, nameof(DICOMDisplaySettings)); } }
        public ImGearDisplayChannels Channels { get { return channels; } private set { Set(ref channels, value, nameof(Channels)); } }
        public IImGearOrientation Orientation { get { return Page == null ? null : Page.Orientation; } }
        public double Contrast { get { return contrast; } set { Set(ref contrast, value, nameof(Contrast)); } }
        public double Brightness { get { return brightness; } set { Set(ref brightness, value, nameof(Brightness)); } }
        public double Gamma { get { return gamma; } set { Set(ref gamma, value, nameof(Gamma)); } }

        public event EventHandler PageScrolled;
        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, params string[] names)
        {
            field = value;
            if (PropertyChanged != null)
                foreach (string name in names)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region Layout and zoom

        private ImGearOrientationModes OrientationMode
        {
            get { return Page == null ? ImGearOrientationModes.TOP_LEFT : Page.Orientation.Value; }
        }

        private static bool SwapsSides(ImGearOrientationModes mode)
        {
            return mode >= ImGearOrientationModes.LEFT_TOP;
        }

        /// <summary>Vertical stretch of the image when its X and Y resolutions differ.</summary>
        private double ResolutionRatio
        {
            get
            {
                if (!layout.UseImageResolution || Page == null || Page.DIB.ImageResolution == null)
                    return 1;
                ImGearResolution r = Page.DIB.ImageResolution;
                double x = (double)r.XNumerator / r.XDenominator, y = (double)r.YNumerator / r.YDenominator;
                return x > 0 && y > 0 ? x / y : 1;
            }
        }

        /// <summary>Image size in image units after orientation (and resolution stretch).</summary>
        private void GetOrientedSize(out double width, out double height)
        {
            double w = Page == null ? 0 : Page.DIB.Width, h = Page == null ? 0 : Page.DIB.Height * ResolutionRatio;
            bool swap = SwapsSides(OrientationMode);
            width = swap ? h : w;
            height = swap ? w : h;
        }

        private static ImGearRectangle GetArea(IImGearScrollableView view, ElementContext surface)
        {
            if (view != null)
                return view.ClientRectangle;
            return surface != null ? surface.Area : new ImGearRectangle(0, 0, 0, 0);
        }

        private void GetZoom(ImGearRectangle area, out double zx, out double zy)
        {
            double width, height;
            GetOrientedSize(out width, out height);
            if (layout.FitMode == ImGearFitModes.FitToWindow && width > 0 && height > 0 && area.Width > 0 && area.Height > 0)
            {
                zx = zy = Math.Min(area.Width / width, area.Height / height);
                return;
            }
            zx = zoomX;
            zy = zoomY;
        }

        public ImGearZoomInfo GetZoomInfo(IImGearScrollableView view)
        {
            double zx, zy;
            GetZoom(GetArea(view, null), out zx, out zy);
            return new ImGearZoomInfo { Horizontal = zx, Vertical = zy };
        }

        public void UpdateZoomFrom(ImGearZoomInfo zoomInfo)
        {
            layout.FitMode = ImGearFitModes.None;
            zoomX = zoomInfo.Horizontal;
            zoomY = zoomInfo.Vertical;
        }

        public void ZoomToRectangle(IImGearScrollableView view, ImGearRectangle rect)
        {
            ImGearRectangle area = GetArea(view, null);
            // The rectangle's sides as they lie on the device.
            double width = rect.Width, height = rect.Height * ResolutionRatio;
            if (SwapsSides(OrientationMode))
            {
                width = height;
                height = rect.Width;
            }
            layout.FitMode = ImGearFitModes.None;
            zoomX = zoomY = Math.Min(area.Width / width, area.Height / height);
            ScrollTo(view, rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        #endregion

        #region Scrolling

        public ImGearScrollInfo GetScrollInfo(IImGearScrollableView view)
        {
            return GetScrollInfo(GetArea(view, null));
        }

        /// <summary>The scroll range the current zoom gives, and the position kept within it.</summary>
        private ImGearScrollInfo GetScrollInfo(ImGearRectangle area)
        {
            double zx, zy, width, height;
            GetZoom(area, out zx, out zy);
            GetOrientedSize(out width, out height);
            int maxX = Math.Max(0, (int)Math.Ceiling(width * zx) - area.Width);
            int maxY = Math.Max(0, (int)Math.Ceiling(height * zy) - area.Height);
            return new ImGearScrollInfo
            {
                HorizontalPosition = Math.Min(scrollX, maxX),
                VerticalPosition = Math.Min(scrollY, maxY),
                HorizontalMaximum = maxX,
                VerticalMaximum = maxY,
            };
        }

        private void SetScroll(ImGearScrollInfo limits, int x, int y)
        {
            x = Math.Max(0, Math.Min(x, limits.HorizontalMaximum));
            y = Math.Max(0, Math.Min(y, limits.VerticalMaximum));
            if (x == scrollX && y == scrollY)
                return;
            scrollX = x;
            scrollY = y;
            if (PageScrolled != null)
                PageScrolled(this, EventArgs.Empty);
        }

        public void UpdateScrollFrom(IImGearScrollableView view, ImGearScrollInfo scrollInfo)
        {
            SetScroll(GetScrollInfo(view), scrollInfo.HorizontalPosition, scrollInfo.VerticalPosition);
        }

        public void HandleScroll(IImGearScrollableView view, ImGearScrollBarType scrollBarType, int scrollValue)
        {
            if (scrollBarType == ImGearScrollBarType.Horizontal)
                SetScroll(GetScrollInfo(view), scrollValue, scrollY);
            else
                SetScroll(GetScrollInfo(view), scrollX, scrollValue);
        }

        /// <summary>Scrolls so that the image point (x, y) is at the centre of the view, as far as the image allows.</summary>
        public ImGearScrollInfo ScrollTo(IImGearScrollableView view, int x, int y)
        {
            ImGearRectangle area = GetArea(view, null);
            ImGearDoublePoint[] point = { new ImGearDoublePoint(x, y) };
            ConvertImageToDevice(view, null, point);
            ImGearScrollInfo scroll = GetScrollInfo(area);
            SetScroll(scroll, (int)Math.Round(point[0].X - area.Left + scroll.HorizontalPosition - area.Width / 2.0), (int)Math.Round(point[0].Y - area.Top + scroll.VerticalPosition - area.Height / 2.0));
            return GetScrollInfo(view);
        }

        #endregion

        #region Coordinates

        private ImGearDoublePoint ImageToDevice(ImGearRectangle area, double x, double y)
        {
            double w = Page == null ? 0 : Page.DIB.Width, ratio = ResolutionRatio, h = Page == null ? 0 : Page.DIB.Height * ratio;
            double zx, zy, ox, oy;
            y *= ratio;
            switch (OrientationMode)
            {
                case ImGearOrientationModes.TOP_RIGHT: ox = w - x; oy = y; break;
                case ImGearOrientationModes.BOTTOM_RIGHT: ox = w - x; oy = h - y; break;
                case ImGearOrientationModes.BOTTOM_LEFT: ox = x; oy = h - y; break;
                case ImGearOrientationModes.LEFT_TOP: ox = y; oy = x; break;
                case ImGearOrientationModes.RIGHT_TOP: ox = h - y; oy = x; break;
                case ImGearOrientationModes.RIGHT_BOTTOM: ox = h - y; oy = w - x; break;
                case ImGearOrientationModes.LEFT_BOTTOM: ox = y; oy = w - x; break;
                default: ox = x; oy = y; break;
            }
            GetZoom(area, out zx, out zy);
            ImGearScrollInfo scroll = GetScrollInfo(area);
            return new ImGearDoublePoint(ox * zx - scroll.HorizontalPosition + area.Left, oy * zy - scroll.VerticalPosition + area.Top);
        }

        private ImGearDoublePoint DeviceToImage(ImGearRectangle area, double x, double y)
        {
            double w = Page == null ? 0 : Page.DIB.Width, ratio = ResolutionRatio, h = Page == null ? 0 : Page.DIB.Height * ratio;
            double zx, zy, ix, iy;
            GetZoom(area, out zx, out zy);
            ImGearScrollInfo scroll = GetScrollInfo(area);
            double ox = (x - area.Left + scroll.HorizontalPosition) / zx, oy = (y - area.Top + scroll.VerticalPosition) / zy;
            switch (OrientationMode)
            {
                case ImGearOrientationModes.TOP_RIGHT: ix = w - ox; iy = oy; break;
                case ImGearOrientationModes.BOTTOM_RIGHT: ix = w - ox; iy = h - oy; break;
                case ImGearOrientationModes.BOTTOM_LEFT: ix = ox; iy = h - oy; break;
                case ImGearOrientationModes.LEFT_TOP: ix = oy; iy = ox; break;
                case ImGearOrientationModes.RIGHT_TOP: ix = oy; iy = h - ox; break;
                case ImGearOrientationModes.RIGHT_BOTTOM: ix = w - oy; iy = h - ox; break;
                case ImGearOrientationModes.LEFT_BOTTOM: ix = w - oy; iy = ox; break;
                default: ix = ox; iy = oy; break;
            }
            return new ImGearDoublePoint(ix, iy / ratio);
        }

        private void Convert(IImGearScrollableView view, ElementContext surface, ImGearCoordConvModes mode, Array array)
        {
            ImGearRectangle area = GetArea(view, surface);
            Func<double, double, ImGearDoublePoint> convert = mode == ImGearCoordConvModes.ImageToDevice
                ? (Func<double, double, ImGearDoublePoint>)((x, y) => ImageToDevice(area, x, y))
                : (x, y) => DeviceToImage(area, x, y);
            ImGearPoint[] points = array as ImGearPoint[];
            if (points != null)
                for (int i = 0; i < points.Length; i++)
                {
                    ImGearDoublePoint p = convert(points[i].X, points[i].Y);
                    points[i] = new ImGearPoint((int)Math.Round(p.X), (int)Math.Round(p.Y));
                }
            ImGearDoublePoint[] doubles = array as ImGearDoublePoint[];
            if (doubles != null)
                for (int i = 0; i < doubles.Length; i++)
                    doubles[i] = convert(doubles[i].X, doubles[i].Y);
        }

        public void ConvertCoordinates(IImGearScrollableView view, System.Drawing.Graphics graphics, ImGearCoordConvModes mode, Array array)
        {
            Convert(view, null, mode, array);
        }

        public void ConvertCoordinates(IImGearScrollableView view, ImGearCoordConvModes mode, Array array)
        {
            Convert(view, null, mode, array);
        }

        public void ConvertDeviceToImage(IImGearScrollableView view, ElementContext surface, Array array)
        {
            Convert(view, surface, ImGearCoordConvModes.DeviceToImage, array);
        }

        public void ConvertImageToDevice(IImGearScrollableView view, ElementContext surface, Array array)
        {
            Convert(view, surface, ImGearCoordConvModes.ImageToDevice, array);
        }

        #endregion

        public void UpdateLUT(ImGearMultichannelLUT colorLUT, IImGearContrastSettings contrastSettings)
        {
            LUT = colorLUT;
            if (contrastSettings == null)
                return;
            Contrast = contrastSettings.Contrast;
            Brightness = contrastSettings.Brightness;
            Gamma = contrastSettings.Gamma;
        }

        /// <summary>Copies the page, settings, zoom and scroll state of another display.</summary>
        public void Assign(ImGearPageDisplay other)
        {
            Page = other.Page;
            ARTPage = other.ARTPage;
            LUT = other.LUT;
            DICOMDisplaySettings = other.DICOMDisplaySettings;
            Contrast = other.Contrast;
            Brightness = other.Brightness;
            Gamma = other.Gamma;
            layout = new ImGearLayout { FitMode = other.layout.FitMode, UseImageResolution = other.layout.UseImageResolution };
            Channels = new ImGearDisplayChannels { Image = other.Channels.Image, Annotations = other.Channels.Annotations };
            zoomX = other.zoomX; zoomY = other.zoomY;
            scrollX = other.scrollX; scrollY = other.scrollY;
        }
    }
}
