/*
 * Geometry helpers for drawing and hit-testing annotation shapes. They convert ImageGear colors
 * and points to WPF types, place a three-point handle on the side of a rectangle that faces a tip
 * point, route a path around a rectangle's corners, compute arrowhead points and map pen styles to
 * dash arrays. Polyline hit-testing runs through nested classes: HandleState splits a polyline
 * into segments, each SegmentState wraps its segment in a widened rectangle held as a ShapeRegion,
 * and ShapeRegion decides whether the stored point lies in that polygon. CubicSpline tests a point
 * against one cubic piece by finding, for x and y separately, the parameter ranges that come
 * within tolerance and checking whether any two overlap. VectorMath supplies arithmetic and
 * conversions for two-element double arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CalloutHitTesting;
using ImageGear.ART;
using ImageGear.Core;

namespace Drawing.Geometry
{
    /// <summary>
    /// Every shown member is static or a nested type, so the class keeps no state of its own.
    /// </summary>
    internal class ShapeHelpers
    {
        /// <summary>
        /// The opacity becomes the alpha byte, so 0 is fully transparent and 255 fully opaque; a
        /// null quad yields transparent regardless of opacity.
        /// </summary>
        public static Color ToMediaColor(int opacity, IImGearRGBQuad quad)
        {
            if (quad == null)
            {
                return Colors.Transparent;
            }
            return Color.FromArgb((byte)opacity, quad.Red, quad.Green, quad.Blue);
        }

        /// <summary>
        /// Picks the rectangle side that faces the tip by testing the tip against both diagonals.
        /// It returns the base point on that side followed by two points spread along the side by
        /// an eighth of its length each way. Example: rect Left 0, Top 0, Width 80, Height 40 and
        /// tip (200,10) gives (80,10), (80,5), (80,15).
        /// </summary>
        public static Point[] GetHandlePoints(Point tip, IImGearRectangle rect)
        {
            int num = 0;
            int num2 = 0;
            Point point = new Point(tip.X - rect.Left, tip.Y - rect.Top);
            // Relative to the top-left corner, a positive value means the tip is on the
            // upper-right side of the diagonal from top-left to bottom-right; in the example 200 -
            // 10*80/40 = 180.
            if (point.X - point.Y * rect.Width / rect.Height > 0.0)
            {
                point = new Point(tip.X - rect.Right, tip.Y - rect.Top);
                // Relative to the top-right corner, a positive value means the tip is on the
                // lower-right side of the other diagonal; in the example 120 + 10*2 = 140, so the
                // right side is chosen.
                if (point.X + point.Y * rect.Width / rect.Height > 0.0)
                {
                    // Right side: the base sits at a quarter or three-quarters of the height, on
                    // whichever half is nearer the tip, and the spread runs vertically.
                    num2 = rect.Height / 8;
                    if (tip.Y < rect.Top + rect.Height / 2)
                    {
                        point = new Point(rect.Right, rect.Top + rect.Height / 4);
                    }
                    else
                    {
                        point = new Point(rect.Right, rect.Top + rect.Height * 3 / 4);
                    }
                }
                else
                {
                    // Upper-right of one diagonal but upper-left of the other means the top side,
                    // so the spread runs horizontally.
                    num = rect.Width / 8;
                    if (tip.X < rect.Left + rect.Width / 2)
                    {
                        point = new Point(rect.Left + rect.Width / 4, rect.Top);
                    }
                    else
                    {
                        point = new Point(rect.Left + rect.Width * 3 / 4, rect.Top);
                    }
                }
            }
            else
            {
                // This is the same anti-diagonal test as above, used here to separate the bottom
                // side from the left side.
                point = new Point(tip.X - rect.Right, tip.Y - rect.Top);
                if (point.X + point.Y * rect.Width / rect.Height > 0.0)
                {
                    num = rect.Width / 8;
                    if (tip.X < rect.Left + rect.Width / 2)
                    {
                        point = new Point(rect.Left + rect.Width / 4, rect.Bottom);
                    }
                    else
                    {
                        point = new Point(rect.Left + rect.Width * 3 / 4, rect.Bottom);
                    }
                }
                else
                {
                    num2 = rect.Height / 8;
                    if (tip.Y < rect.Top + rect.Height / 2)
                    {
                        point = new Point(rect.Left, rect.Top + rect.Height / 4);
                    }
                    else
                    {
                        point = new Point(rect.Left, rect.Top + rect.Height * 3 / 4);
                    }
                }
            }
            // Only one of num and num2 is nonzero, so both spread points stay on the chosen side.
            return new Point[]
            {
                point,
                new Point(point.X - num, point.Y - num2),
                new Point(point.X + num, point.Y + num2)
            };
        }

        /// <summary>
        /// Builds six points: PrevPos, the four rectangle corners starting at a corner of the side
        /// PrevPos lies on, and then CurPos. PrevPos must match one side's coordinate exactly,
        /// because the comparisons use ==.
        /// </summary>
        public static Point[] BuildEdgePath(Point PrevPos, Point CurPos, IImGearRectangle rect)
        {
            Point[] array = new Point[6];
            array[0] = PrevPos;
            array[5] = CurPos;
            // The Left and Right tests run first, so a PrevPos on a corner takes one of those
            // branches rather than Top or Bottom.
            if (PrevPos.X == rect.Left)
            {
                array[1] = new Point(rect.Left, rect.Top);
                array[2] = new Point(rect.Right, rect.Top);
                array[3] = new Point(rect.Right, rect.Bottom);
                array[4] = new Point(rect.Left, rect.Bottom);
            }
            else if (PrevPos.X == rect.Right)
            {
                array[1] = new Point(rect.Right, rect.Top);
                array[2] = new Point(rect.Left, rect.Top);
                array[3] = new Point(rect.Left, rect.Bottom);
                array[4] = new Point(rect.Right, rect.Bottom);
            }
            else if (PrevPos.Y == rect.Top)
            {
                array[1] = new Point(rect.Left, rect.Top);
                array[2] = new Point(rect.Left, rect.Bottom);
                array[3] = new Point(rect.Right, rect.Bottom);
                array[4] = new Point(rect.Right, rect.Top);
            }
            else if (PrevPos.Y == rect.Bottom)
            {
                array[1] = new Point(rect.Left, rect.Bottom);
                array[2] = new Point(rect.Left, rect.Top);
                array[3] = new Point(rect.Right, rect.Top);
                array[4] = new Point(rect.Right, rect.Bottom);
            }
            else
            {
                // This is reached only when PrevPos matches none of the four side coordinates; the
                // method then raises an ImageGear error instead of returning a partial path.
                ImGearException.ThrowError((ImGearErrorCodes)35, TertiaryStringTable.GetTertiaryString(1292982933));
            }
            return array;
        }

        /// <summary>
        /// These overloads copy X and Y into a WPF Point without any scaling.
        /// </summary>
        public static Point ToWindowsPoint(ImGearPoint point)
        {
            return new Point(point.X, point.Y);
        }

        public static Point ToWindowsPoint(IImGearDoublePoint point)
        {
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// The output has the same length as the input and keeps the element order, so an empty
        /// array gives an empty array.
        /// </summary>
        public static Point[] ToWindowsPoints(ImGearPoint[] points)
        {
            Point[] array = new Point[points.Length];
            int i = 0;
            while (i < points.Length)
            {
                array[i] = ShapeHelpers.ToWindowsPoint(points[i]);
                i++;
            }
            return array;
        }

        /// <summary>
        /// Rotates the direction from points[0] to points[1] by angle (radians) and places two
        /// points at distance length on either side of points[index]. Example: direction (1,0),
        /// angle π/2, length 10 gives (x, y+10) and (x, y-10).
        /// </summary>
        public static ImGearPoint[] ComputeArrowheadPoints(ImGearPoint[] points, double angle, int index, int length)
        {
            ImGearPoint[] array = new ImGearPoint[2];
            double num = points[1].X - points[0].X;
            double num2 = points[1].Y - points[0].Y;
            int x = points[index].X;
            int y = points[index].Y;
            // If points[0] and points[1] coincide there is no direction, so both results collapse
            // onto the base point.
            if (num == 0.0 && num2 == 0.0)
            {
                array[0].X = (array[1].X = x);
                array[0].Y = (array[1].Y = y);
            }
            else
            {
                double num3 = Math.Atan2(num2, num);
                double num4 = num3 + angle;
                double num5 = Math.Cos(num4);
                double num6 = Math.Sin(num4);
                // Adding 0.5 before the int cast rounds products that are zero or positive to the
                // nearest integer; the second point mirrors the first through the base point.
                array[0].X = x + (int)(length * num5 + 0.5);
                array[0].Y = y + (int)(length * num6 + 0.5);
                array[1].X = x - (int)(length * num5 + 0.5);
                array[1].Y = y - (int)(length * num6 + 0.5);
            }
            return array;
        }

        /// <summary>
        /// Maps the numeric pen style to a repeating pattern of alternating dash and gap lengths,
        /// for example 3 on and 1 off for style 1.
        /// </summary>
        public static double[] GetDashPattern(ImGearARTPenStyle penstyle)
        {
            switch ((int)penstyle)
            {
                case 1:
                    return new double[]
                    {
                        3.0,
                        1.0
                    };
                case 2:
                    return new double[]
                    {
                        1.0,
                        1.0
                    };
                case 3:
                    return new double[]
                    {
                        3.0,
                        1.0,
                        1.0,
                        1.0
                    };
                case 4:
                    return new double[]
                    {
                        3.0,
                        1.0,
                        1.0,
                        1.0,
                        1.0,
                        1.0
                    };
                case 5:
                    return new double[]
                    {
                        2.0,
                        2.0
                    };
                case 6:
                    return new double[]
                    {
                        3.0,
                        3.0
                    };
                case 7:
                    return new double[]
                    {
                        4.0,
                        4.0
                    };
                case 8:
                    return new double[]
                    {
                        4.0,
                        3.0,
                        2.0,
                        3.0
                    };
                case 9:
                    return new double[]
                    {
                        4.0,
                        3.0,
                        16.0,
                        3.0
                    };
                case 10:
                    return new double[]
                    {
                        8.0,
                        4.0,
                        4.0,
                        4.0
                    };
                // Every style outside 1 to 10, including 0, returns null rather than an empty
                // array.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Holds a test point, a polyline and a line width, and answers whether the point hits any
        /// segment of the polyline.
        /// </summary>
        public class HandleState
        {
            public Point Anchor
            {
                get
                {
                    return this.m_Anchor;
                }
                set
                {
                    this.m_Anchor = value;
                }
            }

            public Point[] Polyline
            {
                get
                {
                    return this.m_Polyline;
                }
                set
                {
                    this.m_Polyline = value;
                }
            }

            public int Width
            {
                get
                {
                    return this.m_Width;
                }
                set
                {
                    this.m_Width = value;
                }
            }

            public HandleState(Point anchor, Point[] polyline, int width)
            {
                this.m_Anchor = anchor;
                this.m_Polyline = polyline;
                this.m_Width = width;
            }

            /// <summary>
            /// Whether the anchor lies on the polyline, within its width.
            /// </summary>
            public bool IsHit()
            {
                int count = (this.m_Polyline == null) ? 0 : this.m_Polyline.Length;
                // Loop bound: a null or empty polyline gives 0 passes and a miss; 1 point gives 1
                // pass; n points with n ≥ 2 give n-1 passes, one per consecutive pair.
                for (int i = 0; i < Math.Min(count, Math.Max(1, count - 1)); i++)
                {
                    // With a single point, the clamped end index makes the segment zero-length,
                    // and SegmentState turns it into a square around that point.
                    SegmentState segment = new SegmentState(this.m_Anchor, new Point[] { this.m_Polyline[i], this.m_Polyline[Math.Min(i + 1, count - 1)] }, this.m_Width);
                    // Index is only recorded on the segment; the hit test does not read it.
                    segment.Index = i;
                    if (segment.IsHit())
                    {
                        return true;
                    }
                }
                return false;
            }

            private Point m_Anchor;

            private Point[] m_Polyline;

            private int m_Width;
        }

        public class VectorMath
        {
            /// <summary>
            /// Returns a unit vector perpendicular to a. A zero vector returns (0,0), and a vector
            /// lying on an axis returns the other axis. Otherwise x is fixed at 1 and y is solved
            /// from the dot product being zero, then both are normalized. Example: (1,1) gives
            /// (0.707, -0.707).
            /// </summary>
            public static double[] UnitNormal(double[] a)
            {
                if (VectorMath.AreEqual(a[0], 0.0) && VectorMath.AreEqual(a[1], 0.0))
                {
                    return new double[2];
                }
                if (VectorMath.AreEqual(a[0], 0.0))
                {
                    double[] array = new double[2];
                    array[0] = 1.0;
                    return array;
                }
                if (VectorMath.AreEqual(a[1], 0.0))
                {
                    double[] array2 = new double[2];
                    array2[1] = 1.0;
                    return array2;
                }
                double num = 1.0;
                double num2 = -(a[0] / a[1]);
                double num3 = Math.Sqrt(num * num + num2 * num2);
                return new double[]
                {
                    num / num3,
                    num2 / num3
                };
            }

            /// <summary>
            /// The absolute tolerance of 1e-6 does not scale with the size of the values compared.
            /// </summary>
            public static bool AreEqual(double A, double B)
            {
                return Math.Abs(A - B) <= 1E-06;
            }

            public static double SquaredLength(double[] a)
            {
                return a[0] * a[0] + a[1] * a[1];
            }

            public static double Length(double[] a)
            {
                return Math.Sqrt(a[0] * a[0] + a[1] * a[1]);
            }

            public static double[] Add(double[] a, double[] b)
            {
                return new double[]
                {
                    a[0] + b[0],
                    a[1] + b[1]
                };
            }

            public static double[] Subtract(double[] a, double[] b)
            {
                return new double[]
                {
                    a[0] - b[0],
                    a[1] - b[1]
                };
            }

            public static double[] Scale(double[] a, double t)
            {
                return new double[]
                {
                    t * a[0],
                    t * a[1]
                };
            }

            public static double[] ToVector(Point p)
            {
                return new double[]
                {
                    p.X,
                    p.Y
                };
            }

            public static double[] ToVector(IImGearPoint p)
            {
                return new double[]
                {
                    p.X,
                    p.Y
                };
            }

            public static double[] ToVector(IImGearDoublePoint p)
            {
                return new double[]
                {
                    p.X,
                    p.Y
                };
            }

            /// <summary>
            /// The int casts truncate toward zero, so (2.7, -2.7) becomes (2, -2); ToPointInterface
            /// and ToPoint truncate the same way.
            /// </summary>
            public static Point ToWindowsPoint(double[] v)
            {
                return new Point((int)v[0], (int)v[1]);
            }

            public static Point ToWindowsPoint(IImGearPoint v)
            {
                return new Point(v.X, v.Y);
            }

            public static Point ToWindowsPoint(IImGearDoublePoint v)
            {
                return new Point(v.X, v.Y);
            }

            public static IImGearPoint ToPointInterface(double[] v)
            {
                return new ImGearPoint((int)v[0], (int)v[1]);
            }

            public static ImGearPoint ToPoint(double[] v)
            {
                return new ImGearPoint((int)v[0], (int)v[1]);
            }

            public static ImGearDoublePoint ToImGearDoublePoint(double[] v)
            {
                return new ImGearDoublePoint(v[0], v[1]);
            }
        }

        /// <summary>
        /// Describes one polyline segment and whether the stored position falls inside its widened
        /// outline.
        /// </summary>
        public class SegmentState
        {
            public Point Position
            {
                get
                {
                    return this.m_Position;
                }
                set
                {
                    this.m_Position = value;
                }
            }

            public Point[] Points
            {
                get
                {
                    return this.m_Points;
                }
                set
                {
                    this.m_Points = value;
                }
            }

            public int Index
            {
                get
                {
                    return this.m_Index;
                }
                set
                {
                    this.m_Index = value;
                }
            }

            /// <summary>
            /// Extra margin added on every side beyond half the line width.
            /// </summary>
            private const double Factor = 2.0;

            /// <summary>
            /// The region of a segment drawn with the given width, widened by Factor on every side.
            /// </summary>
            public SegmentState(Point position, Point[] segment, int width)
            {
                this.m_Position = position;
                this.m_Points = segment;
                Vector along = segment[1] - segment[0];
                // A zero-length segment uses the x axis as its direction, so a single point still
                // produces a square outline.
                if (along.Length == 0.0)
                {
                    along = new Vector(1.0, 0.0);
                }
                along.Normalize();
                // Example: segment (0,0) to (10,0) with width 2 gives along (3,0) and across
                // (0,3), so the corners are (-3,3), (13,3), (13,-3) and (-3,-3).
                along *= width / 2.0 + Factor;
                Vector across = new Vector(-along.Y, along.X);
                this.m_Region = new ShapeRegion(position, new Point[]
                {
                    segment[0] - along + across,
                    segment[1] + along + across,
                    segment[1] + along - across,
                    segment[0] - along - across
                });
            }

            /// <summary>
            /// The region is built once in the constructor, so setting Position or Points
            /// afterwards does not change the result.
            /// </summary>
            public bool IsHit()
            {
                return this.m_Region.Contains();
            }

            private Point m_Position;

            private Point[] m_Points;

            private int m_Index;

            private ShapeRegion m_Region;
        }

        /// <summary>
        /// Tests whether a point lies within tolerance of one cubic piece. x(t) and y(t) are stored
        /// as power-basis coefficients, highest power first, for t in [0,1].
        /// </summary>
        public class CubicSpline
        {
            private const int MaxIterations = 40;

            private const double Epsilon = 0.0001;

            /// <summary>
            /// P needs at least four points; the curve runs from P[1] to P[2], and P[0] and P[3]
            /// only shape the end tangents. V is the point being tested.
            /// </summary>
            public CubicSpline(ImGearDoublePoint[] P, ImGearDoublePoint V, double tension, double tolerance)
            {
                this.m_Coefficients = new double[4];
                this.m_E = new double[4];
                this.m_Tolerance = tolerance;
                this.m_V = new double[]
                {
                    V.X,
                    V.Y
                };
                this.CalculateCoefficients(P, tension);
            }

            /// <summary>
            /// Hermite form with end tangents T1 = leftT·(C2-C0) and T2 = leftT·(C3-C1). Then a =
            /// T1+T2+2C1-2C2, b = -2T1-T2-3C1+3C2, c = T1 and d = C1, so t=0 gives C1 and t=1 gives
            /// a+b+c+d = C2.
            /// </summary>
            private void CalculateCoefficients(ImGearDoublePoint[] C, double leftT)
            {
                double num = leftT * (C[2].X - C[0].X);
                double num2 = leftT * (C[2].Y - C[0].Y);
                double num3 = leftT * (C[3].X - C[1].X);
                double num4 = leftT * (C[3].Y - C[1].Y);
                this.m_Coefficients[0] = num + num3 + 2.0 * C[1].X - 2.0 * C[2].X;
                this.m_E[0] = num2 + num4 + 2.0 * C[1].Y - 2.0 * C[2].Y;
                this.m_Coefficients[1] = -2.0 * num - num3 - 3.0 * C[1].X + 3.0 * C[2].X;
                this.m_E[1] = -2.0 * num2 - num4 - 3.0 * C[1].Y + 3.0 * C[2].Y;
                this.m_Coefficients[2] = num;
                this.m_E[2] = num2;
                this.m_Coefficients[3] = C[1].X;
                this.m_E[3] = C[1].Y;
            }

            /// <summary>
            /// A hit needs one t at which x(t) is near V.X and y(t) is near V.Y at once, so the x
            /// ranges and the y ranges of t must overlap.
            /// </summary>
            public bool IsHit()
            {
                List<double[]> list = this.GetClosedIntervalRoots(this.m_Coefficients, this.m_V[0]);
                // With no x range there can be no hit, so the y ranges are not computed.
                if (list == null || list.Count == 0)
                {
                    return false;
                }
                List<double[]> list2 = this.GetClosedIntervalRoots(this.m_E, this.m_V[1]);
                return !this.AreIntervalsDisjoint(list, list2);
            }

            /// <summary>
            /// Two-pointer sweep over t ranges that are both sorted ascending; it returns false as
            /// soon as any x range overlaps any y range. Example: x [0.2,0.4] and y [0.35,0.6]
            /// overlap, so the result is false; an empty or null list counts as disjoint.
            /// </summary>
            private bool AreIntervalsDisjoint(List<double[]> XList, List<double[]> YList)
            {
                if (XList == null || XList.Count == 0 || YList == null || YList.Count == 0)
                {
                    return true;
                }
                int i = 0;
                int j = 0;
                while (i < XList.Count && j < YList.Count)
                {
                    while (j < YList.Count)
                    {
                        // This y range ends before the current x range starts; since later x
                        // ranges lie further right, it can be dropped.
                        if (XList[i][0] > YList[j][1])
                        {
                            j++;
                            continue;
                        }
                        if (XList[i][1] < YList[j][0])
                        {
                            // This x range ends before the current y range starts, so the sweep
                            // moves on to the next x range and keeps j.
                            break;
                        }
                        return false;
                    }
                    i++;
                }
                return true;
            }

            /// <summary>
            /// The ends are put in order before the call; a piece that never comes within tolerance
            /// adds nothing.
            /// </summary>
            private void AddTInterval(List<double[]> intervalsList, double[] coefficients, double min, double max, double value)
            {
                double num = Math.Min(min, max);
                double num2 = Math.Max(min, max);
                double[] item = this.ProcessCoefficientMonotoneInterval(coefficients, num, num2, this.m_Tolerance, value);
                if (item != null)
                {
                    intervalsList.Add(item);
                }
            }

            /// <summary>
            /// Sorts 0, 1 and one interior extremum so that [0,1] splits into two pieces on which
            /// the polynomial is monotone.
            /// </summary>
            private void AddTIntervals(List<double[]> intervalsList, double[] coefficients, double min1, double max, double min2, double value)
            {
                double[] array = new double[]
                {
                    min1,
                    max,
                    min2
                };
                Array.Sort<double>(array);
                this.AddTInterval(intervalsList, coefficients, array[0], array[1], value);
                this.AddTInterval(intervalsList, coefficients, array[1], array[2], value);
            }

            /// <summary>
            /// Same as above with two interior extrema, which gives three monotone pieces.
            /// </summary>
            private void AddTIntervals(List<double[]> intervalsList, double[] coefficients, double min1, double max, double min2, double min3, double value)
            {
                double[] array = new double[]
                {
                    min1,
                    max,
                    min2,
                    min3
                };
                Array.Sort<double>(array);
                this.AddTInterval(intervalsList, coefficients, array[0], array[1], value);
                this.AddTInterval(intervalsList, coefficients, array[1], array[2], value);
                this.AddTInterval(intervalsList, coefficients, array[2], array[3], value);
            }

            /// <summary>
            /// Splits [0,1] at the extrema of the cubic, which are the roots of its derivative, and
            /// collects from each monotone piece the t range where the value lies within tolerance
            /// of value. Ranges come out in ascending t order.
            /// </summary>
            private List<double[]> GetClosedIntervalRoots(double[] coefficient, double value)
            {
                List<double[]> list = new List<double[]>();
                double[] array = null;
                // A nonzero cubic term means the derivative is quadratic; a nonzero square term
                // alone means it is linear; if both are near zero the polynomial is monotone and
                // array stays null.
                if (!VectorMath.AreEqual(coefficient[0], 0.0))
                {
                    array = this.SolveQuadraticEquation(coefficient);
                }
                else if (!VectorMath.AreEqual(coefficient[1], 0.0))
                {
                    array = this.SolveLinearEquation(coefficient);
                }
                int num2 = 0;
                if (array != null)
                {
                    // Roots closer than Epsilon count as one, placed at their midpoint; it is kept
                    // only if it lies strictly inside (0,1).
                    if (Math.Abs(array[0] - array[1]) <= Epsilon)
                    {
                        double num = (array[0] + array[1]) / 2.0;
                        if (num > 0.0 && num < 1.0)
                        {
                            num2 = 1;
                            array[0] = num;
                        }
                    }
                    else
                    {
                        if (array[0] > 0.0 && array[0] < 1.0)
                        {
                            num2++;
                        }
                        if (array[1] > 0.0 && array[1] < 1.0)
                        {
                            num2++;
                            // If only the second root is inside (0,1), it moves to slot 0 so that
                            // later code reads the single root from array[0].
                            if (num2 == 1)
                            {
                                array[0] = array[1];
                            }
                        }
                    }
                }
                // The count of interior extrema sets the number of pieces: 0 gives [0,1], 1 gives
                // two pieces, 2 gives three.
                if (num2 == 0)
                {
                    this.AddTInterval(list, coefficient, 0.0, 1.0, value);
                }
                else if (num2 == 1)
                {
                    this.AddTIntervals(list, coefficient, 0.0, 1.0, array[0], value);
                }
                else if (num2 == 2)
                {
                    this.AddTIntervals(list, coefficient, 0.0, 1.0, array[0], array[1], value);
                }
                return list;
            }

            /// <summary>
            /// On a monotone piece the values run between f(leftT) and f(rightT). The band
            /// value±tolerance is clipped to that span, and each clipped bound is solved back to t,
            /// giving the sub-range of the piece that is within tolerance.
            /// </summary>
            private double[] ProcessCoefficientMonotoneInterval(double[] coefficients, double leftT, double rightT, double tolerance, double value)
            {
                double num = CubicSpline.CalculateBezierValue(coefficients, leftT);
                double num2 = CubicSpline.CalculateBezierValue(coefficients, rightT);
                // A flat piece that is already within tolerance is accepted whole; it has no
                // crossing that bisection could locate.
                if (num == num2 && Math.Abs(num - value) < tolerance)
                {
                    return new double[]
                    {
                        leftT,
                        rightT
                    };
                }
                // Example: end values 0 and 10, value 4 and tolerance 1 clip to [3,5]; if the band
                // lies outside the end values, num3 exceeds num4 and the piece is skipped.
                double num3 = Math.Max(Math.Min(num, num2), value - tolerance);
                double num4 = Math.Min(Math.Max(num, num2), value + tolerance);
                if (num3 > num4)
                {
                    return null;
                }
                double? num5 = this.SolveEquation(coefficients, leftT, rightT, num3);
                if (!num5.HasValue)
                {
                    return null;
                }
                double? num6 = this.SolveEquation(coefficients, leftT, rightT, num4);
                if (!num6.HasValue)
                {
                    return null;
                }
                return new double[]
                {
                    Math.Min(num5.Value, num6.Value),
                    Math.Max(num5.Value, num6.Value)
                };
            }

            /// <summary>
            /// Evaluates a·t³ + b·t² + c·t + d from the power-basis coefficients.
            /// </summary>
            private static double CalculateBezierValue(double[] coefficients, double t)
            {
                return coefficients[0] * t * t * t + coefficients[1] * t * t + coefficients[2] * t + coefficients[3];
            }

            /// <summary>
            /// Bisection for f(t) = b on [leftT, rightT]; it keeps the half whose ends straddle b,
            /// so f must be monotone there. It returns the midpoint once the bracket is no wider
            /// than Epsilon, otherwise null.
            /// </summary>
            private double? SolveEquation(double[] coefficients, double leftT, double rightT, double b)
            {
                double num = leftT;
                double num2 = rightT;
                double num3;
                // The loop always makes 40 passes; once the bracket is narrow, the later passes
                // change nothing. A bracket of width 1 gets below 1e-4 after 14 halvings.
                for (int i = 0; i < MaxIterations; i++)
                {
                    if (Math.Abs(num2 - num) > Epsilon)
                    {
                        num3 = (num + num2) / 2.0;
                        if ((CubicSpline.CalculateBezierValue(coefficients, num) - b) * (CubicSpline.CalculateBezierValue(coefficients, num3) - b) <= 0.0)
                        {
                            num2 = num3;
                        }
                        else
                        {
                            num = num3;
                        }
                    }
                }
                if (Math.Abs(num2 - num) <= Epsilon)
                {
                    return new double?((num2 + num) / 2.0);
                }
                return default(double?);
            }

            /// <summary>
            /// Roots of the derivative 3a·t² + 2b·t + c = 0. A negative discriminant means there is
            /// no real extremum and returns null; the roots are not returned in sorted order.
            /// </summary>
            private double[] SolveQuadraticEquation(double[] coefficients)
            {
                double num = 3.0 * coefficients[0];
                double num2 = 2.0 * coefficients[1];
                double num3 = coefficients[2];
                if (num2 * num2 - 4.0 * num * num3 < 0.0)
                {
                    return null;
                }
                return new double[]
                {
                    (-num2 + Math.Sqrt(num2 * num2 - 4.0 * num * num3)) / (2.0 * num),
                    (-num2 - Math.Sqrt(num2 * num2 - 4.0 * num * num3)) / (2.0 * num)
                };
            }

            private double[] SolveLinearEquation(double[] coefficients)
            {
                // The one root, twice: the caller reads two roots and takes equal ones as one.
                return new double[]
                {
                    -coefficients[2] / (2.0 * coefficients[1]),
                    -coefficients[2] / (2.0 * coefficients[1])
                };
            }

            /// <summary>
            /// Holds the x(t) coefficients; m_E below holds y(t).
            /// </summary>
            private double[] m_Coefficients;

            /// <summary>
            /// The point under test, stored as {X, Y}.
            /// </summary>
            private double[] m_V;

            private double[] m_E;

            /// <summary>
            /// Half-width of the accepted band around each coordinate.
            /// </summary>
            private double m_Tolerance;
        }

        /// <summary>
        /// Holds control points, a tension and a closed flag for a curve.
        /// </summary>
        public class BezierSegment
        {
            public ImGearDoublePoint[] ControlPoints
            {
                get
                {
                    return this.m_ControlPoints;
                }
                set
                {
                    this.m_ControlPoints = value;
                }
            }

            public double Tension
            {
                get
                {
                    return this.m_Tension;
                }
                set
                {
                    this.m_Tension = value;
                }
            }

            public bool IsClosed
            {
                get
                {
                    return this.m_IsClosed;
                }
                set
                {
                    this.m_IsClosed = value;
                }
            }

            /// <summary>
            /// Linear interpolation: t=0 gives start, t=1 gives end, and values outside [0,1]
            /// extrapolate.
            /// </summary>
            private static ImGearDoublePoint Interpolate(ImGearDoublePoint start, ImGearDoublePoint end, double t)
            {
                return new ImGearDoublePoint(t * (end.X - start.X) + start.X, t * (end.Y - start.Y) + start.Y);
            }

            /// <summary>
            /// Places two control points on either side of points[1], parallel to the chord from
            /// points[0] to points[2] and scaled by tension. Example: (0,0), (5,5), (10,0) with
            /// tension 0.25 give (2.5,5) and (7.5,5).
            /// </summary>
            private static ImGearDoublePoint[] GetControlPoints(ImGearDoublePoint[] points, double tension)
            {
                double num = points[2].X - points[0].X;
                double num2 = points[2].Y - points[0].Y;
                return new ImGearDoublePoint[]
                {
                    new ImGearDoublePoint(points[1].X - tension * num, points[1].Y - tension * num2),
                    new ImGearDoublePoint(points[1].X + tension * num, points[1].Y + tension * num2)
                };
            }

            private ImGearDoublePoint[] m_ControlPoints;

            private double m_Tension;

            private bool m_IsClosed;
        }

        /// <summary>
        /// A polygon given by its vertices, with one stored point that Contains tests against it.
        /// </summary>
        public class ShapeRegion
        {
            public Point Origin
            {
                get
                {
                    return this.m_Origin;
                }
                set
                {
                    this.m_Origin = value;
                }
            }

            public Point[] ContainingAnchors
            {
                get
                {
                    return this.m_ContainingAnchors;
                }
                set
                {
                    this.m_ContainingAnchors = value;
                }
            }

            public ShapeRegion(Point origin, Point[] polygon)
            {
                this.m_Origin = origin;
                this.m_ContainingAnchors = polygon;
            }

            /// <summary>
            /// Whether the origin lies inside the polygon or on its outline.
            /// </summary>
            public bool Contains()
            {
                Point[] points = this.m_ContainingAnchors;
                Point origin = this.m_Origin;
                bool inside = false;
                // j trails i by one, so that each pass looks at the edge from points[j] to
                // points[i], starting with the closing edge from the last vertex to the first. An
                // empty polygon runs no passes and returns false.
                for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                {
                    Vector edge = points[i] - points[j];
                    Vector offset = origin - points[j];
                    // On-edge test: the cross product is near zero (collinear), the dot product is
                    // not negative (not behind points[j]) and the offset is no longer than the
                    // edge. A point on the outline therefore counts as inside, which the crossing
                    // count alone would not ensure.
                    if (Math.Abs(Vector.CrossProduct(edge, offset)) < 1E-06 && offset * edge >= 0.0 && offset.LengthSquared <= edge.LengthSquared)
                    {
                        return true;
                    }
                    // Even-odd rule: the state flips each time the edge straddles the point's Y
                    // and meets the horizontal line to the right of the point. The straddle check
                    // guarantees edge.Y is nonzero before the division.
                    if ((points[i].Y > origin.Y) != (points[j].Y > origin.Y) && origin.X < points[j].X + (origin.Y - points[j].Y) * edge.X / edge.Y)
                    {
                        inside = !inside;
                    }
                }
                return inside;
            }

            private Point m_Origin;

            private Point[] m_ContainingAnchors;
        }

        /// <summary>
        /// Generic delegate shapes for a value source, a one-argument mapping and a two-argument
        /// combination.
        /// </summary>
        public delegate TResult ValueFactory<TResult>();

        public delegate TResult ValueMapper<TInput, TResult>(TInput input);

        public delegate TResult BinaryCombiner<TFirst, TSecond, TResult>(TFirst first, TSecond second);
    }
}
