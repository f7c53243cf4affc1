using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Drawing;
using Drawing.Geometry;
using Drawing.Rendering;
using ImageGear.ART;
using ImageGear.Core;

namespace HitTesting
{
	#region RectangleVisualBuilder
	class RectangleVisualBuilder : MarkOverlay<ImGearARTRectangle, object>
	{
		#region Constructors
		public RectangleVisualBuilder( ImGearARTRectangle rectangle, NamedCanvasFinder renderer, Drawing2.ArtPlacement transform ) : base( rectangle, renderer, transform )
		{
		}
		#endregion

		#region MarkOverlay overrides
		/// <summary>
		/// Bounds and border width go through Placement.ToDevice, so the shape is sized in device
		/// units. When there is no border, the width, colour and pen style all go in as null.
		/// </summary>
		protected override object	BuildElements( IList<UIElement> uiElements )
		{
			ImGearARTBorder	border = Mark.Border;

			uiElements.Add( CreateRectangle( Placement.ToDevice( Mark.Bounds ), Mark.Opacity, Mark.Color,
				( border == null ) ? (int?)null : Placement.ToDevice( border.Width ), border?.Color, border?.PenStyle ) );
			return( null );
		}
		#endregion

		#region static methods
		public static Rectangle		CreateSimpleRectangle( IImGearRectangle rect, int color, IImGearRGBQuad fillColor )
		{
			// Passing null for border colour, width and pen style leaves a transparent stroke at
			// the default thickness and with no dashes.
			return( CreateRectangle( rect, color, fillColor, null, null, null ) );
		}

		public static Rectangle		CreateRectangle( IImGearRectangle rect, int color, IImGearRGBQuad fillColor, int? lineWidth, IImGearRGBQuad borderColor, ImGearARTPenStyle? penStyle )
		{  
			Rectangle	rectangle;

			rectangle = new Rectangle();
			Canvas.SetLeft( rectangle, rect.Left );
			Canvas.SetTop( rectangle, rect.Top );
			rectangle.Width = rect.Width;
			rectangle.Height = rect.Height;

			// The int argument is combined with the quad by ShapeHelpers.ToMediaColor. Callers in
			// this file pass the mark's Opacity here, and the same value also tints the border.
			Color fill = ShapeHelpers.ToMediaColor( color, fillColor );
			rectangle.Fill = new SolidColorBrush( fill );

			// Stroke starts transparent, so with no border colour a brush is still assigned below
			// but draws nothing.
			Color stroke = Colors.Transparent;
			if( borderColor != null )
			{
				stroke = ShapeHelpers.ToMediaColor( color, borderColor );
			}

			if( lineWidth != null )
			{
				rectangle.StrokeThickness = lineWidth.Value;
			}

			if( penStyle != null )
			{
				// The dash pattern is written into the rectangle's own StrokeDashArray collection,
				// not into a new one.
				DoubleCollection array = rectangle.StrokeDashArray;
				ApplyDashPattern( array, penStyle.Value );
			}

			rectangle.Stroke = new SolidColorBrush( stroke );

			return( rectangle );
		}
		#endregion
	}
	#endregion

	#region LineHitTester
	partial class LineHitTester
	{
		/// <summary>
		/// This is the point to test, in the space that transform.ToImage maps from; HitTest
		/// converts it into image coordinates before comparing.
		/// </summary>
		private ImGearDoublePoint					offsetPoint;
		ImGearARTLine								line;
		CalloutView									renderer;
		private Drawing2.ArtPlacement				transform;

		public LineHitTester( ImGearDoublePoint in_offsetPoint, ImGearARTLine in_Line, CalloutView in_renderer, Drawing2.ArtPlacement in_transform )
		{
			this.offsetPoint = in_offsetPoint;
			line = in_Line;
			renderer = in_renderer;
			transform = in_transform;
		}

		#region methods
		/// <summary>
		/// The line's endpoints are already in image space, so only the tested point is mapped. The
		/// shaft is tested as a segment as wide as line.Width. Each end with a head type other than
		/// None is then tested against its head geometry, and the first hit returns Inside.
		/// </summary>
		public ImGearARTMarkHitTest		HitTest()
		{
			Point offsetPoint = ShapeHelpers.ToWindowsPoint( transform.ToImage( this.offsetPoint ) );
			Point start = ShapeHelpers.ToWindowsPoint( line.StartPoint );
			Point end = ShapeHelpers.ToWindowsPoint( line.EndPoint );
			var hitRectPoly = new ShapeHelpers.SegmentState( offsetPoint, new Point[] { start, end }, line.Width );

			if( hitRectPoly.IsHit() )
			{
				return( ImGearARTMarkHitTest.Inside );
			}

			if( line.StartHeadType != ImGearARTLineHeadType.None &&
				WithinArrowHeads( offsetPoint, line.StartPoint, line.EndPoint, line.StartHeadAngle, line.StartHeadLength, line.StartHeadType, ArrowGeometryBuilder.LineEnd.start ) )
			{
				return( ImGearARTMarkHitTest.Inside );
			}

			if( line.EndHeadType != ImGearARTLineHeadType.None &&
				WithinArrowHeads( offsetPoint, line.StartPoint, line.EndPoint, line.EndHeadAngle, line.EndHeadLength, line.EndHeadType, ArrowGeometryBuilder.LineEnd.end ) )
			{
				return( ImGearARTMarkHitTest.Inside );
			}

			return( ImGearARTMarkHitTest.Outside );
		}

		private bool	WithinArrowHeads( Point hit, ImGearPoint start, ImGearPoint end, int angle, int length, ImGearARTLineHeadType type, ArrowGeometryBuilder.LineEnd which )
		{
			// A new ArrowGeometryBuilder is made on each call, and the line width is used as the
			// hit tolerance around the head.
			return( new ArrowGeometryBuilder( start, end ).CreateHeadGeometry( which, angle, length, type ).IsHit( hit, line.Width ) );
		}
		#endregion
	}
	#endregion

	#region LineVisualBuilder
	class LineVisualBuilder : MarkOverlay<ImGearARTLine, object>
	{
		#region Constructors

		public LineVisualBuilder( ImGearARTLine line, NamedCanvasFinder renderer, Drawing2.ArtPlacement transform ) : base( line, renderer, transform )
		{
		}

		protected override object	BuildElements( IList<UIElement> uiElements )
		{
			ArrowGeometryBuilder	builder;
			Line					line;

			// Both heads are created before builder.StartPoint and builder.EndPoint are read for
			// the line. The heads are then drawn in the mark's colour at the line's final
			// StrokeThickness.
			builder = new ArrowGeometryBuilder( Mark.StartPoint, Mark.EndPoint );
			builder.CreateHeadGeometry( ArrowGeometryBuilder.LineEnd.start, Mark.StartHeadAngle, Mark.StartHeadLength, Mark.StartHeadType );
			builder.CreateHeadGeometry( ArrowGeometryBuilder.LineEnd.end, Mark.EndHeadAngle, Mark.EndHeadLength, Mark.EndHeadType );
			line = CreateLine( Placement.ToDevice( builder.StartPoint ), Placement.ToDevice( builder.EndPoint ), Placement.ToDevice( Mark.Width ), Mark.Opacity, Mark.Color, Mark.PenStyle );
			uiElements.Add( line );
			builder.AddHeadShapes( uiElements, Placement, ShapeHelpers.ToMediaColor( Mark.Opacity, Mark.Color ), line.StrokeThickness );
			return( null );
		}
		#endregion

		#region Static helpers
		public static Line		CreateLine( IImGearPoint start, IImGearPoint end, int lineWidth, int color, IImGearRGBQuad colorBorder )
		{
			Line	line;

			line = new Line();
			line.X1 = start.X;
			line.Y1 = start.Y;
			line.X2 = end.X;
			line.Y2 = end.Y;
			// A width of 1 is drawn at a thickness of 0.5; any other value is used as it is, zero
			// included.
			line.StrokeThickness = ( lineWidth == 1 ) ? 0.5f : lineWidth;
			// With a null colorBorder no Stroke is set, so the line stays invisible unless a
			// stroke is set later.
			if( colorBorder != null )
			{
				line.Stroke = new SolidColorBrush( ShapeHelpers.ToMediaColor( color, colorBorder ) );
			}

			return( line );
		}

		public static Line		CreateLine( IImGearPoint start, IImGearPoint end, int lineWidth, int color, IImGearRGBQuad colorBorder, ImGearARTPenStyle penStyle )
		{
			Line	line;

			line = CreateLine( start, end, lineWidth, color, colorBorder );
			ApplyDashPattern( line.StrokeDashArray, penStyle );

			return( line );
		}
		#endregion
	}
	#endregion

	#region RectangleHitTester
	class RectangleHitTester
	{
		private ImGearDoublePoint					offsetPoint;
		ImGearARTRectangle							rectangle;
		CalloutView									renderer;
		private Drawing2.ArtPlacement				transform;

		public RectangleHitTester( ImGearDoublePoint in_offsetPoint, ImGearARTRectangle in_rectangle, CalloutView in_renderer, Drawing2.ArtPlacement in_transform )
		{
			this.offsetPoint = in_offsetPoint;
			rectangle = in_rectangle;
			renderer = in_renderer;
			transform = in_transform;
		}

		#region methods
		public ImGearARTMarkHitTest		HitTest()
		{
			// The mapped point is truncated toward zero by the int casts, so 10.9 tests as 10.
			// Only Bounds is checked; border width adds no margin.
			IImGearDoublePoint transformed = transform.ToImage( this.offsetPoint );
			IImGearPoint point = new ImGearPoint( (int)transformed.X, (int)transformed.Y );
			ImGearRectangle bounds = rectangle.Bounds;

			if( bounds.Contains( point ) )
			{
				return( ImGearARTMarkHitTest.Inside );
			}

			return( ImGearARTMarkHitTest.Outside );
		}
		#endregion
	}
	#endregion

	#region CurvePointConverter
	class CurvePointConverter : MarkOverlay<ImGearARTCurve, object>
	{
		public CurvePointConverter( ImGearARTCurve curve, NamedCanvasFinder renderer, Drawing2.ArtPlacement transform )
			: base( curve, renderer, transform )
		{
		}

		protected override object	BuildElements( IList<UIElement> uiElements )
		{
			ImGearDoublePoint[]		placed;
			Point[]					points;
			PathFigure				figure;
			Path					path;
			double					factor;

			// Consecutive repeated points are removed first. With fewer than two distinct points
			// nothing is drawn.
			placed = ToDoublePoints( Mark.Points );
			if( placed.Length < 2 )
			{
				return( null );
			}

			// The scaled values are read back from placed, so the points are converted in place.
			Placement.ScalePoints( placed );
			points = new Point[placed.Length];
			for( int i = 0; i < placed.Length; i++ )
			{
				points[i] = ShapeHelpers.ToWindowsPoint( placed[i] );
			}

			figure = new PathFigure();
			figure.StartPoint = points[0];
			figure.IsFilled = false;
			// Each span from points[i] to points[i+1] becomes a cubic Bezier. Its tangents are the
			// differences between neighbouring points, clamped at both ends, times Tension/3. With
			// a factor of 1 and points A, B, C, the first span's control points are A+(B−A) and
			// B−(C−A).
			factor = Mark.Tension / 3;
			for( int i = 0; i < points.Length - 1; i++ )
			{
				Vector	startTangent = ( points[i + 1] - points[Math.Max( i - 1, 0 )] ) * factor;
				Vector	endTangent = ( points[Math.Min( i + 2, points.Length - 1 )] - points[i] ) * factor;

				figure.Segments.Add( new BezierSegment( points[i] + startTangent, points[i + 1] - endTangent, points[i + 1], true ) );
			}

			path = new Path();
			path.Data = new PathGeometry( new PathFigure[] { figure } );
			ApplyStroke( path, Mark.Color, Mark.Width, Mark.PenStyle );
			uiElements.Add( path );

			return( null );
		}

		/// <summary>
		/// Counts the points that equal the point before them. If there are none, it copies the
		/// array; otherwise it keeps each point that differs from the next one, then adds the last
		/// point. For (1,1),(1,1),(2,2) the count is 1 and the result is (1,1),(2,2). Repeats that
		/// are not next to each other are kept. An empty input gives an empty array.
		/// </summary>
		public static ImGearDoublePoint[] ToDoublePoints( ImGearPoint[] array )
		{
			ImGearDoublePoint[]		points;
			int						curPointNum;
			int count;

			count = 0;
			for( int i = 1; i < array.Length; i++ )
			{
				if( ( array[i].X == array[i - 1].X ) && ( array[i].Y == array[i - 1].Y ) )
				{
					count++;
				}
			}

			if( count <= 0 )
			{
				points = new ImGearDoublePoint[array.Length];
				for( int i = 0; i < array.Length; i++ )
				{
					points[i] = new ImGearDoublePoint( array[i].X, array[i].Y );
				}
			}
			else
			{
				points = new ImGearDoublePoint[array.Length - count];
				curPointNum = 1;
				int curPoint = 0;

				do
				{
					if( ( array[curPointNum].X != array[curPointNum - 1].X ) ||
						( array[curPointNum].Y != array[curPointNum - 1].Y ) )
					{
						points[curPoint++] = new ImGearDoublePoint( array[curPointNum - 1].X, array[curPointNum - 1].Y );
					}

					curPointNum++;
				}
				while( curPointNum < array.Length );

				points[curPoint++] = new ImGearDoublePoint( array[curPointNum - 1].X, array[curPointNum - 1].Y );
			}

			return( points );
		}
	}
	#endregion

	#region CurveHitTester
	class CurveHitTester
	{
		private ImGearDoublePoint					offsetPoint;
		ImGearARTCurve								curve;
		CalloutView									renderer;
		private Drawing2.ArtPlacement				transform;

		public CurveHitTester( ImGearDoublePoint in_offsetPoint, ImGearARTCurve in_curve, CalloutView in_renderer, Drawing2.ArtPlacement in_transform )
		{
			this.offsetPoint = in_offsetPoint;
			curve = in_curve;
			renderer = in_renderer;
			transform = in_transform;
		}

		#region methods
		/// <summary>
		/// The curve points are scaled, but offsetPoint is compared without mapping, so the test
		/// runs in the scaled space. The tolerance is half the scaled width, at least 2. For
		/// example, a scaled width of 2 gives 1, which is raised to 2.
		/// </summary>
		public ImGearARTMarkHitTest	HitTest()
		{
			ImGearPoint[] points = curve.Points;
			ImGearDoublePoint[] doubles = CurvePointConverter.ToDoublePoints( points );
			transform.ScalePoints( doubles );

			double width = transform.ScaleX( curve.Width );
			width /= 2;
			if( width < 2 )
			{
				width = 2;
			}
			
			for( int i = 0; i < doubles.Length - 1; )
			{
				// The four points are the span's two ends and their neighbours, clamped at the
				// ends in the same way as the builder's tangents. With fewer than two points the
				// loop never runs and the result is Outside.
				ImGearDoublePoint[] pts = new ImGearDoublePoint[4];
                pts[0] = ( i == 0 ) ? doubles[0] : doubles[i - 1];
                pts[1] = doubles[i];
                pts[2] = doubles[i + 1];
                pts[3] = ( i == doubles.Length - 2 ) ? doubles[i + 1] : doubles[i + 2];

				var spline = new ShapeHelpers.CubicSpline( pts, offsetPoint, curve.Tension, width );
				if( spline.IsHit() )
				{
					return ( ImGearARTMarkHitTest.Inside );
				}

				i++;
			}

			return ( ImGearARTMarkHitTest.Outside );
		}
		#endregion
	}
	#endregion

	#region RulerHitTester
	class RulerHitTester
	{
		ImGearDoublePoint							offsetPoint;
		ImGearARTRuler								ruler;
		CalloutView									renderer;
		Drawing2.ArtPlacement						transform;

		public RulerHitTester( ImGearDoublePoint in_offsetPoint, ImGearARTRuler in_Ruler, CalloutView in_renderer, Drawing2.ArtPlacement in_transform )
		{
			this.offsetPoint = in_offsetPoint;
			ruler = in_Ruler;
			renderer = in_renderer;
			transform = in_transform;
		}

		#region methods
		public ImGearARTMarkHitTest	HitTest()
		{
			// Tick segments come from RulerRenderer.ComputeTickPoints using the same transform,
			// and each one is tested with ruler.Width. If no tick is hit, the label's box decides
			// the result.
			Point offsetPoint = ShapeHelpers.VectorMath.ToWindowsPoint( transform.ToImage( this.offsetPoint ) );
			ImGearPoint[][] segments = RulerRenderer.ComputeTickPoints( ruler, transform );

			for( int i = 0; i < segments.Length; i++ )
			{
				var hitRectPoly = new ShapeHelpers.SegmentState( offsetPoint,
					new Point[] { ShapeHelpers.VectorMath.ToWindowsPoint( segments[i][0] ), ShapeHelpers.VectorMath.ToWindowsPoint( segments[i][1] ) },
					ruler.Width );

				if( hitRectPoly.IsHit() )
				{
					return ( ImGearARTMarkHitTest.Inside );
				}
			}

			ImGearARTText label = RulerRenderer.CreateLabel( ruler, transform );
			// The label rectangle is given as four corners in order: top-left, top-right,
			// bottom-right, bottom-left.
			var magRect = new ShapeHelpers.ShapeRegion( offsetPoint, new Point[]
			{
				new Point( label.X, label.Y ),
				new Point( label.X + label.Width, label.Y ),
				new Point( label.X + label.Width, label.Y + label.Height ),
				new Point( label.X, label.Y + label.Height )
			} );

			if( !magRect.Contains() )
			{
				return ( ImGearARTMarkHitTest.Outside );
			}

			return( ImGearARTMarkHitTest.Inside );
		}
		#endregion
	}
	#endregion
}
