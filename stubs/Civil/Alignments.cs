// Stand-in for the host: Civil 3D alignments (Alignment, its entities, PolylineOptions in
// Autodesk.Civil.DatabaseServices; CivilDocument.GetAlignmentIds), written from the calls in src/.
using System.Collections;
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
        /// <summary>The drawing's alignments.</summary>
        public ObjectIdCollection GetAlignmentIds() =>
            new ObjectIdCollection(Database.Objects.OfType<Alignment>().Select(a => a.ObjectId));
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public enum AlignmentType { Centerline = 1 }

    public enum AlignmentEntityType { Line = 1, Arc = 2 }

    /// <summary>Which polyline an alignment is made from, and what happens to it.</summary>
    public struct PolylineOptions
    {
        public ObjectId PlineId { get; set; }
        public bool EraseExistingEntities { get; set; }
    }

    /// <summary>
    /// A horizontal alignment at elevation 0, made of the straight and arc segments of the polyline
    /// it was created from. Distances run from its start; stations start at StartingStation.
    /// </summary>
    public class Alignment : Entity
    {
        private readonly List<BulgeSegment> segments = new List<BulgeSegment>();

        private Alignment() { }

        public AlignmentType AlignmentType { get; set; } = AlignmentType.Centerline;
        public ObjectId SiteId { get; private set; }
        public double StartingStation => 0;
        public override double Length => SegmentChain.Length(segments);

        /// <summary>The alignment's lines and arcs, in order along it.</summary>
        public AlignmentEntityCollection Entities
        {
            get
            {
                var entities = new List<AlignmentEntity>();
                var station = StartingStation;
                foreach (var segment in segments)
                {
                    AlignmentCurve curve = segment.IsArc ? (AlignmentCurve)new AlignmentArc() : new AlignmentLine();
                    curve.Set(segment, station);
                    entities.Add(curve);
                    station += segment.Length;
                }
                return new AlignmentEntityCollection(entities);
            }
        }

        /// <summary>
        /// Adds to model space an alignment made from the polyline's segments (bulged ones become
        /// arcs). siteName null or empty makes a siteless alignment.
        /// </summary>
        public static ObjectId Create(CivilDocument document, PolylineOptions plineOptions, string alignmentName, string siteName, string layerName, string styleName, string labelSetName)
        {
            var database = document.Database;
            var polyline = plineOptions.PlineId.Target as Polyline;
            if (polyline == null || database.Objects.OfType<Alignment>().Any(a => a.Name == alignmentName))
            {
                throw new System.ArgumentException("Invalid polyline or alignment name in use.");
            }
            var alignment = new Alignment { Name = alignmentName, Layer = layerName, StyleName = styleName };
            if (!string.IsNullOrEmpty(siteName))
            {
                var site = database.Objects.OfType<Site>().FirstOrDefault(s => s.Name == siteName);
                if (site == null)
                {
                    throw new System.ArgumentException("No site named " + siteName + ".");
                }
                alignment.SiteId = site.ObjectId;
            }
            var count = polyline.NumberOfVertices;
            var last = polyline.Closed ? count : count - 1;
            for (int i = 0; i < last; i++)
            {
                var start = polyline.GetPoint2dAt(i);
                var end = polyline.GetPoint2dAt((i + 1) % count);
                if (start != end)
                {
                    alignment.segments.Add(new BulgeSegment(start, end, polyline.GetBulgeAt(i), 0));
                }
            }
            if (plineOptions.EraseExistingEntities)
            {
                polyline.Erase();
            }
            return AddToModelSpace(database, alignment);
        }

        public override Point3d GetPointAtDist(double value) => SegmentChain.PointAtDist(segments, value);

        /// <summary>The distance from the start of the alignment point nearest the given point.</summary>
        public double GetDistAtPoint(Point3d point) => SegmentChain.DistAtPoint(segments, point);

        /// <summary>Adds to model space a polyline along the alignment, on its layer; returns its id.</summary>
        public ObjectId GetPolyline()
        {
            var polyline = new Polyline { Layer = Layer };
            for (int i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                polyline.AddVertexAt(i, new Point2d(segment.Start.X, segment.Start.Y), segment.IsArc ? System.Math.Tan(segment.Sweep / 4) : 0, 0, 0);
            }
            if (segments.Count > 0)
            {
                var end = segments[segments.Count - 1].End;
                polyline.AddVertexAt(segments.Count, new Point2d(end.X, end.Y), 0, 0, 0);
            }
            return AddToModelSpace(OwnerDatabase, polyline);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => segments.SelectMany(s => s.ExtentPoints());
    }

    /// <summary>One element of an alignment.</summary>
    public abstract class AlignmentEntity
    {
        public abstract AlignmentEntityType EntityType { get; }
    }

    /// <summary>A line or arc of an alignment, with its plan end points and stations.</summary>
    public abstract class AlignmentCurve : AlignmentEntity
    {
        public Point2d StartPoint { get; private set; }
        public Point2d EndPoint { get; private set; }
        public double StartStation { get; private set; }

        internal void Set(BulgeSegment segment, double startStation)
        {
            StartPoint = new Point2d(segment.Start.X, segment.Start.Y);
            EndPoint = new Point2d(segment.End.X, segment.End.Y);
            StartStation = startStation;
        }
    }

    public class AlignmentLine : AlignmentCurve
    {
        internal AlignmentLine() { }
        public override AlignmentEntityType EntityType => AlignmentEntityType.Line;
    }

    public class AlignmentArc : AlignmentCurve
    {
        internal AlignmentArc() { }
        public override AlignmentEntityType EntityType => AlignmentEntityType.Arc;
    }

    public class AlignmentEntityCollection : IEnumerable<AlignmentEntity>
    {
        private readonly List<AlignmentEntity> items;

        internal AlignmentEntityCollection(List<AlignmentEntity> items) { this.items = items; }

        public int Count => items.Count;

        public IEnumerator<AlignmentEntity> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
