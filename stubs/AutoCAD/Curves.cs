// Stand-in for the host: AutoCAD curves (Autodesk.AutoCAD.DatabaseServices: Line, Arc, Circle, Ellipse,
// Polyline, Polyline2d, Polyline3d and their vertices), written from the calls in src/.
// Lengths, points along the curves, areas and extents are computed from the geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    public enum Poly2dType { SimplePoly = 0 }

    public enum Poly3dType { SimplePoly = 0 }

    /// <summary>Angle and extent helpers shared by the curves.</summary>
    internal static class CurveMath
    {
        public const double TwoPi = 2 * Math.PI;

        /// <summary>The angle brought into [0, 2pi).</summary>
        public static double Normalize(double angle)
        {
            angle %= TwoPi;
            return angle < 0 ? angle + TwoPi : angle;
        }

        /// <summary>
        /// The end points and the axis-extreme points of c + u cos t + v sin t for t from t0 over
        /// sweep (sweep >= 0).
        /// </summary>
        public static IEnumerable<Point3d> ConicExtremes(Point3d c, Vector3d u, Vector3d v, double t0, double sweep)
        {
            Func<double, Point3d> at = t => c + u * Math.Cos(t) + v * Math.Sin(t);
            yield return at(t0);
            yield return at(t0 + sweep);
            var us = new[] { u.X, u.Y, u.Z };
            var vs = new[] { v.X, v.Y, v.Z };
            for (int k = 0; k < 3; k++)
            {
                if (us[k] == 0 && vs[k] == 0)
                {
                    continue;
                }
                var critical = Math.Atan2(vs[k], us[k]);
                foreach (var t in new[] { critical, critical + Math.PI })
                {
                    var rel = Normalize(t - t0);
                    if (rel <= sweep)
                    {
                        yield return at(t0 + rel);
                    }
                }
            }
        }

        /// <summary>Distance along a polygon chain (straight pieces) of the chain point nearest to p.</summary>
        public static double DistAlongChain(IList<Point3d> points, Point3d p)
        {
            double best = double.MaxValue, bestDist = 0, walked = 0;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var a = points[i];
                var d = points[i + 1] - a;
                var len = d.Length;
                var t = len == 0 ? 0 : Math.Max(0, Math.Min(len, (p - a).DotProduct(d) / len));
                var q = len == 0 ? a : a + d * (t / len);
                var gap = q.DistanceTo(p);
                if (gap < best)
                {
                    best = gap;
                    bestDist = walked + t;
                }
                walked += len;
            }
            return bestDist;
        }

        /// <summary>The point at a distance along a polygon chain (straight pieces).</summary>
        public static Point3d PointAlongChain(IList<Point3d> points, double value)
        {
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var len = points[i].DistanceTo(points[i + 1]);
                if (value <= len || i + 2 == points.Count)
                {
                    return len == 0 ? points[i] : points[i] + (points[i + 1] - points[i]) * (Math.Min(value, len) / len);
                }
                value -= len;
            }
            return points[0];
        }
    }

    /// <summary>
    /// One segment of a 2D polyline in the plane z = elevation: straight, or a circular arc given
    /// by its bulge (tan of a quarter of the included angle; positive turns counter-clockwise).
    /// </summary>
    internal sealed class BulgeSegment
    {
        public BulgeSegment(Point2d start, Point2d end, double bulge, double z)
        {
            Start = new Point3d(start.X, start.Y, z);
            End = new Point3d(end.X, end.Y, z);
            var chord = start.GetDistanceTo(end);
            if (bulge != 0 && chord > 0)
            {
                IsArc = true;
                Sweep = 4 * Math.Atan(bulge);
                Radius = chord * (1 + bulge * bulge) / (4 * Math.Abs(bulge));
                // The centre lies on the chord's perpendicular bisector, on the left for a positive bulge below a half circle.
                var nx = -(end.Y - start.Y) / chord;
                var ny = (end.X - start.X) / chord;
                var h = chord / 2 * (1 - bulge * bulge) / (2 * bulge);
                Center = new Point3d((start.X + end.X) / 2 + nx * h, (start.Y + end.Y) / 2 + ny * h, z);
                StartAngle = Math.Atan2(start.Y - Center.Y, start.X - Center.X);
            }
        }

        public Point3d Start { get; }
        public Point3d End { get; }
        public bool IsArc { get; }
        public Point3d Center { get; }
        public double Radius { get; }
        /// <summary>Angle of the start point about the centre, from the X axis.</summary>
        public double StartAngle { get; }
        /// <summary>Included angle, positive counter-clockwise.</summary>
        public double Sweep { get; }

        public double Length => IsArc ? Radius * Math.Abs(Sweep) : Start.DistanceTo(End);

        public Point3d PointAt(double dist)
        {
            if (IsArc)
            {
                var angle = StartAngle + Math.Sign(Sweep) * dist / Radius;
                return new Point3d(Center.X + Radius * Math.Cos(angle), Center.Y + Radius * Math.Sin(angle), Center.Z);
            }
            var len = Length;
            return len == 0 ? Start : Start + (End - Start) * (dist / len);
        }

        /// <summary>Distance along the segment of its point nearest to p.</summary>
        public double DistAt(Point3d p)
        {
            if (IsArc)
            {
                var rel = CurveMath.Normalize((Math.Atan2(p.Y - Center.Y, p.X - Center.X) - StartAngle) * Math.Sign(Sweep));
                var sweep = Math.Abs(Sweep);
                if (rel > sweep)
                {
                    rel = rel - sweep < CurveMath.TwoPi - rel ? sweep : 0;
                }
                return rel * Radius;
            }
            return CurveMath.DistAlongChain(new[] { Start, End }, p);
        }

        /// <summary>This segment's share of the signed (counter-clockwise positive) area of a closed outline.</summary>
        public double SignedArea
        {
            get
            {
                var area = (Start.X * End.Y - End.X * Start.Y) / 2;
                if (IsArc)
                {
                    var sweep = Math.Abs(Sweep);
                    area += Math.Sign(Sweep) * Radius * Radius / 2 * (sweep - Math.Sin(sweep));
                }
                return area;
            }
        }

        public CircularArc3d ToCircularArc()
        {
            // Clockwise arcs get the opposite normal, so the arc always runs from start to end counter-clockwise about its normal.
            var normal = Sweep > 0 ? Vector3d.ZAxis : new Vector3d(0, 0, -1);
            return new CircularArc3d(Center, normal, Start - Center, Radius, 0, Math.Abs(Sweep));
        }

        public IEnumerable<Point3d> ExtentPoints()
        {
            if (!IsArc)
            {
                return new[] { Start, End };
            }
            var t0 = Sweep > 0 ? StartAngle : StartAngle + Sweep;
            return CurveMath.ConicExtremes(Center, new Vector3d(Radius, 0, 0), new Vector3d(0, Radius, 0), t0, Math.Abs(Sweep));
        }
    }

    /// <summary>Measures along a list of segments.</summary>
    internal static class SegmentChain
    {
        public static double Length(IEnumerable<BulgeSegment> segments) => segments.Sum(s => s.Length);

        public static Point3d PointAtDist(IList<BulgeSegment> segments, double value)
        {
            Curve.CheckDistance(value, Length(segments));
            for (int i = 0; i < segments.Count; i++)
            {
                var len = segments[i].Length;
                if (value <= len || i == segments.Count - 1)
                {
                    return segments[i].PointAt(Math.Min(value, len));
                }
                value -= len;
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }

        public static double DistAtPoint(IList<BulgeSegment> segments, Point3d point)
        {
            double best = double.MaxValue, result = 0, walked = 0;
            foreach (var segment in segments)
            {
                var d = segment.DistAt(point);
                var gap = segment.PointAt(d).DistanceTo(point);
                if (gap < best)
                {
                    best = gap;
                    result = walked + d;
                }
                walked += segment.Length;
            }
            return result;
        }

        /// <summary>The area enclosed by the segments, closed by a straight line when they do not end at the start.</summary>
        public static double Area(IList<BulgeSegment> segments)
        {
            if (segments.Count == 0)
            {
                return 0;
            }
            var signed = segments.Sum(s => s.SignedArea);
            var first = segments[0].Start;
            var last = segments[segments.Count - 1].End;
            signed += (last.X * first.Y - first.X * last.Y) / 2;
            return Math.Abs(signed);
        }
    }

    public class Line : Curve
    {
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }

        public override Point3d StartPoint { get; set; }
        public override Point3d EndPoint { get; set; }
        public override bool Closed => false;
        public override double Length => StartPoint.DistanceTo(EndPoint);

        public override Point3d GetPointAtDist(double value)
        {
            CheckDistance(value, Length);
            return CurveMath.PointAlongChain(new[] { StartPoint, EndPoint }, value);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };

        internal override void MoveBy(Vector3d offset)
        {
            StartPoint += offset;
            EndPoint += offset;
        }
    }

    /// <summary>
    /// A circular arc; angles are measured counter-clockwise about Normal from the X direction of
    /// the normal's arbitrary axes, and the arc runs counter-clockwise from StartAngle to EndAngle.
    /// </summary>
    public class Arc : Curve
    {
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
            : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            Radius = radius;
            StartAngle = CurveMath.Normalize(startAngle);
            EndAngle = CurveMath.Normalize(endAngle);
        }

        public Point3d Center { get; private set; }
        public Vector3d Normal { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }

        /// <summary>The included angle, in (0, 2pi].</summary>
        public double TotalAngle
        {
            get
            {
                var sweep = EndAngle - StartAngle;
                return sweep <= 0 ? sweep + CurveMath.TwoPi : sweep;
            }
        }

        public override Point3d StartPoint => At(StartAngle);
        public override Point3d EndPoint => At(StartAngle + TotalAngle);
        public override double Length => Radius * TotalAngle;

        /// <summary>The area between the arc and its chord.</summary>
        public override double Area => Radius * Radius / 2 * (TotalAngle - Math.Sin(TotalAngle));

        public override Point3d GetPointAtDist(double value)
        {
            CheckDistance(value, Length);
            return At(StartAngle + value / Radius);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var (x, y) = Plane.ArbitraryAxes(Normal);
            return CurveMath.ConicExtremes(Center, x * Radius, y * Radius, StartAngle, TotalAngle);
        }

        internal override void MoveBy(Vector3d offset) { Center += offset; }

        private Point3d At(double angle)
        {
            var (x, y) = Plane.ArbitraryAxes(Normal);
            return Center + x * (Radius * Math.Cos(angle)) + y * (Radius * Math.Sin(angle));
        }
    }

    /// <summary>A full circle; it starts and ends at angle 0 of its normal's arbitrary axes.</summary>
    public class Circle : Curve
    {
        public Circle(Point3d center, Vector3d normal, double radius)
        {
            Center = center;
            Normal = normal.GetNormal();
            Radius = radius;
        }

        public Point3d Center { get; private set; }
        public Vector3d Normal { get; }
        public double Radius { get; }
        public double Circumference => CurveMath.TwoPi * Radius;
        public override double Length => Circumference;
        public override bool Closed => true;
        public override double Area => Math.PI * Radius * Radius;
        public override Point3d StartPoint => At(0);
        public override Point3d EndPoint => At(0);

        public override Point3d GetPointAtDist(double value)
        {
            CheckDistance(value, Length);
            return At(value / Radius);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var (x, y) = Plane.ArbitraryAxes(Normal);
            return CurveMath.ConicExtremes(Center, x * Radius, y * Radius, 0, CurveMath.TwoPi);
        }

        internal override void MoveBy(Vector3d offset) { Center += offset; }

        private Point3d At(double angle)
        {
            var (x, y) = Plane.ArbitraryAxes(Normal);
            return Center + x * (Radius * Math.Cos(angle)) + y * (Radius * Math.Sin(angle));
        }
    }

    /// <summary>
    /// An ellipse or elliptical arc. Its points are Center + MajorAxis cos p + MinorAxis sin p for
    /// the parameter p; the start and end angles (measured from the major axis) give the
    /// parameter range. Lengths are integrated numerically.
    /// </summary>
    public class Ellipse : Curve
    {
        private const int Steps = 256;
        private static readonly double[] GaussNodes = { -0.9061798459386640, -0.5384693101056831, 0, 0.5384693101056831, 0.9061798459386640 };
        private static readonly double[] GaussWeights = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };
        private readonly double startParam;
        private readonly double sweep;
        private readonly double[] cumulative = new double[Steps + 1];

        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            Center = center;
            Normal = unitNormal.GetNormal();
            MajorAxis = majorAxis;
            RadiusRatio = radiusRatio;
            StartAngle = startAngle;
            EndAngle = endAngle;
            startParam = ParamOfAngle(startAngle);
            var s = CurveMath.Normalize(ParamOfAngle(endAngle) - startParam);
            sweep = s <= 1e-12 ? CurveMath.TwoPi : s;
            for (int i = 0; i < Steps; i++)
            {
                cumulative[i + 1] = cumulative[i] + Integrate(ParamOfStep(i), ParamOfStep(i + 1));
            }
        }

        public Point3d Center { get; private set; }
        public Vector3d Normal { get; }
        public Vector3d MajorAxis { get; }
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis).GetNormal() * MinorRadius;
        public double RadiusRatio { get; }
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius => MajorRadius * RadiusRatio;
        public double StartAngle { get; }
        public double EndAngle { get; }
        public override Point3d StartPoint => At(startParam);
        public override Point3d EndPoint => Closed ? At(startParam) : At(startParam + sweep);
        public override bool Closed => sweep >= CurveMath.TwoPi - 1e-12;
        public override double Length => cumulative[Steps];

        /// <summary>The area of the ellipse, or for an arc the area between the arc and its chord.</summary>
        public override double Area => MajorRadius * MinorRadius / 2 * (sweep - Math.Sin(sweep));

        public override Point3d GetPointAtDist(double value)
        {
            CheckDistance(value, Length);
            return At(ParamAtDist(value));
        }

        internal override IEnumerable<Point3d> ExtentPoints() => CurveMath.ConicExtremes(Center, MajorAxis, MinorAxis, startParam, sweep);

        internal override void MoveBy(Vector3d offset) { Center += offset; }

        /// <summary>The parameter of the point seen at this angle from the major axis.</summary>
        private double ParamOfAngle(double angle) => Math.Atan2(Math.Sin(angle), RadiusRatio * Math.Cos(angle));

        private double ParamOfStep(int i) => startParam + sweep * i / Steps;

        private Point3d At(double param) => Center + MajorAxis * Math.Cos(param) + MinorAxis * Math.Sin(param);

        private double Speed(double param) => (MajorAxis * -Math.Sin(param) + MinorAxis * Math.Cos(param)).Length;

        private double Integrate(double from, double to)
        {
            double half = (to - from) / 2, mid = (to + from) / 2, sum = 0;
            for (int k = 0; k < GaussNodes.Length; k++)
            {
                sum += GaussWeights[k] * Speed(mid + half * GaussNodes[k]);
            }
            return sum * half;
        }

        private double ParamAtDist(double dist)
        {
            var i = Array.BinarySearch(cumulative, dist);
            if (i < 0) i = ~i - 1;
            i = Math.Max(0, Math.Min(Steps - 1, i));
            double from = ParamOfStep(i), to = ParamOfStep(i + 1);
            var stepLength = cumulative[i + 1] - cumulative[i];
            var param = stepLength == 0 ? from : from + (to - from) * (dist - cumulative[i]) / stepLength;
            for (int k = 0; k < 4; k++)
            {
                var speed = Speed(param);
                if (speed == 0) break;
                param -= (cumulative[i] + Integrate(from, param) - dist) / speed;
            }
            return param;
        }
    }

    /// <summary>A lightweight polyline in the XY plane at its Elevation; segments may be arcs given by bulges.</summary>
    public class Polyline : Curve
    {
        private struct PolylineVertex
        {
            public Point2d Point;
            public double Bulge;
        }

        private List<PolylineVertex> vertices = new List<PolylineVertex>();
        private bool closed;

        public Polyline() { }

        public int NumberOfVertices => vertices.Count;
        public double Elevation { get; set; }
        public override bool Closed { get => closed; set => closed = value; }

        /// <summary>
        /// The start and end widths are ignored in this stub, whereas AutoCAD's Polyline stores
        /// them for each vertex and returns them from GetStartWidthAt and GetEndWidthAt.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, new PolylineVertex { Point = pt, Bulge = bulge });

        public Point2d GetPoint2dAt(int value) => vertices[value].Point;
        public Point3d GetPoint3dAt(int value) => new Point3d(vertices[value].Point.X, vertices[value].Point.Y, Elevation);
        public double GetBulgeAt(int index) => vertices[index].Bulge;

        public SegmentType GetSegmentType(int index)
        {
            if (vertices.Count == 1)
            {
                return SegmentType.Point;
            }
            if (index >= SegmentCount)
            {
                return SegmentType.Empty;
            }
            var segment = Segment(index);
            if (segment.Start == segment.End)
            {
                return SegmentType.Coincident;
            }
            return segment.IsArc ? SegmentType.Arc : SegmentType.Line;
        }

        /// <summary>The arc segment that starts at the vertex; its angles run from its ReferenceVector (the direction to the start vertex).</summary>
        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc)
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            }
            return Segment(index).ToCircularArc();
        }

        public override Point3d StartPoint => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0);
        public override Point3d EndPoint => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(closed ? 0 : vertices.Count - 1);
        public override double Length => SegmentChain.Length(Segments());
        public override double Area => SegmentChain.Area(Segments().ToList());
        public override Point3d GetPointAtDist(double value) => SegmentChain.PointAtDist(Segments().ToList(), value);

        internal override IEnumerable<Point3d> ExtentPoints() =>
            vertices.Count == 1 ? new[] { GetPoint3dAt(0) } : Segments().SelectMany(s => s.ExtentPoints());

        internal override void MoveBy(Vector3d offset)
        {
            vertices = vertices.Select(v => new PolylineVertex { Point = new Point2d(v.Point.X + offset.X, v.Point.Y + offset.Y), Bulge = v.Bulge }).ToList();
            Elevation += offset.Z;
        }

        public override object Clone()
        {
            var copy = (Polyline)base.Clone();
            copy.vertices = new List<PolylineVertex>(vertices);
            return copy;
        }

        private int SegmentCount => vertices.Count < 2 ? 0 : (closed ? vertices.Count : vertices.Count - 1);

        private BulgeSegment Segment(int index) =>
            new BulgeSegment(vertices[index].Point, vertices[(index + 1) % vertices.Count].Point, vertices[index].Bulge, Elevation);

        private IEnumerable<BulgeSegment> Segments() => Enumerable.Range(0, SegmentCount).Select(Segment);
    }

    /// <summary>A vertex of a Polyline2d; Position carries the polyline's elevation as Z.</summary>
    public class Vertex2d : Entity
    {
        public Vertex2d(Point3d position, double bulge)
        {
            Position = position;
            Bulge = bulge;
        }

        public Point3d Position { get; set; }
        public double Bulge { get; set; }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
        internal override void MoveBy(Vector3d offset) { Position += offset; }
    }

    /// <summary>
    /// A 2D polyline whose vertices are objects of their own; enumerating it yields the vertex
    /// ObjectIds (null ids until the polyline is in a drawing).
    /// </summary>
    public class Polyline2d : Curve, IEnumerable
    {
        private List<Vertex2d> vertices;
        private double elevation;
        private bool closed;

        /// <summary>
        /// This stub ignores the type and the start and end widths and builds every polyline as a
        /// simple one. AutoCAD's Polyline2d keeps the default widths and also supports fit-curve
        /// and spline types; this stub's Poly2dType defines only SimplePoly.
        /// </summary>
        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed, double startWidth, double endWidth, DoubleCollection bulges)
        {
            this.elevation = elevation;
            this.closed = closed;
            this.vertices = new List<Vertex2d>();
            for (int i = 0; i < vertices.Count; i++)
            {
                var p = vertices[i];
                var bulge = bulges != null && i < bulges.Count ? bulges[i] : 0;
                this.vertices.Add(new Vertex2d(new Point3d(p.X, p.Y, elevation), bulge));
            }
        }

        public override bool Closed { get => closed; set => closed = value; }

        public double Elevation
        {
            get => elevation;
            set
            {
                elevation = value;
                foreach (var v in vertices)
                {
                    v.Position = new Point3d(v.Position.X, v.Position.Y, value);
                }
            }
        }

        public override Point3d StartPoint => vertices.Count == 0 ? Point3d.Origin : vertices[0].Position;
        public override Point3d EndPoint => vertices.Count == 0 ? Point3d.Origin : vertices[closed ? 0 : vertices.Count - 1].Position;
        public override double Length => SegmentChain.Length(Segments());
        public override double Area => SegmentChain.Area(Segments().ToList());
        public override Point3d GetPointAtDist(double value) => SegmentChain.PointAtDist(Segments().ToList(), value);

        public IEnumerator GetEnumerator() => vertices.Select(v => (object)v.ObjectId).GetEnumerator();

        internal override IEnumerable<DBObject> SubObjects() => vertices;
        internal override IEnumerable<Point3d> ExtentPoints() =>
            vertices.Count == 1 ? new[] { vertices[0].Position } : Segments().SelectMany(s => s.ExtentPoints());

        internal override void MoveBy(Vector3d offset)
        {
            foreach (var v in vertices)
            {
                v.MoveBy(offset);
            }
            elevation += offset.Z;
        }

        public override object Clone()
        {
            var copy = (Polyline2d)base.Clone();
            copy.vertices = vertices.Select(v => (Vertex2d)v.Clone()).ToList();
            return copy;
        }

        private IEnumerable<BulgeSegment> Segments()
        {
            var count = vertices.Count < 2 ? 0 : (closed ? vertices.Count : vertices.Count - 1);
            for (int i = 0; i < count; i++)
            {
                var a = vertices[i];
                var b = vertices[(i + 1) % vertices.Count];
                yield return new BulgeSegment(new Point2d(a.Position.X, a.Position.Y), new Point2d(b.Position.X, b.Position.Y), a.Bulge, elevation);
            }
        }
    }

    /// <summary>A vertex of a Polyline3d.</summary>
    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d(Point3d position) { Position = position; }

        public Point3d Position { get; set; }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
        internal override void MoveBy(Vector3d offset) { Position += offset; }
    }

    /// <summary>
    /// A 3D polyline of straight segments whose vertices are objects of their own; enumerating it
    /// yields the vertex ObjectIds (null ids until the polyline is in a drawing).
    /// </summary>
    public class Polyline3d : Curve, IEnumerable
    {
        private List<PolylineVertex3d> vertices;
        private bool closed;

        /// <summary>
        /// This stub ignores the type argument and always joins the vertices by straight segments.
        /// AutoCAD's Poly3dType also offers quadratic and cubic spline polylines, which this stub's
        /// enum lacks.
        /// </summary>
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            this.closed = closed;
            this.vertices = new List<PolylineVertex3d>();
            foreach (Point3d p in vertices)
            {
                this.vertices.Add(new PolylineVertex3d(p));
            }
        }

        public override bool Closed { get => closed; set => closed = value; }
        public override Point3d StartPoint => vertices.Count == 0 ? Point3d.Origin : vertices[0].Position;
        public override Point3d EndPoint => vertices.Count == 0 ? Point3d.Origin : vertices[closed ? 0 : vertices.Count - 1].Position;

        public override double Length
        {
            get
            {
                var points = Chain();
                double length = 0;
                for (int i = 0; i + 1 < points.Count; i++)
                {
                    length += points[i].DistanceTo(points[i + 1]);
                }
                return length;
            }
        }

        /// <summary>The area the vertices enclose (closed by a straight line), measured in their plane.</summary>
        public override double Area
        {
            get
            {
                var sum = new Vector3d(0, 0, 0);
                for (int i = 0; i < vertices.Count; i++)
                {
                    sum += (vertices[i].Position - Point3d.Origin).CrossProduct(vertices[(i + 1) % vertices.Count].Position - Point3d.Origin);
                }
                return sum.Length / 2;
            }
        }

        public override Point3d GetPointAtDist(double value)
        {
            CheckDistance(value, Length);
            return CurveMath.PointAlongChain(Chain(), value);
        }

        public IEnumerator GetEnumerator() => vertices.Select(v => (object)v.ObjectId).GetEnumerator();

        internal override IEnumerable<DBObject> SubObjects() => vertices;
        internal override IEnumerable<Point3d> ExtentPoints() => vertices.Select(v => v.Position);

        internal override void MoveBy(Vector3d offset)
        {
            foreach (var v in vertices)
            {
                v.MoveBy(offset);
            }
        }

        public override object Clone()
        {
            var copy = (Polyline3d)base.Clone();
            copy.vertices = vertices.Select(v => (PolylineVertex3d)v.Clone()).ToList();
            return copy;
        }

        /// <summary>The vertex positions, with the first repeated at the end when closed.</summary>
        private List<Point3d> Chain()
        {
            var points = vertices.Select(v => v.Position).ToList();
            if (closed && points.Count > 1)
            {
                points.Add(points[0]);
            }
            return points;
        }
    }
}
