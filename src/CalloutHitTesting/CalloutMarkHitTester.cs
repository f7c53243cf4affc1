/*
 * Decides whether a point lies inside, on the border of, or outside a text mark, returning an
 * ImGearARTMarkHitTest value. The constructor stores the point, the mark, a reusable TextBlock and
 * the placement, and HitTest does all the work. When the mark's opacity is zero, HitTest lays out
 * the text in the TextBlock and tests a rectangle built from its canvas position and orientation.
 * Otherwise it tests the mark bounds first, then either the plain border outline or the callout (a
 * straight line or a wedge triangle) with a stroke width. The placement maps the point into image
 * coordinates and supplies the view orientation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ImageGear.Core;
using ImageGear.ART;
using Drawing;
using Drawing.Geometry;
using HitTesting;

namespace CalloutHitTesting
{
    internal class CalloutMarkHitTester
    {
        /// <summary>
        /// Point under test as the caller gives it; HitTest maps it to image coordinates for the
        /// bounds and callout tests, while the zero-opacity path compares this raw value against
        /// the laid-out text rectangle.
        /// </summary>
        private ImGearDoublePoint position;
        /// <summary>
        /// The text mark whose bounds, border, callout, opacity and orientation drive every branch
        /// of HitTest.
        /// </summary>
        private ImGearARTText text;
        /// <summary>
        /// Shared element that the zero-opacity path overwrites with the mark's text and size
        /// settings before measuring it.
        /// </summary>
        private TextBlock textBlock;
        private NamedCanvasFinder canvasFinder;
        /// <summary>
        /// Maps between image and device coordinates and gives the view orientation that is
        /// composed with the text orientation.
        /// </summary>
        private Drawing2.ArtPlacement placement;

        public CalloutMarkHitTester(ImGearDoublePoint position, ImGearARTText text, TextBlock textBlock, CalloutView view, Drawing2.ArtPlacement placement)
        {
            this.position = position;
            this.text = text;
            this.textBlock = textBlock;
            // The cast throws InvalidCastException when the view is not a NamedCanvasFinder.
            canvasFinder = (NamedCanvasFinder)view;
            this.placement = placement;
        }

        public ImGearARTMarkHitTest HitTest()
        {
            IImGearDoublePoint placed = placement.ToImage(position);
            // Casting truncates toward zero, so an image point of (12.9, -0.5) becomes (12, 0).
            IImGearPoint point = new ImGearPoint((int)placed.X, (int)placed.Y);

            // For a fully transparent mark the hit area comes from laying out the text rather than
            // from text.Bounds.
            if (text.Opacity == 0)
            {
                textBlock.Text = text.ActualText;
                textBlock.TextWrapping = TextWrapping.Wrap;
                // NaN is the WPF Auto size, clearing any fixed size left on the reused block by an
                // earlier call.
                textBlock.Width = double.NaN;
                textBlock.Height = double.NaN;
                ArtTextView.ArrangeTextElement(textBlock, textBlock, text, placement);
                ImGearOrientation orientation = ImGearOrientation.Compose(placement.GetOrientation(), text.Orientation);
                IImGearRectangle textRect = null;
                // Adding one after truncation keeps the rectangle at least as large as the layout;
                // widths of 40.0 and 40.6 both give 41.
                int width = (int)textBlock.Width + 1;
                int height = (int)textBlock.Height + 1;
                placement.ToDevice(text.Bounds);

                // The sides swap when exactly one of the two orientations is not upright, so two
                // quarter turns cancel out and leave width and height as measured.
                bool swapSides;
                if (ArtTextView.IsUprightOrientation(placement.GetOrientation()) && ArtTextView.IsUprightOrientation(text.Orientation))
                {
                    swapSides = false;
                }
                else if (ArtTextView.IsUprightOrientation(placement.GetOrientation()))
                {
                    swapSides = true;
                }
                else
                {
                    swapSides = ArtTextView.IsUprightOrientation(text.Orientation);
                }

                if (swapSides)
                {
                    int temp = height;
                    height = width;
                    width = temp;
                }

                // The orientation picks which corner of the rectangle sits at the block's canvas
                // Left and Top; for BOTTOM_RIGHT with Left 100, Top 50, width 41 and height 20 the
                // rectangle starts at (59, 30).
                switch (orientation.Value)
                {
                    case ImGearOrientationModes.TOP_LEFT:
                    case ImGearOrientationModes.LEFT_TOP:
                        textRect = new ImGearRectangle((int)Canvas.GetLeft(textBlock), (int)Canvas.GetTop(textBlock), width, height);
                        break;
                    case ImGearOrientationModes.TOP_RIGHT:
                    case ImGearOrientationModes.RIGHT_TOP:
                        textRect = new ImGearRectangle((int)Canvas.GetLeft(textBlock) - width, (int)Canvas.GetTop(textBlock), width, height);
                        break;
                    case ImGearOrientationModes.BOTTOM_RIGHT:
                    case ImGearOrientationModes.RIGHT_BOTTOM:
                        textRect = new ImGearRectangle((int)Canvas.GetLeft(textBlock) - width, (int)Canvas.GetTop(textBlock) - height, width, height);
                        break;
                    case ImGearOrientationModes.BOTTOM_LEFT:
                    case ImGearOrientationModes.LEFT_BOTTOM:
                        textRect = new ImGearRectangle((int)Canvas.GetLeft(textBlock), (int)Canvas.GetTop(textBlock) - height, width, height);
                        break;
                }

                // Orientation values missing from the switch leave textRect null and count as a
                // miss.
                if (textRect == null)
                {
                    return ImGearARTMarkHitTest.Outside;
                }
                if (textRect.Contains(new ImGearPoint((int)position.X, (int)position.Y)))
                {
                    return ImGearARTMarkHitTest.Inside;
                }
                return ImGearARTMarkHitTest.Outside;
            }

            // Any point inside the mark's own bounds is Inside before the border or callout is
            // looked at.
            ImGearRectangle bounds = new ImGearRectangle(new ImGearPoint(text.Bounds.Left, text.Bounds.Top), new ImGearPoint(text.Bounds.Right, text.Bounds.Bottom));
            if (bounds.Contains(point))
            {
                return ImGearARTMarkHitTest.Inside;
            }

            // Without a callout only the border stroke can still be hit, and with no border either
            // the result is Outside.
            if (text.Callout == null)
            {
                if (text.Border == null)
                {
                    return ImGearARTMarkHitTest.Outside;
                }
                // The first corner is repeated so the closing edge from the bottom-left corner
                // back to the top-left corner is part of the outline.
                Point[] outline = new Point[]
                {
                    new Point(text.Bounds.Left, text.Bounds.Top),
                    new Point(text.Bounds.Right, text.Bounds.Top),
                    new Point(text.Bounds.Right, text.Bounds.Bottom),
                    new Point(text.Bounds.Left, text.Bounds.Bottom),
                    new Point(text.Bounds.Left, text.Bounds.Top)
                };
                // The border width is passed as the stroke width for the outline test, and a hit
                // there reports OnBorder rather than Inside.
                ShapeHelpers.HandleState borderTest = new ShapeHelpers.HandleState(new Point(point.X, point.Y), outline, text.Border.Width);
                if (borderTest.IsHit())
                {
                    return ImGearARTMarkHitTest.OnBorder;
                }
                return ImGearARTMarkHitTest.Outside;
            }

            // The callout position is an offset from the top-left corner of the bounds; with Left
            // 10, Top 20 and a callout of (5, -30) the tip lands at (15, -10).
            IImGearPoint calloutOffset = PointMath.ToPoint(text.Callout.X, text.Callout.Y);
            Point tip = new Point();
            tip.X = calloutOffset.X + bounds.Left;
            tip.Y = calloutOffset.Y + bounds.Top;
            // A straight callout joins handles[0] to the tip, and a wedge uses handles[1] and
            // handles[2] as its base corners.
            Point[] handles = ShapeHelpers.GetHandlePoints(tip, bounds);

            if (text.Callout.Type == ImGearARTCalloutType.Straight)
            {
                // Width precedence is the callout line, then the border, then zero.
                int lineWidth;
                if (text.Callout.Line != null)
                {
                    lineWidth = text.Callout.Line.Width;
                }
                else if (text.Border != null)
                {
                    lineWidth = text.Border.Width;
                }
                else
                {
                    lineWidth = 0;
                }
                // With no positive width there is no line to hit.
                if (lineWidth <= 0)
                {
                    return ImGearARTMarkHitTest.Outside;
                }
                ShapeHelpers.SegmentState segment = new ShapeHelpers.SegmentState(new Point(point.X, point.Y), new Point[] { handles[0], tip }, lineWidth);
                if (segment.IsHit())
                {
                    return ImGearARTMarkHitTest.Inside;
                }
                return ImGearARTMarkHitTest.Outside;
            }

            // Callout types other than Straight and Wedge are only hit through the bounds test
            // above.
            if (text.Callout.Type != ImGearARTCalloutType.Wedge)
            {
                return ImGearARTMarkHitTest.Outside;
            }

            // The wedge triangle counts as part of the mark, so a point inside it is Inside.
            ShapeHelpers.ShapeRegion region = new ShapeHelpers.ShapeRegion(new Point(point.X, point.Y), new Point[] { handles[1], tip, handles[2] });
            if (region.Contains())
            {
                return ImGearARTMarkHitTest.Inside;
            }

            // Same width precedence as the straight callout: callout line, then border, then zero.
            int outlineWidth;
            if (text.Callout.Line != null)
            {
                outlineWidth = text.Callout.Line.Width;
            }
            else if (text.Border != null)
            {
                outlineWidth = text.Border.Width;
            }
            else
            {
                outlineWidth = 0;
            }
            if (outlineWidth <= 0)
            {
                return ImGearARTMarkHitTest.Outside;
            }

            Point hitPoint = new Point(point.X, point.Y);
            Point[] wedgePoints = new Point[] { handles[1], tip, handles[2] };
            // A point near the wedge edges, within the outline width, reports OnBorder.
            ShapeHelpers.HandleState edgeTest = new ShapeHelpers.HandleState(hitPoint, wedgePoints, outlineWidth);
            if (edgeTest.IsHit())
            {
                return ImGearARTMarkHitTest.OnBorder;
            }
            return ImGearARTMarkHitTest.Outside;
        }
    }
}
