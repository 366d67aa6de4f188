// Stand-in for the host: Civil 3D feature lines (FeatureLine, AutoCorridorFeatureLine in
// Autodesk.Civil.DatabaseServices), written from the calls in src/.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>
    /// A feature line made from a curve of the drawing (a Polyline or Polyline3d); its measures
    /// are those of that base curve.
    /// </summary>
    public class FeatureLine : Entity
    {
        internal FeatureLine() { }

        /// <summary>The curve the feature line was made from.</summary>
        public ObjectId BaseCurve { get; private set; }

        public double Length3D => Base.Length;
        public override double Area => Base.Area;
        public override bool Closed => Base.Closed;

        /// <summary>Adds a feature line made from the curve to model space, on the curve's layer.</summary>
        public static ObjectId Create(string featureLineName, ObjectId entityId) => CreateFrom(new FeatureLine(), featureLineName, entityId);

        internal static ObjectId CreateFrom(FeatureLine line, string name, ObjectId entityId)
        {
            if (!(entityId.Target is Curve curve) || curve.Database == null)
            {
                throw new Exception(ErrorStatus.InvalidInput);
            }
            line.Name = name;
            line.BaseCurve = entityId;
            line.Layer = curve.Layer;
            return AddToModelSpace(curve.Database, line);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Base.ExtentPoints();

        private Curve Base => (Curve)BaseCurve.Target;
    }

    /// <summary>A feature line that a corridor extracts; the stand-in makes it from a curve as FeatureLine.Create does.</summary>
    public class AutoCorridorFeatureLine : FeatureLine
    {
        internal AutoCorridorFeatureLine() { }

        public static new ObjectId Create(string featureLineName, ObjectId entityId) => CreateFrom(new AutoCorridorFeatureLine(), featureLineName, entityId);
    }
}
