/*
 * Turns an AutoCAD arc into a line of points spaced along its length, plus a list of descriptive
 * properties. GetVertices samples the arc every AlignmentArcInterval of the export model, starting
 * at StartPoint and finishing at EndPoint. GetProperties records the count the caller passes in,
 * together with layer, linetype, length, radius and the three defining points.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System.Collections.Generic;

namespace CPIXML.Model
{
    class CpiArcObject : CpiBaseLineObject
    {

        public CpiArcObject(DBObject lineToExport) : base(lineToExport) { }


        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            Point3dCollection vertices = new Point3dCollection();
            Arc arc = (Arc)LineToExport;
            if (arc == null) return vertices;
            double interval = model.AlignmentArcInterval;
            try
            {

                double XDist = model.AlignmentArcInterval;

                Point3d StartPoint = arc.StartPoint;
                Point3d EndPoint = arc.EndPoint;

                // This first sample sets the loop's starting Distance. If it throws, as for an arc
                // shorter than the interval, nothing has been added yet, so the catch leaves just
                // the start and end point.
                Point3d NewPoint = arc.GetPointAtDist(XDist);

                vertices.Add(StartPoint);
                double Distance = NewPoint.DistanceTo(EndPoint);


                // Distance is the straight chord from the latest sample to the end, which on a
                // curve is shorter than the length left, so a tightly bent arc can stop early.
                // Example, a gently curved arc of length 10 with interval 3: samples at 3, 6 and 9
                // are added, the chord from 9 is about 1, and the end closes the list as Start, 3,
                // 6, 9, End.
                while (Distance > interval)
                {
                    NewPoint = arc.GetPointAtDist(XDist);
                    vertices.Add(NewPoint);
                    Distance = NewPoint.DistanceTo(EndPoint);
                    XDist = XDist + interval;

                }
                vertices.Add(EndPoint);
            }
            catch
            {

                vertices.Add(arc.StartPoint);
                vertices.Add(arc.EndPoint);

            }


            return vertices;

        }

        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            List<C3DSolidProperties> properties = new List<C3DSolidProperties>();
            Arc arc = (Arc)LineToExport;
            properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "arc" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_pointcount", ValueLong = PointCount });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_layer", Value = LineToExport.Layer });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_linetype", Value = LineToExport.Linetype });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_length_3D", ValueDouble = arc.Length, Unit = "m" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_radius", ValueDouble = arc.Radius, Unit = "m" });
            // Coordinates are written as "(x,y,z)" with the invariant culture, so the decimal
            // separator is always a point and is kept apart from the commas between values.
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_startpoint", 
                Value = "(" + arc.StartPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + arc.StartPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + arc.StartPoint.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_endpoint",
                Value = "(" + arc.EndPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + arc.EndPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + arc.EndPoint.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_centerpoint",
                Value = "(" + arc.Center.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + arc.Center.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + arc.Center.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });

            // The closed flag is stored as the text Ja or Nein, not as a boolean.
            if (arc.Closed)
            {
                properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_closed", Value = "Ja" });
            }
            else
            {
                properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_arc_closed", Value = "Nein" });
            }


            return properties;
        }

    }

}
