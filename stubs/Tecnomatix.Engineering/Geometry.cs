// Stand-in for the host application's geometry API (Tecnomatix.Engineering): vectors, rotations and
// transformations with real arithmetic, and one-dimensional objects (polylines and their kin) with
// their points, projection, parameter (0 at the start, 1 at the end, by length), tangent, length,
// approximation and self-intersection; not the product's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tecnomatix.Engineering
{
    public class TxVector
    {
        public TxVector()
        {
        }

        public TxVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public TxVector(TxVector other) : this(other.X, other.Y, other.Z)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        internal double Norm { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        public void Normalize()
        {
            double norm = Norm;
            if (norm > 0)
            {
                X /= norm;
                Y /= norm;
                Z /= norm;
            }
        }

        public static double DotProduct(TxVector a, TxVector b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        internal static TxVector Cross(TxVector a, TxVector b)
        {
            return new TxVector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary>The rotation that turns this vector's direction into the direction of the other.</summary>
        public TxRotation GetRotation(TxVector target)
        {
            TxVector a = new TxVector(this);
            TxVector b = new TxVector(target);
            a.Normalize();
            b.Normalize();
            TxVector v = Cross(a, b);
            double c = DotProduct(a, b);
            if (c < -1 + 1e-12)
            {
                // Half a turn about any axis at right angles to a.
                TxVector axis = Cross(a, Math.Abs(a.X) < 0.9 ? new TxVector(1, 0, 0) : new TxVector(0, 1, 0));
                axis.Normalize();
                return new TxRotation(TxTransformation.AxisAngle(axis, Math.PI));
            }
            double[,] k = { { 0, -v.Z, v.Y }, { v.Z, 0, -v.X }, { -v.Y, v.X, 0 } };
            double[,] r = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double kk = 0;
                    for (int m = 0; m < 3; m++)
                    {
                        kk += k[i, m] * k[m, j];
                    }
                    r[i, j] = (i == j ? 1 : 0) + k[i, j] + kk / (1 + c);
                }
            }
            return new TxRotation(r);
        }

        public static TxVector operator +(TxVector a, TxVector b)
        {
            return new TxVector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static TxVector operator -(TxVector a, TxVector b)
        {
            return new TxVector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static TxVector operator *(TxVector a, double factor)
        {
            return new TxVector(a.X * factor, a.Y * factor, a.Z * factor);
        }

        public static TxVector operator /(TxVector a, double divisor)
        {
            return new TxVector(a.X / divisor, a.Y / divisor, a.Z / divisor);
        }

        /// <summary>Vectors are equal when their coordinates are.</summary>
        public static bool operator ==(TxVector a, TxVector b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(TxVector a, TxVector b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as TxVector;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}, {2}", X, Y, Z);
        }
    }

    /// <summary>A rotation: a 3x3 matrix.</summary>
    public class TxRotation
    {
        internal TxRotation(double[,] matrix)
        {
            Matrix = matrix;
        }

        internal double[,] Matrix { get; private set; }

        /// <summary>The transformation that rotates and does not move.</summary>
        public TxTransformation ToMatrix()
        {
            return new TxTransformation(Matrix, new TxVector());
        }
    }

    /// <summary>A rigid transformation: a rotation, then a translation.</summary>
    public class TxTransformation
    {
        private double[,] m_rotation = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        private TxVector m_translation = new TxVector();

        public TxTransformation()
        {
        }

        public TxTransformation(TxTransformation other)
        {
            m_rotation = (double[,])other.m_rotation.Clone();
            m_translation = new TxVector(other.m_translation);
        }

        internal TxTransformation(double[,] rotation, TxVector translation)
        {
            m_rotation = (double[,])rotation.Clone();
            m_translation = new TxVector(translation);
        }

        public TxVector Translation
        {
            get { return new TxVector(m_translation); }
            set { m_translation = new TxVector(value); }
        }

        /// <summary>Roll, pitch and yaw in radians about the fixed X, Y and Z axes (Rz * Ry * Rx).</summary>
        public TxVector RotationRPY_XYZ
        {
            get
            {
                double[,] r = m_rotation;
                double pitch = Math.Asin(Math.Max(-1, Math.Min(1, -r[2, 0])));
                double roll, yaw;
                if (Math.Abs(Math.Cos(pitch)) > 1e-9)
                {
                    roll = Math.Atan2(r[2, 1], r[2, 2]);
                    yaw = Math.Atan2(r[1, 0], r[0, 0]);
                }
                else
                {
                    roll = Math.Atan2(-r[1, 2], r[1, 1]);
                    yaw = 0;
                }
                return new TxVector(roll, pitch, yaw);
            }
            set
            {
                double[,] rx = AxisAngle(new TxVector(1, 0, 0), value.X);
                double[,] ry = AxisAngle(new TxVector(0, 1, 0), value.Y);
                double[,] rz = AxisAngle(new TxVector(0, 0, 1), value.Z);
                m_rotation = Multiply(rz, Multiply(ry, rx));
            }
        }

        public TxTransformation Inverse
        {
            get
            {
                double[,] transposed = new double[3, 3];
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        transposed[i, j] = m_rotation[j, i];
                    }
                }
                TxVector t = Rotate(transposed, m_translation);
                return new TxTransformation(transposed, t * -1);
            }
        }

        /// <summary>The axis Z of the rotation.</summary>
        internal TxVector ZAxis
        {
            get { return new TxVector(m_rotation[0, 2], m_rotation[1, 2], m_rotation[2, 2]); }
        }

        public static TxTransformation operator *(TxTransformation a, TxTransformation b)
        {
            return new TxTransformation(Multiply(a.m_rotation, b.m_rotation), Rotate(a.m_rotation, b.m_translation) + a.m_translation);
        }

        public TxVector Transform(TxVector vector)
        {
            return Rotate(m_rotation, vector) + m_translation;
        }

        internal static double[,] AxisAngle(TxVector axis, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = axis.X, y = axis.Y, z = axis.Z;
            return new double[,]
            {
                { t * x * x + c, t * x * y - s * z, t * x * z + s * y },
                { t * x * y + s * z, t * y * y + c, t * y * z - s * x },
                { t * x * z - s * y, t * y * z + s * x, t * z * z + c }
            };
        }

        private static double[,] Multiply(double[,] a, double[,] b)
        {
            double[,] r = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        r[i, j] += a[i, k] * b[k, j];
                    }
                }
            }
            return r;
        }

        private static TxVector Rotate(double[,] r, TxVector v)
        {
            return new TxVector(r[0, 0] * v.X + r[0, 1] * v.Y + r[0, 2] * v.Z,
                r[1, 0] * v.X + r[1, 1] * v.Y + r[1, 2] * v.Z,
                r[2, 0] * v.X + r[2, 1] * v.Y + r[2, 2] * v.Z);
        }
    }

    /// <summary>A colour of the graphic viewer.</summary>
    public class TxColor
    {
        public TxColor(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        public static TxColor TxColorOrange { get { return new TxColor(255, 165, 0); } }
        public static TxColor TxColorGray { get { return new TxColor(128, 128, 128); } }
        public static TxColor TxColorGreen { get { return new TxColor(0, 255, 0); } }
        public static TxColor TxColorDarkGreen { get { return new TxColor(0, 100, 0); } }
    }

    /// <summary>A point of a curve and its parameter there.</summary>
    public class TxParameterizedPoint
    {
        public TxParameterizedPoint(TxVector point, double tParam)
        {
            Point = point;
            TParam = tParam;
        }

        public TxVector Point { get; private set; }

        public double TParam { get; private set; }
    }

    public class TxPointHasNoProjectionOnCurveException : TxException
    {
        public TxPointHasNoProjectionOnCurveException() : base("The point has no projection on the curve.")
        {
        }
    }

    /// <summary>Hidden objects are blanked and can be displayed again: the two names are one state.</summary>
    public enum TxDisplayableObjectVisibility
    {
        Displayed,
        Hidden,
        CanBeDisplayed = Hidden
    }

    public interface ITxDisplayableObject : ITxObject
    {
        TxDisplayableObjectVisibility Visibility { get; }
        void Display();
        void Blank();
        void StopEmphasizeObject(TxColor color, EngineeringInternalExtension.TxColorEmphasizePriority priority);
    }

    public interface ITxLocatableObject : ITxObject
    {
        TxTransformation AbsoluteLocation { get; set; }
        void AttachTo(TxFrame frame);
        void Detach();
    }

    /// <summary>A geometric object of the study.</summary>
    public interface ITxGeometry : ITxObject
    {
    }

    /// <summary>The points that approximate a geometry, in its own coordinates.</summary>
    public class TxGeometryApproximation
    {
        internal TxGeometryApproximation(TxVector[] points)
        {
            Points = points;
        }

        public TxVector[] Points { get; private set; }
    }

    public interface ITx1DimensionalGeometry : ITxGeometry
    {
        TxGeometryApproximation Approximation { get; }
        bool IsApproximateCurveClosed();
        bool IsSelfInteresectingCurve();
        List<bool> ArePointsOnCurve(TxTransformation start, TxTransformation end, TxTransformation direction, TxTransformation[] points);
    }

    public interface ITx1Dimensional : ITxObject
    {
        TxVector StartPoint { get; }
        TxVector EndPoint { get; }
        TxParameterizedPoint GetPointProjection(TxVector point);
        TxVector GetPointByParameter(double tParam);
        TxVector GetTangentByParameter(double tParam);
        double Length();
        TxVector GetPointByLengthAlongTheCurve(TxVector fromPoint, double length);
    }

    public class TxPolylineCreationData : TxObjectCreationData
    {
        public TxPolylineCreationData(string name, ArrayList points)
        {
            Name = name;
            Points = points.Cast<TxVector>().Select(p => new TxVector(p)).ToArray();
        }

        public TxVector[] Points { get; private set; }

        public bool IsDisplay { get; private set; }

        public void SetAsDisplay()
        {
            IsDisplay = true;
        }
    }

    public interface ITxGeometryCreation : ITxObjectCollection
    {
        TxPolyline CreatePolyline(TxPolylineCreationData data);
        ITxGeometry CreatePolylineAsGeometry(TxPolylineCreationData data);
    }

    /// <summary>The stand-in's base for objects that are shown and placed: a location that follows the
    /// frame it is attached to.</summary>
    public class TxLocatableObject : TxObject, ITxDisplayableObject, ITxLocatableObject
    {
        private TxLocation m_location = new TxLocation();

        public TxLocatableObject(string name) : base(name)
        {
        }

        public TxDisplayableObjectVisibility Visibility { get; set; }

        public TxTransformation AbsoluteLocation
        {
            get { return m_location.Absolute; }
            set { m_location.Absolute = value; }
        }

        /// <summary>
        /// Display and Blank here only set the Visibility property, unlike the host application,
        /// where they show or hide the object in the graphic viewer.
        /// </summary>
        public void Display()
        {
            Visibility = TxDisplayableObjectVisibility.Displayed;
        }

        public void Blank()
        {
            Visibility = TxDisplayableObjectVisibility.Hidden;
        }

        /// <summary>
        /// The empty body leaves everything as it was, unlike the host application, where this call
        /// takes the emphasis colour off the object in the graphic viewer.
        /// </summary>
        public void StopEmphasizeObject(TxColor color, EngineeringInternalExtension.TxColorEmphasizePriority priority)
        {
        }

        public void AttachTo(TxFrame frame)
        {
            m_location.AttachTo(frame);
        }

        public void Detach()
        {
            m_location.Detach();
        }
    }

    /// <summary>A location, absolute or relative to the object it is attached to.</summary>
    internal class TxLocation
    {
        private TxTransformation m_absolute = new TxTransformation();
        private ITxLocatableObject m_parent;

        public TxTransformation Absolute
        {
            get { return m_parent == null ? new TxTransformation(m_absolute) : m_parent.AbsoluteLocation * m_absolute; }
            set { m_absolute = m_parent == null ? new TxTransformation(value) : m_parent.AbsoluteLocation.Inverse * value; }
        }

        public void AttachTo(ITxLocatableObject parent)
        {
            TxTransformation absolute = Absolute;
            m_parent = parent;
            Absolute = absolute;
        }

        public void Detach()
        {
            TxTransformation absolute = Absolute;
            m_parent = null;
            Absolute = absolute;
        }
    }

    /// <summary>The stand-in's base for geometry made of straight pieces between points given in its own
    /// coordinates; its absolute location places them.</summary>
    public abstract class TxPointsGeometry : TxLocatableObject, ITx1DimensionalGeometry
    {
        private readonly TxVector[] m_points;

        protected TxPointsGeometry(string name, params TxVector[] points) : base(name)
        {
            if (points.Length < 2)
            {
                throw new TxException("A curve needs two points.");
            }
            m_points = points.Select(p => new TxVector(p)).ToArray();
        }

        /// <summary>The points in world coordinates.</summary>
        internal TxVector[] WorldPoints
        {
            get
            {
                TxTransformation location = AbsoluteLocation;
                return m_points.Select(location.Transform).ToArray();
            }
        }

        internal TxCurveMath Math { get { return new TxCurveMath(WorldPoints); } }

        /// <summary>The points, without the last one of a closed geometry (which is its first).</summary>
        public TxGeometryApproximation Approximation
        {
            get
            {
                int count = IsApproximateCurveClosed() ? m_points.Length - 1 : m_points.Length;
                return new TxGeometryApproximation(m_points.Take(count).Select(p => new TxVector(p)).ToArray());
            }
        }

        public bool IsApproximateCurveClosed()
        {
            return m_points.Length > 2 && m_points[0] == m_points[m_points.Length - 1];
        }

        public bool IsSelfInteresectingCurve()
        {
            return Math.IsSelfIntersecting();
        }

        /// <summary>Whether each point lies on the part of the curve that runs from the start to the end
        /// in the direction.</summary>
        public List<bool> ArePointsOnCurve(TxTransformation start, TxTransformation end, TxTransformation direction, TxTransformation[] points)
        {
            TxCurvePath path = new TxCurvePath(Math, start.Translation, end.Translation, direction);
            return points.Select(p => path.DistanceOf(p.Translation) != null).ToList();
        }
    }

    /// <summary>One-dimensional geometry of a part (an edge): it has points but no parameter.</summary>
    public class Tx1DimensionalGeometry : TxPointsGeometry
    {
        public Tx1DimensionalGeometry(string name, params TxVector[] points) : base(name, points)
        {
        }
    }

    /// <summary>A polyline: a one-dimensional object with its points, parameter and tangent.</summary>
    public class TxPolyline : TxPointsGeometry, ITx1Dimensional
    {
        public TxPolyline(string name, params TxVector[] points) : base(name, points)
        {
        }

        public TxVector StartPoint { get { return WorldPoints.First(); } }

        public TxVector EndPoint { get { return WorldPoints.Last(); } }

        public TxParameterizedPoint GetPointProjection(TxVector point)
        {
            return Math.Project(point);
        }

        public TxVector GetPointByParameter(double tParam)
        {
            return Math.PointAt(tParam);
        }

        public TxVector GetTangentByParameter(double tParam)
        {
            return Math.TangentAt(tParam);
        }

        public double Length()
        {
            return Math.Length;
        }

        public TxVector GetPointByLengthAlongTheCurve(TxVector fromPoint, double length)
        {
            TxCurveMath math = Math;
            double t = math.Project(fromPoint).TParam + length / math.Length;
            return math.PointAt(math.IsClosed ? t - System.Math.Floor(t) : t);
        }
    }

    public class TxLine : TxPolyline
    {
        public TxLine(string name, TxVector start, TxVector end) : base(name, start, end)
        {
        }
    }

    /// <summary>An arc, given by points along it.</summary>
    public class TxArc : TxPolyline
    {
        /// <summary>
        /// The given points are joined by straight pieces, so this arc's points, tangents,
        /// parameter and length are those of a polyline through them, unlike a true arc in the host
        /// application, which is round between its ends.
        /// </summary>
        public TxArc(string name, params TxVector[] points) : base(name, points)
        {
        }
    }

    /// <summary>A curve, given by points along it.</summary>
    public class TxCurve : TxPolyline
    {
        /// <summary>
        /// The points are joined by straight pieces here, so the tangent jumps at each point and
        /// the length is the sum of the chords, unlike a smooth curve in the host application.
        /// </summary>
        public TxCurve(string name, params TxVector[] points) : base(name, points)
        {
        }
    }

    /// <summary>Lengths, projections and parameters along points joined by straight pieces. The
    /// parameter is the length from the first point over the whole length.</summary>
    internal class TxCurveMath
    {
        private const double Tolerance = 1e-6;
        private readonly TxVector[] m_points;
        private readonly double[] m_lengths;

        public TxCurveMath(TxVector[] points)
        {
            m_points = points;
            m_lengths = new double[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                m_lengths[i] = m_lengths[i - 1] + (points[i] - points[i - 1]).Norm;
            }
        }

        public double Length { get { return m_lengths[m_lengths.Length - 1]; } }

        public bool IsClosed { get { return (m_points[0] - m_points[m_points.Length - 1]).Norm < Tolerance; } }

        public TxVector[] Points { get { return m_points; } }

        public double ParameterOfVertex(int index)
        {
            return m_lengths[index] / Length;
        }

        public TxParameterizedPoint Project(TxVector point)
        {
            double best = double.MaxValue;
            TxParameterizedPoint result = null;
            for (int i = 1; i < m_points.Length; i++)
            {
                TxVector a = m_points[i - 1], ab = m_points[i] - a;
                double segment = ab.Norm;
                double f = segment > 0 ? System.Math.Max(0, System.Math.Min(1, TxVector.DotProduct(point - a, ab) / (segment * segment))) : 0;
                TxVector onCurve = a + ab * f;
                double distance = (point - onCurve).Norm;
                if (distance < best - Tolerance)
                {
                    best = distance;
                    result = new TxParameterizedPoint(onCurve, (m_lengths[i - 1] + f * segment) / Length);
                }
            }
            return result;
        }

        public TxVector PointAt(double tParam)
        {
            double length = System.Math.Max(0, System.Math.Min(1, tParam)) * Length;
            int i = Segment(length);
            double segment = m_lengths[i] - m_lengths[i - 1];
            double f = segment > 0 ? (length - m_lengths[i - 1]) / segment : 0;
            return m_points[i - 1] + (m_points[i] - m_points[i - 1]) * f;
        }

        public TxVector TangentAt(double tParam)
        {
            int i = Segment(System.Math.Max(0, System.Math.Min(1, tParam)) * Length);
            TxVector tangent = m_points[i] - m_points[i - 1];
            tangent.Normalize();
            return tangent;
        }

        /// <summary>The index of the end of the piece that holds the length (the later piece at a point).</summary>
        private int Segment(double length)
        {
            for (int i = 1; i < m_points.Length; i++)
            {
                if (length < m_lengths[i] - Tolerance)
                {
                    return i;
                }
            }
            return m_points.Length - 1;
        }

        public bool IsSelfIntersecting()
        {
            int count = m_points.Length - 1;
            for (int i = 0; i < count; i++)
            {
                for (int j = i + 2; j < count; j++)
                {
                    if (IsClosed && i == 0 && j == count - 1)
                    {
                        continue;
                    }
                    if (SegmentDistance(m_points[i], m_points[i + 1], m_points[j], m_points[j + 1]) < Tolerance)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static double SegmentDistance(TxVector p1, TxVector q1, TxVector p2, TxVector q2)
        {
            // Samples the first piece finely enough for the stand-in's studies, and takes the closest approach.
            TxCurveMath second = new TxCurveMath(new[] { p2, q2 });
            double best = double.MaxValue;
            for (int k = 0; k <= 1000; k++)
            {
                TxVector p = p1 + (q1 - p1) * (k / 1000.0);
                best = System.Math.Min(best, (p - second.Project(p).Point).Norm);
            }
            return best;
        }
    }

    /// <summary>The part of a curve that runs from a start point to an end point. On a closed curve
    /// the direction's axis Z (along the tangent at the end point, or against it) says which way round;
    /// on an open curve the path runs from the start to the end.</summary>
    internal class TxCurvePath
    {
        private const double OnCurveTolerance = 0.01;
        private readonly TxCurveMath m_math;
        private readonly double m_start;
        private readonly double m_span;
        private readonly int m_sign;

        public TxCurvePath(TxCurveMath math, TxVector start, TxVector end, TxTransformation direction)
        {
            m_math = math;
            m_start = math.Project(start).TParam;
            double endParam = math.Project(end).TParam;
            if (math.IsClosed)
            {
                m_sign = direction == null || TxVector.DotProduct(direction.ZAxis, math.TangentAt(endParam)) >= 0 ? 1 : -1;
                double span = m_sign * (endParam - m_start);
                span -= System.Math.Floor(span);
                m_span = span < 1e-9 ? 1 : span;
            }
            else
            {
                m_sign = endParam >= m_start ? 1 : -1;
                m_span = System.Math.Abs(endParam - m_start);
            }
        }

        public bool IsFullLoop { get { return m_math.IsClosed && m_span == 1; } }

        public double Length { get { return m_span * m_math.Length; } }

        /// <summary>The distance along the path to the point; null when the point is not on the path.</summary>
        public double? DistanceOf(TxVector point)
        {
            TxParameterizedPoint projection = m_math.Project(point);
            if ((projection.Point - point).Norm > OnCurveTolerance)
            {
                return null;
            }
            double delta = m_sign * (projection.TParam - m_start);
            if (m_math.IsClosed)
            {
                delta -= System.Math.Floor(delta + 1e-12);
            }
            if (delta < -1e-9 || delta > m_span + 1e-9)
            {
                return null;
            }
            return System.Math.Max(0, delta) * m_math.Length;
        }

        /// <summary>The point at a distance along the path (wrapping round a closed curve).</summary>
        public TxVector PointAt(double distance)
        {
            double t = m_start + m_sign * distance / m_math.Length;
            if (m_math.IsClosed)
            {
                t -= System.Math.Floor(t);
            }
            return m_math.PointAt(t);
        }

        /// <summary>The start, the curve's points on the way in the path's order, and the end.</summary>
        public List<TxVector> OrderedVertices()
        {
            List<KeyValuePair<double, TxVector>> inner = new List<KeyValuePair<double, TxVector>>();
            int count = m_math.IsClosed ? m_math.Points.Length - 1 : m_math.Points.Length;
            for (int i = 0; i < count; i++)
            {
                double delta = m_sign * (m_math.ParameterOfVertex(i) - m_start);
                if (m_math.IsClosed)
                {
                    delta -= System.Math.Floor(delta);
                }
                if (delta > 1e-9 && delta < m_span - 1e-9)
                {
                    inner.Add(new KeyValuePair<double, TxVector>(delta, new TxVector(m_math.Points[i])));
                }
            }
            List<TxVector> vertices = new List<TxVector> { PointAt(0) };
            vertices.AddRange(inner.OrderBy(x => x.Key).Select(x => x.Value));
            vertices.Add(PointAt(Length));
            return vertices;
        }
    }
}
