/*
 * Exports an AutoCAD circle as a line of points sampled around its circumference, plus a set of
 * properties. GetVertices steps along the curve from its start point by the export model's
 * AlignmentArcInterval. GetProperties adds layer, linetype, radius, circumference, start, end and
 * center points, and the point count the caller supplies. A failure while sampling is reported
 * through CivilHelper rather than thrown to the caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System;
using System.Collections.Generic;

namespace CPIXML.Model
{
    class CpiCircleObject : CpiBaseLineObject
    {

        public CpiCircleObject(DBObject lineToExport) : base(lineToExport) { }
       
        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            Point3dCollection vertices = new Point3dCollection();
            Circle circle = (Circle)LineToExport;
            if (circle == null) return vertices;

            try
            {

                double interval = model.AlignmentArcInterval;
                double XDist = model.AlignmentArcInterval;

                // On a circle StartPoint and EndPoint coincide. The loop measures Distance along
                // the circumference, as what is left of it after each sample.
                Point3d StartPoint = circle.StartPoint;
                Point3d EndPoint = circle.EndPoint;

                // Only the start and this first sample are taken before the loop. The loop
                // computes this sample again as its first point, and it replaces the chord
                // Distance set here before testing it.
                Point3d NewPoint = circle.GetPointAtDist(XDist);

                vertices.Add(StartPoint);
                double Distance = NewPoint.DistanceTo(EndPoint);


                // A do-while, so at least one sample after the start is added. Example,
                // circumference 10 and interval 3: samples at 3, 6 and 9 leave 7, 4 and 1, and
                // since 1 is below 3 the result is Start, 3, 6, 9. Unlike the arc, no end point is
                // appended afterwards.
                do
                {
                    NewPoint = circle.GetPointAtDist(XDist);
                    vertices.Add(NewPoint);
                    // The length left after this sample, not the chord back to the start, so a
                    // circle narrower than the interval still gets a sample every interval.
                    Distance = circle.Circumference - XDist;
                    XDist = XDist + interval;

                } while (Distance >= interval);
            }
            catch (Exception ex)
            {
                // A circle shorter than the interval has no first sample; it gets no vertices and
                // is not exported, which the command line says.
                CivilHelper.ReportFailure("circle on layer " + circle.Layer + " not exported", ex);
            }

            return vertices;

        }

        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {

            List<C3DSolidProperties> properties = new List<C3DSolidProperties>();
            Circle circle = (Circle)LineToExport;
            properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "circle" });
            // The count goes under a circle-specific name, not under cpiPointCount as for
            // alignments, so readers of the output must look for this key.
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_pointcount", ValueLong = PointCount });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_layer", Value = LineToExport.Layer });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_linetype", Value = LineToExport.Linetype });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_radius", ValueDouble = circle.Radius, Unit = "m" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_circumference", ValueDouble = circle.Circumference, Unit = "m" });
            // Coordinates use the invariant culture, giving a point as decimal separator inside
            // the "(x,y,z)" text regardless of the machine's locale.
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_startpoint",
                Value = "(" + circle.StartPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + circle.StartPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + circle.StartPoint.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_endpoint",
                Value = "(" + circle.EndPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + circle.EndPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + circle.EndPoint.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_circle_center",
                Value = "(" + circle.Center.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + circle.Center.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + circle.Center.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            return properties;
        }

    }
}
