/*
 * Wraps a parcel's boundary curve so the export can read its vertices and length whether it is a
 * lightweight, 2D or 3D polyline. GetBoundaryType picks the subclass from the curve's runtime type
 * and returns null for any other curve. The lightweight and 3D variants flatten vertices to z 0,
 * while the 2D variant keeps vertex positions as read. GetProperties builds the parcel's property
 * list from its exportable record, so that record's Length must already hold the value from
 * GetLength, as ExportParcels sets it first.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CPIXML.Model.Common;
using CPIXML.Model.Export;

namespace CPIXML.Model
{
    internal abstract class CpiParcelObject
    {
        protected Curve BoundaryToExport { get; set; }
        protected ExportableParcel ParcelToExport { get; set; }

        public CpiParcelObject(Curve boundaryToExport, ExportableParcel parcelToExport)
        {
            BoundaryToExport = boundaryToExport;
            ParcelToExport = parcelToExport;
        }

        public static CpiParcelObject GetBoundaryType (Curve boundaryToExport,ExportableParcel parcelToExport)
        {
            // The exact runtime class name is compared, so a curve of any other class, including
            // one derived from these, falls to default and returns null.
            switch (boundaryToExport.GetType().Name)
            {
                case "Polyline":
                    return new BoundaryAsPolyline(boundaryToExport, parcelToExport);
                case "Polyline3d":
                    return new BoundaryAsPolyline3d(boundaryToExport, parcelToExport);
                case "Polyline2d":
                    return new BoundaryAsPolyline2d(boundaryToExport, parcelToExport);
                default:
                    return null;
            }
        }

        public abstract Point3dCollection GetVertices();
        public abstract double GetLength();
        /// <summary>
        /// NumberOfVertices comes from the caller, which passes the count of the collection
        /// returned by GetVertices; area and perimeter are copied from the parcel record with fixed
        /// metre units and are not converted here.
        /// </summary>
        public List<C3DSolidProperties> GetProperties(int NumberOfVertices)
        {
            return new List<C3DSolidProperties>()
            {
                new C3DSolidProperties(){Name="cpiComponentType",Value="line"},
                new C3DSolidProperties(){Name="cpixml_c3d_ComponentType",Value="parcel"},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_pointcount",ValueLong=NumberOfVertices},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_name",Value=ParcelToExport.Name},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_description",Value=ParcelToExport.Description},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_site",Value=ParcelToExport.SiteName},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_area_2D",ValueDouble=ParcelToExport.Area,Unit="m2"},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_perimeter_2D",ValueDouble=ParcelToExport.Length,Unit="m"},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_style",Value=ParcelToExport.Style},
                new C3DSolidProperties(){Name="cpixml_c3d_parcel_layer",Value=ParcelToExport.LayerName}
            };
        }
    }
    internal class BoundaryAsPolyline : CpiParcelObject
    {
        public BoundaryAsPolyline(Curve boundaryToExport,ExportableParcel parcelToExport) :base(boundaryToExport, parcelToExport) { }
        public override Point3dCollection GetVertices()
        {
            // The cast holds only because GetBoundaryType created this subclass for a Polyline;
            // any other curve would throw InvalidCastException.
            Polyline polyline = (Polyline)BoundaryToExport;
            Point3dCollection vertices = new Point3dCollection();
            for (int i = 0; i < polyline.NumberOfVertices; i++)
            {
                // GetPoint2dAt returns only X and Y, so every exported vertex gets z 0.
                vertices.Add(new Point3d(polyline.GetPoint2dAt(i).X, polyline.GetPoint2dAt(i).Y, 0.0));
            }
            return vertices;
        }

        public override double GetLength()
        {
            Polyline polyline = (Polyline)BoundaryToExport;
            return polyline.Length;
            
        }
    }

    internal class BoundaryAsPolyline3d : CpiParcelObject
    {
        public BoundaryAsPolyline3d(Curve boundaryToExport, ExportableParcel parcelToExport) : base(boundaryToExport, parcelToExport) { }
        public override Point3dCollection GetVertices()
        {
            Polyline3d polyline3d = (Polyline3d)BoundaryToExport;
            Point3dCollection vertices = new Point3dCollection();

            // Enumerating a Polyline3d yields vertex ObjectIds, and GetObject opens each through
            // the current top transaction, so this must run inside one.
            foreach (ObjectId vertexId in polyline3d)
            {
                PolylineVertex3d vertex = (PolylineVertex3d)vertexId.GetObject(OpenMode.ForRead);
                // Vertex elevation is dropped, so the output is planar like the lightweight case.
                vertices.Add(new Point3d(vertex.Position.X, vertex.Position.Y, 0.0));
            }
            return vertices;
        }

        public override double GetLength()
        {
            Polyline3d polyline3d = (Polyline3d)BoundaryToExport;
            // The temporary polyline is never added to the database and is disposed once its
            // length is read.
            Polyline polyline = new Polyline();
            // i is the insertion index, so each vertex is appended after the previous one and the
            // 3D vertex order is kept.
            int i = 0;
            foreach (ObjectId vertexId in polyline3d)
            {
                PolylineVertex3d vertex = (PolylineVertex3d)vertexId.GetObject(OpenMode.ForRead);
                polyline.AddVertexAt(i, new Point2d(vertex.Position.X, vertex.Position.Y), 0, 0, 0);//in die Polyline einfügen
                i++;
            }
            // Closing adds the segment from the last vertex back to the first; for a 10 by 10
            // square with four vertices the length is 40, not the open 30. Z differences are
            // ignored, so this is a plan perimeter.
            polyline.Closed = true;
            double length = polyline.Length;
            polyline.Dispose();
            return length;
        }

    }
    internal class BoundaryAsPolyline2d : CpiParcelObject
    {
        public BoundaryAsPolyline2d(Curve boundaryToExport, ExportableParcel parcelToExport) : base(boundaryToExport, parcelToExport) { }
        public override Point3dCollection GetVertices()
        {
            Polyline2d polyline2d = (Polyline2d)BoundaryToExport;
            Point3dCollection vertices = new Point3dCollection();

            foreach (ObjectId vertexId in polyline2d)
            {
                Vertex2d vertex = (Vertex2d)vertexId.GetObject(OpenMode.ForRead);
                // The position is added unchanged, including its Z, unlike the other two variants.
                vertices.Add(vertex.Position);
            }
            return vertices;
        }

        public override double GetLength()
        {
            Polyline2d polyline2d = (Polyline2d)BoundaryToExport;
            // Length is read straight from the curve, so whether a closing segment counts depends
            // on the polyline's own Closed state.
            return polyline2d.Length;
          
        }

    }
}
