// Stand-in for the host: Civil 3D surfaces (Surface, TinSurface, TinVolumeSurface and their
// triangles and statistics in Autodesk.Civil.DatabaseServices; CivilDocument.GetSurfaceIds; the
// COM volume surface in Autodesk.AECC.Interop.Land), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        /// <summary>The drawing's surfaces.</summary>
        public ObjectIdCollection GetSurfaceIds() =>
            new ObjectIdCollection(Database.Objects.OfType<Surface>().Select(s => s.ObjectId));
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public abstract class Surface : Entity
    {
        /// <summary>The surface's triangles, three corners each, counter-clockwise in plan.</summary>
        internal abstract List<Point3d[]> Triangles();

        internal override IEnumerable<Point3d> ExtentPoints() => Triangles().SelectMany(t => t);
    }

    /// <summary>A TIN surface: the Delaunay triangulation (in plan) of the points added to it.</summary>
    public class TinSurface : Surface
    {
        private readonly List<Point3d> points = new List<Point3d>();
        private List<int[]> triangles = new List<int[]>();

        private TinSurface() { }

        /// <summary>Adds an empty TIN surface of that name to the model space of the drawing.</summary>
        public static ObjectId Create(Database database, string surfaceName) =>
            AddToModelSpace(database, new TinSurface { Name = surfaceName });

        /// <summary>Adds the points and triangulates again; a point at the plan position of one already there is left out.</summary>
        public void AddVertices(Point3dCollection vertices)
        {
            foreach (Point3d p in vertices)
            {
                if (!points.Any(q => q.X == p.X && q.Y == p.Y))
                {
                    points.Add(p);
                }
            }
            triangles = Tin.Triangulate(points);
        }

        /// <summary>The triangles; the stand-in has no hidden ones.</summary>
        public TinSurfaceTriangleCollection GetTriangles(bool includeInvisible) =>
            new TinSurfaceTriangleCollection(Triangles().Select(t => new TinSurfaceTriangle(t)).ToList());

        public TerrainSurfaceProperties GetTerrainProperties() => new TerrainSurfaceProperties(Triangles());

        /// <summary>
        /// Adds to model space one solid per triangle: a prism from the triangle down to the same
        /// triangle depth lower, on the layer and with the colour index given.
        /// </summary>
        public ObjectIdCollection CreateSolidsAtDepth(double depth, string layer, ushort penIndex)
        {
            if (depth <= 0)
            {
                throw new ArgumentException("Depth must be positive.");
            }
            var ids = new ObjectIdCollection();
            foreach (var t in Triangles())
            {
                var down = new Vector3d(0, 0, -depth);
                Point3d a = t[0], b = t[1], c = t[2], a2 = a + down, b2 = b + down, c2 = c + down;
                var faces = new List<Point3d[]>
                {
                    new[] { a, b, c }, new[] { a2, c2, b2 },
                    new[] { a, a2, b2 }, new[] { a, b2, b },
                    new[] { b, b2, c2 }, new[] { b, c2, c },
                    new[] { c, c2, a2 }, new[] { c, a2, a },
                };
                var solid = new Solid3d(faces) { Layer = layer, Color = Color.FromColorIndex(ColorMethod.ByAci, (short)penIndex) };
                ids.Add(AddToModelSpace(OwnerDatabase, solid));
            }
            return ids;
        }

        internal override List<Point3d[]> Triangles() =>
            triangles.Select(t => new[] { points[t[0]], points[t[1]], points[t[2]] }).ToList();
    }

    /// <summary>
    /// The difference of two TIN surfaces where both exist: its elevation is the comparison
    /// surface's minus the base surface's, on a triangulation of both surfaces' points and of the
    /// crossings of their edges. It follows the two surfaces as they change.
    /// </summary>
    public sealed class TinVolumeSurface : Surface
    {
        private ObjectId baseSurface;
        private ObjectId comparisonSurface;

        private TinVolumeSurface() { }

        /// <summary>Adds a volume surface of two TIN surfaces to the model space of their drawing.</summary>
        public static ObjectId Create(string surfaceName, ObjectId baseSurface, ObjectId comparisonSurface)
        {
            if (!(baseSurface.Target is TinSurface) || !(comparisonSurface.Target is TinSurface))
            {
                throw new ArgumentException("Base and comparison must be TIN surfaces.");
            }
            var surface = new TinVolumeSurface { Name = surfaceName, baseSurface = baseSurface, comparisonSurface = comparisonSurface };
            return AddToModelSpace(baseSurface.Database, surface);
        }

        /// <summary>The COM object, whose OutputTriangles lists x, y, z of each corner of each triangle.</summary>
        public override object AcadObject =>
            new AECC.Interop.Land.AeccTinVolumeSurface(Triangles().SelectMany(t => t).SelectMany(p => new[] { p.X, p.Y, p.Z }).ToArray());

        /// <summary>
        /// Cut is the volume where the comparison surface lies below the base, fill where it lies
        /// above; net is cut minus fill. The adjusted volumes use factors of 1.
        /// </summary>
        public VolumeSurfaceProperties GetVolumeProperties()
        {
            var triangles = Triangles();
            var fill = triangles.Sum(t => Tin.PositiveVolume(t));
            var cut = triangles.Sum(t => Tin.PositiveVolume(t.Select(p => new Point3d(p.X, p.Y, -p.Z)).ToArray()));
            return new VolumeSurfaceProperties(baseSurface, comparisonSurface, cut, fill);
        }

        internal override List<Point3d[]> Triangles()
        {
            var lower = ((TinSurface)baseSurface.Target).Triangles();
            var upper = ((TinSurface)comparisonSurface.Target).Triangles();
            var candidates = lower.Concat(upper).SelectMany(t => t).ToList();
            foreach (var s in Tin.Edges(lower))
            {
                foreach (var t in Tin.Edges(upper))
                {
                    var crossing = Tin.Crossing(s.Item1, s.Item2, t.Item1, t.Item2);
                    if (crossing.HasValue)
                    {
                        candidates.Add(crossing.Value);
                    }
                }
            }
            var points = new List<Point3d>();
            var seen = new HashSet<(double, double)>();
            foreach (var p in candidates)
            {
                var z0 = Tin.ElevationAt(lower, p);
                var z1 = Tin.ElevationAt(upper, p);
                if (z0.HasValue && z1.HasValue && seen.Add((Math.Round(p.X, 9), Math.Round(p.Y, 9))))
                {
                    points.Add(new Point3d(p.X, p.Y, z1.Value - z0.Value));
                }
            }
            // Triangles of the hull that fall outside either surface (where the overlap is not convex) are dropped.
            return Tin.Triangulate(points)
                .Select(t => new[] { points[t[0]], points[t[1]], points[t[2]] })
                .Where(t =>
                {
                    var centroid = new Point3d((t[0].X + t[1].X + t[2].X) / 3, (t[0].Y + t[1].Y + t[2].Y) / 3, 0);
                    return Tin.ElevationAt(lower, centroid).HasValue && Tin.ElevationAt(upper, centroid).HasValue;
                })
                .ToList();
        }
    }

    public class TinSurfaceVertex
    {
        internal TinSurfaceVertex(Point3d location) { Location = location; }
        public Point3d Location { get; }
        public bool IsValid => true;
    }

    public class TinSurfaceTriangle
    {
        internal TinSurfaceTriangle(Point3d[] corners)
        {
            Vertex1 = new TinSurfaceVertex(corners[0]);
            Vertex2 = new TinSurfaceVertex(corners[1]);
            Vertex3 = new TinSurfaceVertex(corners[2]);
        }

        public TinSurfaceVertex Vertex1 { get; }
        public TinSurfaceVertex Vertex2 { get; }
        public TinSurfaceVertex Vertex3 { get; }
    }

    public class TinSurfaceTriangleCollection : IEnumerable<TinSurfaceTriangle>
    {
        private readonly List<TinSurfaceTriangle> items;

        internal TinSurfaceTriangleCollection(List<TinSurfaceTriangle> items) { this.items = items; }

        public int Count => items.Count;

        public IEnumerator<TinSurfaceTriangle> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Statistics of a TIN surface, from its triangles.</summary>
    public class TerrainSurfaceProperties
    {
        internal TerrainSurfaceProperties(List<Point3d[]> triangles)
        {
            SurfaceArea2D = triangles.Sum(t => Math.Abs(Tin.PlanArea(t[0], t[1], t[2])));
            SurfaceArea3D = triangles.Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).Length / 2);
        }

        public double SurfaceArea2D { get; }
        public double SurfaceArea3D { get; }
    }

    public sealed class VolumeSurfaceProperties
    {
        internal VolumeSurfaceProperties(ObjectId baseSurface, ObjectId comparisonSurface, double cut, double fill)
        {
            BaseSurface = baseSurface;
            ComparisonSurface = comparisonSurface;
            UnadjustedCutVolume = AdjustedCutVolume = cut;
            UnadjustedFillVolume = AdjustedFillVolume = fill;
            UnadjustedNetVolume = AdjustedNetVolume = cut - fill;
        }

        public ObjectId BaseSurface { get; }
        public ObjectId ComparisonSurface { get; }
        public double UnadjustedCutVolume { get; }
        public double UnadjustedFillVolume { get; }
        public double UnadjustedNetVolume { get; }
        public double AdjustedCutVolume { get; }
        public double AdjustedFillVolume { get; }
        public double AdjustedNetVolume { get; }
    }

    /// <summary>Plan triangulation and the measures the surfaces take from their triangles.</summary>
    internal static class Tin
    {
        /// <summary>Signed plan area of a triangle, positive when its corners run counter-clockwise.</summary>
        public static double PlanArea(Point3d a, Point3d b, Point3d c) =>
            ((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;

        /// <summary>
        /// Delaunay triangulation (Bowyer-Watson) of the points' plan positions: index triples,
        /// counter-clockwise in plan. Coordinates are taken relative to the lowest corner for precision.
        /// </summary>
        public static List<int[]> Triangulate(IList<Point3d> points)
        {
            var n = points.Count;
            var result = new List<int[]>();
            if (n < 3)
            {
                return result;
            }
            double minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
            var size = Math.Max(points.Max(p => p.X) - minX, points.Max(p => p.Y) - minY);
            if (size == 0)
            {
                return result;
            }
            var xs = points.Select(p => p.X - minX).ToList();
            var ys = points.Select(p => p.Y - minY).ToList();
            // A triangle around everything, whose corners are dropped at the end.
            xs.AddRange(new[] { -10000 * size, 10001 * size, size / 2 });
            ys.AddRange(new[] { -10000 * size, -10000 * size, 10001 * size });
            var work = new List<Cell> { new Cell(n, n + 1, n + 2, xs, ys) };
            for (int i = 0; i < n; i++)
            {
                var bad = work.Where(c => c.Contains(xs[i], ys[i])).ToList();
                var edges = bad.SelectMany(c => c.Edges()).ToList();
                // The cavity's outline: edges that only one of the removed triangles has.
                var outline = edges.Where(e => !edges.Any(f => f.Item1 == e.Item2 && f.Item2 == e.Item1)).ToList();
                work.RemoveAll(bad.Contains);
                work.AddRange(outline.Select(e => new Cell(e.Item1, e.Item2, i, xs, ys)));
            }
            foreach (var c in work)
            {
                if (c.A < n && c.B < n && c.C < n && PlanArea(points[c.A], points[c.B], points[c.C]) > 0)
                {
                    result.Add(new[] { c.A, c.B, c.C });
                }
            }
            return result;
        }

        /// <summary>The elevation of the triangles at a plan point, or null off them.</summary>
        public static double? ElevationAt(List<Point3d[]> triangles, Point3d p)
        {
            foreach (var t in triangles)
            {
                double x1 = t[1].X - t[0].X, y1 = t[1].Y - t[0].Y, x2 = t[2].X - t[0].X, y2 = t[2].Y - t[0].Y;
                var det = x1 * y2 - x2 * y1;
                if (det == 0)
                {
                    continue;
                }
                double px = p.X - t[0].X, py = p.Y - t[0].Y;
                double u = (px * y2 - x2 * py) / det, v = (x1 * py - px * y1) / det;
                if (u >= -1e-9 && v >= -1e-9 && u + v <= 1 + 1e-9)
                {
                    return t[0].Z + u * (t[1].Z - t[0].Z) + v * (t[2].Z - t[0].Z);
                }
            }
            return null;
        }

        public static IEnumerable<Tuple<Point3d, Point3d>> Edges(List<Point3d[]> triangles) =>
            triangles.SelectMany(t => new[] { Tuple.Create(t[0], t[1]), Tuple.Create(t[1], t[2]), Tuple.Create(t[2], t[0]) });

        /// <summary>The plan point where segments ab and cd cross inside both, or null.</summary>
        public static Point3d? Crossing(Point3d a, Point3d b, Point3d c, Point3d d)
        {
            double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
            var den = rx * sy - ry * sx;
            if (den == 0)
            {
                return null;
            }
            var t = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / den;
            var u = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / den;
            if (t <= 0 || t >= 1 || u <= 0 || u >= 1)
            {
                return null;
            }
            return new Point3d(a.X + t * rx, a.Y + t * ry, 0);
        }

        /// <summary>The volume between z = 0 and the part of the triangle above it.</summary>
        public static double PositiveVolume(Point3d[] t)
        {
            var part = new List<Point3d>();
            for (int i = 0; i < 3; i++)
            {
                Point3d p = t[i], q = t[(i + 1) % 3];
                if (p.Z >= 0)
                {
                    part.Add(p);
                }
                if ((p.Z > 0 && q.Z < 0) || (p.Z < 0 && q.Z > 0))
                {
                    var s = p.Z / (p.Z - q.Z);
                    part.Add(new Point3d(p.X + s * (q.X - p.X), p.Y + s * (q.Y - p.Y), 0));
                }
            }
            double volume = 0;
            for (int k = 1; k + 1 < part.Count; k++)
            {
                volume += Math.Abs(PlanArea(part[0], part[k], part[k + 1])) * (part[0].Z + part[k].Z + part[k + 1].Z) / 3;
            }
            return volume;
        }

        /// <summary>A triangle under construction, with its circumcircle.</summary>
        private sealed class Cell
        {
            private readonly double cx, cy, r2;

            public Cell(int a, int b, int c, List<double> xs, List<double> ys)
            {
                A = a; B = b; C = c;
                double ax = xs[a], ay = ys[a], bx = xs[b], by = ys[b], qx = xs[c], qy = ys[c];
                var d = 2 * (ax * (by - qy) + bx * (qy - ay) + qx * (ay - by));
                var a2 = ax * ax + ay * ay;
                var b2 = bx * bx + by * by;
                var c2 = qx * qx + qy * qy;
                cx = (a2 * (by - qy) + b2 * (qy - ay) + c2 * (ay - by)) / d;
                cy = (a2 * (qx - bx) + b2 * (ax - qx) + c2 * (bx - ax)) / d;
                r2 = (ax - cx) * (ax - cx) + (ay - cy) * (ay - cy);
            }

            public int A { get; }
            public int B { get; }
            public int C { get; }

            /// <summary>Whether the point lies inside the circumcircle (a degenerate triangle contains everything).</summary>
            public bool Contains(double x, double y) =>
                double.IsNaN(r2) || double.IsInfinity(r2) || (x - cx) * (x - cx) + (y - cy) * (y - cy) < r2 * (1 - 1e-12);

            public IEnumerable<Tuple<int, int>> Edges() => new[] { Tuple.Create(A, B), Tuple.Create(B, C), Tuple.Create(C, A) };
        }
    }
}

namespace Autodesk.AECC.Interop.Land
{
    /// <summary>The COM (ActiveX) side of a TIN volume surface, as DBObject.AcadObject hands it out.</summary>
    public class AeccTinVolumeSurface
    {
        internal AeccTinVolumeSurface(double[] outputTriangles) { OutputTriangles = outputTriangles; }

        /// <summary>x, y, z of the three corners of each triangle, nine values a triangle.</summary>
        public double[] OutputTriangles { get; }
    }
}
