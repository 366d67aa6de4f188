/*
 * Checks several export rules, each in its own test. They cover which container properties are
 * written, how property set values are typed, how the layer material is named and coloured, when a
 * DBDBIM key is written, how triangles are cut from flat arrays of numbers, and how enum
 * descriptions are looked up. The tests that need drawing objects use a fresh TestDrawing, and the
 * others build their objects directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CPIXML.Model;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using CPIXML.Schema;
using Xunit;

namespace CPIXML.Tests
{
    public class RuleTests
    {
        [Fact]
        public void AddContainersProperties_WritesTopLevelAndFirstNestedContainersWithProperties()
        {
            // Builds two trees: blocks (10) holds oak (11), which holds tree (12), which holds
            // crown (13); and gis (20) holds layer (21).
            var blocks = new CpiContainer(10, "Site::Blocks");
            blocks.Properties.Add(new C3DSolidProperties { Name = "Source", Value = "dwg" });
            var oak = new CpiContainer(11, "Site::Blocks_Oak");
            var tree = new CpiContainer(12, "Oak tree");
            tree.Properties.Add(new C3DSolidProperties { Name = "Height", ValueDouble = 12.5, Unit = "m" });
            var crown = new CpiContainer(13, "crown");
            crown.Properties.Add(new C3DSolidProperties { Name = "Part", Value = "top" });
            tree.SubContainers.Add(crown);
            oak.SubContainers.Add(tree);
            blocks.SubContainers.Add(oak);
            // An empty name gives this container, and layer 21, no external id.
            var gis = new CpiContainer(20, "");
            var layer = new CpiContainer(21, "");
            layer.Properties.Add(new C3DSolidProperties { Name = "Count", ValueLong = 3 });
            gis.SubContainers.Add(layer);
            var file = new CpiContainerFile();
            file.Add(blocks);
            file.Add(gis);

            var written = new List<property>();
            // Oak has no properties and writes nothing, but its child tree is still written, its
            // name "Oak tree" turned into "Oak_tree". The assertion sorts by refID, so only the
            // set of rows is checked, not their order.
            file.AddContainersProperties(written);

            // The crown under the tree (which has properties) is not visited; containers without
            // an external id get no cpiExtID.
            Assert.Equal(new[] { "10 cpiExtID String Site::Blocks", "10 Source String dwg", "12 cpiExtID String Oak_tree", "12 Height Decimal 12.5 m", "21 Count Integer 3" },
                written.OrderBy(p => int.Parse(p.refID)).Select(p => $"{p.refID} {p.name} {p.datatype} {string.Join("|", p.Text)}{(p.unit == null ? "" : " " + p.unit)}"));
        }

        [Fact]
        public void SetExtendedDataProperties_TypesEachPropertySetValue()
        {
            var drawing = new TestDrawing();
            var id = drawing.Add(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            // Attaches set "Survey" with values of mixed types: double, int, zero, text, bool,
            // null and empty text.
            PropertySets.Attach(drawing, id, "Survey", ("Depth", 1.25), ("Count", 4), ("Zero", 0), ("Label", "North"), ("Checked", true), ("Missing", null), ("Empty", ""));
            var obj = new CpiObject(7, "");

            // A property added to the definition later is not in the attached set and is left out.
            PropertySets.AddToDefinition(drawing, "Survey", "Added");

            // Copies the attached set's values into obj.Properties, named "set_property".
            drawing.Read(tr => { CivilHelper.SetExtendedDataProperties(tr.GetObject(id, OpenMode.ForRead), obj.Properties, tr); return 0; });

            // An int 0 gets no value and is then not written.
            var written = CpiObject.GetCpiProperties(new List<CpiObject> { obj });
            // A double becomes Decimal, an int becomes Integer, and a bool becomes the String
            // "True". Null and empty text both become "--".
            Assert.Equal(new[] { "Survey_Depth Decimal 1.25", "Survey_Count Integer 4", "Survey_Label String North", "Survey_Checked String True", "Survey_Missing String --", "Survey_Empty String --" },
                written.Select(p => $"{p.name} {p.datatype} {string.Join("|", p.Text)}"));
        }

        // Layer "Road" is red (ACI 1); the entity's layer is Road except where it is missing.
        [Theory]
        [InlineData("bylayer", "Road", "255 0 0")]
        [InlineData("aci 3", "green", "0 255 0")]
        [InlineData("byblock", "BYBLOCK", "255 255 255")]
        [InlineData("missing layer", "0", "0 0 0")]
        public void SetLayerInfo_NamesTheMaterialByLayerOrByColour(string colour, string name, string rgb)
        {
            var drawing = new TestDrawing();
            drawing.AddLayer("Road", Color.FromColorIndex(ColorMethod.ByAci, 1));
            // "Gone" is a layer the drawing never gets.
            var line = new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)) { Layer = colour == "missing layer" ? "Gone" : "Road" };
            // Only the colour method differs between cases. ByLayer uses index 256 and ByBlock
            // uses index 0.
            line.Color = colour == "aci 3" ? Color.FromColorIndex(ColorMethod.ByAci, 3)
                : colour == "byblock" ? Color.FromColorIndex(ColorMethod.ByBlock, 0)
                : Color.FromColorIndex(ColorMethod.ByLayer, 256);
            drawing.Add(line);
            var obj = new CpiObject(1, "Lines_1");

            // Given the layer id, block id, transaction and entity colour, SetLayerInfo is
            // expected to name the material after the layer, the colour, "BYBLOCK" or "0", with
            // the matching RGB.
            drawing.Read(tr => { obj.SetLayerInfo(line.LayerId, line.BlockId, tr, line.Color); return 0; });

            Assert.Equal(name + " " + rgb, $"{obj.C3DLayerInfo.Name} {obj.C3DLayerInfo.Red} {obj.C3DLayerInfo.Green} {obj.C3DLayerInfo.Blue}");
        }

        [Fact]
        public void DbdbimKey_IsWrittenForEntitiesThatHaveOne()
        {
            var drawing = new TestDrawing();
            var keyed = drawing.Add(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            var plain = drawing.Add(new Line(new Point3d(0, 0, 0), new Point3d(2, 0, 0)));
            // Only the first line gets a key, stored as "BimKey" in its "DBDBIM" extension
            // dictionary.
            AutoCAD.Extensions.DatabaseServices.ExtensionDictionary.Get(keyed, "DBDBIM", OpenMode.ForWrite).Set("BimKey", "K-17");
            var obj = new CpiObject(1, "Lines_1");
            var container = new CpiContainer(2, "Blocks_Oak_tree");

            // The keyed line, the plain line and a null id are each tried on both kinds of owner.
            // Just one property results for each owner, so the plain and null ids add nothing.
            foreach (var id in new[] { keyed, plain, ObjectId.Null })
            {
                obj.SetDBDBIMKeyProperty(id, obj);
                container.SetDBDBIMKeyProperty(id, container);
            }

            Assert.Equal(new[] { "cpixml_c3d_DBDBIMKey=K-17" }, ExportText.Of(obj.Properties));
            Assert.Equal(new[] { "cpixml_c3d_DBDBIMKey=K-17" }, ExportText.Of(container.Properties));
        }

        [Fact]
        public void TriangleCollection_TakesNineValuesPerTriangle()
        {
            // The values 1 to 18 make two triangles, each nine consecutive numbers read as three
            // x, y, z points.
            var triangles = new TriangleCollection(Enumerable.Range(1, 18).Select(i => (double)i).ToArray());

            Assert.Equal(2, triangles.Count);
            Assert.Equal(new Point3d(7, 8, 9), triangles[0].Vertex3);
            Assert.Equal(new[] { new Point3d(10, 11, 12), new Point3d(13, 14, 15), new Point3d(16, 17, 18) }, new[] { triangles[1].Vertex1, triangles[1].Vertex2, triangles[1].Vertex3 });
            // An empty array gives an empty collection rather than an error.
            Assert.Empty(new TriangleCollection(new double[0]));
        }

        [Fact]
        public void Triangles_RejectValuesThatAreNotNinePerTriangle()
        {
            // 17 values cannot be split into whole triangles of nine, so both constructors throw.
            Assert.Throws<ArgumentException>(() => new Triangle(new double[17]));
            Assert.Throws<ArgumentException>(() => new TriangleCollection(new double[17]));
        }

        [Theory]
        [InlineData(ExportablePointType.CPIPOINT, "CPI point")]
        [InlineData(ExportablePointType.Dot, "Dot")]
        public void GetDescription_IsTheResourceTextElseTheMemberName(ExportablePointType type, string expected)
        {
            // CPIPOINT has a text that differs from its name, while Dot comes back as its own
            // member name.
            Assert.Equal(expected, type.GetDescription());
        }

        [Fact]
        public void GetDescription_ThrowsForAStructThatIsNoEnum()
        {
            // GetDescription can be called on any struct, so an int compiles, but it throws
            // because 5 is not an enum value.
            Assert.Throws<ArgumentException>(() => 5.GetDescription());
        }
    }
}
