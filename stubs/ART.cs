// Stand-in for the ImageGear ART engine (ImageGear.ART): the maker's engine is not published with
// this library. The annotation page and its marks hold their data; the presentation layer draws
// and hit-tests them.
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
    public enum ImGearARTMarkHitTest { Outside, Inside, OnBorder, Handle }
    public enum ImGearARTLineHeadType { None, Arrow, SolidTriangle, ClosedArrow, SolidArrow }
    public enum ImGearARTPenStyle { Solid, Dash, Dot, DashDot, DashDotDot }
    public enum ImGearARTTextType { Regular }
    public enum ImGearARTTextTrimming { None, EllipsisCharacter }
    public enum ImGearARTCalloutType { Straight, Wedge }

    [Flags]
    public enum ImGearARTFontStyles { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikethrough = 8 }

    /// <summary>The renderer the presentation layer registers for the marks of every ART page.</summary>
    public abstract class AnnotationBase { }

    public abstract class ImGearAnnotationPage { }

    public class ImGearARTPage : ImGearAnnotationPage
    {
        private readonly List<ImGearARTMark> marks = new List<ImGearARTMark>();

        public static AnnotationBase Renderer { get; set; }

        /// <summary>The marks from the bottom up.</summary>
        public IList<ImGearARTMark> Marks { get { return marks.AsReadOnly(); } }

        /// <summary>Puts a mark on top of the others; its Z-order counts from 1 at the bottom.</summary>
        public void AddMark(ImGearARTMark mark)
        {
            marks.Add(mark);
            mark.ZOrder = marks.Count;
        }
    }

    public class ImGearARTBorder
    {
        public ImGearARTBorder(int width, IImGearRGBQuad color) { Width = width; Color = color; }
        public int Width { get; set; }
        public IImGearRGBQuad Color { get; set; }
        public ImGearARTPenStyle PenStyle { get; set; }
    }

    public class ImGearARTCallout
    {
        public ImGearARTCallout(ImGearARTCalloutType type, int x, int y) { Type = type; X = x; Y = y; }
        public ImGearARTCalloutType Type { get; set; }
        /// <summary>The tip, relative to the text's top left corner.</summary>
        public int X { get; set; }
        public int Y { get; set; }
        public ImGearARTBorder Line { get; set; }
    }

    public abstract class ImGearARTMark
    {
        protected ImGearARTMark() { Opacity = 255; }
        public int ZOrder { get; internal set; }
        public IImGearRGBQuad Color { get; set; }
        public int Opacity { get; set; }
        public abstract ImGearRectangle Bounds { get; }

        protected static ImGearRectangle BoundsOf(ImGearPoint[] points)
        {
            if (points == null || points.Length == 0)
                return new ImGearRectangle(0, 0, 0, 0);
            int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
            foreach (ImGearPoint p in points)
            {
                left = Math.Min(left, p.X); top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X); bottom = Math.Max(bottom, p.Y);
            }
            return new ImGearRectangle(new ImGearPoint(left, top), new ImGearPoint(right, bottom));
        }
    }

    /// <summary>A mark placed by a rectangle of its own.</summary>
    public abstract class ImGearARTBoxMark : ImGearARTMark
    {
        protected ImGearARTBoxMark(ImGearRectangle bounds) { X = bounds.Left; Y = bounds.Top; Width = bounds.Width; Height = bounds.Height; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ImGearARTBorder Border { get; set; }
        public IImGearRGBQuad BackgroundColor { get; set; }
        public override ImGearRectangle Bounds { get { return new ImGearRectangle(X, Y, Width, Height); } }
    }

    public class ImGearARTRectangle : ImGearARTBoxMark
    {
        public ImGearARTRectangle(ImGearRectangle bounds, IImGearRGBQuad color) : base(bounds) { Color = color; }
    }

    public class ImGearARTEllipse : ImGearARTBoxMark
    {
        public ImGearARTEllipse(ImGearRectangle bounds, IImGearRGBQuad color) : base(bounds) { Color = color; }
    }

    public class ImGearARTText : ImGearARTBoxMark
    {
        public ImGearARTText(IImGearRectangle bounds, string text, IImGearRGBQuad color)
            : base(new ImGearRectangle(bounds))
        {
            Text = text; Color = color; FontName = "Arial"; FontSize = 12;
        }

        public ImGearARTText(ImGearRectangle bounds, string text, IImGearRGBQuad color, ImGearARTTextType textType,
            int opacity, IImGearRGBQuad backgroundColor, ImGearARTBorder border, bool fontDisablePPM, int backgroundOpacity,
            string fontName, float fontSize, ImGearARTFontStyles fontStyle, ImGearARTCallout callout, string actualText)
            : base(bounds)
        {
            Text = text; Color = color; Opacity = opacity; BackgroundColor = backgroundColor;
            Border = border; FontDisablePPM = fontDisablePPM; BackgroundOpacity = backgroundOpacity; FontName = fontName;
            FontSize = fontSize; FontStyleART = fontStyle; Callout = callout; this.actualText = actualText;
        }

        private string actualText;

        public string Text { get; set; }
        /// <summary>The text as shown: <see cref="Text"/> unless another was given.</summary>
        public string ActualText { get { return actualText ?? Text; } }
        public int BackgroundOpacity { get; set; }
        public bool FontDisablePPM { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public ImGearARTFontStyles FontStyleART { get; set; }
        public ImGearAlignmentHModes AlignmentH { get; set; }
        public ImGearAlignmentVModes AlignmentV { get; set; }
        public ImGearOrientationModes Orientation { get; set; } = ImGearOrientationModes.TOP_LEFT;
        public ImGearARTTextTrimming TextTrimming { get; set; }
        public ImGearARTCallout Callout { get; set; }
    }

    public class ImGearARTPoint : ImGearARTMark
    {
        public ImGearARTPoint(int x, int y, int width, IImGearRGBQuad color) { X = x; Y = y; Width = width; Color = color; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public override ImGearRectangle Bounds { get { return new ImGearRectangle(X - Width / 2, Y - Width / 2, Width, Width); } }
    }

    /// <summary>A mark drawn along its points with a pen.</summary>
    public abstract class ImGearARTPenMark : ImGearARTMark
    {
        public int Width { get; set; } = 1;
        public ImGearARTPenStyle PenStyle { get; set; }
    }

    /// <summary>A pen mark whose ends may carry arrow heads.</summary>
    public abstract class ImGearARTHeadedMark : ImGearARTPenMark
    {
        public ImGearARTLineHeadType StartHeadType { get; set; }
        public ImGearARTLineHeadType EndHeadType { get; set; }
        public int StartHeadAngle { get; set; } = 30;
        public int EndHeadAngle { get; set; } = 30;
        public int StartHeadLength { get; set; } = 15;
        public int EndHeadLength { get; set; } = 15;
    }

    public class ImGearARTLine : ImGearARTHeadedMark
    {
        public ImGearARTLine(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color) { StartPoint = startPoint; EndPoint = endPoint; Color = color; }
        public ImGearPoint StartPoint { get; set; }
        public ImGearPoint EndPoint { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(new[] { StartPoint, EndPoint }); } }
    }

    public class ImGearARTPolyline : ImGearARTHeadedMark
    {
        public ImGearARTPolyline(ImGearPoint[] points, IImGearRGBQuad color) { Points = points; Color = color; }
        public ImGearPoint[] Points { get; set; }
        public bool IsClosed { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(Points); } }
    }

    public class ImGearARTPolygon : ImGearARTMark
    {
        public ImGearARTPolygon(ImGearPoint[] points, IImGearRGBQuad color) { Points = points; Color = color; }
        public ImGearPoint[] Points { get; set; }
        public ImGearARTBorder Border { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(Points); } }
    }

    public class ImGearARTCurve : ImGearARTPenMark
    {
        public ImGearARTCurve(ImGearPoint[] points, IImGearRGBQuad color) { Points = points; Color = color; Tension = 0.5; }
        public ImGearPoint[] Points { get; set; }
        public double Tension { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(Points); } }
    }

    /// <summary>A measuring mark with a text label.</summary>
    public abstract class ImGearARTMeasureMark : ImGearARTPenMark
    {
        public string FontName { get; set; } = "Arial";
        public float FontSize { get; set; } = 12;
        public ImGearARTFontStyles FontStyleART { get; set; }
        public bool FontDisablePPM { get; set; }
        public int Precision { get; set; } = 2;
    }

    /// <summary>A measuring mark that shows a length: end ticks, aspect and label text.</summary>
    public abstract class ImGearARTLengthMark : ImGearARTMeasureMark
    {
        public int StartLineLength { get; set; } = 10;
        public int EndLineLength { get; set; } = 10;
        public double AspectNumeratorX { get; set; } = 1;
        public double AspectDenominatorX { get; set; } = 1;
        public double AspectNumeratorY { get; set; } = 1;
        public double AspectDenominatorY { get; set; } = 1;
        public string Label { get; set; } = "";
    }

    public class ImGearARTRuler : ImGearARTLengthMark
    {
        public ImGearARTRuler(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color) { StartPoint = startPoint; EndPoint = endPoint; Color = color; }
        public ImGearPoint StartPoint { get; set; }
        public ImGearPoint EndPoint { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(new[] { StartPoint, EndPoint }); } }
    }

    public class ImGearARTPolyRuler : ImGearARTLengthMark
    {
        public ImGearARTPolyRuler(ImGearPoint[] points, IImGearRGBQuad color) { Points = points; Color = color; }
        public ImGearPoint[] Points { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(Points); } }
    }

    public class ImGearARTProtractor : ImGearARTMeasureMark
    {
        public ImGearARTProtractor(ImGearPoint startPoint, ImGearPoint headPoint, ImGearPoint endPoint, IImGearRGBQuad color)
        {
            StartPoint = startPoint; HeadPoint = headPoint; EndPoint = endPoint; Color = color; ArcRadius = 20;
        }
        public ImGearPoint StartPoint { get; set; }
        public ImGearPoint HeadPoint { get; set; }
        public ImGearPoint EndPoint { get; set; }
        public int ArcRadius { get; set; }
        public override ImGearRectangle Bounds { get { return BoundsOf(new[] { StartPoint, HeadPoint, EndPoint }); } }

        /// <summary>The direction of line[0] to line[1], in degrees from 0 to 360, clockwise on the image.</summary>
        public static double GetLineAngle(ImGearARTProtractor protractor, ImGearPoint[] line)
        {
            double angle = Math.Atan2(line[1].Y - line[0].Y, line[1].X - line[0].X) * 180 / Math.PI;
            return angle < 0 ? angle + 360 : angle;
        }
    }

    public class ImGearARTCustomMark : ImGearARTBoxMark
    {
        public ImGearARTCustomMark(string userType, ImGearRectangle bounds) : base(bounds) { UserType = userType; }
        public string UserType { get; private set; }
    }

    public class ImGearARTCustomController
    {
        public ImGearARTCustomController() { }
    }
}
