using System;
using ImageGear.Core;
using ImageGear.Display;

namespace Drawing2
{
    /// <summary>
    /// Places marks between image and device coordinates through the core page display,
    /// for one view or drawing surface.
    /// </summary>
    public class ArtPlacement
    {
        /// <summary>Pixels per inch of the display.</summary>
        public const double StandardDisplayDpi = 96.0;
        /// <summary>Points per inch, the unit of font sizes in the image.</summary>
        public const double StandardImageDpi = 72.0;

        private readonly ImGearPageDisplay display;
        private readonly IImGearScrollableView view;
        private readonly ElementContext surface;

        public ArtPlacement(ImGearPageDisplay display, IImGearScrollableView view, ElementContext surface)
        {
            this.display = display;
            this.view = view;
            this.surface = surface;
        }

        public ImGearOrientationModes GetOrientation()
        {
            ImGearOrientation orientation = display.Orientation as ImGearOrientation;
            return orientation == null ? ImGearOrientationModes.TOP_LEFT : orientation.Value;
        }

        public IImGearDoublePoint ToImage(IImGearDoublePoint point)
        {
            ImGearDoublePoint[] points = { new ImGearDoublePoint(point.X, point.Y) };
            // The conversion works in place on an array, hence the one-element copy; the argument
            // is never changed.
            display.ConvertDeviceToImage(view, surface, points);
            return points[0];
        }

        public IImGearDoublePoint ToDevice(IImGearDoublePoint point)
        {
            ImGearDoublePoint[] points = { new ImGearDoublePoint(point.X, point.Y) };
            ScalePoints(points);
            return points[0];
        }

        public IImGearPoint ToImage(IImGearPoint point)
        {
            // Math.Round rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
            return Round(ToImage(new ImGearDoublePoint(point.X, point.Y)));
        }

        public IImGearPoint ToDevice(IImGearPoint point)
        {
            return Round(ToDevice(new ImGearDoublePoint(point.X, point.Y)));
        }

        /// <summary>Image points to device points, in place.</summary>
        public void ScalePoints(ImGearDoublePoint[] points)
        {
            display.ConvertImageToDevice(view, surface, points);
        }

        /// <summary>The image rectangle as it covers the device.</summary>
        public IImGearRectangle ToDevice(ImGearRectangle rectangle)
        {
            // Right and Bottom are inclusive, so the far corner is one past them: Left 0 and Right
            // 9 at zoom 2 give a width of 20.
            ImGearDoublePoint[] corners = { new ImGearDoublePoint(rectangle.Left, rectangle.Top), new ImGearDoublePoint(rectangle.Right + 1, rectangle.Bottom + 1) };
            ScalePoints(corners);
            int left = (int)Math.Round(Math.Min(corners[0].X, corners[1].X));
            int top = (int)Math.Round(Math.Min(corners[0].Y, corners[1].Y));
            int right = (int)Math.Round(Math.Max(corners[0].X, corners[1].X));
            int bottom = (int)Math.Round(Math.Max(corners[0].Y, corners[1].Y));
            return new ImGearRectangle(left, top, right - left, bottom - top);
        }

        /// <summary>A length along the image's X axis, in device units.</summary>
        public double ToDevice(double length)
        {
            // The scale is the device length of one image unit along X, so rotation does not
            // change it, and Y lengths use the X scale too. The sign of the length is dropped.
            return Math.Abs(length) * Distance(ToDevice(new ImGearDoublePoint(0, 0)), ToDevice(new ImGearDoublePoint(1, 0)));
        }

        /// <summary>A device length, in image units along the image's X axis.</summary>
        public double ToImage(double length)
        {
            double scale = ToDevice(1.0);
            // A zero scale gives zero rather than dividing by it.
            return scale == 0 ? 0 : Math.Abs(length) / scale;
        }

        /// <summary>A length in whole device pixels; one that is not zero in the image stays at least one.</summary>
        public int ToDevice(int length)
        {
            int placed = (int)Math.Round(ToDevice((double)length));
            // At zoom 0.3 a length of 1 rounds to 0 and is raised to 1; only a zero length can
            // give zero.
            return length == 0 ? placed : Math.Max(placed, 1);
        }

        public int ToImage(int length)
        {
            // There is no minimum here, so a small device length can become 0.
            return (int)Math.Round(ToImage((double)length));
        }

        public double ScaleX(int length)
        {
            return ToDevice((double)length);
        }

        /// <summary>A font size in points of the image, in device pixels at the given dpi.</summary>
        public double FontSizeToDevice(float size, double dpi)
        {
            // Points become image units at the given dpi first (12 points at 96 dpi is 16), which
            // are then scaled to the device.
            return ToDevice(size * dpi / StandardImageDpi);
        }

        private static IImGearPoint Round(IImGearDoublePoint point)
        {
            return new ImGearPoint((int)Math.Round(point.X), (int)Math.Round(point.Y));
        }

        private static double Distance(IImGearDoublePoint a, IImGearDoublePoint b)
        {
            return Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
        }
    }
}
