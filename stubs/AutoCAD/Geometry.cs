// Stand-in for the host: AutoCAD geometry (Autodesk.AutoCAD.Geometry), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d other) => (other - this).Length;

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
        public bool Equals(Point3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }

    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double GetDistanceTo(Point2d other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        public bool Equals(Point2d other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Point2d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { var l = Length; return new Vector3d(X / l, Y / l, Z / l); }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        /// <summary>
        /// The angle of this vector, projected on the plane, measured counter-clockwise about the
        /// plane's normal from the plane's X axis (AutoCAD's arbitrary axis algorithm).
        /// </summary>
        public double AngleOnPlane(Plane plane)
        {
            var (xAxis, yAxis) = Plane.ArbitraryAxes(plane.Normal);
            var angle = Math.Atan2(DotProduct(yAxis), DotProduct(xAxis));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }
    }

    public class Plane
    {
        /// <summary>
        /// The origin argument is ignored, so this stub keeps only the unit normal, while AutoCAD's
        /// Plane also keeps the point it passes through.
        /// </summary>
        public Plane(Point3d origin, Vector3d normal) { Normal = normal.GetNormal(); }
        public Vector3d Normal { get; }

        /// <summary>AutoCAD's arbitrary axis algorithm: the X and Y directions of a plane with this normal.</summary>
        internal static (Vector3d, Vector3d) ArbitraryAxes(Vector3d normal)
        {
            var n = normal.GetNormal();
            var x = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64)
                ? Vector3d.YAxis.CrossProduct(n).GetNormal()
                : Vector3d.ZAxis.CrossProduct(n).GetNormal();
            return (x, n.CrossProduct(x).GetNormal());
        }
    }

    public class Point3dCollection : IEnumerable
    {
        private readonly List<Point3d> points = new List<Point3d>();
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] values) { points.AddRange(values); }
        public int Count => points.Count;
        public Point3d this[int index] { get => points[index]; set => points[index] = value; }
        public int Add(Point3d value) { points.Add(value); return points.Count - 1; }
        public bool Contains(Point3d value) => points.Contains(value);
        public void Clear() => points.Clear();
        public IEnumerator GetEnumerator() => points.GetEnumerator();
    }

    /// <summary>
    /// A circular arc in space: its angles are measured counter-clockwise about Normal from
    /// ReferenceVector.
    /// </summary>
    public class CircularArc3d
    {
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            ReferenceVector = referenceVector.GetNormal();
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
    }

    public class DoubleCollection : IEnumerable
    {
        /// <summary>
        /// Nothing here adds values, so this stub's collection is always empty, with Count 0, while
        /// AutoCAD's DoubleCollection can be filled with Add.
        /// </summary>
        private readonly List<double> values = new List<double>();
        public int Count => values.Count;
        public double this[int index] => values[index];
        public IEnumerator GetEnumerator() => values.GetEnumerator();
    }
}
