/*
 * Decides whether a point lands on a polyline mark and answers Inside or Outside. HitTest maps the
 * point into image space and tests it against the polyline's path at its pen width. For open
 * polylines with at least two points, it then also tests the start and end arrowheads through
 * IsHeadHit. The constructor only stores its arguments, so HitTest can run repeatedly on one
 * instance.
 */
using ImageGear.ART;
using ImageGear.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CalloutHitTesting
{
#pragma warning disable CS1591
    internal partial class PolylineHitTester
    {
        private ImGearDoublePoint hitPoint;
        private ImGearARTPolyline polyline;
        private Drawing.CalloutView view;
        private Drawing2.ArtPlacement placement;

        public PolylineHitTester(ImGearDoublePoint point, ImGearARTPolyline mark, Drawing.CalloutView calloutView, Drawing2.ArtPlacement artPlacement) 
        { 
            hitPoint = point; 
            polyline = mark; 
            view = calloutView; 
            placement = artPlacement; 
        }

        public ImGearARTMarkHitTest HitTest()
        {
            // The stored point is passed through placement.ToImage so it is compared in the same
            // image space as polyline.Points and the pen width.
            Point point = Drawing.Geometry.ShapeHelpers.ToWindowsPoint(this.placement.ToImage(this.hitPoint));

            Point[] points = null;
            if (polyline.IsClosed)
            {
                // A closed polyline gets one extra slot holding a copy of the first point, so the
                // closing edge is tested too; a triangle A,B,C is tested as A,B,C,A.
                points = new Point[polyline.Points.Length + 1];
                Drawing.Geometry.ShapeHelpers.ToWindowsPoints(polyline.Points).CopyTo(points, 0);
                points[polyline.Points.Length] = points[0];
            }
            else
                points = Drawing.Geometry.ShapeHelpers.ToWindowsPoints(polyline.Points);

            Drawing.Geometry.ShapeHelpers.HandleState state = new Drawing.Geometry.ShapeHelpers.HandleState(point, points, polyline.Width);
            if (state.IsHit())
                return ImGearARTMarkHitTest.Inside;

            // An arrowhead needs a tip and a neighbour to give its direction, so with fewer than
            // two points nothing more can be hit.
            if (polyline.Points.Length < 2)
                return ImGearARTMarkHitTest.Outside;

            if (!polyline.IsClosed)
            {
                if (polyline.StartHeadType != ImGearARTLineHeadType.None)
                {
                    // Collide with start head
                    if (this.IsHeadHit(point, polyline.Points[0], polyline.Points[1], polyline.StartHeadAngle, polyline.StartHeadLength, polyline.StartHeadType))
                        return ImGearARTMarkHitTest.Inside;
                }

                if (polyline.EndHeadType != ImGearARTLineHeadType.None)
                {
                    // Collide with end head
                    if (IsHeadHit(point, polyline.Points[polyline.Points.Length - 1], polyline.Points[polyline.Points.Length - 2], polyline.EndHeadAngle, polyline.EndHeadLength, polyline.EndHeadType))
                        return ImGearARTMarkHitTest.Inside;
                }

                return ImGearARTMarkHitTest.Outside;
            }
            return ImGearARTMarkHitTest.Outside;
        }

        /// <summary>
        /// The tip is always built as the line's start, with the neighbour setting the direction,
        /// which is why the end head passes the last point as tip and still uses LineEnd.start.
        /// </summary>
        private bool IsHeadHit(Point hit, ImGearPoint tip, ImGearPoint neighbour, int angle, int length, ImGearARTLineHeadType type)
        {
            Drawing.Geometry.ArrowGeometryBuilder builder = new Drawing.Geometry.ArrowGeometryBuilder(tip, neighbour);
            return builder.CreateHeadGeometry(Drawing.Geometry.ArrowGeometryBuilder.LineEnd.start, angle, length, type).IsHit(hit, polyline.Width);
        }
    }
#pragma warning restore CS1591
}
