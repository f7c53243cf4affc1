/*
 * Draws annotation marks onto WPF canvases and decides whether a pointer position falls on a mark
 * or on one of its resize handles. Each Draw overload passes the mark, the view cast to
 * NamedCanvasFinder and the placement to a renderer for that mark type, then calls Render. Each
 * HitTest overload first runs a shape tester for that type. When handles are shown and the result
 * is Inside, it narrows the result to Handle by testing small squares at the mark's points, its
 * two endpoints or eight points around its bounds. Custom marks are passed to a controller looked
 * up by UserType. DrawPlaceholder covers an empty page with clipped hatch lines and a label.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using HitTesting;
using Drawing.Geometry;
using CalloutHitTesting;

namespace Drawing.Rendering
{
  internal partial class AnnotationRenderer : AnnotationBase
  {
    /// <summary>
    /// Matches by suffix, so callers can pass a bare resource name without its namespace prefix.
    /// The first manifest name in enumeration order that ends with it wins, and null is returned
    /// when none match. The caller owns the returned stream.
    /// </summary>
    public static Stream FindResourceStream(string resourceName)
    {
      string[] assemblies = Assembly.GetExecutingAssembly().GetManifestResourceNames();
      foreach (string s in assemblies)
      {
        if (s.EndsWith(resourceName))
          return Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
      }
      return null;
    }

    /// <summary>
    /// Shared look of handle squares, read by AddHandle and CreateHandles so that every handle has
    /// the same fill, border and width.
    /// </summary>
    public struct HandleStyle
    {
      public static readonly System.Windows.Media.Color FillColor = Colors.White;
      public static readonly System.Windows.Media.Color BorderColor = Colors.Blue;
      public static readonly int BorderWidth = 1;
      public static readonly int Opacity = byte.MaxValue;
    }

    /// <summary>
    /// An alpha of 127 out of 255, roughly half opaque, used to build semiTransparentWhite.
    /// </summary>
    private const int SemiTransparentAlpha = 127;
    /// <summary>
    /// Created lazily by the text HitTest and reused on every call afterwards. It is also the lock
    /// object that keeps concurrent text hit tests from measuring with it at the same time.
    /// </summary>
    private TextBlock measureTextBlock = null;
    /// <summary>
    /// Side length of a handle square. With 8, the half-width used to centre a handle on its point
    /// is 4.
    /// </summary>
    private double handleSize = 8.0;
    private System.Windows.Media.Color semiTransparentWhite = Color.FromArgb(SemiTransparentAlpha, Colors.White.R, Colors.White.G, Colors.White.B);

    /// <summary>
    /// Builds a handleSize square centred on the point, rounding each edge to whole units. For
    /// example, centre (100, 50) gives left 96, top 46, width 8, height 8. The text HitTest passes
    /// a device point here.
    /// </summary>
    public IImGearRectangle CreateHandleBounds(IImGearPoint center)
    {
      return new ImGearRectangle((int) System.Math.Round(center.X - this.handleSize / 2.0), (int) System.Math.Round(center.Y - this.handleSize / 2.0), (int) System.Math.Round(this.handleSize), (int) System.Math.Round(this.handleSize));
    }

    /// <summary>
    /// Appends one styled square whose centre sits on the point. The list is passed by ref, but the
    /// method only calls Add on it.
    /// </summary>
    private void AddHandle(ref List<UIElement> elements, ImGearPoint point)
    {
      Rectangle rectangle = new Rectangle();
      rectangle.Opacity = HandleStyle.Opacity;
      rectangle.Fill = new SolidColorBrush(HandleStyle.FillColor);
      rectangle.Stroke = new SolidColorBrush(HandleStyle.BorderColor);
      rectangle.StrokeThickness = HandleStyle.BorderWidth;
      rectangle.Width = this.handleSize;
      rectangle.Height = this.handleSize;
      Canvas.SetLeft(rectangle, point.X - this.handleSize / 2.0);
      Canvas.SetTop(rectangle, point.Y - this.handleSize / 2.0);
      elements.Add(rectangle);
    }

    /// <summary>
    /// Creates one styled square per point, each centred on its point with its own brushes. An
    /// empty array yields an empty list.
    /// </summary>
    private IList<UIElement> CreateHandles(ImGearPoint[] points)
    {
      List<UIElement> uiElementList = new List<UIElement>();
      foreach (ImGearPoint imGearPoint in points)
      {
        Rectangle rectangle = new Rectangle();
        rectangle.Opacity = HandleStyle.Opacity;
        rectangle.Fill = new SolidColorBrush(HandleStyle.FillColor);
        rectangle.Stroke = new SolidColorBrush(HandleStyle.BorderColor);
        rectangle.StrokeThickness = HandleStyle.BorderWidth;
        rectangle.Width = this.handleSize;
        rectangle.Height = this.handleSize;
        Canvas.SetLeft(rectangle, imGearPoint.X - this.handleSize / 2.0);
        Canvas.SetTop(rectangle, imGearPoint.Y - this.handleSize / 2.0);
        uiElementList.Add(rectangle);
      }
      return uiElementList;
    }

    /// <summary>
    /// Every Draw overload follows the same pattern: build the renderer for the mark type and call
    /// Render on it. The explicit cast throws InvalidCastException if the view is not a
    /// NamedCanvasFinder.
    /// </summary>
    public void Draw(ImGearARTText mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new ArtTextView(mark, (NamedCanvasFinder) view, placement).Render();
    }

    /// <summary>
    /// Only direct children whose runtime type is exactly Canvas are considered, so subclasses of
    /// Canvas are skipped. With a null name it returns the first such canvas whose first child is
    /// an Image. Otherwise it returns the first one whose Name matches ordinally. It returns null
    /// when nothing matches.
    /// </summary>
    private Canvas FindCanvas(Canvas parent, string name)
    {
      Canvas candidate = null;
      Canvas found = null;
      foreach (UIElement child in parent.Children)
      {
        if (child.GetType() == typeof (Canvas))
        {
          candidate = child as Canvas;
          if (name == null)
          {
            if (candidate.Children.Count > 0 && candidate.Children[0] is Image)
            {
              found = candidate;
              break;
            }
          }
          else if (string.CompareOrdinal(candidate.Name, name) == 0)
          {
            found = candidate;
            break;
          }
        }
      }
      return found;
    }

    public void Draw(ImGearARTPolygon mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new PolygonRenderer(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTPolyline mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new PolylineRenderer(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTLine mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new LineVisualBuilder(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTEllipse mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new EllipseArtBinding(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTRuler mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new RulerRenderer(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTPolyRuler mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new PolyRulerRenderer(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTProtractor mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new ProtractorRenderer(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTPoint mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new PointRenderer(mark, (NamedCanvasFinder) view, placement).Render();
    }

    public void Draw(ImGearARTCurve mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new CurvePointConverter(mark, (NamedCanvasFinder) view, placement).Render();
    }

    /// <summary>
    /// If no controller is registered for the mark's UserType, nothing is drawn and no error is
    /// raised.
    /// </summary>
    public void Draw(ImGearARTCustomMark mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      ImGearARTCustomPresentationController customController = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
      if (customController == null)
        return;
      customController.Render(mark, view, placement);
    }

    /// <summary>
    /// With checkHandles false the shape tester's result is returned unchanged. With it true, an
    /// Inside hit on a line becomes Handle only when it lands on the square at the start or end
    /// point. Otherwise it stays Inside.
    /// </summary>
    public ImGearARTMarkHitTest HitTest(ImGearARTLine mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new LineHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestEndpointHandles(mark.StartPoint, mark.EndPoint, point, placement);
      return gearArtMarkHitTest;
    }

    /// <summary>
    /// Tests the callout handle first, then the text body, then the bounds handles. Unlike the
    /// other overloads, a false checkHandles still tests the bounds handles, but in image units
    /// with handleSize left unscaled. A true checkHandles tests them in device units through
    /// HitTestBoundsHandles.
    /// </summary>
    public ImGearARTMarkHitTest HitTest(ImGearARTText mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      if (this.measureTextBlock == null)
        this.measureTextBlock = new TextBlock();
      if (view.ShowsHandles() && mark.Callout != null)
      {
        // Device coordinates are truncated toward zero, so 12.7 becomes 12.
        ImGearPoint imGearPoint = new ImGearPoint((int) point.X, (int) point.Y);
        // The callout position is stored relative to the top-left corner of the bounds. Bounds at
        // (10, 20) with callout (5, 5) give image point (15, 25), which is then mapped to device
        // space for comparison.
        IImGearPoint calloutPoint = new ImGearPoint(mark.Callout.X + mark.Bounds.Left, mark.Callout.Y + mark.Bounds.Top);
        IImGearPoint devicePoint = placement.ToDevice(calloutPoint);
        if (this.CreateHandleBounds(devicePoint).Contains(imGearPoint))
          return ImGearARTMarkHitTest.Handle;
      }
      // This Inside is a placeholder that the tester's result always overwrites inside the lock.
      ImGearARTMarkHitTest gearArtMarkHitTest = ImGearARTMarkHitTest.Inside;
      lock (this.measureTextBlock)
        gearArtMarkHitTest = new CalloutMarkHitTester(point, mark, this.measureTextBlock, view, placement).HitTest();
      if (!checkHandles)
      {
        if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        {
          IImGearDoublePoint imagePoint = placement.ToImage(point);
          ImGearPoint roundedPoint = new ImGearPoint((int) imagePoint.X, (int) imagePoint.Y);
          gearArtMarkHitTest = HitTestImageBoundsHandles(mark.Bounds, roundedPoint, (int) System.Math.Round(this.handleSize));
        }
      }
      else if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestBoundsHandles(mark.Bounds, point, placement);
      return gearArtMarkHitTest;
    }

    /// <summary>
    /// Returns the shape result unchanged unless handles are shown and the hit is Inside. After
    /// that, checkHandles picks the handle test: the image-space test with handleSize unscaled when
    /// false, or the zoom-scaled bounds test when true.
    /// </summary>
    public ImGearARTMarkHitTest HitTest(ImGearARTEllipse mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new EllipseHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!view.ShowsHandles() || gearArtMarkHitTest != ImGearARTMarkHitTest.Inside)
        return gearArtMarkHitTest;
      if (!checkHandles)
      {
        IImGearDoublePoint imagePoint = placement.ToImage(point);
        ImGearPoint roundedPoint = new ImGearPoint((int) imagePoint.X, (int) imagePoint.Y);
        return HitTestImageBoundsHandles(mark.Bounds, roundedPoint, (int) System.Math.Round(this.handleSize));
      }
      return this.HitTestBoundsHandles(mark.Bounds, point, placement);
    }

    /// <summary>
    /// Polygon, polyline, poly-ruler and curve marks test a handle at each of their points.
    /// Rectangle and point marks test the eight bounds handles, and rulers and protractors test
    /// their two endpoints.
    /// </summary>
    public ImGearARTMarkHitTest HitTest(ImGearARTPolygon mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new PolygonHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestHandles(mark.Points, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTPolyline mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new PolylineHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestHandles(mark.Points, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTRectangle mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new RectangleHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestBoundsHandles(mark.Bounds, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTRuler mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new RulerHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestEndpointHandles(mark.StartPoint, mark.EndPoint, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTPolyRuler mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new PolyRulerHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestHandles(mark.Points, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTProtractor mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new ProtractorHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestEndpointHandles(mark.StartPoint, mark.EndPoint, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTPoint mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new PointMarkHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestBoundsHandles(mark.Bounds, point, placement);
      return gearArtMarkHitTest;
    }

    public ImGearARTMarkHitTest HitTest(ImGearARTCurve mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTMarkHitTest gearArtMarkHitTest = new CurveHitTester(point, mark, (NamedCanvasFinder) view, placement).HitTest();
      if (!checkHandles)
        return gearArtMarkHitTest;
      if (view.ShowsHandles() && gearArtMarkHitTest == ImGearARTMarkHitTest.Inside)
        return this.HitTestHandles(mark.Points, point, placement);
      return gearArtMarkHitTest;
    }

    /// <summary>
    /// Skips any shape test. The result comes only from the eight bounds handles, so it is always
    /// Handle or Inside.
    /// </summary>
    public ImGearARTMarkHitTest HitTest(ImGearARTMark mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      return this.HitTestBoundsHandles(mark.Bounds, point, placement);
    }

    /// <summary>
    /// Converts the device pointer position to truncated image coordinates, and the device
    /// half-size to image units, so handles keep a steady on-screen size at any zoom. If placement
    /// maps 4 device units to 8 image units, each square is 16 image units wide. The first square
    /// that contains the point gives Handle. If none does, including when the array is empty, the
    /// result is Inside.
    /// </summary>
    private ImGearARTMarkHitTest HitTestHandles(ImGearPoint[] handlePoints, ImGearDoublePoint point, Drawing2.ArtPlacement placement)
    {
      foreach (ImGearPoint imGearPoint in handlePoints)
      {
        IImGearDoublePoint imGearDoublePoint = placement.ToImage(point);
        ImGearPoint imagePoint = new ImGearPoint((int) imGearDoublePoint.X, (int) imGearDoublePoint.Y);
        int halfSize = (int) System.Math.Round(placement.ToImage(this.handleSize / 2.0));
        // Doubling the rounded half keeps the square even-sized and centred exactly on the handle
        // point.
        int size = halfSize * 2;
        ImGearRectangle imGearRectangle = new ImGearRectangle(imGearPoint.X - halfSize, imGearPoint.Y - halfSize, size, size);
        if (imGearRectangle.Contains(imagePoint))
          return ImGearARTMarkHitTest.Handle;
      }
      return ImGearARTMarkHitTest.Inside;
    }

    private ImGearARTMarkHitTest HitTestEndpointHandles(ImGearPoint startPoint, ImGearPoint endPoint, ImGearDoublePoint point, Drawing2.ArtPlacement placement)
    {
      // Rulers, lines and protractors have only two handles, one at each end.
      return this.HitTestHandles(new ImGearPoint[2]
      {
        startPoint,
        endPoint
      }, point, placement);
    }

    /// <summary>
    /// Eight handles, clockwise from the top-left: corners and edge midpoints. Width / 2 is integer
    /// division before the cast, so Left 10 and Width 5 give centreX 12, and Round has nothing left
    /// to round.
    /// </summary>
    private ImGearARTMarkHitTest HitTestBoundsHandles(ImGearRectangle bounds, ImGearDoublePoint point, Drawing2.ArtPlacement placement)
    {
      int centerX = (int) System.Math.Round((double) bounds.Left + (double) (bounds.Width / 2));
      int centerY = (int) System.Math.Round((double) bounds.Top + (double) (bounds.Height / 2));
      return this.HitTestHandles(new ImGearPoint[8]
      {
        new ImGearPoint(bounds.Left, bounds.Top),
        new ImGearPoint(centerX, bounds.Top),
        new ImGearPoint(bounds.Right, bounds.Top),
        new ImGearPoint(bounds.Right, centerY),
        new ImGearPoint(bounds.Right, bounds.Bottom),
        new ImGearPoint(centerX, bounds.Bottom),
        new ImGearPoint(bounds.Left, bounds.Bottom),
        new ImGearPoint(bounds.Left, centerY)
      }, point, placement);
    }

    /// <summary>
    /// checkHandles is ignored here. With no registered controller the result is Inside, so the
    /// mark counts as hit wherever this is reached.
    /// </summary>
    public ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark, ImGearDoublePoint point, CalloutView view, Drawing2.ArtPlacement placement, bool checkHandles)
    {
      ImGearARTCustomPresentationController customController = ImGearARTCustomPresentationController.GetCustomController(mark.UserType);
      if (customController != null)
        return customController.ProbeHitTest(mark, view, placement, point);
      return ImGearARTMarkHitTest.Inside;
    }

    /// <summary>
    /// Removing a child and adding it back moves it to the end of Children, so WPF draws it after
    /// its siblings that share the same ZIndex. A null name matches the first plain Canvas. The
    /// break is required because Children is changed while it is being enumerated.
    /// </summary>
    private static void BringCanvasToFront(Canvas parent, string name)
    {
      Canvas canvas = null;
      foreach (UIElement child in parent.Children)
      {
        if (child.GetType() == typeof (Canvas))
        {
          canvas = (Canvas) child;
          if (name == null || string.CompareOrdinal(canvas.Name, name) == 0)
          {
            parent.Children.Remove(child);
            parent.Children.Add(child);
            break;
          }
        }
      }
    }

    public void Draw(ImGearARTRectangle mark, CalloutView view, Drawing2.ArtPlacement placement)
    {
      new RectangleVisualBuilder(mark, (NamedCanvasFinder) view, placement).Render();
    }

    /// <summary>
    /// Draws the hatched "No Image" placeholder over a page that has no raster image to show.
    /// </summary>
    public void DrawPlaceholder(CalloutView view, Drawing2.ArtPlacement placement, ImGearRectangle pageBounds)
    {
      // Starts at TOP_LEFT and steps forward through the enum until composing the placement's
      // orientation with the candidate gives TOP_LEFT again. The mode found cancels the page
      // rotation, so the placeholder label reads upright.
      ImGearOrientationModes upright = ImGearOrientationModes.TOP_LEFT;
      while (ImGearOrientation.Compose(placement.GetOrientation(), upright).Value != ImGearOrientationModes.TOP_LEFT)
        upright++;
      new GridOverlay(((NamedCanvasFinder) view).Canvas, placement, view, pageBounds, upright).Render();
    }

    /// <summary>
    /// Handle if the image point lies on one of the eight handles of the bounds, else Inside.
    /// </summary>
    private static ImGearARTMarkHitTest HitTestImageBoundsHandles(ImGearRectangle bounds, ImGearPoint imagePoint, int handleSize)
    {
      // Builds a three-by-three grid of edge and midpoint coordinates and skips the centre cell,
      // leaving eight handles. Everything stays in image units, and handleSize / 2 uses integer
      // division. For bounds (0, 0, 100, 50) the handle x values are 0, 50 and 100 and the y
      // values are 0, 25 and 50. Point (98, 27) lies in square (96, 21, 8, 8), so it returns
      // Handle.
      int[] xs = new int[3] { bounds.Left, bounds.Left + bounds.Width / 2, bounds.Right };
      int[] ys = new int[3] { bounds.Top, bounds.Top + bounds.Height / 2, bounds.Bottom };
      for (int x = 0; x < 3; x++)
      {
        for (int y = 0; y < 3; y++)
        {
          if ((x != 1 || y != 1) && new ImGearRectangle(xs[x] - handleSize / 2, ys[y] - handleSize / 2, handleSize, handleSize).Contains(imagePoint))
            return ImGearARTMarkHitTest.Handle;
        }
      }
      return ImGearARTMarkHitTest.Inside;
    }

    /// <summary>
    /// Keeps the page bounds in image units for the label and in device units for the hatch lines.
    /// It draws straight onto the canvas of the view it was given.
    /// </summary>
    private class GridOverlay
    {
      private Canvas canvas;
      private Drawing2.ArtPlacement placement;
      private CalloutView view;
      private IImGearRectangle labelBounds;
      private IImGearRectangle bounds;
      private ImGearOrientationModes orientation;
      private double spacing;
      private System.Windows.Media.Color lineColor;

      public GridOverlay(Canvas canvas, Drawing2.ArtPlacement placement, CalloutView view, ImGearRectangle labelBounds, ImGearOrientationModes orientation)
      {
        this.canvas = canvas;
        this.placement = placement;
        this.view = view;
        this.labelBounds = labelBounds;
        // Converted once here, so DrawHatchLines works entirely in device pixels.
        this.bounds = placement.ToDevice(labelBounds);
        this.orientation = orientation;
        // Vertical distance in device pixels between neighbouring hatch lines within each
        // direction.
        this.spacing = 10.0;
        this.lineColor = Colors.LightGray;
      }

      /// <summary>
      /// The label is rendered after the lines, so it is added later to the canvas and appears
      /// above them.
      /// </summary>
      public void Render()
      {
        this.DrawHatchLines();
        this.DrawLabel();
      }

      /// <summary>
      /// Draws two sets of 45-degree lines across the device rectangle. Falling lines run from
      /// (left, y) to (right, y + width) and start at top - width, so the first one meets the top
      /// edge only at the right corner. Rising lines run to y - width and continue up to bottom +
      /// width, so the bottom-right corner is covered. For top 0, width 100 and height 50 with
      /// spacing 10, each set has 15 lines.
      /// </summary>
      private void DrawHatchLines()
      {
        List<KeyValuePair<System.Windows.Point, System.Windows.Point>> pairList = new List<KeyValuePair<System.Windows.Point, System.Windows.Point>>();
        double left = this.bounds.Left;
        double top = this.bounds.Top;
        double right = this.bounds.Right;
        double bottom = this.bounds.Bottom;
        double width = this.bounds.Width;
        double height = this.bounds.Height;
        double fallingY = top - width;
        double fallingEnd = bottom;
        while (fallingY < fallingEnd)
        {
          KeyValuePair<System.Windows.Point, System.Windows.Point> keyValuePair = new KeyValuePair<System.Windows.Point, System.Windows.Point>(new System.Windows.Point(left, fallingY), new System.Windows.Point(right, fallingY + width));
          pairList.Add(keyValuePair);
          fallingY += this.spacing;
        }
        double risingY = top;
        double risingEnd = bottom + width;
        while (risingY < risingEnd)
        {
          KeyValuePair<System.Windows.Point, System.Windows.Point> keyValuePair = new KeyValuePair<System.Windows.Point, System.Windows.Point>(new System.Windows.Point(left, risingY), new System.Windows.Point(right, risingY - width));
          pairList.Add(keyValuePair);
          risingY += this.spacing;
        }
        // Each line gets its own brush and its own clip.
        foreach (KeyValuePair<System.Windows.Point, System.Windows.Point> ends in pairList)
        {
          Line line = new Line();
          line.Stroke = new SolidColorBrush(this.lineColor);
          line.StrokeThickness = 1.0;
          line.X1 = ends.Key.X;
          line.Y1 = ends.Key.Y;
          line.X2 = ends.Value.X;
          line.Y2 = ends.Value.Y;
          // Diagonals extend past the page, so each line is clipped to the device rectangle to
          // keep the hatching inside it.
          line.Clip = new RectangleGeometry()
          {
            Rect = new Rect(left, top, width, height)
          };
          this.canvas.Children.Add(line);
        }
      }

      private void DrawLabel()
      {
        // Builds a temporary text mark over the page bounds, using strings from the string tables
        // for the text and font. It is 16 points, centred horizontally and aligned to the bottom.
        // Its Orientation comes from DrawPlaceholder, so the label cancels the page rotation. The
        // mark is rendered through the same ArtTextView used for real text marks.
        new ArtTextView(new ImGearARTText(this.labelBounds, TertiaryStringTable.GetTertiaryString(1292982930), new ImGearRGBQuad(200)){FontDisablePPM = true, FontName = SecondaryStringTable.GetSecondaryString(1292982931), FontSize = 16f, AlignmentH = ImGearAlignmentHModes.Center, AlignmentV = ImGearAlignmentVModes.Bottom, Orientation = this.orientation}, (NamedCanvasFinder) this.view, this.placement).Render();
      }
    }
  }
}
