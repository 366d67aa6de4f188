/*
 * Exports one Civil 3D COGO point as a cube solid. GetFacesWithVertices builds the cube's faces
 * around the point's easting, northing and elevation. SetCpiPointProperties fills a CpiObject's
 * property list with the point's identity, style, layer, representation, coordinates, extended
 * data and user-defined property values. SetLayerInfo gives the CpiObject the point's layer,
 * owning block and color. All three read the point through the inherited PointToExport and the
 * size through ExportablePoint.Size, and GetFacesWithVertices ignores its transaction argument.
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

namespace CPIXML.Model
{
    internal class CpiPointAsCube : PointInformation
    {
        public CpiPointAsCube(ObjectId pointToExport) : base(pointToExport)
        {
        }


        /// <summary>
        /// used to extract the faces with their vertices to create a cube
        /// </summary>
        /// <returns></returns>
        public override List<List<Point3dCollection>> GetFacesWithVertices(Transaction ta)
        {
            List<List<Point3dCollection>> resultList = new List<List<Point3dCollection>>();

            // A NaN elevation is replaced by 0 so the cube gets finite coordinates; for example,
            // easting 100, northing 200 and a NaN elevation give the base point (100, 200, 0).
            Point3d basePosition;
            if (!Double.IsNaN(PointToExport.Elevation))
            {
                basePosition = new Point3d(PointToExport.Easting, PointToExport.Northing, PointToExport.Elevation);
            }
            else
            {
                basePosition = new Point3d(PointToExport.Easting, PointToExport.Northing, 0);
            }

            // The same ExportablePoint.Size is written below as the representation dimension, so
            // the geometry and the exported metadata agree on the edge length.
            var faces = SolidHelper.GetCubeFaces(ExportablePoint.Size, basePosition);

            // The outer list holds exactly one entry, the cube's face list.
            resultList.Add(faces);

            return resultList;
        }

        public override void SetCpiPointProperties(CpiObject cpiobject, Transaction trans)
        {
            //PropertyConverter to Cpi
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "default" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "point" });

            // The name, number, raw code and full description each become their own entry, and the
            // number goes into ValueLong rather than Value.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_name", Value = PointToExport.PointName });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_number", ValueLong = PointToExport.PointNumber });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_code", Value = PointToExport.RawDescription });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_codedescription", Value = PointToExport.FullDescription });
            // If the style cannot be opened or is not a PointStyle, the exception is swallowed and
            // no style entry is written, so the list may lack cpixml_c3d_point_style.
            try
            {
                var pointStyle = (PointStyle)PointToExport.StyleId.GetObject(OpenMode.ForRead);
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_style", Value = pointStyle.Name });
            }
            catch
            {

            }
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_layer", Value = PointToExport.Layer });

            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationtype", Value = "cube" });
            //Dimension of the Cube => here it is the side length
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationdimension", ValueDouble = ExportablePoint.Size, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_X", ValueDouble = PointToExport.Location.X, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Y", ValueDouble = PointToExport.Location.Y, Unit = "m" });
            // Location.Z is checked for NaN separately from the Elevation check in
            // GetFacesWithVertices, and a missing Z is written as 0.0, so the Z entry is present
            // in both branches.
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
                // One entry is added per user-defined property of the active Civil document, in
                // that collection's order. The handler is used as soon as it is created because
                // handlers share a static field.
                cpiobject.Properties.Add(PointUDPHandling.GetProperty(udp).GetCpiProperty(this.PointToExport));
            }
        }

        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            // Passes the point's layer, owning block and color, with the transaction, so the
            // CpiObject resolves its layer data itself.
            cpiobject.SetLayerInfo(PointToExport.LayerId, PointToExport.BlockId, trans, PointToExport.Color);
        }
    }
}
