/*
 * Exports one Civil 3D COGO point as a sphere solid. GetFacesWithVertices builds the sphere's
 * faces around the point's position, SetCpiPointProperties records the point's number,
 * descriptions, style, layer, representation, coordinates, extended data and user-defined
 * properties, and SetLayerInfo forwards the layer, block and color. The diameter or radius passed
 * on is ExportablePoint.Size, which is also written as the representation dimension. Only the
 * property and layer methods use the transaction argument.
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
    internal class CpiPointAsSphere : PointInformation
    {
        public CpiPointAsSphere(ObjectId pointToExport) : base(pointToExport)
        {
        }


        /// <summary>
        /// used to extract the faces with their vertices to create a sphere
        /// </summary>
        /// <returns></returns>
        public override List<List<Point3dCollection>> GetFacesWithVertices(Transaction ta)
        {
            List<List<Point3dCollection>> resultList = new List<List<Point3dCollection>>();

            Point3d basePosition;
            // The elevation is tested for NaN and replaced by 0; for example, (50, 75, NaN)
            // becomes a sphere based at (50, 75, 0).
            if (!Double.IsNaN(PointToExport.Elevation))
            {
                basePosition = new Point3d(PointToExport.Easting, PointToExport.Northing, PointToExport.Elevation);
            }
            else
            {
                basePosition = new Point3d(PointToExport.Easting, PointToExport.Northing, 0);
            }

            // SolidHelper receives the size and base point and returns the sphere's faces as lists
            // of vertices.
            var faces = SolidHelper.GetSphereFaces(ExportablePoint.Size, basePosition);

            // The sphere's face list is the only element of the returned outer list.
            resultList.Add(faces);

            return resultList;
        }

        public override void SetCpiPointProperties(CpiObject cpiobject, Transaction trans)
        {
            //PropertyConverter to Cpi
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "default" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "point" });

            // The point number is stored as a long in ValueLong, while the two descriptions use
            // the string Value.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_number", ValueLong = PointToExport.PointNumber });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_code", Value = PointToExport.RawDescription });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_codedescription", Value = PointToExport.FullDescription });
            // A style that fails to open or cast is skipped silently, and the remaining properties
            // are still written.
            try
            {
                var pointStyle = (PointStyle)PointToExport.StyleId.GetObject(OpenMode.ForRead);
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_style", Value = pointStyle.Name });
            }
            catch
            {

            }
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_layer", Value = PointToExport.Layer });

            // The value "sphere" marks the representation, and the next entry carries the size in
            // metres.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationtype", Value = "sphere" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationdimension", ValueDouble = ExportablePoint.Size, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_X", ValueDouble = PointToExport.Location.X, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Y", ValueDouble = PointToExport.Location.Y, Unit = "m" });
            // A NaN Z is exported as 0.0, matching the fallback used for the geometry's base
            // point.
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
                // Each user-defined point property of the active document yields one entry, and
                // the handler is created and consumed in one expression.
                cpiobject.Properties.Add(PointUDPHandling.GetProperty(udp).GetCpiProperty(this.PointToExport));
            }
        }

        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            // Forwards layer, owning block and color, together with the transaction, to the
            // CpiObject.
            cpiobject.SetLayerInfo(PointToExport.LayerId, PointToExport.BlockId, trans, PointToExport.Color);
        }
    }
}
