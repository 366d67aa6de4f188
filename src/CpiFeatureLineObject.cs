/*
 * Exports a Civil 3D feature line. Its points come from the curve the feature line is based on,
 * handled by whichever exporter GetLineExporter returns for that curve. Its properties describe
 * the feature line itself. Both methods cast the wrapped object to FeatureLine, so it must be one,
 * and GetVertices needs an open transaction to read the base curve.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System.Collections.Generic;

namespace CPIXML.Model
{
    class CpiFeatureLineObject : CpiBaseLineObject
    {

        public CpiFeatureLineObject(DBObject lineToExport) : base(lineToExport) { }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            FeatureLine featureLine = (FeatureLine)LineToExport;
            // The base curve is opened read-only in the caller's transaction, and model is passed
            // unchanged to the exporter chosen for it, whose vertices are returned as they are.
            return GetLineExporter(trans.GetObject(featureLine.BaseCurve, OpenMode.ForRead)).GetVertices(trans, model);
        }

        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            FeatureLine featureLine = (FeatureLine)LineToExport;
            List<C3DSolidProperties> properties = new List<C3DSolidProperties>();
            properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "featureline" });
            // The count comes from the caller, not from this object's own vertices.
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_pointcount", ValueLong = PointCount });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_name", Value = featureLine.Name });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_style", Value = featureLine.StyleName });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_description", Value = featureLine.Description });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_layer", Value = featureLine.Layer });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_linetype", Value = featureLine.Linetype });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_length_3D", ValueDouble = featureLine.Length3D, Unit = "m" });

            // Area is written, as m2, only for a closed feature line. An open one gets just the
            // closed flag set to Nein.
            if (featureLine.Closed)
            {
                properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_closed", Value = "Ja" });
                properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_area_3D", ValueDouble = featureLine.Area, Unit = "m2" });
            }
            else
            {
                properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_featureline_closed", Value = "Nein" });
            }

            return properties;
        }

    }
}
