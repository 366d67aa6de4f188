/*
 * Exports a Civil 3D alignment as a line. GetProperties tags it as an alignment-type line and
 * copies its name, description, layer, linetype and length. GetVertices reads points from the
 * polyline whose id GetPolyline returns, opening it in the caller's transaction. Both methods cast
 * the wrapped object to Alignment, so it must be one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System.Collections.Generic;

namespace CPIXML.Model
{
    class CpiAlignmentObject : CpiBaseLineObject
    {
        public CpiAlignmentObject(DBObject lineToExport) : base(lineToExport) { }

        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            Alignment alignment = (Alignment)LineToExport;

            return new List<C3DSolidProperties>() {
            new C3DSolidProperties() { Name = "cpiComponentType", Value = "line" },
            new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "alignment" },
            new C3DSolidProperties() { Name = "cpiPointCount", ValueLong = PointCount },
            new C3DSolidProperties() { Name = "cpixml_c3d_alignment_name", Value = alignment.Name },
            new C3DSolidProperties() { Name = "cpixml_c3d_alignment_description", Value = alignment.Description },
            new C3DSolidProperties() { Name = "cpixml_c3d_alignment_layer", Value = alignment.Layer },
            new C3DSolidProperties() { Name = "cpixml_c3d_alignment_linetype", Value = alignment.Linetype },
            new C3DSolidProperties() { Name = "cpixml_c3d_alignment_length_3D", ValueDouble = alignment.Length, Unit = "m" }};
        }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            Alignment alignment = (Alignment)LineToExport;

            Point3dCollection pts = new Point3dCollection();
            // An alignment with no entities has no geometry, so an empty collection comes back and
            // GetPolyline is never called.
            if (alignment.Entities.Count == 0) return pts;

            ObjectId polyId = alignment.GetPolyline();
            Polyline polyline = trans.GetObject(polyId, OpenMode.ForRead) as Polyline;

            // Only the polyline's vertices are read, so a curved segment contributes just its two
            // ends. Each point takes X and Y from the vertex and Z from the polyline's single
            // Elevation.
            for (int i = 0; i < polyline.NumberOfVertices; i++)
            {
                pts.Add(new Point3d(polyline.GetPoint3dAt(i).X, polyline.GetPoint3dAt(i).Y, polyline.Elevation));
            }
            return pts;
        }

    }
}
