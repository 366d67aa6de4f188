/*
 * Exports an AutoCAD ellipse or elliptical arc as a line of points plus a set of properties.
 * GetVertices samples the curve every AlignmentArcInterval of the export model and stops once the
 * rounded chord to the end point falls below the interval. It then appends the end point for an
 * open curve. GetProperties adds layer, linetype, major radius, start, end, center and the count
 * the caller passes in. Sampling errors are swallowed, so the result holds whatever was collected
 * before the error.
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
    class CpiEllipseObject : CpiBaseLineObject
    {

        public CpiEllipseObject(DBObject lineToExport) : base(lineToExport) { }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {

            Point3dCollection vertices = new Point3dCollection();
            Ellipse ellipse = (Ellipse)LineToExport;
            if (ellipse == null) return vertices;

            try
            {

                double interval = model.AlignmentArcInterval;
                double XDist = model.AlignmentArcInterval;

                Point3d StartPoint = ellipse.StartPoint;
                Point3d EndPoint = ellipse.EndPoint;

                // If this first sample throws, as for a curve shorter than the interval, the start
                // point has not been added yet, so the collection stays empty.
                Point3d NewPoint = ellipse.GetPointAtDist(XDist);

                vertices.Add(StartPoint);
                double Distance = NewPoint.DistanceTo(EndPoint);


                // The loop stops with the last sample within an interval (straight) of the end, or
                // with the sample that oversteps the end throwing. An elliptical arc then gets its
                // EndPoint; a full ellipse ends at its start, which a closed object repeats.
                do
                {
                    NewPoint = ellipse.GetPointAtDist(XDist);
                    vertices.Add(NewPoint);
                    // Rounding to one decimal lets a chord just under the interval still count.
                    // With interval 3, a chord of 2.96 rounds to 3.0, which passes the loop test
                    // and asks for one more sample.
                    Distance = Math.Round(NewPoint.DistanceTo(EndPoint), 1);
                    XDist = XDist + interval;

                } while (Distance >= interval);
            }
            catch
            {

            }
            // The count check keeps a curve that failed on its first sample empty, instead of
            // returning a lone end point.
            if (!ellipse.Closed && vertices.Count > 0)
            {
                vertices.Add(ellipse.EndPoint);
            }



            return vertices;

        }

        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            List<C3DSolidProperties> properties = new List<C3DSolidProperties>();
            Ellipse ellipse = (Ellipse)LineToExport;
            properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "ellipse" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_pointcount", ValueLong = PointCount });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_layer", Value = LineToExport.Layer });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_linetype", Value = LineToExport.Linetype });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_majorradius", ValueDouble = ellipse.MajorRadius, Unit = "m" });
            // Coordinates are written with the invariant culture, so every value uses a point as
            // decimal separator and commas only separate x, y and z.
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_startpoint",
                Value = "(" + ellipse.StartPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ellipse.StartPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ellipse.StartPoint.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_endpoint",
                Value = "(" + ellipse.EndPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ellipse.EndPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ellipse.EndPoint.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });
            properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ellipse_center",
                Value = "(" + ellipse.Center.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ellipse.Center.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ellipse.Center.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" });

            return properties;
        }

    }
}
