// Stand-in for the host: MapGuide geometry (OSGeo.MapGuide: coordinates, geometries, the geometry
// factory, Buffer), written from the calls in src/ and the GIS exporters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OSGeo.MapGuide
{
    /// <summary>The geometry type codes of MapGuide (MgGeometry.GeometryType).</summary>
    public static class MgGeometryType
    {
        public const int Point = 1;
        public const int LineString = 2;
        public const int Polygon = 3;
        public const int MultiPolygon = 6;
        public const int CurveString = 10;
        public const int CurvePolygon = 11;
        public const int MultiCurvePolygon = 13;
    }

    /// <summary>A list of MapGuide objects (the MapGuide collections share these members).</summary>
    public abstract class MgCollection<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();
        public void Add(T value) { Items.Add(value); }
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A position; an XY coordinate has no Z, and GetZ gives NaN for it.</summary>
    public class MgCoordinate
    {
        private readonly double x, y, z;

        internal MgCoordinate(double x, double y, double z, bool hasZ)
        {
            this.x = x;
            this.y = y;
            this.z = hasZ ? z : double.NaN;
            HasZ = hasZ;
        }

        internal bool HasZ { get; }
        public double GetX() => x;
        public double GetY() => y;
        public double GetZ() => z;
        public double X => x;
        public double Y => y;
        public double Z => z;

        internal bool SamePosition(MgCoordinate other) =>
            x == other.x && y == other.y && (z == other.z || (double.IsNaN(z) && double.IsNaN(other.z)));
    }

    public class MgCoordinateCollection : MgCollection<MgCoordinate> { }

    public class MgCoordinateIterator
    {
        private readonly IList<MgCoordinate> coordinates;
        private int index = -1;
        internal MgCoordinateIterator(IList<MgCoordinate> coordinates) { this.coordinates = coordinates; }
        public bool MoveNext() => ++index < coordinates.Count;
        public MgCoordinate GetCurrent() => coordinates[index];
    }

    /// <summary>Placeholder for the measure that Buffer takes (src/ passes null).</summary>
    public abstract class MgMeasure { }

    /// <summary>Base of geometries and their parts; GetCoordinates walks every coordinate.</summary>
    public abstract class MgGeometricEntity
    {
        internal abstract IEnumerable<MgCoordinate> Coordinates();
        public MgCoordinateIterator GetCoordinates() => new MgCoordinateIterator(Coordinates().ToList());

        /// <summary>Whether the first and last coordinates are the same position.</summary>
        internal static bool Closes(IEnumerable<MgCoordinate> coordinates)
        {
            var list = coordinates.ToList();
            return list.Count > 1 && list[0].SamePosition(list[list.Count - 1]);
        }
    }

    public abstract class MgGeometry : MgGeometricEntity
    {
        public abstract int GeometryType { get; }
        public virtual bool IsClosed() => false;

        /// <summary>A polygon around the geometry at the given distance (see GeometryBuffer).</summary>
        public MgGeometry Buffer(double offset, MgMeasure measure) => GeometryBuffer.Around(this, offset);
    }

    public class MgPoint : MgGeometry
    {
        private readonly MgCoordinate coordinate;
        internal MgPoint(MgCoordinate coordinate) { this.coordinate = coordinate; }
        public override int GeometryType => MgGeometryType.Point;
        public MgCoordinate GetCoordinate() => coordinate;
        internal override IEnumerable<MgCoordinate> Coordinates() { yield return coordinate; }
    }

    public class MgLineString : MgGeometry
    {
        internal readonly List<MgCoordinate> Points;
        internal MgLineString(IEnumerable<MgCoordinate> points) { Points = points.ToList(); }
        public override int GeometryType => MgGeometryType.LineString;
        public override bool IsClosed() => Closes(Points);
        internal override IEnumerable<MgCoordinate> Coordinates() => Points;
    }

    public class MgCurveString : MgGeometry
    {
        internal readonly List<MgCurveSegment> Segments;
        internal MgCurveString(IEnumerable<MgCurveSegment> segments) { Segments = segments.ToList(); }
        public override int GeometryType => MgGeometryType.CurveString;
        public override bool IsClosed() => Closes(Coordinates());
        internal override IEnumerable<MgCoordinate> Coordinates() => MgCurveSegment.Chain(Segments);
    }

    public class MgPolygon : MgGeometry
    {
        private readonly MgLinearRing exterior;
        private readonly List<MgLinearRing> interior;

        internal MgPolygon(MgLinearRing exterior, IEnumerable<MgLinearRing> interior)
        {
            this.exterior = exterior;
            this.interior = interior?.ToList() ?? new List<MgLinearRing>();
        }

        public override int GeometryType => MgGeometryType.Polygon;
        public override bool IsClosed() => true;
        public MgLinearRing GetExteriorRing() => exterior;
        public int GetInteriorRingCount() => interior.Count;
        public MgLinearRing GetInteriorRing(int index) => interior[index];

        /// <summary>The exterior ring's coordinates, then each interior ring's.</summary>
        internal override IEnumerable<MgCoordinate> Coordinates() =>
            exterior.Coordinates().Concat(interior.SelectMany(r => r.Coordinates()));
    }

    public class MgCurvePolygon : MgGeometry
    {
        private readonly MgCurveRing exterior;
        private readonly List<MgCurveRing> interior;

        internal MgCurvePolygon(MgCurveRing exterior, IEnumerable<MgCurveRing> interior)
        {
            this.exterior = exterior;
            this.interior = interior?.ToList() ?? new List<MgCurveRing>();
        }

        public override int GeometryType => MgGeometryType.CurvePolygon;
        public override bool IsClosed() => true;
        public MgCurveRing GetExteriorRing() => exterior;
        public int GetInteriorRingCount() => interior.Count;
        public MgCurveRing GetInteriorRing(int index) => interior[index];

        internal override IEnumerable<MgCoordinate> Coordinates() =>
            exterior.Coordinates().Concat(interior.SelectMany(r => r.Coordinates()));
    }

    /// <summary>Base of the multi geometries: their members, in order.</summary>
    public abstract class MgAggregateGeometry : MgGeometry
    {
        internal readonly List<MgGeometry> Members;
        internal MgAggregateGeometry(IEnumerable<MgGeometry> members) { Members = members.ToList(); }
        public int GetCount() => Members.Count;
        public override bool IsClosed() => Members.All(m => m.IsClosed());
        internal override IEnumerable<MgCoordinate> Coordinates() => Members.SelectMany(m => m.Coordinates());
    }

    public class MgMultiPolygon : MgAggregateGeometry
    {
        internal MgMultiPolygon(IEnumerable<MgPolygon> polygons) : base(polygons) { }
        public override int GeometryType => MgGeometryType.MultiPolygon;
        public MgPolygon GetPolygon(int index) => (MgPolygon)Members[index];
    }

    public class MgMultiCurvePolygon : MgAggregateGeometry
    {
        internal MgMultiCurvePolygon(IEnumerable<MgCurvePolygon> polygons) : base(polygons) { }
        public override int GeometryType => MgGeometryType.MultiCurvePolygon;
        public MgCurvePolygon GetCurvePolygon(int index) => (MgCurvePolygon)Members[index];
    }

    /// <summary>Base of rings and curve segments, the parts geometries are made of.</summary>
    public abstract class MgGeometryComponent : MgGeometricEntity { }

    public abstract class MgRing : MgGeometryComponent { }

    public class MgLinearRing : MgRing
    {
        internal readonly List<MgCoordinate> Points;
        internal MgLinearRing(IEnumerable<MgCoordinate> points) { Points = points.ToList(); }
        internal override IEnumerable<MgCoordinate> Coordinates() => Points;
    }

    public class MgCurveRing : MgRing
    {
        internal readonly List<MgCurveSegment> Segments;
        internal MgCurveRing(IEnumerable<MgCurveSegment> segments) { Segments = segments.ToList(); }
        internal override IEnumerable<MgCoordinate> Coordinates() => MgCurveSegment.Chain(Segments);
    }

    public abstract class MgCurveSegment : MgGeometryComponent
    {
        internal abstract MgCoordinate Start { get; }

        /// <summary>The coordinates of consecutive segments, each shared end point once.</summary>
        internal static IEnumerable<MgCoordinate> Chain(IEnumerable<MgCurveSegment> segments)
        {
            var first = true;
            foreach (var segment in segments)
            {
                foreach (var coordinate in segment.Coordinates().Skip(first ? 0 : 1))
                {
                    yield return coordinate;
                }
                first = false;
            }
        }
    }

    public class MgLinearSegment : MgCurveSegment
    {
        internal readonly List<MgCoordinate> Points;
        internal MgLinearSegment(IEnumerable<MgCoordinate> points) { Points = points.ToList(); }
        internal override MgCoordinate Start => Points[0];
        internal override IEnumerable<MgCoordinate> Coordinates() => Points;
    }

    /// <summary>
    /// A circular arc from the start through the control point to the end. Its coordinates are
    /// the arc densified in steps of at most 10 degrees, from the start exactly to the end exactly
    /// (Z goes linearly from start to end); three points in a line give start, control, end.
    /// </summary>
    public class MgArcSegment : MgCurveSegment
    {
        internal readonly MgCoordinate StartPoint, EndPoint, ControlPoint;

        internal MgArcSegment(MgCoordinate start, MgCoordinate end, MgCoordinate control)
        {
            StartPoint = start;
            EndPoint = end;
            ControlPoint = control;
        }

        internal override MgCoordinate Start => StartPoint;

        internal override IEnumerable<MgCoordinate> Coordinates()
        {
            double ax = StartPoint.X, ay = StartPoint.Y;
            double bx = ControlPoint.X, by = ControlPoint.Y;
            double cx = EndPoint.X, cy = EndPoint.Y;
            var d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            var scale = Math.Max(1.0, Math.Abs(ax) + Math.Abs(ay) + Math.Abs(bx) + Math.Abs(by) + Math.Abs(cx) + Math.Abs(cy));
            if (Math.Abs(d) < 1e-12 * scale * scale)
            {
                return new[] { StartPoint, ControlPoint, EndPoint };
            }

            // Centre of the circle through the three points.
            var a2 = ax * ax + ay * ay;
            var b2 = bx * bx + by * by;
            var c2 = cx * cx + cy * cy;
            var ux = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
            var uy = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
            var radius = Math.Sqrt((ax - ux) * (ax - ux) + (ay - uy) * (ay - uy));

            var startAngle = Math.Atan2(ay - uy, ax - ux);
            var toEnd = Normalize(Math.Atan2(cy - uy, cx - ux) - startAngle);
            var toControl = Normalize(Math.Atan2(by - uy, bx - ux) - startAngle);
            // Counter-clockwise when the control point lies on the way to the end, else clockwise.
            var sweep = toControl < toEnd ? toEnd : toEnd - 2 * Math.PI;

            var steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 18)));
            var points = new List<MgCoordinate> { StartPoint };
            for (var i = 1; i < steps; i++)
            {
                var angle = startAngle + sweep * i / steps;
                var z = StartPoint.Z + (EndPoint.Z - StartPoint.Z) * i / steps;
                points.Add(new MgCoordinate(ux + radius * Math.Cos(angle), uy + radius * Math.Sin(angle), z, StartPoint.HasZ));
            }
            points.Add(EndPoint);
            return points;
        }

        private static double Normalize(double angle)
        {
            angle %= 2 * Math.PI;
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }
    }

    public class MgLinearRingCollection : MgCollection<MgLinearRing> { }
    public class MgPolygonCollection : MgCollection<MgPolygon> { }

    public class MgGeometryFactory
    {
        public MgCoordinate CreateCoordinateXYZ(double x, double y, double z) => new MgCoordinate(x, y, z, true);
        public MgCoordinate CreateCoordinateXY(double x, double y) => new MgCoordinate(x, y, double.NaN, false);
        public MgPoint CreatePoint(MgCoordinate coordinate) => new MgPoint(coordinate);
        public MgLineString CreateLineString(MgCoordinateCollection coordinates) => new MgLineString(coordinates);
        public MgLinearRing CreateLinearRing(MgCoordinateCollection coordinates) => new MgLinearRing(coordinates);
        public MgPolygon CreatePolygon(MgLinearRing outerRing, MgLinearRingCollection innerRings) => new MgPolygon(outerRing, innerRings);
        public MgMultiPolygon CreateMultiPolygon(MgPolygonCollection polygons) => new MgMultiPolygon(polygons);
    }

    /// <summary>
    /// Buffer of the stand-in: a point gives a 16-sided polygon of that radius; a line or curve
    /// string gives the outline offset by the distance on both sides (mitred corners, square
    /// ends); a polygon gives its rings moved outward (holes shrink). Vertices keep their Z.
    /// Multi geometries are not handled.
    /// </summary>
    internal static class GeometryBuffer
    {
        internal static MgPolygon Around(MgGeometry geometry, double distance)
        {
            switch (geometry)
            {
                case MgPoint point:
                    return Circle(point.GetCoordinate(), distance);
                case MgLineString _:
                case MgCurveString _:
                    var points = Distinct(geometry.Coordinates());
                    if (points.Count == 1)
                    {
                        return Circle(points[0], distance);
                    }
                    var outline = OffsetLeft(points, distance, false);
                    outline.AddRange(OffsetLeft(Enumerable.Reverse(points).ToList(), distance, false));
                    return Polygon(outline, null);
                case MgPolygon polygon:
                    return Polygon(Grow(polygon.GetExteriorRing().Coordinates(), distance),
                        Enumerable.Range(0, polygon.GetInteriorRingCount()).Select(i => Grow(polygon.GetInteriorRing(i).Coordinates(), -distance)));
                case MgCurvePolygon polygon:
                    return Polygon(Grow(polygon.GetExteriorRing().Coordinates(), distance),
                        Enumerable.Range(0, polygon.GetInteriorRingCount()).Select(i => Grow(polygon.GetInteriorRing(i).Coordinates(), -distance)));
                // Multi geometries such as MgMultiPolygon and MgMultiCurvePolygon land here and
                // throw NotSupportedException in this stub, whereas MapGuide's Buffer accepts them
                // and returns a buffered geometry.
                default:
                    throw new NotSupportedException("Buffer of geometry type " + geometry.GeometryType);
            }
        }

        private static MgPolygon Circle(MgCoordinate centre, double radius)
        {
            var points = Enumerable.Range(0, 16)
                .Select(i => new MgCoordinate(centre.X + radius * Math.Cos(i * Math.PI / 8), centre.Y + radius * Math.Sin(i * Math.PI / 8), centre.Z, centre.HasZ))
                .ToList();
            return Polygon(points, null);
        }

        /// <summary>A polygon from open rings (the first point is repeated at the end).</summary>
        private static MgPolygon Polygon(List<MgCoordinate> exterior, IEnumerable<List<MgCoordinate>> interior)
        {
            MgLinearRing Ring(List<MgCoordinate> points) => new MgLinearRing(points.Concat(new[] { points[0] }));
            return new MgPolygon(Ring(exterior), interior?.Select(Ring));
        }

        /// <summary>The ring moved outward by the distance (inward when negative), left open.</summary>
        private static List<MgCoordinate> Grow(IEnumerable<MgCoordinate> ring, double distance)
        {
            var points = Distinct(ring);
            if (points.Count > 1 && points[0].SamePosition(points[points.Count - 1]))
            {
                points.RemoveAt(points.Count - 1);
            }
            double area = 0;
            for (var i = 0; i < points.Count; i++)
            {
                var next = points[(i + 1) % points.Count];
                area += points[i].X * next.Y - next.X * points[i].Y;
            }
            // Left of a counter-clockwise ring is its inside.
            return OffsetLeft(points, area > 0 ? -distance : distance, true);
        }

        private static List<MgCoordinate> Distinct(IEnumerable<MgCoordinate> coordinates)
        {
            var result = new List<MgCoordinate>();
            foreach (var c in coordinates)
            {
                if (result.Count == 0 || c.X != result[result.Count - 1].X || c.Y != result[result.Count - 1].Y)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>Each vertex moved to the left of the path by the distance, mitred at corners.</summary>
        private static List<MgCoordinate> OffsetLeft(List<MgCoordinate> points, double distance, bool closed)
        {
            var result = new List<MgCoordinate>();
            var n = points.Count;
            for (var i = 0; i < n; i++)
            {
                var hasBefore = closed || i > 0;
                var hasAfter = closed || i < n - 1;
                var before = hasBefore ? Normal(points[(i - 1 + n) % n], points[i]) : Normal(points[i], points[i + 1]);
                var after = hasAfter ? Normal(points[i], points[(i + 1) % n]) : before;
                double mx = before.Item1 + after.Item1, my = before.Item2 + after.Item2;
                var length = Math.Sqrt(mx * mx + my * my);
                if (length < 1e-12)
                {
                    mx = before.Item1;
                    my = before.Item2;
                }
                else
                {
                    mx /= length;
                    my /= length;
                }
                var miter = distance / Math.Max(mx * before.Item1 + my * before.Item2, 0.25);
                result.Add(new MgCoordinate(points[i].X + mx * miter, points[i].Y + my * miter, points[i].Z, points[i].HasZ));
            }
            return result;
        }

        /// <summary>The unit normal to the left of the segment from a to b.</summary>
        private static Tuple<double, double> Normal(MgCoordinate a, MgCoordinate b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var length = Math.Sqrt(dx * dx + dy * dy);
            return Tuple.Create(-dy / length, dx / length);
        }
    }
}
