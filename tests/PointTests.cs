/*
 * Provides ExportText, which turns exported points and properties into short strings, and then
 * checks COGO point listing and export. The tests cover listing with names and codes, a point
 * exported as a single position, a point with no elevation, points drawn as sphere, cube or tree
 * solids, and the reading of user-defined properties. The Export helper opens one transaction and
 * runs PointInformation twice inside it: once for the face lists, once to fill a fresh CpiObject's
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using Xunit;

namespace CPIXML.Tests
{
    /// <summary>Exported values as short text (numbers rounded to 6 decimals), so expectations read as one list.</summary>
    internal static class ExportText
    {
        /// <summary>
        /// Adding 0.0 turns a rounded negative zero into positive zero. For example,
        /// Math.Round(-1e-9, 6) is -0, and the sum prints "0" instead of "-0".
        /// </summary>
        public static string Of(double value) => (Math.Round(value, 6) + 0.0).ToString(CultureInfo.InvariantCulture);

        public static string Of(Point3d p) => "(" + Of(p.X) + "," + Of(p.Y) + "," + Of(p.Z) + ")";

        public static string[] Of(Point3dCollection points) => points.Cast<Point3d>().Select(Of).ToArray();

        /// <summary>"name=value[ unit]", the value taken as GetCpiProperties types it: integer, decimal, else text.</summary>
        public static string Of(C3DSolidProperties p) =>
            p.Name + "=" + (p.ValueLong != 0 ? p.ValueLong.ToString(CultureInfo.InvariantCulture)
                           : !double.IsNaN(p.ValueDouble) ? Of(p.ValueDouble) : p.Value)
            + (p.Unit == null ? "" : " " + p.Unit);

        /// <summary>
        /// Keeps the properties in their given order, because the expectations compare whole
        /// ordered lists.
        /// </summary>
        public static string[] Of(IEnumerable<C3DSolidProperties> properties) => properties.Select(Of).ToArray();
    }

    public class PointTests
    {
        /// <summary>
        /// A user-defined property of a kind other than integer, string, double or boolean. It
        /// matches none of the typed cases in UserDefinedPropertyGivesTheTypedValueOrEmpty.
        /// </summary>
        private sealed class OtherUdp : UDP
        {
            public OtherUdp() : base("Other", "") { }
        }

        [Fact]
        public void GetPointIdsListsEachCogoPointWithNameCodeAndDescription()
        {
            var drawing = new TestDrawing();
            var points = CivilApplication.ActiveDocument.CogoPoints;
            // Both points get their code now and their names in the later writes.
            var manhole = points.Add(new Point3d(1, 2, 3), "MH", true);
            var tree = points.Add(new Point3d(4, 5, 6), "TREE", true);
            drawing.Read(tr => ((CogoPoint)tr.GetObject(manhole, OpenMode.ForWrite)).PointName = "P1");
            drawing.Read(tr => ((CogoPoint)tr.GetObject(tree, OpenMode.ForWrite)).PointName = "P2");

            var listed = PointHandling.GetPointIds(CivilApplication.ActiveDocument);

            // The code shows up as both CodeName and FullDescription, and every listed point has
            // type CPIPOINT.
            Assert.Equal(new[] { "P1|MH|MH|CPIPOINT", "P2|TREE|TREE|CPIPOINT" },
                listed.Select(p => p.Name + "|" + p.CodeName + "|" + p.FullDescription + "|" + p.Type));
            // The ids come back in the order the points were added.
            Assert.Equal(new[] { manhole, tree }, listed.Select(p => p.ObjectId.OId));
        }

        [Fact]
        public void CpiPointIsTheSurveyedPositionWithPointPropertiesAndUserDefinedProperties()
        {
            var drawing = new TestDrawing();
            // The layer must exist before the point is moved onto it.
            drawing.AddLayer("Survey", Color.FromColorIndex(ColorMethod.ByAci, 1));
            var civil = CivilApplication.ActiveDocument;
            var depth = new UDPInteger("Depth", "");
            // Two properties are registered, but only Depth gets a value. Owner therefore exports
            // as "Owner=".
            civil.PointUDPs.Add(depth);
            civil.PointUDPs.Add(new UDPString("Owner", ""));
            var style = civil.Styles.PointStyles.Add("Manhole");
            var id = civil.CogoPoints.Add(new Point3d(10, 20, 5), "MH", true);
            drawing.Read(tr =>
            {
                var point = (CogoPoint)tr.GetObject(id, OpenMode.ForWrite);
                point.PointName = "P1";
                point.Layer = "Survey";
                point.StyleId = style;
                point.SetUDPValue(depth, 3);
                return 0;
            });
            // The CPIPOINT type exports just the surveyed position, so a single face holding a
            // single point is expected.
            var exportable = new ExportablePoint(id) { Type = ExportablePointType.CPIPOINT };

            var (faces, properties) = Export(drawing, exportable);

            Assert.Equal(new[] { "(10,20,5)" }, faces.Single().SelectMany(ExportText.Of));
            Assert.Equal(new[]
            {
                "cpiComponentType=point", "cpixml_c3d_ComponentType=point", "cpixml_c3d_point_name=P1",
                "cpixml_c3d_point_number=1", "cpixml_c3d_point_code=MH", "cpixml_c3d_point_codedescription=MH",
                "cpixml_c3d_point_style=Manhole", "cpixml_c3d_point_layer=Survey",
                "cpixml_c3d_point_representationtype=Point", "cpixml_c3d_point_X=10 m", "cpixml_c3d_point_Y=20 m",
                "cpixml_c3d_point_Z=5 m", "Depth=3", "Owner=",
            }, ExportText.Of(properties));
        }

        [Fact]
        public void PointWithoutElevationIsPlacedAndReportedAtZeroNotNaN()
        {
            var drawing = new TestDrawing();
            // A NaN elevation stands for a point that has no height.
            var id = CivilApplication.ActiveDocument.CogoPoints.Add(new Point3d(10, 20, double.NaN), "MH", true);

            var (faces, properties) = Export(drawing, new ExportablePoint(id) { Type = ExportablePointType.CPIPOINT });

            // Both the placed vertex and the Z property read 0, not NaN.
            Assert.Equal(new[] { "(10,20,0)" }, faces.Single().SelectMany(ExportText.Of));
            Assert.Equal("cpixml_c3d_point_Z=0 m", ExportText.Of(properties.Single(p => p.Name == "cpixml_c3d_point_Z")));
        }

        /// <summary>
        /// Size 2 at (10,20,5): sphere and cube span 9..11 in X and 4..6 in Z; the tree stands on
        /// the point, 2 high, its crown (0.6 of the size across) wider than its trunk.
        /// </summary>
        [Theory]
        [InlineData(ExportablePointType.SPHERE, "sphere", new[] { 168 }, 9.0, 11.0, 4.0, 6.0)]
        [InlineData(ExportablePointType.CUBE, "cube", new[] { 12 }, 9.0, 11.0, 4.0, 6.0)]
        [InlineData(ExportablePointType.Tree, "tree", new[] { 168, 48 }, 9.4, 10.6, 5.0, 7.0)]
        public void SolidRepresentationsAreClosedTrianglesAroundThePoint(ExportablePointType type, string representation, int[] faceCounts, double minX, double maxX, double minZ, double maxZ)
        {
            var drawing = new TestDrawing();
            var id = CivilApplication.ActiveDocument.CogoPoints.Add(new Point3d(10, 20, 5), "TREE", true);

            // Size 2 is the representation's dimension, reported back as "2 m".
            var (faces, properties) = Export(drawing, new ExportablePoint(id) { Type = type, Size = 2 });

            // A cube gives 12 triangles (6 sides x 2). A sphere gives 168. A tree gives two face
            // lists, of 168 and 48 triangles.
            Assert.Equal(faceCounts, faces.Select(f => f.Count));
            var triangles = faces.SelectMany(f => f).Select(t => t.Cast<Point3d>().ToList()).ToList();
            // Each triangle is a closed loop of 4 points, with its first corner repeated as the
            // last.
            Assert.All(triangles, t => { Assert.Equal(4, t.Count); Assert.Equal(t[0], t[3]); });
            var corners = triangles.SelectMany(t => t).ToList();
            // Sphere and cube span 10 ± 1 in X. The tree spans only 10 ± 0.6, half of its 1.2-wide
            // crown. In Z the tree rises from 5 to 7 rather than centring on 5.
            Assert.Equal(minX, corners.Min(p => p.X), 6);
            Assert.Equal(maxX, corners.Max(p => p.X), 6);
            Assert.Equal(minZ, corners.Min(p => p.Z), 6);
            Assert.Equal(maxZ, corners.Max(p => p.Z), 6);
            Assert.Equal("cpixml_c3d_point_representationtype=" + representation, ExportText.Of(properties.Single(p => p.Name == "cpixml_c3d_point_representationtype")));
            Assert.Equal("cpixml_c3d_point_representationdimension=2 m", ExportText.Of(properties.Single(p => p.Name == "cpixml_c3d_point_representationdimension")));
        }

        /// <summary>A value the point holds is written typed; one it lacks, or an unknown or null UDP, gives an empty value.</summary>
        [Theory]
        [InlineData("int", 7, "Depth=7")]
        [InlineData("int", null, "Depth=")]
        [InlineData("string", "north", "Depth=north")]
        [InlineData("string", null, "Depth=")]
        [InlineData("double", 2.5, "Depth=2.5")]
        [InlineData("double", null, "Depth=")]
        [InlineData("bool", true, "Depth=True")]
        [InlineData("bool", null, "Depth=")]
        [InlineData("other", null, "=")]
        [InlineData("null", null, "=")]
        public void UserDefinedPropertyGivesTheTypedValueOrEmpty(string kind, object value, string expected)
        {
            var drawing = new TestDrawing();
            var id = CivilApplication.ActiveDocument.CogoPoints.Add(new Point3d(0, 0, 0), "MH", true);
            // "other" gives an unknown UDP kind and "null" gives no UDP at all.
            var udp = kind == "int" ? new UDPInteger("Depth", "") : kind == "string" ? new UDPString("Depth", "")
                : kind == "double" ? new UDPDouble("Depth", "") : kind == "bool" ? (UDP)new UDPBoolean("Depth", "")
                : kind == "other" ? new OtherUdp() : null;

            var property = drawing.Read(tr =>
            {
                var point = (CogoPoint)tr.GetObject(id, OpenMode.ForWrite);
                // A null value leaves the point without a value for the property.
                if (value != null)
                {
                    // OtherUdp and null match no case, so nothing is set for them.
                    switch (udp)
                    {
                        case UDPInteger u: point.SetUDPValue(u, (int)value); break;
                        case UDPString u: point.SetUDPValue(u, (string)value); break;
                        case UDPDouble u: point.SetUDPValue(u, (double)value); break;
                        case UDPBoolean u: point.SetUDPValue(u, (bool)value); break;
                    }
                }
                // GetProperty is called even for a null UDP. For that case and the unknown kind,
                // the expectations want both name and value empty ("=").
                return PointUDPHandling.GetProperty(udp).GetCpiProperty(point);
            });

            Assert.Equal(expected, ExportText.Of(property));
        }

        /// <summary>What ExportPoints takes from a point's representation: its face lists and its properties.</summary>
        private static (List<List<Point3dCollection>> Faces, List<C3DSolidProperties> Properties) Export(TestDrawing drawing, ExportablePoint point) =>
            drawing.Read(tr =>
            {
                // Both calls run inside the same transaction, because GetFacesWithVertices and
                // SetCpiPointProperties read the point through it.
                var faces = PointInformation.GetPointInformation(point).GetFacesWithVertices(tr);
                // A throwaway object that only collects the point's properties.
                var target = new CpiObject(1, "point");
                PointInformation.GetPointInformation(point).SetCpiPointProperties(target, tr);
                return (faces, target.Properties);
            });
    }
}
