/*
 * Turns AutoCAD and Civil 3D curve entities into point lists and named export properties for the
 * CPI XML model. The static factory picks an exporter subclass from the curve's runtime type name.
 * Callers then ask it for vertices inside their open transaction, and for a property list, passing
 * back the number of points they obtained. Lines give their two end points, and lightweight
 * polylines densify arc segments using the model's arc interval. Heavy 2D and 3D polylines open
 * their vertex objects through the transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Windows.Markup;
using Civil = Autodesk.Civil;
using System.Net;
using System.Net.Http.Headers;
using System.Windows.Documents;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Aec.PropertyData.Services;
using Autodesk.Civil.ApplicationServices;
using AutoCAD.Extensions;
using AutoCAD.Extensions.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using PolylineVertex3d = Autodesk.AutoCAD.DatabaseServices.PolylineVertex3d;

namespace CPIXML.Model
{
    /// <summary>
    /// Base for the per-type exporters. It holds the entity as a Curve and supplies the identity,
    /// layer and closed-flag readers the subclasses share, leaving vertices and properties to them.
    /// GetVertices must run while the caller's transaction is usable, since the polyline exporters
    /// open vertex objects through it.
    /// </summary>
    internal abstract class CpiBaseLineObject
    {
        public abstract Point3dCollection GetVertices(Transaction trans, ExportModel model);
        public abstract List<C3DSolidProperties> GetProperties(int PointCount);
        /// <summary>
        /// Set once in the constructor, where the cast throws InvalidCastException for an object
        /// that is not a Curve, so an exporter always holds a curve.
        /// </summary>
        protected Curve LineToExport { get; }

        public CpiBaseLineObject(DBObject lineToExport)
        {
            this.LineToExport = (Curve)lineToExport;
        }

        /// <summary>
        /// Returns the ObjectId's in-memory pointer value as text, which identifies the object only
        /// within the current session; GetHandleValue gives the handle that is saved with the
        /// drawing.
        /// </summary>
        public string GetId()
        {
            return LineToExport.ObjectId.OldIdPtr.ToString();
        }

        /// <summary>
        /// The handle's numeric value in decimal rather than the hexadecimal form AutoCAD displays;
        /// a handle shown as 1A gives "26".
        /// </summary>
        public string GetHandleValue()
        {
            return LineToExport.ObjectId.Handle.Value.ToString();
        }

        public string GetLayer()
        {
            return LineToExport.Layer;
        }
        public bool GetIsClosed()
        {
            return LineToExport.Closed;
        }

        // Factory Method
        public static CpiBaseLineObject GetLineExporter(DBObject CivilCurveObject)
        {
            // The match uses the class name without namespace, so a type is recognised only by its
            // exact name. Both feature line kinds share one exporter, and any other curve type,
            // including subclasses of the listed ones, falls to CpiExtraObject. The cast throws
            // for non-curves.
            var LineToCreate = (Curve)CivilCurveObject;
            switch (LineToCreate.GetType().Name)
            {
                case "Line":
                    return new CpiLineObject(LineToCreate);
                case "Polyline":
                    return new CpiPolylineObject(LineToCreate);
                case "Polyline2d":
                    return new CpiPolyline2dObject(LineToCreate);
                case "Polyline3d":
                    return new CpiPolyline3dObject(LineToCreate);
                case "FeatureLine":
                    return new CpiFeatureLineObject(LineToCreate);
                case "AutoCorridorFeatureLine":
                    return new CpiFeatureLineObject(LineToCreate);
                case "Arc":
                    return new CpiArcObject(LineToCreate);
                case "Circle":
                    return new CpiCircleObject(LineToCreate);
                case "Ellipse":
                    return new CpiEllipseObject(LineToCreate);
                default:
                    return new CpiExtraObject(LineToCreate);
            }
        }
    }

    internal class CpiLineObject: CpiBaseLineObject
    {
        public CpiLineObject(DBObject lineToExport): base(lineToExport)
        {
        }

        /// <summary>
        /// Returns exactly two points, start then end, without using the transaction or the model.
        /// </summary>
        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            var Points = new Point3dCollection();
            Points.Add(LineToExport.StartPoint);
            Points.Add(LineToExport.EndPoint);
            return Points;
        }
        /// <summary>
        /// The point count is taken from the caller rather than recounted. The length is the line's
        /// 3D length, labelled metres without any unit conversion.
        /// </summary>
        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            var line = (Line)LineToExport;
            return new List<C3DSolidProperties>
            {
                new C3DSolidProperties{ Name = "cpiComponentType", Value = "line" },
                new C3DSolidProperties{ Name = "cpixml_c3d_ComponentType", Value = "line" },
                new C3DSolidProperties{ Name = "cpixml_c3d_line_layer", Value = LineToExport.Layer },
                new C3DSolidProperties{ Name = "cpiPointCount", ValueLong = PointCount },
                new C3DSolidProperties{ Name = "cpixml_c3d_line_linetype", Value = LineToExport.Linetype },
                new C3DSolidProperties{ Name = "cpixml_c3d_line_length_3D", ValueDouble = line.Length, Unit = "m" },
                
            };
        }
    }
    internal class CpiPolyline3dObject : CpiBaseLineObject
    {
        public CpiPolyline3dObject(DBObject lineToExport) : base(lineToExport)
        {
        }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            var Points = new Point3dCollection();
            var polyline = (Polyline3d)LineToExport;
            var ok = true;
            // The first pass opens each vertex ObjectId read-only through the caller's
            // transaction.
            try{
            foreach (ObjectId vid in polyline)
            {
                PolylineVertex3d vtx = (PolylineVertex3d)trans.GetObject(vid, OpenMode.ForRead);
                Points.Add(vtx.Position);
            }
            }
            catch(Exception e)
            {
                ok = false;
            }
            // If any vertex failed to open, the points are read again by enumerating vertex
            // objects directly; the points of the first pass are dropped first, so a vertex is
            // not listed twice and a failed re-read leaves no vertices rather than a part.
            if (!ok)
            {
                Points.Clear();
                try{
                    foreach (PolylineVertex3d vtx in polyline)
                    {
                        Points.Add(vtx.Position);
                    }
                }
                catch (Exception e)
                {

                }
            }
            
            // Errors are swallowed, so the result may be empty; the hatch export skips a boundary
            // whose collection has no points.
            return Points;
        }
        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            var polyline3d = (Polyline3d)LineToExport;
            var properties = new List<C3DSolidProperties>();
            properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "pline3d" });
            // Here the count goes under a pline3d-specific name instead of cpiPointCount.
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline3d_pointcount", ValueLong = PointCount });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline3d_layer", Value = LineToExport.Layer });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline3d_linetype", Value = LineToExport.Linetype });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline3d_length_3D", ValueDouble = polyline3d.Length, Unit = "m" });
            
            // The closed flag is always written, as the German strings "Ja" or "Nein" rather than
            // a boolean.
            if (polyline3d.Closed)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline3d_closed", Value = "Ja" });
            }
            else
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline3d_closed", Value = "Nein" });
            }


            return properties;
        }
    }
    internal class CpiPolylineObject : CpiBaseLineObject
    {
        public CpiPolylineObject(DBObject lineToExport) : base(lineToExport)
        {
        }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            
            var Points = new Point3dCollection();
            var pLine = (Autodesk.AutoCAD.DatabaseServices.Polyline)LineToExport;
            // Walks vertex indices: a straight segment contributes its start vertex, while an arc
            // segment contributes a sampled run from its start point to its end point.
            for (int i = 0; i < pLine.NumberOfVertices; i++)
            {
                // Check to see if the segment is an arc:

                if (pLine.GetSegmentType(i) ==
                           SegmentType.Arc)
                {
                    CircularArc3d arcSeg = pLine.GetArcSegmentAt(i);
                    // CircularArc3d angles are measured from its ReferenceVector, while a database
                    // Arc measures from the X axis of the plane through its centre and normal.
                    // Adding the reference vector's angle on that plane converts one to the other;
                    // a reference vector at 90 degrees and a start angle of 0 give an Arc start
                    // angle of 90 degrees.
                    var additionAngle = arcSeg.ReferenceVector.AngleOnPlane(new Plane(arcSeg.Center, arcSeg.Normal));
                    var arc = new Autodesk.AutoCAD.DatabaseServices.Arc(arcSeg.Center, arcSeg.Normal, arcSeg.Radius, arcSeg.StartAngle + additionAngle, arcSeg.EndAngle + additionAngle);
                    // The interval is both the first distance along the arc and the step between
                    // samples, so it must be positive for the loop to advance.
                    var interval = model.AlignmentArcInterval;

                    try
                    {
                        var startparam = model.AlignmentArcInterval;
                        var startp = arc.StartPoint;
                        var endp = arc.EndPoint;
                        // Samples by distance along the arc. If this first call throws, for
                        // example because the interval exceeds the arc length, nothing has been
                        // added yet, and the catch writes just the start and end points.
                        var midp = arc.GetPointAtDist(startparam);
                        Points.Add(startp);
                        var distancetolastpoint = midp.DistanceTo(endp);
                        // Stops once the last sample is within one interval, measured as a
                        // straight line, of the end point. For an arc of length 10 and interval 3,
                        // samples fall at 3, 6 and 9; the point at 9 is about 1 from the end, so
                        // the arc yields start, 3, 6, 9, end.
                        while (distancetolastpoint > interval)
                        {
                            midp = arc.GetPointAtDist(startparam);
                            Points.Add(midp);
                            distancetolastpoint = midp.DistanceTo(endp);
                            startparam += interval;
                        }

                        Points.Add(endp);
                    }
                    catch (Exception e)
                    {
                        Points.Add(arc.StartPoint);
                        Points.Add(arc.EndPoint);
                    }
                    // The Arc is a temporary object that is never added to the database, so it is
                    // disposed after sampling on both the normal and the failure path.
                    arc.Dispose();
                    
                    
                }
                else
                {
                    // Keeps the vertex's X and Y and takes Z from the polyline's Elevation.
                    Points.Add(new Point3d(pLine.GetPoint3dAt(i).X,pLine.GetPoint3dAt(i).Y ,pLine.Elevation));
                }


            }


            return Points;
        }
        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            var polyline = (Polyline)LineToExport;
            var properties = new List<C3DSolidProperties>();
            properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "pline2d" });
            properties.Add(new C3DSolidProperties { Name = "cpiPointCount", ValueLong = PointCount });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_layer", Value = LineToExport.Layer });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_linetype", Value = LineToExport.Linetype });
            // Length, area and elevation are written only when non-zero, and area only for closed
            // polylines, so a missing entry means zero. The component type reads pline2d here too,
            // the same value Polyline2d uses.
            if (polyline.Length != 0)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_length_2D", ValueDouble = polyline.Length, Unit = "m" });
            }
            
            if (polyline.Closed)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_closed", Value = "Ja" });
                if(polyline.Area != 0)
                {
                    properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_area_2D", ValueDouble = polyline.Area, Unit = "m2" });
                }
                
            }
            else
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_closed", Value = "Nein" });
            }
            if (polyline.Elevation != 0)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_elevation", ValueDouble = polyline.Elevation, Unit = "m" });
            }
           

            return properties;
        }
    }
    internal class CpiPolyline2dObject : CpiBaseLineObject
    {
        public CpiPolyline2dObject(DBObject lineToExport) : base(lineToExport)
        {
        }

        public override Point3dCollection GetVertices(Transaction trans, ExportModel model)
        {
            var Points = new Point3dCollection();
            var polyline = (Polyline2d)LineToExport;

            // Enumerating a Polyline2d yields vertex ObjectIds, each opened read-only through the
            // caller's transaction. There is no catch, so a vertex that cannot be opened ends the
            // call with an exception. Z is replaced by the polyline's Elevation.
            foreach(ObjectId vid in polyline)
            {
               
                Vertex2d vtx = (Vertex2d)trans.GetObject(vid, OpenMode.ForRead);
                Points.Add(new Point3d(vtx.Position.X, vtx.Position.Y, polyline.Elevation));
            }
            return Points;
        }
        public override List<C3DSolidProperties> GetProperties(int PointCount)
        {
            var polyline2d = (Polyline2d)LineToExport;
            var properties = new List<C3DSolidProperties>();
            properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "line" });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "pline2d" });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_layer", Value = LineToExport.Layer });
            properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_linetype", Value = LineToExport.Linetype });
            // Same rules as the lightweight polyline: length, area and elevation only when
            // non-zero, area only when closed. No point-count entry is written.
            if (polyline2d.Length != 0)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_length_2D", ValueDouble = polyline2d.Length, Unit = "m" });
            }

            if (polyline2d.Closed)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_closed", Value = "Ja" });
                if (polyline2d.Area != 0)
                {
                    properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_area_2D", ValueDouble = polyline2d.Area, Unit = "m2" });
                }

            }
            else
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_closed", Value = "Nein" });
            }
            if (polyline2d.Elevation != 0)
            {
                properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pline2d_elevation", ValueDouble = polyline2d.Elevation, Unit = "m" });
            }


            return properties;
        }
    }

   
}
