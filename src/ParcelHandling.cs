using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using AutoCAD.Extensions.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec.ApplicationServices;

namespace CPIXML.Model
{

    /// <summary>
	/// Parcel Handling
	/// </summary>
    public partial class ParcelHandling
    {
        
        /// <summary>
        /// Iterate through all Civil3d Parcel Objects in active Drawing and fill List "ExportableParcel"
        /// </summary>
        /// <param name="civilDoc">Civil3d Document</param>
        /// <returns>List of Exportable Parcels</returns>
        public static List<ExportableParcel> GetParcelIds(CivilDocument civilDoc)
        {
            List<ExportableParcel> Parcels = new List<ExportableParcel>();

            TransactionHelper.Wrap(ta =>
            {
                ObjectIdCollection objectIds = HostApplicationServices.WorkingDatabase.GetAllObjectIdsOfType(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Parcel)));

                foreach (ObjectId id in objectIds)
                {
                    Parcel parcel = id.GetObject(OpenMode.ForRead) as Parcel;

                    if (parcel != null)
                    {
                        // Parcels without a base curve are left out, since the export needs that
                        // curve for the boundary geometry.
                        if (parcel.BaseCurve != null)
                        {
                            ExportableParcel exportableParcel = new ExportableParcel(parcel.ObjectId);
                            exportableParcel.Name = parcel.Name;
                            exportableParcel.Style = parcel.StyleName;
                            exportableParcel.Description = parcel.Description;
                            exportableParcel.Area = parcel.Area;
                            exportableParcel.LayerName = parcel.Layer;
                            // Site name and description are read inside the same transaction as
                            // the parcel.
                            exportableParcel.SiteName = GetSiteName(parcel, ta);
                            exportableParcel.SiteDescription = GetSiteDescription(parcel, ta);

                            Parcels.Add(exportableParcel);
                        }
                    }
                }
            }, false, false, false);

            return Parcels;
        }

        /// <summary>
        /// Exports parcels from the model into a container file.
        /// </summary>
        /// <param name="cpicontainerfile">The container file to export the parcels to.</param>
        /// <param name="model">The model containing the parcels to be exported.</param>
        public static void ExportParcels(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            if (!(model.Parcels.Count() >= 0))
            {
                return;
            }

            TransactionHelper.Wrap(ta =>
            {
                string containername = $"{model.DrawingName}::{CpiObjectType.Parcels.ToString()}";

                CpiContainer parcelscontainer = new CpiContainer(CpiId.GetId(), containername);
                parcelscontainer.Name = CpiObjectType.Parcels.ToString();

                List<CpiContainer> subcontainers = new List<CpiContainer>();

                foreach (var parcel in model.Parcels)
                {
                    // Parcels whose family member, matched by site name and parcel name, is set
                    // not to export are skipped.
                    if (model.Families_Parcel.Where(f => f.Name == parcel.SiteName)
                        .First()
                        .Members.Where(f => f.Name == parcel.Name)
                        .First()
                        .Export == false)
                    {
                        continue;
                    }

                    // The subcontainer joins the list only with its object, so a parcel that is
                    // skipped below leaves no empty subcontainer behind.
                    CpiContainer subcontainer = new CpiContainer(CpiId.GetId(), containername + "_" + parcel.Name);
                    subcontainer.Name = parcel.Name;
                    // The object id joins the subcontainer id, the parcel name and the drawing
                    // handle, so two parcels sharing a name still get distinct ids.
                    string Id = subcontainer.CivilId + "_" + parcel.Name + "_" + parcel.ObjectId.OId.Handle.Value.ToString();
                    CpiObject c3dobject = new CpiObject(CpiId.GetId(), Id);
                    c3dobject.CpiObjectName = parcel.Name;
                    c3dobject.objectType = CpiObjectType.Parcels;

                    // The parcel's boundary (its base curve) is wrapped by its concrete type; any
                    // boundary type not listed in GetBoundaryType yields null and the parcel is
                    // skipped.
                    Parcel civilParcel = (Parcel)ta.GetObject(parcel.ObjectId.OId, OpenMode.ForRead);
                    CpiParcelObject boundary = CpiParcelObject.GetBoundaryType(civilParcel.BaseCurve, parcel);

                    if (boundary == null)
                    {
                        continue;
                    }

                    Point3dCollection VertexCollection = boundary.GetVertices();
                    List<Point3dCollection> PolylineCollection = new List<Point3dCollection>();
                    // A parcel is exported as a single face holding its whole boundary outline.
                    PolylineCollection.Add(VertexCollection);
                    c3dobject.VertixofEachFace = PolylineCollection;
                    c3dobject.IsClosed = civilParcel.BaseCurve.Closed;
                    c3dobject.CpiObjectTransformation(model);
                    parcel.Length = boundary.GetLength();
                    // The point count passed here is the number of exported vertices, not the
                    // number of boundary segments.
                    c3dobject.Properties = boundary.GetProperties(VertexCollection.Count);
                    c3dobject.SetLayerInfo(civilParcel.LayerId, civilParcel.BlockId, ta, civilParcel.Color);
                    c3dobject.SetDBDBIMKeyProperty(parcel.ObjectId.OId, c3dobject);
                    subcontainer.Objects.Add(c3dobject);
                    subcontainers.Add(subcontainer);
                }
                // SubContainers is only replaced when at least one parcel produced a subcontainer;
                // otherwise the container keeps whatever list it was constructed with.
                if (subcontainers.Count > 0)
                {
                    parcelscontainer.SubContainers = subcontainers;
                }
                // The parcels container is only added to the file when it holds at least one
                // subcontainer.
                if (parcelscontainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(parcelscontainer);
                }
            }, false, false, false);
        }

    }
}
