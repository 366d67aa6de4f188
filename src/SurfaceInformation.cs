/*
 * Wraps a Civil 3D surface for export behind one abstract interface. GetSurfaceExporter opens the
 * surface and chooses a subclass from its exact runtime type name: one for TIN surfaces, one for
 * TIN volume surfaces, and a placeholder for every other type. The surface and the point count are
 * static, so all exporter instances share the surface most recently opened by a constructor or by
 * GetSurfaceExporter. GetFacesWithVertices sets PointCount, and SetCpiSurfaceProperties reads both
 * PointCount and cpiobject.VertixofEachFace, so the faces must be gathered and assigned to the
 * object before the properties are written.
 */
using System;
using System.Collections.Generic;
using AutoCAD.Extensions.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace CPIXML.Model
{
    abstract class SurfaceInformation
    {
     

        /// <summary>
        /// Shared by every instance: each constructor call and each GetSurfaceExporter call
        /// replaces it.
        /// </summary>
        protected static Surface SurfaceToExport { get; set; }
        /// <summary>
        /// Number of distinct vertices found by the last GetFacesWithVertices call on any exporter;
        /// reset to 0 at the start of each call.
        /// </summary>
        public static int PointCount { get; set; }

        public SurfaceInformation(ObjectId surfaceToExport)
        {
            // A direct constructor call also reassigns the shared surface, so building any
            // exporter changes what existing instances read.
            SurfaceToExport = (Surface)surfaceToExport.GetObject(OpenMode.ForRead);
        }

        public static SurfaceInformation GetSurfaceExporter(ObjectId surfaceToExport)
        {
            SurfaceToExport = (Surface)surfaceToExport.GetObject(OpenMode.ForRead);

            // Depending on the exact type of this surface, return a different exporter to handle it
            switch (SurfaceToExport.GetType().ToString())
            {
                case "Autodesk.Civil.DatabaseServices.TinSurface":
                    return new CpiTinSurface(surfaceToExport);
                case "Autodesk.Civil.DatabaseServices.TinVolumeSurface":
                    return new CpiTinVolume(surfaceToExport);
                default:
                    return new CpiNotExported(surfaceToExport);
            }
        }

        public abstract string GetName();
        public abstract string GetDescription() ;
        public abstract void SetCpiSurfaceProperties(CpiObject cpiobject, Transaction trans);
        public abstract List<Point3dCollection> GetFacesWithVertices();
        public abstract void SetLayerInfo(CpiObject cpiobject, Transaction trans);
        public abstract List<ObjectId> CreateSurfaceSolids(Transaction ta, double Depth);
    }

    partial class CpiTinSurface : SurfaceInformation
    {
        #region Constructors
        public CpiTinSurface(ObjectId surfaceToExport) : base (surfaceToExport) { }
        #endregion
        #region Override Methods
        public override string GetName()
        {
            return (SurfaceToExport as TinSurface).Name;
        }

        public override string GetDescription()
        {
            return (SurfaceToExport as TinSurface).Description;
        }

        /// <summary>
        /// Each face is a closed ring of four points, v1 v2 v3 v1. For example, two triangles
        /// sharing an edge give two faces of four points each and a PointCount of 4.
        /// </summary>
        public override List<Point3dCollection> GetFacesWithVertices()
        {
            TinSurface surface = SurfaceToExport as TinSurface;
            List<Point3dCollection> innerlist = new List<Point3dCollection>();
            PointCount = 0;
            try
            {
                Point3dCollection ptlist = new Point3dCollection();
                TinSurfaceTriangleCollection triangles = surface.GetTriangles(false);
                if (triangles.Count == 0)
                {
                    return innerlist;
                }
                foreach (TinSurfaceTriangle triangle in triangles)
                {
                    // Triangles with any invalid vertex are left out of both the faces and the
                    // point count.
                    if (triangle.Vertex1.IsValid && triangle.Vertex2.IsValid && triangle.Vertex3.IsValid)
                    {
                        Point3dCollection innerpoints = new Point3dCollection();
                        innerpoints.Add(triangle.Vertex1.Location);
                        innerpoints.Add(triangle.Vertex2.Location);
                        innerpoints.Add(triangle.Vertex3.Location);
                        innerpoints.Add(triangle.Vertex1.Location);

                        innerlist.Add(innerpoints);
                        // A location is added only if the collection does not already contain it,
                        // so PointCount counts distinct locations rather than three per triangle.
                        if (!ptlist.Contains(triangle.Vertex1.Location))
                        {
                            ptlist.Add(triangle.Vertex1.Location);
                        }
                        if (!ptlist.Contains(triangle.Vertex2.Location))
                        {
                            ptlist.Add(triangle.Vertex2.Location);
                        }
                        if (!ptlist.Contains(triangle.Vertex3.Location))
                        {
                            ptlist.Add(triangle.Vertex3.Location);
                        }
                    }
                }
                // Not reached when the triangle list is empty or an exception is thrown. In those
                // cases PointCount stays 0.
                PointCount = ptlist.Count;
            }
            catch
            { }
            // After an exception, the faces collected before the failure are still returned.
            return innerlist;
        }

        public override void SetCpiSurfaceProperties(CpiObject cpiobject, Transaction trans)
        {
            TinSurface surface = SurfaceToExport as TinSurface;
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "surface" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "TinSurface" });
            // Reports whatever the last GetFacesWithVertices call left in the shared counter.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_pointcount", ValueLong = PointCount });
            // The triangle count is the number of faces already assigned to the object, not a
            // fresh query on the surface.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_trianglecount", ValueLong = cpiobject.VertixofEachFace.Count });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_name", Value = surface.Name });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_description", Value = surface.Description });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_area_2D", ValueDouble = surface.GetTerrainProperties().SurfaceArea2D, Unit = "m2" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_area_3D", ValueDouble = surface.GetTerrainProperties().SurfaceArea3D, Unit = "m2" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_style", Value = surface.StyleName });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_layer", Value = surface.Layer });
            // A material of "ByLayer" is reported as the layer name and "ByBlock" as the block
            // name; any other value is written unchanged.
            if (surface.Material == "ByLayer")
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_material", Value = surface.Layer });
            }
            else if (surface.Material == "ByBlock")
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_material", Value = surface.BlockName });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_material", Value = surface.Material });
            }

            // Extended data properties are appended after all the fixed surface properties.
            CivilHelper.SetExtendedDataProperties(surface, cpiobject.Properties, trans);
        }

        public override List<ObjectId> CreateSurfaceSolids(Transaction ta, double Depth)
        {
            List<ObjectId> solidIds = new List<ObjectId>();
            TinSurface surface = SurfaceToExport as TinSurface;
            try
            {
                // The new solids are placed on the surface's own layer, and their ids are returned
                // to the caller.
                foreach (ObjectId id in surface.CreateSolidsAtDepth(Depth, surface.Layer, 10))
                {
                    solidIds.Add(id);
                }
            }
            catch { }

            return solidIds;
        }
        #endregion
    }

    partial class CpiTinVolume : SurfaceInformation
    {
        #region Constructors
        public CpiTinVolume(ObjectId surfaceToExport) : base(surfaceToExport) { }
        #endregion

        #region Override Methods
        public override string GetName()
        {
            return (SurfaceToExport as TinVolumeSurface).Name;
        }

        public override string GetDescription()
        {
            return (SurfaceToExport as TinVolumeSurface).Description;
        }

        public override List<Point3dCollection> GetFacesWithVertices()
        {
            TinVolumeSurface surface = SurfaceToExport as TinVolumeSurface;
            List<Point3dCollection> innerlist = new List<Point3dCollection>();
            // Vertices here are not checked for validity, unlike in the TIN surface version.
            PointCount = 0;

            Point3dCollection ptlist = new Point3dCollection();
            try
            {
                // Instead of GetTriangles(), TIN Volume requires the OutputTriangles() method which is only sure in IAcadSurface
                // See: https://adndevblog.typepad.com/autocad/2008/06/how-to-access-the.html
                dynamic acadSurface = surface.AcadObject;
                // The dynamic result of OutputTriangles is bound at run time to the double[]
                // constructor. If the array length is not a multiple of 9, that constructor
                // throws, the catch swallows it, and an empty list is returned with PointCount
                // still 0.
                foreach (Triangle TIN_tri in new TriangleCollection(acadSurface.OutputTriangles))
                {
                    Point3dCollection innerpoints = new Point3dCollection();
                    innerpoints.Add(TIN_tri.Vertex1);
                    innerpoints.Add(TIN_tri.Vertex2);
                    innerpoints.Add(TIN_tri.Vertex3);
                    innerpoints.Add(TIN_tri.Vertex1);

                    innerlist.Add(innerpoints);
                    if (!ptlist.Contains(TIN_tri.Vertex1))
                    {
                        ptlist.Add(TIN_tri.Vertex1);
                    }
                    if (!ptlist.Contains(TIN_tri.Vertex2))
                    {
                        ptlist.Add(TIN_tri.Vertex2);
                    }
                    if (!ptlist.Contains(TIN_tri.Vertex3))
                    {
                        ptlist.Add(TIN_tri.Vertex3);
                    }
                }
                PointCount = ptlist.Count;
            }
            catch
            { }

            return innerlist;
        }

        public override void SetCpiSurfaceProperties(CpiObject cpiobject, Transaction trans)
        {
            TinVolumeSurface surface = SurfaceToExport as TinVolumeSurface;
            // Volume properties are fetched once and reused for every cut, fill and net value
            // below.
            VolumeSurfaceProperties volumeProperties = surface.GetVolumeProperties();
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "surface" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "Volume surface" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_pointcount", ValueLong = PointCount });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_trianglecount", ValueLong = cpiobject.VertixofEachFace.Count });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_name", Value = surface.Name });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_description", Value = surface.Description });
            // GetSurfaceExporter reassigns the shared SurfaceToExport, so after these two calls it
            // holds the comparison surface. The local variable keeps this method on its own
            // surface. A base or comparison surface of an unlisted type is reported with an empty
            // name.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_basesurface", Value = GetSurfaceExporter(volumeProperties.BaseSurface).GetName() });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_comparisonsurface", Value = GetSurfaceExporter(volumeProperties.ComparisonSurface).GetName() });
            // Unadjusted and adjusted cut, fill and net volumes are written as returned and only
            // labelled m3.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_unadjusted_cutvolume", ValueDouble = volumeProperties.UnadjustedCutVolume, Unit = "m3" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_unadjusted_fillvolume", ValueDouble = volumeProperties.UnadjustedFillVolume, Unit = "m3" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_unadjusted_netvolume", ValueDouble = volumeProperties.UnadjustedNetVolume, Unit = "m3" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_adjusted_cutvolume", ValueDouble = volumeProperties.AdjustedCutVolume, Unit = "m3" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_adjusted_fillvolume", ValueDouble = volumeProperties.AdjustedFillVolume, Unit = "m3" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_adjusted_netvolume", ValueDouble = volumeProperties.AdjustedNetVolume, Unit = "m3" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_style", Value = surface.StyleName });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_layer", Value = surface.Layer });
            if (surface.Material == "ByLayer")
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_material", Value = surface.Layer });
            }
            else if (surface.Material == "ByBlock")
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_material", Value = surface.BlockName });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_surface_material", Value = surface.Material });
            }

            CivilHelper.SetExtendedDataProperties(surface, cpiobject.Properties, trans);
        }

        public override List<ObjectId> CreateSurfaceSolids(Transaction ta, double Depth)
        {
            // Volume surfaces produce no solids; callers always get an empty list.
            return new List<ObjectId>();
        }
        #endregion
    }

    /// <summary>
    /// Placeholder for surface types that are not exported. Its names are empty and it yields no
    /// faces and no solids, while its property and layer methods throw NotSupportedException, so
    /// callers must not reach those for this type.
    /// </summary>
    class CpiNotExported : SurfaceInformation
    {
        #region Constructors
        public CpiNotExported(ObjectId surfaceToExport) : base(surfaceToExport) { }
        #endregion
        #region Override Methods
        public override string GetName()
        {
            return "";
        }

        public override string GetDescription()
        {
            return "";
        }

        public override List<Point3dCollection> GetFacesWithVertices()
        {
            return new List<Point3dCollection>();
        }

        public override void SetCpiSurfaceProperties(CpiObject cpiobject, Transaction trans)
        {
            throw new NotSupportedException();
        }

        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            throw new NotSupportedException();
        }

        public override List<ObjectId> CreateSurfaceSolids(Transaction ta, double Depth)
        {
            return new List<ObjectId>();
        }
        #endregion
    }
}
