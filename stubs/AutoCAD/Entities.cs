// Stand-in for the host: AutoCAD hatches, 3D solids, texts, attributes and block references
// (Autodesk.AutoCAD.DatabaseServices), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags]
    public enum HatchLoopTypes { External = 1, Outermost = 16 }

    public enum HatchPatternType { PreDefined = 1 }

    /// <summary>
    /// A hatch bounded by loops of curves of the drawing. Its area is that of the first loop and of
    /// further External/Outermost loops, less that of the other (island) loops.
    /// </summary>
    public class Hatch : Entity
    {
        private List<(HatchLoopTypes Type, List<ObjectId> Ids)> loops = new List<(HatchLoopTypes, List<ObjectId>)>();

        public bool Associative { get; set; }
        public double Elevation { get; set; }
        public string PatternName { get; private set; } = "";

        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            PatternName = patternName;
        }

        /// <summary>Adds a boundary loop made of the given curves, in order.</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds) =>
            loops.Add((loopType, dbObjIds.ToList()));

        /// <summary>The boundary curves of an associative hatch; a non-associative hatch has none.</summary>
        public ObjectIdCollection GetAssociatedObjectIds() =>
            new ObjectIdCollection(Associative ? loops.SelectMany(l => l.Ids) : Enumerable.Empty<ObjectId>());

        public double Area
        {
            get
            {
                double area = 0;
                for (int i = 0; i < loops.Count; i++)
                {
                    var loopArea = LoopArea(loops[i].Ids.Select(id => (Curve)id.Target).ToList());
                    var adds = i == 0 || (loops[i].Type & (HatchLoopTypes.External | HatchLoopTypes.Outermost)) != 0;
                    area += adds ? loopArea : -loopArea;
                }
                return area;
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints() =>
            loops.SelectMany(l => l.Ids).SelectMany(id => ((Entity)id.Target).ExtentPoints());

        public override object Clone()
        {
            var copy = (Hatch)base.Clone();
            copy.loops = loops.Select(l => (l.Type, new List<ObjectId>(l.Ids))).ToList();
            return copy;
        }

        /// <summary>
        /// One closed curve gives its own area; several curves are chained end to end (each turned
        /// round when its end meets the chain) and the area of the traced outline is taken in XY.
        /// </summary>
        private static double LoopArea(List<Curve> curves)
        {
            if (curves.Count == 1 && curves[0].Closed)
            {
                return curves[0].Area;
            }
            var outline = new List<Point3d>();
            foreach (var curve in curves)
            {
                var trace = Trace(curve);
                if (outline.Count > 0 && outline[outline.Count - 1].DistanceTo(trace[trace.Count - 1]) < outline[outline.Count - 1].DistanceTo(trace[0]))
                {
                    trace.Reverse();
                }
                outline.AddRange(trace);
            }
            double twice = 0;
            for (int i = 0; i < outline.Count; i++)
            {
                var a = outline[i];
                var b = outline[(i + 1) % outline.Count];
                twice += a.X * b.Y - b.X * a.Y;
            }
            return Math.Abs(twice) / 2;
        }

        /// <summary>Points along the curve from its start to its end: the end points of a line, samples otherwise.</summary>
        private static List<Point3d> Trace(Curve curve)
        {
            if (curve is Line)
            {
                return new List<Point3d> { curve.StartPoint, curve.EndPoint };
            }
            var samples = curve is Polyline polyline ? 16 * Math.Max(1, polyline.NumberOfVertices) : 64;
            var length = curve.Length;
            return Enumerable.Range(0, samples + 1).Select(i => curve.GetPointAtDist(length * i / samples)).ToList();
        }
    }

    public struct Solid3dMassProperties
    {
        internal Solid3dMassProperties(double volume) { Volume = volume; }
        public double Volume { get; }
    }

    /// <summary>A 3D solid held as a closed triangle mesh; area and volume are computed from the triangles.</summary>
    public class Solid3d : Entity
    {
        private List<Point3d[]> triangles = new List<Point3d[]>();

        public Solid3d() { }

        /// <summary>A solid bounded by these triangles (three corners each, forming a closed surface).</summary>
        internal Solid3d(IEnumerable<Point3d[]> triangles)
        {
            this.triangles = triangles.Select(t => (Point3d[])t.Clone()).ToList();
        }

        internal IReadOnlyList<Point3d[]> Triangles => triangles;

        /// <summary>Makes the solid a box centred at the origin, with edges along the axes.</summary>
        public void CreateBox(double lengthAlongX, double lengthAlongY, double lengthAlongZ)
        {
            double x = lengthAlongX / 2, y = lengthAlongY / 2, z = lengthAlongZ / 2;
            Func<int, int, int, Point3d> c = (i, j, k) => new Point3d(i == 0 ? -x : x, j == 0 ? -y : y, k == 0 ? -z : z);
            // Two triangles per face, corners counter-clockwise seen from outside.
            triangles = new List<Point3d[]>
            {
                new[] { c(0, 0, 0), c(0, 1, 0), c(1, 1, 0) }, new[] { c(0, 0, 0), c(1, 1, 0), c(1, 0, 0) },
                new[] { c(0, 0, 1), c(1, 0, 1), c(1, 1, 1) }, new[] { c(0, 0, 1), c(1, 1, 1), c(0, 1, 1) },
                new[] { c(0, 0, 0), c(1, 0, 0), c(1, 0, 1) }, new[] { c(0, 0, 0), c(1, 0, 1), c(0, 0, 1) },
                new[] { c(0, 1, 0), c(0, 1, 1), c(1, 1, 1) }, new[] { c(0, 1, 0), c(1, 1, 1), c(1, 1, 0) },
                new[] { c(0, 0, 0), c(0, 0, 1), c(0, 1, 1) }, new[] { c(0, 0, 0), c(0, 1, 1), c(0, 1, 0) },
                new[] { c(1, 0, 0), c(1, 1, 0), c(1, 1, 1) }, new[] { c(1, 0, 0), c(1, 1, 1), c(1, 0, 1) },
            };
        }

        /// <summary>The surface area: the sum of the triangle areas.</summary>
        public double Area => triangles.Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).Length / 2);

        /// <summary>
        /// Volume by the divergence theorem: the signed tetrahedra from the origin to each
        /// triangle. The volume does not depend on which way the triangles face.
        /// </summary>
        public Solid3dMassProperties MassProperties
        {
            get
            {
                double volume = 0;
                foreach (var t in triangles)
                {
                    volume += (t[0] - Point3d.Origin).DotProduct((t[1] - Point3d.Origin).CrossProduct(t[2] - Point3d.Origin)) / 6;
                }
                return new Solid3dMassProperties(Math.Abs(volume));
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints() => triangles.SelectMany(t => t);

        internal override void MoveBy(Vector3d offset)
        {
            triangles = triangles.Select(t => t.Select(p => p + offset).ToArray()).ToList();
        }

        public override object Clone()
        {
            var copy = (Solid3d)base.Clone();
            copy.triangles = triangles.Select(t => (Point3d[])t.Clone()).ToList();
            return copy;
        }
    }

    public class DBText : Entity
    {
        public string TextString { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
    }

    /// <summary>The attribute references of a block reference; enumerating it yields their ObjectIds.</summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal List<AttributeReference> Items = new List<AttributeReference>();

        internal AttributeCollection(BlockReference owner) { this.owner = owner; }

        /// <summary>Adds the attribute to the block reference, and to its drawing when the reference is in one.</summary>
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            Items.Add(attributeToAdd);
            if (owner.Database != null)
            {
                owner.Database.AddObject(attributeToAdd);
                attributeToAdd.OwnerId = owner.ObjectId;
            }
            return attributeToAdd.ObjectId;
        }

        public IEnumerator GetEnumerator() => Items.Select(a => (object)a.ObjectId).GetEnumerator();
    }

    /// <summary>An insert of a block definition (a BlockTableRecord) at Position; the definition's origin lands on Position.</summary>
    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public AttributeCollection AttributeCollection { get; private set; }

        /// <summary>The name of the block definition.</summary>
        public string Name => Definition.Name;

        /// <summary>Adds copies of the definition's entities, moved to the reference's position; the copies belong to no drawing.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var entity in DefinitionEntities())
            {
                var copy = (Entity)entity.Clone();
                copy.MoveBy(Position - Point3d.Origin);
                entitySet.Add(copy);
            }
        }

        internal override IEnumerable<DBObject> SubObjects() => AttributeCollection.Items;

        internal override IEnumerable<Point3d> ExtentPoints() =>
            DefinitionEntities().SelectMany(e => e.ExtentPoints()).Select(p => p + (Position - Point3d.Origin));

        internal override void MoveBy(Vector3d offset) { Position += offset; }

        public override object Clone()
        {
            var copy = (BlockReference)base.Clone();
            copy.AttributeCollection = new AttributeCollection(copy);
            copy.AttributeCollection.Items = AttributeCollection.Items.Select(a => (AttributeReference)a.Clone()).ToList();
            return copy;
        }

        private Autodesk.AutoCAD.DatabaseServices.BlockTableRecord Definition =>
            (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)BlockTableRecord.Target;

        private IEnumerable<Entity> DefinitionEntities() => Definition.Select(id => (Entity)id.Target);
    }
}
