// Stand-in for the host: Civil 3D sites and parcels (Site, Parcel in
// Autodesk.Civil.DatabaseServices), written from the calls in src/.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A site: a named object of the drawing (not in model space) that holds parcels.</summary>
    public sealed class Site : Entity
    {
        private Site() { }

        /// <summary>Adds a site of that name to the drawing; a name already in use throws.</summary>
        public static ObjectId Create(CivilDocument document, string siteName)
        {
            var database = document.Database;
            if (database.Objects.OfType<Site>().Any(s => s.Name == siteName))
            {
                throw new System.ArgumentException("A site named " + siteName + " exists.");
            }
            return database.AddObject(new Site { Name = siteName });
        }
    }

    /// <summary>A parcel of a site, bounded by a closed polyline; its area is that polyline's.</summary>
    public class Parcel : Entity
    {
        private Parcel() { }

        public ObjectId SiteId { get; private set; }

        /// <summary>The boundary: a copy of the polyline the parcel was made from, in no drawing.</summary>
        public Curve BaseCurve { get; private set; }

        public override double Area => BaseCurve.Area;

        /// <summary>
        /// Adds to model space a parcel of the site bounded by a copy of the closed polyline (which
        /// stays where it is), on the polyline's layer.
        /// </summary>
        public static ObjectId Create(ObjectId siteId, string parcelName, ObjectId boundaryId)
        {
            var polyline = boundaryId.Target as Polyline;
            if (!(siteId.Target is Site) || polyline == null || !polyline.Closed)
            {
                throw new System.ArgumentException("Needs a site and a closed polyline.");
            }
            var parcel = new Parcel { Name = parcelName, SiteId = siteId, BaseCurve = (Curve)polyline.Clone(), Layer = polyline.Layer };
            return AddToModelSpace(siteId.Database, parcel);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => BaseCurve.ExtentPoints();
    }
}
