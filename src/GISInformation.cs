using Autodesk.AutoCAD.Geometry;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using OSGeo.MapGuide;
using System.Collections.Generic;

namespace CPIXML.Model
{
    /// <summary>
    /// Base for the per-geometry exporters; GetGeometryInformation picks the subclass from the
    /// geometry type.
    /// </summary>
    public abstract class GISInformation
    {
        /// <summary>
        /// The geometry this instance was built with, which GetIsclosed reads.
        /// </summary>
        protected MgGeometry GeometryToExport { get; set; }

        public GISInformation(MgGeometry geometryToExport)
        {
            GeometryToExport = geometryToExport;
        }

        /// <summary>
        /// Returns null for any other type, including the multi types, so callers that dereference
        /// the result throw for those.
        /// </summary>
        public static GISInformation GetGeometryInformation(MgGeometry geometryToExport)
        {
            switch (geometryToExport.GeometryType)
            {
                case MgGeometryType.Point:
                    return new CpiGisPoint(geometryToExport);
                case MgGeometryType.LineString:
                    return new CpiGisLineString(geometryToExport);
                case MgGeometryType.Polygon:
                    return new CpiGisPolygon(geometryToExport);
                // Curve strings reuse the line-string exporter.
                case MgGeometryType.CurveString:
                    return new CpiGisLineString(geometryToExport);
                case MgGeometryType.CurvePolygon:
                    return new CpiCurvePolygon(geometryToExport);
                default:
                    return  null;
            }
        }

        public bool GetIsclosed() { return GeometryToExport.IsClosed(); }

        //The following functions are implemented by the derived class of each geometry type, which is created in GetGeometryInformation.
        //This class is abstract and cannot be instantiated directly.
        public abstract List<List<Point3dCollection>>  GetVertices(CpiObject cpiobject, ExportModel model, CpiFamily family);
        public abstract void SetCpiProperties(CpiObject cpiObject, List<string> properties, MgFeatureReader featureReader, ExportModel model);

        public abstract GisType GetTypeOfObject();
    }
}
