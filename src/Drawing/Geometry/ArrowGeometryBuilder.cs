/*
 * Builds arrowhead outlines for the two ends of a line and turns them into WPF shapes.
 * CreateHeadGeometry takes one end as the tip and the other end as the direction. It builds an
 * ArrowGeometry through BuildHead and stores it in the slot for that end. For filled and closed
 * head types it also pulls the stored end point back along the line. AddHeadShapes later turns
 * every stored head into a Shape placed on the device, and ArrowGeometry keeps a kind and its
 * points for both hit testing and drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    internal partial class ArrowGeometryBuilder
    {
        /// <summary>
        /// One slot per LineEnd, indexed 0 for the start and 1 for the end; a slot stays null until
        /// a head is built for that end.
        /// </summary>
        private ArrowGeometry[] geometries;
        /// <summary>
        /// Start point in slot 0 and end point in slot 1, matching the LineEnd values, so BuildHead
        /// can rewrite either end through a ref.
        /// </summary>
        private ImGearPoint[] points;

        public ArrowGeometryBuilder(ImGearPoint startPoint, ImGearPoint endPoint)
        {
            this.geometries = new ArrowGeometry[2];
            this.points = new ImGearPoint[2];
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
        }

        public ArrowGeometry[] Geometries
        {
            get { return this.geometries; }
        }

        public ImGearPoint StartPoint
        {
            get { return this.points[0]; }
            private set { this.points[0] = value; }
        }

        public ImGearPoint EndPoint
        {
            get { return this.points[1]; }
            private set { this.points[1] = value; }
        }

        public ArrowGeometry CreateHeadGeometry(LineEnd end, int angle, int length, ImGearARTLineHeadType headType)
        {
            int index = (int)end;
            // Picks the opposite slot: for index 0, ~0 is -1 and -1 & 1 is 1; for index 1, ~1 is
            // -2 and -2 & 1 is 0.
            int otherIndex = (~index) & 1;
            // The tip is passed by ref, so for SolidTriangle, ClosedArrow and SolidArrow the
            // stored StartPoint or EndPoint is moved by this call; Arrow and unhandled types leave
            // it unchanged.
            ArrowGeometry geometry = BuildHead(ref points[index], points[otherIndex], angle, length, headType);
            // Building the same end again replaces the earlier head.
            geometries[index] = geometry;
            return geometry;
        }

        /// <summary>
        /// Adds the shapes of the heads built so far, placed on the device.
        /// </summary>
        public void AddHeadShapes(IList<UIElement> elements, Drawing2.ArtPlacement placement, Color color, double thickness)
        {
            // Slots never built are null and heads with null points give a null shape; both are
            // skipped, so zero to two shapes are added.
            foreach (ArrowGeometry geometry in this.geometries)
            {
                Shape shape = (geometry == null) ? null : geometry.CreateShape(placement, color, thickness);
                if (shape != null)
                {
                    elements.Add(shape);
                }
            }
        }

        private static ArrowGeometry BuildHead(ref ImGearPoint tip, ImGearPoint other, int angle, int length, ImGearARTLineHeadType headType)
        {
            ArrowGeometry.GeometryKind kind;
            ImGearPoint[] points;
            ImGearPoint[] line;
            ImGearPoint[] left;
            ImGearPoint[] right;
            ImGearPoint[] shifted;

            // Head types outside the switch keep this kind with null points, which IsHit treats as
            // no hit and CreateShape as no shape.
            kind = ArrowGeometry.GeometryKind.Polygon;
            points = null;
            line = new ImGearPoint[2];
            line[0] = tip;
            line[1] = other;

            // The angle arrives in degrees and is converted to radians, so 30 becomes π/6; the two
            // calls differ only in the sign of the angle, and their first points become the head's
            // outer corners.
            left = ShapeHelpers.ComputeArrowheadPoints(line, angle * Math.PI / 180, 0, length);
            right = ShapeHelpers.ComputeArrowheadPoints(line, -(angle * Math.PI) / 180, 0, length);

            switch (headType)
            {
                // Open head: a polyline from one corner through the tip to the other corner, with
                // the tip left where it is.
                case ImGearARTLineHeadType.Arrow:
                    points = new ImGearPoint[3];
                    points[0] = left[0];
                    points[1] = tip;
                    points[2] = right[0];
                    kind = ArrowGeometry.GeometryKind.Polyline;
                    break;

                case ImGearARTLineHeadType.SolidTriangle:
                    points = new ImGearPoint[3];
                    // A zero-angle call at the full length gives the point that becomes the new
                    // line end.
                    shifted = ShapeHelpers.ComputeArrowheadPoints(line, 0, 0, length);
                    points[0] = left[0];
                    points[1] = tip;
                    points[2] = right[0];
                    // The tip is moved only after it was copied into points[1], so the triangle
                    // keeps the real tip while the stored line end moves.
                    tip = shifted[0];
                    kind = ArrowGeometry.GeometryKind.Polygon;
                    break;

                case ImGearARTLineHeadType.ClosedArrow:
                    shifted = ShapeHelpers.ComputeArrowheadPoints(line, 0, 0, length);
                    points = new ImGearPoint[3];
                    points[0] = left[0];
                    points[1] = right[0];
                    // The tip comes last here; CreateShape and IsHit append the first point again,
                    // closing corner, corner, tip back to the first corner.
                    points[2] = tip;
                    tip = shifted[0];
                    kind = ArrowGeometry.GeometryKind.ClosedPolyline;
                    break;

                case ImGearARTLineHeadType.SolidArrow:
                    // Half the length, with integer division, so a length of 15 gives 7; this
                    // point sits between the corners and also becomes the new line end.
                    shifted = ShapeHelpers.ComputeArrowheadPoints(line, 0, 0, length / 2);
                    points = new ImGearPoint[4];
                    points[0] = left[0];
                    points[1] = shifted[0];
                    points[2] = right[0];
                    points[3] = tip;
                    tip = shifted[0];
                    kind = ArrowGeometry.GeometryKind.Polygon;
                    break;

                default:
                    break;
            }

            return new ArrowGeometry(kind, points);
        }


        public partial class ArrowGeometry
        {
            private GeometryKind kind;
            private ImGearPoint[] points;

            public ArrowGeometry(GeometryKind kind, ImGearPoint[] points)
            {
                this.kind = kind;
                this.points = points;
            }

            /// <summary>
            /// Whether the point lies inside a polygon head, or on the lines of another head.
            /// </summary>
            public bool IsHit(Point point, int width)
            {
                if (this.points == null)
                {
                    return false;
                }

                Point[] outline = ShapeHelpers.ToWindowsPoints(this.points);
                if (this.kind == GeometryKind.Polygon)
                {
                    return new ShapeHelpers.ShapeRegion(point, outline).Contains();
                }

                if (this.kind == GeometryKind.ClosedPolyline)
                {
                    // A closed head gets its first point appended, so three points become four and
                    // the edge back to the start is tested too.
                    Array.Resize(ref outline, outline.Length + 1);
                    outline[outline.Length - 1] = outline[0];
                }
                return new ShapeHelpers.HandleState(point, outline, width).IsHit();
            }

            /// <summary>
            /// The head placed on the device: lines, closed lines or a filled polygon, in the colour.
            /// </summary>
            public Shape CreateShape(Drawing2.ArtPlacement placement, Color color, double thickness)
            {
                if (this.points == null)
                {
                    return null;
                }

                PointCollection outline = new PointCollection();
                foreach (ImGearPoint point in this.points)
                {
                    // Each image point goes through the placement into device coordinates before
                    // drawing.
                    outline.Add(ShapeHelpers.ToWindowsPoint(placement.ToDevice(new ImGearDoublePoint(point.X, point.Y))));
                }

                Shape shape;
                if (this.kind == GeometryKind.Polygon)
                {
                    shape = new Polygon { Points = outline, Fill = new SolidColorBrush(color) };
                }
                else
                {
                    if (this.kind == GeometryKind.ClosedPolyline)
                    {
                        outline.Add(outline[0]);
                    }
                    shape = new Polyline { Points = outline };
                }

                // Every kind gets the stroke, so a filled polygon is outlined in the same colour.
                shape.Stroke = new SolidColorBrush(color);
                shape.StrokeThickness = thickness;
                return shape;
            }

            public GeometryKind Kind
            {
                get { return this.kind; }
                private set { this.kind = value; }
            }

            public ImGearPoint[] Points
            {
                get { return this.points; }
                private set { this.points = value; }
            }

            public enum GeometryKind
            {
                Polyline,
                Polygon,
                ClosedPolyline,
            }
        }

        public enum LineEnd
        {
            start,
            end
        }
    }
}
