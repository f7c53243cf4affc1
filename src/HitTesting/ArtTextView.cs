/*
 * Builds the WPF elements that draw an ImageGear ART text mark on a canvas: an optional filled and
 * bordered background, an optional callout that is either a filled wedge with outlines or a
 * straight line, and a wrapped text block. The text is sized from its font, aligned inside the
 * mark's device bounds and then placed, mirrored and rotated according to the placement
 * orientation combined with the text's own orientation. ArrangeTextElement combines ApplyFont,
 * ComputeTextOffset and ApplyOrientation to give the text block its final canvas position,
 * transform and clip. MeasureText and CanvasBounds measure text and map a placed text block back
 * into image coordinates.
 */
namespace HitTesting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Drawing.Rendering;
    using Drawing2;
    using ImageGear.ART;

    using Core = ImageGear.Core;
    using Display = ImageGear.Display;
    using PolygonRenderer = Drawing.Geometry.PolygonRenderer;
    using ShapeHelpers = Drawing.Geometry.ShapeHelpers;

    internal partial class ArtTextView : MarkOverlay<ImGearARTText, object>
    {
        public ArtTextView(ImGearARTText text, NamedCanvasFinder canvasFinder, ArtPlacement placement)
            : base(text, canvasFinder, placement)
        {

        }

        /// <summary>
        /// List that BuildElements is filling. AddShape appends callout shapes and outlines to it,
        /// so it must be assigned before DrawShape runs.
        /// </summary>
        private IList<UIElement> calloutElements;

        /// <summary>
        /// Appends elements in the order background, callout, text, and returns null as the
        /// overlay's extra result object.
        /// </summary>
        protected override object BuildElements(IList<UIElement> elements)
        {
            ImGearARTText text = Mark;

            // A background rectangle is drawn only when there is a fill colour or a border. It
            // covers the mark's bounds converted to device coordinates.
            if (text.BackgroundColor != null || text.Border != null)
            {
                Rectangle background = RectangleVisualBuilder.CreateSimpleRectangle(Placement.ToDevice(text.Bounds), text.BackgroundOpacity, text.BackgroundColor);
                ApplyBorder(background, text.Border);
                elements.Add(background);
            }

            if (text.Callout != null)
            {
                // The callout position is stored relative to the top-left corner of the bounds, so
                // it is shifted by Left and Top to get the tip in image coordinates.
                Point tip = new Point(text.Callout.X + text.Bounds.Left, text.Callout.Y + text.Bounds.Top);
                Point[] handles = ShapeHelpers.GetHandlePoints(tip, text.Bounds);
                // placed[0], placed[1] and placed[3] are the three handle points and placed[2] is
                // the tip, all in device coordinates.
                Point[] placed = ToDevicePoints(handles[0], handles[1], tip, handles[2]);
                Shape callout;

                if (text.Callout.Type == ImGearARTCalloutType.Wedge)
                {
                    // The wedge is a triangle from handle 1 through the tip to handle 2, filled
                    // like the background. Its fill is added here and its outline is added through
                    // DrawShape.
                    callout = PolygonRenderer.CreatePolygon(text.BackgroundOpacity, text.BackgroundColor, null, null, new[] { placed[1], placed[2], placed[3] });
                    elements.Add(callout);
                }
                else
                {
                    // Any other callout type is a plain line from handle 0 to the tip, stroked
                    // with the callout pen.
                    callout = new Line { X1 = placed[0].X, Y1 = placed[0].Y, X2 = placed[2].X, Y2 = placed[2].Y };
                    ApplyCalloutPen(callout);
                }

                calloutElements = elements;
                DrawShape(null, callout);
            }

            TextBlock textBlock = new TextBlock
            {
                Text = text.ActualText,
                Foreground = new SolidColorBrush(ShapeHelpers.ToMediaColor(text.Opacity, text.Color)),
                TextWrapping = TextWrapping.Wrap
            };
            // The same text block is both positioned and transformed here, because it is passed as
            // both the element and the text block.
            ArrangeTextElement(textBlock, textBlock, text, Placement);
            elements.Add(textBlock);
            return null;
        }

        private void ApplyCalloutPen(Shape shape)
        {
            // Uses the callout's own line style when it has one, and otherwise falls back to the
            // mark's border.
            ApplyBorder(shape, Mark.Callout.Line ?? Mark.Border);
        }

        private void AddOutline(Canvas canvas, Point[] points)
        {
            Polyline outline = new Polyline { Points = new PointCollection(points) };
            ApplyCalloutPen(outline);
            AddShape(canvas, outline);
        }

        private void AddClosingOutline(Canvas canvas, Point[] points)
        {
            AddOutline(canvas, points);
        }

        private void AddShape(Canvas canvas, Shape shape)
        {
            calloutElements.Add(shape);
        }

        private void DrawShape(Canvas canvas, Shape shape)
        {
            // A Polygon is not added as a shape. Two polylines trace its edges instead. For a
            // three-point wedge [a, b, c], the first outline is [a, b] and the closing outline is
            // [a, c, b], so together they stroke edges a–b, a–c and c–b.
            if (shape is Polygon)
            {
                Polygon polygon = (Polygon)shape;
                var points = new Point[polygon.Points.Count - 1];
                for (int index = 0; index < polygon.Points.Count - 1; index++)
                {
                    points[index] = polygon.Points[index];
                }

                AddOutline(canvas, points);
                AddClosingOutline(canvas, new[] { polygon.Points[0], polygon.Points[polygon.Points.Count - 1], polygon.Points[polygon.Points.Count - 2] });
            }
            else
            {
                AddShape(canvas, shape);
            }
        }

        /// <summary>
        /// Walks around points, treated as a closed ring, by steps positions: forward when steps is
        /// positive and backward when it is negative, wrapping at both ends. Each recursion moves
        /// one position and brings steps one closer to zero. The result is null if any point
        /// reached is not in the list. IndexOf finds the first equal point, so duplicate points
        /// always resolve to their first occurrence.
        /// </summary>
        private Point? GetNeighbourPoint(IList<Point> points, Point start, int steps)
        {
            if (steps == 0)
            {
                return start;
            }

            Point next;

            if (steps > 0)
            {
                int index = points.IndexOf(start);

                if (index < 0)
                {
                    return null;
                }

                next = points[index + 1 < points.Count ? index + 1 : 0];
                steps--;
            }
            else
            {
                int index = points.IndexOf(start);

                if (index < 0)
                {
                    return null;
                }

                next = points[index - 1 >= 0 ? index - 1 : points.Count - 1];
                steps++;
            }

            return GetNeighbourPoint(points, next, steps);
        }

        private static void ApplyFont(TextBlock textBlock, ImGearARTText text, ArtPlacement placement)
        {
            // When FontDisablePPM is set, the font size is scaled only by the ratio of the
            // standard display and image resolutions, ignoring the placement's own scaling.
            // Otherwise the placement converts the size to device units.
            textBlock.FontSize = text.FontDisablePPM ? text.FontSize * (ArtPlacement.StandardDisplayDpi / ArtPlacement.StandardImageDpi) : placement.FontSizeToDevice(text.FontSize, ArtPlacement.StandardDisplayDpi);
            textBlock.FontFamily = new FontFamily(text.FontName);

            // Each style flag is tested on its own, so bold, italic, strikethrough and underline
            // can be combined freely.
            if ((text.FontStyleART & ImGearARTFontStyles.Bold) == ImGearARTFontStyles.Bold)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }

            if ((text.FontStyleART & ImGearARTFontStyles.Italic) == ImGearARTFontStyles.Italic)
            {
                textBlock.FontStyle = FontStyles.Italic;
            }

            if ((text.FontStyleART & ImGearARTFontStyles.Strikethrough) == ImGearARTFontStyles.Strikethrough)
            {
                textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
            }

            if ((text.FontStyleART & ImGearARTFontStyles.Underline) == ImGearARTFontStyles.Underline)
            {
                textBlock.TextDecorations.Add(TextDecorations.Underline);
            }
        }

        /// <summary>
        /// Returns true for the four modes that keep the text axis horizontal (TOP_LEFT, TOP_RIGHT,
        /// BOTTOM_RIGHT, BOTTOM_LEFT). It returns false for the LEFT_/RIGHT_ modes, whose width and
        /// height are swapped.
        /// </summary>
        public static bool IsUprightOrientation(Core.ImGearOrientationModes orientation)
        {
            if (orientation == Core.ImGearOrientationModes.TOP_LEFT)
            {
                return true;
            }

            if (orientation != Core.ImGearOrientationModes.TOP_RIGHT)
            {
                if (orientation != Core.ImGearOrientationModes.BOTTOM_RIGHT)
                {
                    return orientation == Core.ImGearOrientationModes.BOTTOM_LEFT;
                }

                return true;
            }

            return true;
        }

        private static void ApplyOrientation(TextBlock textBlock, Core.ImGearOrientationModes orientation)
        {
            // A TransformGroup applies its children in order, so in the combined cases the mirror
            // about the vertical axis is applied before the rotation. TOP_LEFT and any unlisted
            // mode leave RenderTransform unchanged.
            var transforms = new TransformGroup();
            var rotation = new RotateTransform();
            var mirror = new ScaleTransform();
            mirror.ScaleX = -1.0;
            mirror.ScaleY = 1.0;

            switch (orientation)
            {
                case Core.ImGearOrientationModes.TOP_RIGHT:
                    transforms.Children.Add(mirror);
                    textBlock.RenderTransform = transforms;
                    break;
                case Core.ImGearOrientationModes.BOTTOM_RIGHT:
                    rotation.Angle = 180.0;
                    transforms.Children.Add(rotation);
                    textBlock.RenderTransform = transforms;
                    break;
                case Core.ImGearOrientationModes.BOTTOM_LEFT:
                    rotation.Angle = 180.0;
                    transforms.Children.Add(mirror);
                    transforms.Children.Add(rotation);
                    textBlock.RenderTransform = transforms;
                    break;
                case Core.ImGearOrientationModes.LEFT_TOP:
                    rotation.Angle = 270.0;
                    transforms.Children.Add(mirror);
                    transforms.Children.Add(rotation);
                    textBlock.RenderTransform = transforms;
                    break;
                case Core.ImGearOrientationModes.RIGHT_TOP:
                    rotation.Angle = 90.0;
                    transforms.Children.Add(rotation);
                    textBlock.RenderTransform = transforms;
                    break;
                case Core.ImGearOrientationModes.RIGHT_BOTTOM:
                    rotation.Angle = 90.0;
                    transforms.Children.Add(mirror);
                    transforms.Children.Add(rotation);
                    textBlock.RenderTransform = transforms;
                    break;
                case Core.ImGearOrientationModes.LEFT_BOTTOM:
                    rotation.Angle = 270.0;
                    transforms.Children.Add(rotation);
                    textBlock.RenderTransform = transforms;
                    break;
            }
        }

        /// <summary>
        /// Measures the text wrapped to the area width, then sizes the text block and returns the
        /// offset that aligns it inside area. The offset is then shifted for the text's own
        /// orientation, not the composed one.
        /// </summary>
        private static Core.ImGearPoint ComputeTextOffset(ImGearARTText text, TextBlock textBlock, Core.IImGearRectangle area)
        {
            Core.ImGearPoint offset = new Core.ImGearPoint(0, 0);

            var formatted = new FormattedText(textBlock.Text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch), textBlock.FontSize, textBlock.Foreground);
            formatted.MaxTextWidth = area.Width;
            formatted.Trimming = ((text.TextTrimming == ImageGear.ART.ImGearARTTextTrimming.EllipsisCharacter) ? TextTrimming.CharacterEllipsis : TextTrimming.None);

            // Measured sizes are truncated and then padded by one pixel, capped at the area. For
            // example, in a 200×100 area, text measuring 150.4×30.2 gives width 151 and height 31.
            int width = ((formatted.Width <= area.Width) ? ((int)formatted.Width) + 1 : area.Width);
            int height;

            if (formatted.Height > area.Height)
            {
                height = area.Height;
            }
            else
            {
                height = (int)formatted.Height + 1;
            }

            textBlock.Width = width;

            // Height is fixed only when the text is shorter than the area. Otherwise it is left as
            // it was, and the clip applied later limits what is visible.
            if (height < area.Height)
            {
                textBlock.Height = height;
            }

            if (text.AlignmentH == Display.ImGearAlignmentHModes.Center)
            {
                textBlock.TextAlignment = TextAlignment.Center;
                // Integer halving of the free space. With the example above, centring gives x =
                // (200 − 151) / 2 = 24, and Middle gives y = (100 − 31) / 2 = 34. Left and Top
                // alignment keep 0.
                offset = new Core.ImGearPoint((area.Width - width) / 2, offset.Y);
            }
            else if (text.AlignmentH == Display.ImGearAlignmentHModes.Right)
            {
                textBlock.TextAlignment = TextAlignment.Right;
                offset = new Core.ImGearPoint(area.Width - width, offset.Y);
            }

            switch (text.AlignmentV)
            {
                case Display.ImGearAlignmentVModes.Middle:
                    offset = new Core.ImGearPoint(offset.X, (area.Height - height) / 2);
                    break;
                case Display.ImGearAlignmentVModes.Bottom:
                    offset = new Core.ImGearPoint(offset.X, area.Height - height);
                    break;
            }

            // These shifts move the offset back by the area width and/or height for orientations
            // whose render transform swings the block away from its top-left anchor. RIGHT_BOTTOM
            // ends with the same shift as BOTTOM_RIGHT: x − width and y − height.
            switch (text.Orientation)
            {
                case Core.ImGearOrientationModes.RIGHT_TOP:
                    offset = new Core.ImGearPoint(offset.X, -area.Height + offset.Y);
                    break;
                case Core.ImGearOrientationModes.BOTTOM_RIGHT:
                    offset = new Core.ImGearPoint(-area.Width + offset.X, -area.Height + offset.Y);
                    break;
                case Core.ImGearOrientationModes.RIGHT_BOTTOM:
                    offset = new Core.ImGearPoint(-(area.Width - offset.X), offset.Y);
                    offset = new Core.ImGearPoint(offset.X, offset.Y - area.Height);
                    break;
                case Core.ImGearOrientationModes.LEFT_TOP:
                    break;
                case Core.ImGearOrientationModes.TOP_RIGHT:
                    offset = new Core.ImGearPoint(-area.Width + offset.X, offset.Y);
                    break;
                case Core.ImGearOrientationModes.LEFT_BOTTOM:
                    offset = new Core.ImGearPoint(-area.Width + offset.X, offset.Y);
                    break;
                case Core.ImGearOrientationModes.BOTTOM_LEFT:
                    offset = new Core.ImGearPoint(offset.X, -area.Height + offset.Y);
                    break;
            }

            return offset;
        }

        public static void ArrangeTextElement(FrameworkElement element, TextBlock textBlock, ImGearARTText text, ArtPlacement placement)
        {
            // The effective orientation is the placement's orientation composed with the text's
            // own orientation.
            Core.ImGearOrientation orientation = Core.ImGearOrientation.Compose(placement.GetOrientation(), text.Orientation);
            bool keepSize;

            // The layout area keeps the device width and height when both orientations are upright
            // or both are turned. It swaps them when exactly one is turned. For example, device
            // bounds of 300×80 under a turned placement with upright text give a 80×300 area.
            if (IsUprightOrientation(placement.GetOrientation()))
            {
                keepSize = IsUprightOrientation(text.Orientation);
            }
            else
            {
                keepSize = !IsUprightOrientation(text.Orientation);
            }

            Core.ImGearOrientationModes mode = orientation.Value;
            // These four composed modes include a mirror in ApplyOrientation, so the horizontal
            // offset is negated to match.
            bool mirrored = mode == Core.ImGearOrientationModes.TOP_RIGHT
                || mode == Core.ImGearOrientationModes.BOTTOM_LEFT
                || mode == Core.ImGearOrientationModes.LEFT_TOP
                || mode == Core.ImGearOrientationModes.RIGHT_BOTTOM;

            Core.IImGearRectangle bounds = placement.ToDevice(text.Bounds);
            Core.IImGearRectangle area = keepSize ? new Core.ImGearRectangle(0, 0, bounds.Width, bounds.Height) : new Core.ImGearRectangle(0, 0, bounds.Height, bounds.Width);

            ApplyFont(textBlock, text, placement);
            Core.ImGearPoint offset = ComputeTextOffset(text, textBlock, area);

            if (mirrored)
            {
                offset = new Core.ImGearPoint(-offset.X, offset.Y);
            }

            int quarterTurns;

            switch (mode)
            {
                case Core.ImGearOrientationModes.RIGHT_TOP:
                case Core.ImGearOrientationModes.RIGHT_BOTTOM:
                    quarterTurns = 1;
                    break;
                case Core.ImGearOrientationModes.BOTTOM_RIGHT:
                case Core.ImGearOrientationModes.BOTTOM_LEFT:
                    quarterTurns = 2;
                    break;
                case Core.ImGearOrientationModes.LEFT_TOP:
                case Core.ImGearOrientationModes.LEFT_BOTTOM:
                    quarterTurns = 3;
                    break;
                default:
                    quarterTurns = 0;
                    break;
            }

            // Each quarter turn maps (x, y) to (−y, x). For example, offset (24, 34) after one
            // turn becomes (−34, 24), and after two turns becomes (−24, −34).
            for (int turn = 0; turn < quarterTurns; turn++)
            {
                offset = new Core.ImGearPoint(-offset.Y, offset.X);
            }

            Core.IImGearPoint origin;

            // The anchor corner of the device bounds follows the placement orientation alone:
            // top-left, top-right, bottom-right or bottom-left for its pair of modes.
            switch (placement.GetOrientation())
            {
                case Core.ImGearOrientationModes.TOP_LEFT:
                case Core.ImGearOrientationModes.LEFT_TOP:
                    origin = new Core.ImGearPoint(bounds.Left, bounds.Top);
                    break;
                case Core.ImGearOrientationModes.TOP_RIGHT:
                case Core.ImGearOrientationModes.RIGHT_TOP:
                    origin = new Core.ImGearPoint(bounds.Left + bounds.Width, bounds.Top);
                    break;
                case Core.ImGearOrientationModes.BOTTOM_RIGHT:
                case Core.ImGearOrientationModes.RIGHT_BOTTOM:
                    origin = new Core.ImGearPoint(bounds.Left + bounds.Width, bounds.Top + bounds.Height);
                    break;
                case Core.ImGearOrientationModes.BOTTOM_LEFT:
                case Core.ImGearOrientationModes.LEFT_BOTTOM:
                    origin = new Core.ImGearPoint(bounds.Left, bounds.Top + bounds.Height);
                    break;
                default:
                    origin = null;
                    break;
            }

            // The final canvas position is the anchor corner plus the rotated offset. The
            // transform and the clip go on the text block, while the position goes on element.
            origin = new Core.ImGearPoint(offset.X + origin.X, offset.Y + origin.Y);
            ApplyOrientation(textBlock, orientation.Value);
            // The clip is in the text block's own unrotated coordinates, so it uses the area size,
            // whose width and height may be swapped relative to the device bounds.
            textBlock.Clip = new RectangleGeometry
            {
                Rect = new Rect(0.0, 0.0, area.Width, area.Height)
            };
            Canvas.SetLeft(element, origin.X);
            Canvas.SetTop(element, origin.Y);
        }

        /// <summary>
        /// Measures with the mark's font but with no width limit or trimming, so lines break only
        /// at explicit line breaks. The result is in device units, unpadded and uncapped.
        /// </summary>
        public static Size MeasureText(ImGearARTText text, ArtPlacement placement)
        {
            TextBlock textBlock = new TextBlock
            {
                Text = text.ActualText
            };
            ApplyFont(textBlock, text, placement);

            var formatted = new FormattedText(textBlock.Text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch), textBlock.FontSize, textBlock.Foreground);

            return new Size
            {
                Width = formatted.Width,
                Height = formatted.Height
            };
        }

        /// <summary>
        /// Maps a placed text block back into image coordinates and caps its size at limits.
        /// </summary>
        public class CanvasBounds
        {
            private Core.ImGearRectangle bounds;

            public CanvasBounds(TextBlock textBlock, ArtPlacement placement, Core.ImGearRectangle limits)
            {
                // The canvas position is truncated to whole pixels before it is converted to image
                // coordinates.
                Core.IImGearPoint location = new Core.ImGearPoint((int)Canvas.GetLeft(textBlock), (int)Canvas.GetTop(textBlock));
                location = placement.ToImage(location);

                // ActualWidth and ActualHeight read 0 until the text block has been laid out. Each
                // is padded by one pixel before conversion, and then capped by the limits.
                int width = placement.ToImage((int)textBlock.ActualWidth + 1);
                int height = placement.ToImage((int)textBlock.ActualHeight + 1);

                width = Math.Min(width, limits.Width);
                height = Math.Min(height, limits.Height);

                bounds = new Core.ImGearRectangle(location.X, location.Y, width, height);
            }

            public Core.ImGearRectangle Bounds
            {
                get
                {
                    return bounds;
                }
            }
        }
    }
}
