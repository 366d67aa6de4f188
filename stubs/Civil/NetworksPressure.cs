// Stand-in for the host: Civil 3D pressure pipe networks (PressurePipeNetwork, PressurePart,
// PressurePipe, PressureFitting, PressureAppurtenance, part data) (Autodesk.Civil.DatabaseServices),
// written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        /// <summary>The drawing's pressure pipe networks.</summary>
        public ObjectIdCollection GetPressurePipeNetworkIds() =>
            new ObjectIdCollection(Database.Objects.OfType<PressurePipeNetwork>().Select(n => n.ObjectId));
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A pressure pipe network: a named object of the drawing that owns pipes, fittings and appurtenances.</summary>
    public class PressurePipeNetwork : Entity
    {
        /// <summary>Adds a network to the drawing; a blank or used name throws ArgumentException.</summary>
        public static ObjectId Create(Database database, string networkName)
        {
            if (string.IsNullOrWhiteSpace(networkName) || database.Objects.OfType<PressurePipeNetwork>().Any(n => n.Name == networkName))
            {
                throw new ArgumentException("Invalid or duplicated network name: " + networkName);
            }
            return database.AddObject(new PressurePipeNetwork { Name = networkName });
        }

        /// <summary>Adds a straight pipe of the given outer diameter from startPoint to endPoint to model space.</summary>
        public ObjectId AddLinePipe(Point3d startPoint, Point3d endPoint, double outerDiameter) =>
            PartBodies.AddToModelSpace(this, new PressurePipe(startPoint, endPoint) { OuterDiameter = outerDiameter });

        /// <summary>Adds a fitting at location to model space; its body is a sphere of the given diameter.</summary>
        public ObjectId AddFitting(Point3d location, double diameter) =>
            PartBodies.AddToModelSpace(this, new PressureFitting { Location = location, BodySize = diameter });

        /// <summary>Adds an appurtenance at location to model space; its body is a cube of the given size.</summary>
        public ObjectId AddAppurtenance(Point3d location, double size) =>
            PartBodies.AddToModelSpace(this, new PressureAppurtenance { Location = location, BodySize = size });

        public ObjectIdCollection GetPipeIds() => PartIds<PressurePipe>();

        public ObjectIdCollection GetFittingIds() => PartIds<PressureFitting>();

        public ObjectIdCollection GetAppurtenanceIds() => PartIds<PressureAppurtenance>();

        private ObjectIdCollection PartIds<T>() where T : PressurePart =>
            new ObjectIdCollection(OwnerDatabase.Objects.OfType<T>().Where(p => p.NetworkId == ObjectId).Select(p => p.ObjectId));
    }

    /// <summary>
    /// A part of a pressure network. Stations and offsets are measured along the reference
    /// alignment, covers against the reference surface (both found in the drawing by name); without
    /// one they throw eNotApplicable.
    /// </summary>
    public abstract class PressurePart : Entity
    {
        public ObjectId NetworkId { get; internal set; }
        public string NetworkName => NetworkId.IsNull ? "" : ((PressurePipeNetwork)NetworkId.Target).Name;
        public string ReferenceAlignmentName { get; set; } = "";
        public string ReferenceSurfaceName { get; set; } = "";

        /// <summary>The part's catalogue data; the caller that builds the part adds its entries.</summary>
        public PressureNetworkPartData PartData { get; } = new PressureNetworkPartData();

        /// <summary>A new solid (in no drawing) with the part's body.</summary>
        public Solid3d Get3dBody() => new Solid3d(BodyTriangles());

        internal abstract List<Point3d[]> BodyTriangles();

        internal override IEnumerable<Point3d> ExtentPoints() => BodyTriangles().SelectMany(t => t);

        /// <summary>Station and signed offset (right positive) of a point on the reference alignment.</summary>
        internal (double station, double offset) StationOffset(Point3d point)
        {
            var alignment = OwnerDatabase?.Objects.OfType<Alignment>().FirstOrDefault(a => a.Name == ReferenceAlignmentName);
            if (string.IsNullOrEmpty(ReferenceAlignmentName) || alignment == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            }
            var flat = new Point3d(point.X, point.Y, 0);
            var distance = alignment.GetDistAtPoint(flat);
            var foot = alignment.GetPointAtDist(distance);
            var step = Math.Min(0.01, alignment.Length / 2);
            var behind = alignment.GetPointAtDist(Math.Max(0, distance - step));
            var ahead = alignment.GetPointAtDist(Math.Min(alignment.Length, distance + step));
            double tx = ahead.X - behind.X, ty = ahead.Y - behind.Y, tl = Math.Sqrt(tx * tx + ty * ty);
            double vx = point.X - foot.X, vy = point.Y - foot.Y;
            return (alignment.StartingStation + distance, -(tx * vy - ty * vx) / tl);
        }

        /// <summary>The triangles of the reference surface.</summary>
        internal List<Point3d[]> ReferenceSurfaceTriangles()
        {
            var surface = OwnerDatabase?.Objects.OfType<TinSurface>().FirstOrDefault(s => s.Name == ReferenceSurfaceName);
            if (string.IsNullOrEmpty(ReferenceSurfaceName) || surface == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            }
            var triangles = new List<Point3d[]>();
            foreach (TinSurfaceTriangle t in surface.GetTriangles(false))
            {
                triangles.Add(new[] { t.Vertex1.Location, t.Vertex2.Location, t.Vertex3.Location });
            }
            return triangles;
        }
    }

    /// <summary>One named value of a part's catalogue data.</summary>
    public class PressurePartProperty
    {
        internal PressurePartProperty(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
        public bool HasValue => Value != null;
    }

    /// <summary>A part's catalogue data; property ids are 1, 2, ... in the order the entries were added.</summary>
    public class PressureNetworkPartData : IEnumerable<PressurePartProperty>
    {
        private readonly List<PressurePartProperty> properties = new List<PressurePartProperty>();

        internal PressureNetworkPartData() { }

        /// <summary>Adds an entry (stand-in: the host fills this from the parts catalogue).</summary>
        public void Add(string name, object value) { properties.Add(new PressurePartProperty(name, value)); }

        public uint[] GetAllPropertyIds() => Enumerable.Range(1, properties.Count).Select(i => (uint)i).ToArray();

        public PressurePartProperty GetProperty(uint propertyId)
        {
            if (propertyId < 1 || propertyId > properties.Count)
            {
                throw new ArgumentException("Invalid property id: " + propertyId);
            }
            return properties[(int)propertyId - 1];
        }

        public IEnumerator<PressurePartProperty> GetEnumerator() => properties.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A straight pressure pipe; its body is a 16-sided cylinder of its outer diameter.</summary>
    public class PressurePipe : PressurePart
    {
        private readonly Point3d start;
        private readonly Point3d end;

        internal PressurePipe(Point3d startPoint, Point3d endPoint) { start = startPoint; end = endPoint; }

        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        public double NominalDiameter { get; set; }
        public double OuterDiameter { get; set; }
        public double InnerDiameter { get; set; }
        public double WallThickness => (OuterDiameter - InnerDiameter) / 2;
        public double StartElevation => start.Z;
        public double EndElevation => end.Z;
        public double Length3DCenterToCenter => start.DistanceTo(end);
        public double Length2DCenterToCenter => PartBodies.Distance2d(start, end);

        /// <summary>Rise over plan run, start to end.</summary>
        public double Slope => (end.Z - start.Z) / Length2DCenterToCenter;

        public double StartStation => StationOffset(start).station;
        public double EndStation => StationOffset(end).station;

        /// <summary>Least depth from the reference surface down to the top of the pipe.</summary>
        public double MinimumCover => Covers().Min();

        /// <summary>Greatest depth from the reference surface down to the top of the pipe.</summary>
        public double MaximumCover => Covers().Max();

        /// <summary>
        /// Cover at the pipe's ends and where its plan line crosses the surface's triangle edges,
        /// where the linear surface and pipe profiles can meet their extremes.
        /// </summary>
        private List<double> Covers()
        {
            var triangles = ReferenceSurfaceTriangles();
            var parameters = new List<double> { 0, 1 };
            double dx = end.X - start.X, dy = end.Y - start.Y;
            foreach (var t in triangles)
            {
                for (var i = 0; i < 3; i++)
                {
                    Point3d p = t[i], q = t[(i + 1) % 3];
                    double ex = q.X - p.X, ey = q.Y - p.Y, denominator = dx * ey - dy * ex;
                    if (denominator == 0)
                    {
                        continue;
                    }
                    double wx = p.X - start.X, wy = p.Y - start.Y;
                    double along = (wx * ey - wy * ex) / denominator, onEdge = (wx * dy - wy * dx) / denominator;
                    if (along > 0 && along < 1 && onEdge >= 0 && onEdge <= 1)
                    {
                        parameters.Add(along);
                    }
                }
            }
            var covers = new List<double>();
            foreach (var point in parameters.Select(s => start + (end - start) * s))
            {
                var elevation = Tin.ElevationAt(triangles, point);
                if (elevation.HasValue)
                {
                    covers.Add(elevation.Value - (point.Z + OuterDiameter / 2));
                }
            }
            if (covers.Count == 0)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            }
            return covers;
        }

        internal override List<Point3d[]> BodyTriangles()
        {
            var axis = end - start;
            if (axis.Length == 0)
            {
                return new List<Point3d[]>();
            }
            return PartBodies.Prism(PartBodies.Circle(start, axis, OuterDiameter / 2), axis);
        }
    }

    /// <summary>A fitting at a point; its body is a sphere of its size centred there.</summary>
    public class PressureFitting : PressurePart
    {
        internal PressureFitting() { }

        public Point3d Location { get; set; }
        internal double BodySize { get; set; }
        public double InsertionPointStation => StationOffset(Location).station;
        public double InsertionPointOffset => StationOffset(Location).offset;

        internal override List<Point3d[]> BodyTriangles() => PartBodies.Sphere(Location, BodySize / 2);
    }

    /// <summary>An appurtenance at a point; its body is a cube of its size centred there.</summary>
    public class PressureAppurtenance : PressurePart
    {
        internal PressureAppurtenance() { }

        public Point3d Location { get; set; }
        internal double BodySize { get; set; }
        public double InsertionPointStation => StationOffset(Location).station;
        public double InsertionPointOffset => StationOffset(Location).offset;

        internal override List<Point3d[]> BodyTriangles()
        {
            var bottom = new Point3d(Location.X, Location.Y, Location.Z - BodySize / 2);
            return PartBodies.Prism(PartBodies.Rectangle(bottom, BodySize, BodySize), new Vector3d(0, 0, BodySize));
        }
    }
}
