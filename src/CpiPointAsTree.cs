/*
 * Exports one Civil 3D COGO point as a tree-shaped solid. GetFacesWithVertices asks SolidHelper
 * for the tree geometry at the point's position. SetCpiPointProperties writes the point's name,
 * number, descriptions, style, layer, representation, coordinates, extended data and user-defined
 * properties. SetLayerInfo passes the layer, block and color on. The size of the tree comes from
 * ExportablePoint.Size.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using CPIXML.Model.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Vertex = Autodesk.AutoCAD.Geometry.Point3d;

namespace CPIXML.Model
{
    internal class CpiPointAsTree : PointInformation
    {
        public CpiPointAsTree(ObjectId pointToExport) : base(pointToExport)
        {
        }

        //gets the faces of the tree representation at the point's position
        public override List<List<Point3dCollection>> GetFacesWithVertices(Transaction ta)
        {
            Point3d basePosition;
            // A NaN elevation falls back to 0, so (10, 20, NaN) places the tree at (10, 20, 0).
            if (!Double.IsNaN(PointToExport.Elevation))
            {
                basePosition = new Point3d(PointToExport.Easting, PointToExport.Northing, PointToExport.Elevation);
            }
            else
            {
                basePosition = new Point3d(PointToExport.Easting, PointToExport.Northing, 0);
            }

            // The nested list is returned as SolidHelper builds it, without the single-entry
            // wrapping that the cube and sphere versions add.
            return SolidHelper.GetTreeFaces(ExportablePoint.Size, basePosition);
        }


        public override void SetCpiPointProperties(CpiObject cpiobject, Transaction trans)
        {
            //PropertyConverter to Cpi
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "default" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "point" });

            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_name", Value = PointToExport.PointName });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_number", ValueLong = PointToExport.PointNumber });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_code", Value = PointToExport.RawDescription });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_codedescription", Value = PointToExport.FullDescription });
            // Opening the style can throw; the catch drops only the style entry and the export
            // continues.
            try
            {
                var pointStyle = (PointStyle)PointToExport.StyleId.GetObject(OpenMode.ForRead);
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_style", Value = pointStyle.Name });
            }
            catch
            {

            }
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_layer", Value = PointToExport.Layer });

            // The value "tree" names the representation, and the size written next is the same
            // value used for the geometry.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationtype", Value = "tree" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationdimension", ValueDouble = ExportablePoint.Size, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_X", ValueDouble = PointToExport.Location.X, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Y", ValueDouble = PointToExport.Location.Y, Unit = "m" });
            // A NaN Z is written as 0.0, so the Z entry is present in both branches.
            if (!double.IsNaN(PointToExport.Location.Z))
            {
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Z", ValueDouble = PointToExport.Location.Z, Unit = "m" });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Z", ValueDouble = 0.0, Unit = "m" });
            }

            //get the ExtendedData
            //Extended data from Civil Objects
            CivilHelper.SetExtendedDataProperties(this.PointToExport, cpiobject.Properties, trans);

            // get the UDPs
            foreach (UDP udp in CivilApplication.ActiveDocument.PointUDPs)
            {
                // The active Civil document's point user-defined properties are converted one by
                // one, each handler used immediately after creation.
                cpiobject.Properties.Add(PointUDPHandling.GetProperty(udp).GetCpiProperty(this.PointToExport));
            }
        }

        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            // The CpiObject receives the point's layer id, block id, color and transaction.
            cpiobject.SetLayerInfo(PointToExport.LayerId, PointToExport.BlockId, trans, PointToExport.Color);
        }
    }
}
