using Autodesk.AutoCAD.Geometry;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using OSGeo.MapGuide;
using System.Collections.Generic;

namespace CPIXML.Model
{
    /// <summary>
    /// A GIS point. The family's GIS representation decides its geometry: CPIPOINT (and any
    /// other value) one point, SPHERE and CUBE a solid of the family's GIS size, Tree the crown
    /// and trunk face lists.
    /// </summary>
    public class CpiGisPoint : GISInformation
    {
        private readonly MgPoint point;

        public CpiGisPoint(MgGeometry geometryToExport) : base(geometryToExport)
        {
            point = (MgPoint)geometryToExport;
        }

        public override List<List<Point3dCollection>> GetVertices(CpiObject cpiobject, ExportModel model, CpiFamily family)
        {
            Point3d position = GisGeometry.ToPoint3d(point.GetCoordinate());
            double size = family.TextBoxValueGIS;
            switch (family.SelectedvalueGIS)
            {
                case ExportablePointType.SPHERE:
                    cpiobject.objectType = CpiObjectType.SPHERE;
                    return new List<List<Point3dCollection>> { SolidHelper.GetSphereFaces(size, position) };
                case ExportablePointType.CUBE:
                    cpiobject.objectType = CpiObjectType.CUBE;
                    return new List<List<Point3dCollection>> { SolidHelper.GetCubeFaces(size, position) };
                case ExportablePointType.Tree:
                    // Crown and trunk; GISHandling writes the two lists as a tree container.
                    cpiobject.objectType = CpiObjectType.Tree;
                    return SolidHelper.GetTreeFaces(size, position);
                default:
                    cpiobject.objectType = CpiObjectType.GISCPIPoint;
                    return new List<List<Point3dCollection>> { new List<Point3dCollection> { new Point3dCollection { position } } };
            }
        }

        /// <summary>
        /// The point is a "point" component when GetVertices made it a single point; solids and
        /// the tree container (whose properties come from an object GetVertices never saw) are
        /// "default" components, as CpiPointAsSphere/Cube/Tree write them.
        /// </summary>
        public override void SetCpiProperties(CpiObject cpiObject, List<string> properties, MgFeatureReader featureReader, ExportModel model)
        {
            string componentType = cpiObject.objectType == CpiObjectType.GISCPIPoint ? "point" : "default";
            GisGeometry.SetProperties(cpiObject, componentType, "gispoint", properties, featureReader);
        }

        public override GisType GetTypeOfObject() { return GisType.Point; }
    }

    /// <summary>
    /// A line string or a curve string (whose arcs come as their coordinates), written as one
    /// GIS line.
    /// </summary>
    public class CpiGisLineString : GISInformation
    {
        private readonly MgGeometry line;

        public CpiGisLineString(MgGeometry geometryToExport) : base(geometryToExport)
        {
            line = geometryToExport;
        }

        public override List<List<Point3dCollection>> GetVertices(CpiObject cpiobject, ExportModel model, CpiFamily family)
        {
            return GisGeometry.LineVertices(cpiobject, line.GetCoordinates(), line.IsClosed());
        }

        public override void SetCpiProperties(CpiObject cpiObject, List<string> properties, MgFeatureReader featureReader, ExportModel model)
        {
            GisGeometry.SetProperties(cpiObject, "line", "gisline", properties, featureReader);
        }

        public override GisType GetTypeOfObject() { return GisType.Line; }
    }

    /// <summary>A polygon, written as the GIS line of its exterior ring; holes are left out.</summary>
    public class CpiGisPolygon : GISInformation
    {
        private readonly MgPolygon polygon;

        public CpiGisPolygon(MgGeometry geometryToExport) : base(geometryToExport)
        {
            polygon = (MgPolygon)geometryToExport;
        }

        public override List<List<Point3dCollection>> GetVertices(CpiObject cpiobject, ExportModel model, CpiFamily family)
        {
            return GisGeometry.LineVertices(cpiobject, polygon.GetExteriorRing().GetCoordinates(), polygon.IsClosed());
        }

        public override void SetCpiProperties(CpiObject cpiObject, List<string> properties, MgFeatureReader featureReader, ExportModel model)
        {
            GisGeometry.SetProperties(cpiObject, "line", "gispolygon", properties, featureReader);
        }

        public override GisType GetTypeOfObject() { return GisType.Polygon; }
    }

    /// <summary>
    /// A curve polygon, written as the GIS line of its exterior ring (arcs come as their
    /// coordinates); holes are left out.
    /// </summary>
    public class CpiCurvePolygon : GISInformation
    {
        private readonly MgCurvePolygon polygon;

        public CpiCurvePolygon(MgGeometry geometryToExport) : base(geometryToExport)
        {
            polygon = (MgCurvePolygon)geometryToExport;
        }

        public override List<List<Point3dCollection>> GetVertices(CpiObject cpiobject, ExportModel model, CpiFamily family)
        {
            return GisGeometry.LineVertices(cpiobject, polygon.GetExteriorRing().GetCoordinates(), polygon.IsClosed());
        }

        public override void SetCpiProperties(CpiObject cpiObject, List<string> properties, MgFeatureReader featureReader, ExportModel model)
        {
            GisGeometry.SetProperties(cpiObject, "line", "gispolygon", properties, featureReader);
        }

        public override GisType GetTypeOfObject() { return GisType.Polygon; }
    }

    /// <summary>
    /// What the GIS exporters share: coordinates as points, and the feature's attributes as
    /// properties.
    /// </summary>
    internal static class GisGeometry
    {
        /// <summary>A coordinate without Z (XY data) is placed at Z = 0.</summary>
        public static Point3d ToPoint3d(MgCoordinate coordinate)
        {
            double z = coordinate.GetZ();
            return new Point3d(coordinate.GetX(), coordinate.GetY(), double.IsNaN(z) ? 0.0 : z);
        }

        /// <summary>
        /// One GIS line from the coordinates. For a closed geometry the closing coordinate (equal
        /// to the first) is left out and the object is marked closed, because CpiObject.GetCpiLine
        /// repeats the first point of closed objects itself.
        /// </summary>
        public static List<List<Point3dCollection>> LineVertices(CpiObject cpiobject, MgCoordinateIterator coordinates, bool isClosed)
        {
            var points = new List<Point3d>();
            while (coordinates.MoveNext())
            {
                points.Add(ToPoint3d(coordinates.GetCurrent()));
            }
            if (isClosed && points.Count > 1 && points[0] == points[points.Count - 1])
            {
                points.RemoveAt(points.Count - 1);
            }

            cpiobject.objectType = CpiObjectType.GISLine;
            cpiobject.IsClosed = isClosed;
            return new List<List<Point3dCollection>> { new List<Point3dCollection> { new Point3dCollection(points.ToArray()) } };
        }

        /// <summary>
        /// The component type properties, then each named attribute of the reader's current
        /// feature by its type: text as Value, floating point as ValueDouble, integers as
        /// ValueLong, booleans and dates as text. Null values and empty text are written as "--",
        /// as CivilHelper writes them. Attributes of other types, or that cannot be read, are left
        /// out.
        /// </summary>
        public static void SetProperties(CpiObject cpiObject, string cpiComponentType, string componentType, List<string> propertyNames, MgFeatureReader featureReader)
        {
            cpiObject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = cpiComponentType });
            cpiObject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = componentType });

            foreach (string name in propertyNames)
            {
                try
                {
                    var property = new C3DSolidProperties { Name = name };
                    if (featureReader.IsNull(name))
                    {
                        property.Value = "--";
                        cpiObject.Properties.Add(property);
                        continue;
                    }

                    switch (featureReader.GetPropertyType(name))
                    {
                        case MgPropertyType.String:
                            string text = featureReader.GetString(name);
                            property.Value = string.IsNullOrEmpty(text) ? "--" : text;
                            break;
                        case MgPropertyType.Double:
                            property.ValueDouble = featureReader.GetDouble(name);
                            break;
                        case MgPropertyType.Single:
                            property.ValueDouble = featureReader.GetSingle(name);
                            break;
                        case MgPropertyType.Byte:
                            SetInteger(property, featureReader.GetByte(name));
                            break;
                        case MgPropertyType.Int16:
                            SetInteger(property, featureReader.GetInt16(name));
                            break;
                        case MgPropertyType.Int32:
                            SetInteger(property, featureReader.GetInt32(name));
                            break;
                        case MgPropertyType.Int64:
                            SetInteger(property, featureReader.GetInt64(name));
                            break;
                        case MgPropertyType.Boolean:
                            property.Value = featureReader.GetBoolean(name).ToString();
                            break;
                        case MgPropertyType.DateTime:
                            property.Value = featureReader.GetDateTime(name).ToString();
                            break;
                        default:
                            continue;
                    }
                    cpiObject.Properties.Add(property);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>A ValueLong of 0 alone is not written, so a 0 is also given as ValueDouble.</summary>
        private static void SetInteger(C3DSolidProperties property, long value)
        {
            property.ValueLong = value;
            if (value == 0)
            {
                property.ValueDouble = 0;
            }
        }
    }
}
