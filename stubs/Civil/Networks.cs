// Stand-in for the host: Civil 3D gravity pipe networks (Network, Part, Pipe, Structure) and the
// part bodies shared with pressure networks (Autodesk.Civil.DatabaseServices), written from the
// calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        /// <summary>The drawing's gravity pipe networks.</summary>
        public ObjectIdCollection GetPipeNetworkIds() =>
            new ObjectIdCollection(Database.Objects.OfType<Network>().Select(n => n.ObjectId));
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public enum BoundingShapeType { Cylinder = 1, Box = 2, Sphere = 3 }

    public enum SweptShapeType { Circular = 2, Rectangular }

    public enum ConnectorPositionType { Start = 0, End = 1 }

    /// <summary>A gravity pipe network: a named object of the drawing that owns pipes and structures.</summary>
    public class Network : Entity
    {
        /// <summary>
        /// Adds a network to the document's drawing. A name already in use gets " (n)" appended;
        /// name returns the name given.
        /// </summary>
        public static ObjectId Create(CivilDocument document, ref string name)
        {
            var database = document.Database;
            var taken = new HashSet<string>(database.Objects.OfType<Network>().Select(n => n.Name));
            var unique = name;
            for (var i = 1; taken.Contains(unique); i++)
            {
                unique = name + " (" + i + ")";
            }
            name = unique;
            return database.AddObject(new Network { Name = unique });
        }

        /// <summary>Adds a straight circular pipe from startPoint to endPoint to model space.</summary>
        public ObjectId AddLinePipe(Point3d startPoint, Point3d endPoint, double innerDiameterOrWidth, double wallThickness)
        {
            var pipe = new Pipe(startPoint, endPoint) { InnerDiameterOrWidth = innerDiameterOrWidth, WallThickness = wallThickness };
            return PartBodies.AddToModelSpace(this, pipe);
        }

        /// <summary>
        /// Adds a cylindrical structure to model space; position is the centre of its top (rim),
        /// and it reaches height below.
        /// </summary>
        public ObjectId AddStructure(Point3d position, double diameterOrWidth, double height)
        {
            var structure = new Structure { Position = position, DiameterOrWidth = diameterOrWidth, Height = height };
            return PartBodies.AddToModelSpace(this, structure);
        }

        public ObjectIdCollection GetPipeIds() => PartIds<Pipe>();

        public ObjectIdCollection GetStructureIds() => PartIds<Structure>();

        private ObjectIdCollection PartIds<T>() where T : Part =>
            new ObjectIdCollection(OwnerDatabase.Objects.OfType<T>().Where(p => p.NetworkId == ObjectId).Select(p => p.ObjectId));
    }

    /// <summary>A part of a gravity network; its body is computed from its geometry.</summary>
    public abstract class Part : Entity
    {
        public ObjectId NetworkId { get; internal set; }
        public string NetworkName => NetworkId.IsNull ? "" : ((Network)NetworkId.Target).Name;
        public double WallThickness { get; set; }

        /// <summary>A new solid (in no drawing) with the part's body.</summary>
        public Solid3d Solid3dBody => new Solid3d(BodyTriangles());

        internal abstract List<Point3d[]> BodyTriangles();

        internal override IEnumerable<Point3d> ExtentPoints() => BodyTriangles().SelectMany(t => t);
    }

    /// <summary>A straight pipe; its body is a 16-sided cylinder of its outer diameter.</summary>
    public class Pipe : Part
    {
        private readonly Point3d start;
        private readonly Point3d end;

        internal Pipe(Point3d startPoint, Point3d endPoint) { start = startPoint; end = endPoint; }

        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        public SweptShapeType CrossSectionalShape { get; set; } = SweptShapeType.Circular;
        public double InnerDiameterOrWidth { get; set; }

        /// <summary>The inner height of a non-circular section, as the caller sets it.</summary>
        public double InnerHeight { get; set; }
        public double OuterDiameterOrWidth => InnerDiameterOrWidth + 2 * WallThickness;
        public ObjectId StartStructureId { get; private set; }
        public ObjectId EndStructureId { get; private set; }

        public double Length3DCenterToCenter => start.DistanceTo(end);

        /// <summary>
        /// The 3D length between the inner walls of the connected structures: the plan distance
        /// each structure's inside reaches along the pipe, taken off at the pipe's slope.
        /// </summary>
        public double Length3DToInsideEdge
        {
            get
            {
                var length2d = PartBodies.Distance2d(start, end);
                if (length2d == 0)
                {
                    return Length3DCenterToCenter;
                }
                var inside = InsideReach(StartStructureId, end - start) + InsideReach(EndStructureId, start - end);
                return Length3DCenterToCenter * (1 - inside / length2d);
            }
        }

        /// <summary>Connects the pipe's start or end to a structure (the pipe is not moved).</summary>
        public void ConnectToStructure(ConnectorPositionType sourcePosition, ObjectId destinationStructureId, bool force)
        {
            if (!(destinationStructureId.Target is Structure))
            {
                throw new ArgumentException("destinationStructureId is not a Structure");
            }
            if (sourcePosition == ConnectorPositionType.Start)
            {
                StartStructureId = destinationStructureId;
            }
            else
            {
                EndStructureId = destinationStructureId;
            }
        }

        /// <summary>How far a structure's inside reaches, in plan, from its centre along the direction.</summary>
        private static double InsideReach(ObjectId structureId, Vector3d direction)
        {
            if (!(structureId.Target is Structure structure))
            {
                return 0;
            }
            if (structure.BoundingShape != BoundingShapeType.Box)
            {
                return structure.DiameterOrWidth / 2;
            }
            var plan = Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
            var alongLength = Math.Abs(direction.X) / plan;
            var alongWidth = Math.Abs(direction.Y) / plan;
            return Math.Min(
                alongLength > 0 ? structure.InnerLength / 2 / alongLength : double.MaxValue,
                alongWidth > 0 ? structure.DiameterOrWidth / 2 / alongWidth : double.MaxValue);
        }

        internal override List<Point3d[]> BodyTriangles()
        {
            var axis = end - start;
            if (axis.Length == 0)
            {
                return new List<Point3d[]>();
            }
            return PartBodies.Prism(PartBodies.Circle(start, axis, OuterDiameterOrWidth / 2), axis);
        }
    }

    /// <summary>
    /// A structure standing below its Position (the centre of its top): a cylinder, box (length
    /// along X) or sphere of its inner size plus the wall on each side.
    /// </summary>
    public class Structure : Part
    {
        internal Structure() { }

        public Point3d Position { get; set; }
        public BoundingShapeType BoundingShape { get; set; } = BoundingShapeType.Cylinder;
        public double DiameterOrWidth { get; set; }
        public double InnerLength { get; set; }
        public double Height { get; set; }

        internal override List<Point3d[]> BodyTriangles()
        {
            var bottom = new Point3d(Position.X, Position.Y, Position.Z - Height);
            var up = new Vector3d(0, 0, Height);
            switch (BoundingShape)
            {
                case BoundingShapeType.Box:
                    return PartBodies.Prism(PartBodies.Rectangle(bottom, InnerLength + 2 * WallThickness, DiameterOrWidth + 2 * WallThickness), up);
                case BoundingShapeType.Sphere:
                    return PartBodies.Sphere(bottom + up * 0.5, DiameterOrWidth / 2 + WallThickness);
                default:
                    return PartBodies.Prism(PartBodies.Circle(bottom, Vector3d.ZAxis, DiameterOrWidth / 2 + WallThickness), up);
            }
        }
    }

    /// <summary>Closed triangle meshes of convex part bodies, each triangle facing outwards.</summary>
    internal static class PartBodies
    {
        internal const int Sides = 16;

        internal static ObjectId AddToModelSpace(Entity network, Entity part)
        {
            var database = network.OwnerDatabase;
            switch (part)
            {
                case Part p: p.NetworkId = network.ObjectId; break;
                case PressurePart p: p.NetworkId = network.ObjectId; break;
            }
            return ((BlockTableRecord)database.CurrentSpaceId.Target).AppendEntity(part);
        }

        internal static double Distance2d(Point3d a, Point3d b) => Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));

        /// <summary>A 16-gon of the given radius around centre, in the plane normal to axis.</summary>
        internal static List<Point3d> Circle(Point3d center, Vector3d axis, double radius)
        {
            var (x, y) = Plane.ArbitraryAxes(axis);
            var ring = new List<Point3d>();
            for (var i = 0; i < Sides; i++)
            {
                var angle = 2 * Math.PI * i / Sides;
                ring.Add(center + (x * Math.Cos(angle) + y * Math.Sin(angle)) * radius);
            }
            return ring;
        }

        /// <summary>A rectangle centred on centre, length along X and width along Y.</summary>
        internal static List<Point3d> Rectangle(Point3d center, double length, double width)
        {
            double hx = length / 2, hy = width / 2;
            return new List<Point3d>
            {
                new Point3d(center.X - hx, center.Y - hy, center.Z),
                new Point3d(center.X + hx, center.Y - hy, center.Z),
                new Point3d(center.X + hx, center.Y + hy, center.Z),
                new Point3d(center.X - hx, center.Y + hy, center.Z),
            };
        }

        /// <summary>The convex polygon swept along extrusion: sides and both caps.</summary>
        internal static List<Point3d[]> Prism(List<Point3d> ring, Vector3d extrusion)
        {
            var top = ring.Select(p => p + extrusion).ToList();
            var inside = Centroid(ring.Concat(top));
            var triangles = new List<Point3d[]>();
            for (var i = 0; i < ring.Count; i++)
            {
                var j = (i + 1) % ring.Count;
                Add(triangles, inside, ring[i], ring[j], top[j]);
                Add(triangles, inside, ring[i], top[j], top[i]);
            }
            for (var i = 1; i + 1 < ring.Count; i++)
            {
                Add(triangles, inside, ring[0], ring[i], ring[i + 1]);
                Add(triangles, inside, top[0], top[i], top[i + 1]);
            }
            return triangles;
        }

        /// <summary>A sphere of 8 bands by 16 slices.</summary>
        internal static List<Point3d[]> Sphere(Point3d center, double radius)
        {
            const int bands = 8;
            Point3d At(int band, int slice)
            {
                if (band == 0 || band == bands)
                {
                    return center + Vector3d.ZAxis * (band == 0 ? radius : -radius);
                }
                double polar = Math.PI * band / bands, azimuth = 2 * Math.PI * (slice % Sides) / Sides;
                return center + new Vector3d(Math.Sin(polar) * Math.Cos(azimuth), Math.Sin(polar) * Math.Sin(azimuth), Math.Cos(polar)) * radius;
            }
            var triangles = new List<Point3d[]>();
            for (var band = 0; band < bands; band++)
            {
                for (var slice = 0; slice < Sides; slice++)
                {
                    Point3d a = At(band, slice), b = At(band, slice + 1), c = At(band + 1, slice + 1), d = At(band + 1, slice);
                    if (band > 0)
                    {
                        Add(triangles, center, a, b, c);
                    }
                    if (band < bands - 1)
                    {
                        Add(triangles, center, a, c, d);
                    }
                }
            }
            return triangles;
        }

        /// <summary>Adds the triangle, turned so that its normal points away from the inside point.</summary>
        private static void Add(List<Point3d[]> triangles, Point3d inside, Point3d a, Point3d b, Point3d c)
        {
            var normal = (b - a).CrossProduct(c - a);
            if (normal.Length == 0)
            {
                return;
            }
            triangles.Add(normal.DotProduct(a - inside) >= 0 ? new[] { a, b, c } : new[] { a, c, b });
        }

        private static Point3d Centroid(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            return new Point3d(list.Average(p => p.X), list.Average(p => p.Y), list.Average(p => p.Z));
        }
    }
}
