// Stand-in for the host: the Civil 3D entity base and the Civil document (Autodesk.Civil.DatabaseServices,
// Autodesk.Civil.ApplicationServices), written from the calls in src/.
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>
    /// Base of the Civil objects. It is a curve in the host's class tree; objects that are no
    /// curve (networks, parts, surfaces) answer the curve members with eNotApplicable.
    /// </summary>
    public class Entity : Curve
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public ObjectId StyleId { get; set; }
        public string StyleName { get; set; } = "";

        public override double Length => throw new Exception(ErrorStatus.NotApplicable);
        public override Point3d GetPointAtDist(double value) => throw new Exception(ErrorStatus.NotApplicable);

        /// <summary>Appends the entity to the model space of the drawing; returns its new id.</summary>
        internal static ObjectId AddToModelSpace(Database database, Autodesk.AutoCAD.DatabaseServices.Entity entity) =>
            ((BlockTableRecord)database.CurrentSpaceId.Target).AppendEntity(entity);
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        /// <summary>The Civil document of the working drawing.</summary>
        public static CivilDocument ActiveDocument => CivilDocument.GetCivilDocument(HostApplicationServices.WorkingDatabase);
    }

    /// <summary>The Civil side of one drawing; its lists are split over the stand-in's Civil files.</summary>
    public partial class CivilDocument
    {
        private static readonly ConditionalWeakTable<Database, CivilDocument> Documents = new ConditionalWeakTable<Database, CivilDocument>();

        private CivilDocument(Database database) { Database = database; }

        internal Database Database { get; }

        public static CivilDocument GetCivilDocument(Database database) => Documents.GetValue(database, db => new CivilDocument(db));
    }
}
