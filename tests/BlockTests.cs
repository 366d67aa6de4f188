/*
 * Checks how block references are listed and exported. Blockhandling.GetBlockIds lists block
 * references in model space. The Export helper gives the properties and vertex groups that
 * BlockInformation produces for each ExportableBlockType. Export makes a CpiFamily whose only set
 * value is the block size, then calls GetVertices and SetCpiProperties, in that order, in one
 * transaction. OakReference and Definition build the "Oak" reference and its attributes, which
 * every test uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CPIXML.Model;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using Xunit;

namespace CPIXML.Tests
{
    public class BlockTests
    {
        [Fact]
        public void GetBlockIds_ListsEachModelSpaceReferenceAsPointWithNameAndLayer()
        {
            var drawing = new TestDrawing();
            // The Vegetation layer id is kept so that the first listed block's LayerID can be
            // compared with it.
            var vegetation = drawing.AddLayer("Vegetation", Color.FromColorIndex(ColorMethod.ByAci, 3));
            drawing.AddLayer("Furniture", Color.FromColorIndex(ColorMethod.ByAci, 1));
            var oak = OakReference(drawing);
            var bench = drawing.Add(new BlockReference(new Point3d(0, 0, 0), Definition(drawing, "Bench")) { Layer = "Furniture" });
            // A plain line in model space; the expected list shows only block references are
            // listed.
            drawing.Add(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));

            var blocks = Blockhandling.GetBlockIds();

            // Blocks come in the order they were added, and Type reads None for references that
            // were only listed.
            Assert.Equal(new[] { "Oak Vegetation None", "Bench Furniture None" }, blocks.Select(b => $"{b.BlockName} {b.LayerName} {b.Type}"));
            Assert.Equal(new[] { oak, bench }, blocks.Select(b => b.ObjectId.OId));
            Assert.Equal(vegetation, blocks[0].LayerID);
        }

        // The insertion point is (10, 20, 3) and the family size 2, so the writer's X, Y, Z and
        // dimension follow; the attribute without text is left out.
        [Theory]
        [InlineData(ExportableBlockType.padrão, CpiObjectType.BlockCPIPoint, "point", "point", null)]
        [InlineData(ExportableBlockType.SPHERE, CpiObjectType.SPHERE, "default", "sphere", "2 m")]
        [InlineData(ExportableBlockType.Tree, CpiObjectType.Tree, "default", "tree", "2 m")]
        public void Representation_WritesBlockPropertiesWithAttributes(ExportableBlockType type, CpiObjectType objectType, string component, string representation, string dimension)
        {
            var drawing = new TestDrawing();
            drawing.AddLayer("Vegetation", Color.FromColorIndex(ColorMethod.ByAci, 3));
            // Family size 2 becomes the "2 m" dimension written for the sphere and tree; the point
            // row expects no dimension.
            var (obj, _) = Export(drawing, OakReference(drawing), type, 2);

            var expected = new List<string> { "cpiComponentType=" + component, "cpixml_c3d_ComponentType=block", "cpixml_c3d_block_representation=" + representation };
            if (dimension != null)
            {
                expected.Add("cpixml_c3d_block_representationdimension=" + dimension);
            }
            // X, Y and Z come from the insertion point (10,20,3) in metres, then the SPECIES
            // attribute. NOTE has null text and is absent, and the exact list comparison would
            // fail on any extra property.
            expected.AddRange(new[] { "cpixml_c3d_block_name=Oak", "cpixml_c3d_block_layer=Vegetation", "cpixml_c3d_block_X=10 m", "cpixml_c3d_block_Y=20 m", "cpixml_c3d_block_Z=3 m", "SPECIES=Quercus robur" });
            Assert.Equal(objectType, obj.objectType);
            Assert.Equal(expected, ExportText.Of(obj.Properties));
        }

        [Fact]
        public void AsPoint_IsTheInsertionPoint()
        {
            var drawing = new TestDrawing();
            // With type None the vertices are one group holding one collection of a single point.
            var (_, groups) = Export(drawing, OakReference(drawing), ExportableBlockType.None, 2);

            Assert.Equal(new Point3d(10, 20, 3), Assert.Single(Assert.Single(Assert.Single(groups)).Cast<Point3d>()));
        }

        // The sphere (family size 2) is one group, 2 across, centred on the insertion point
        // (10, 20, 3). The tree (family size 10) is the crown then the trunk standing on it:
        // trunk 4 high, 1.5 wide at the foot and 1 at the top; crown 6 across, centred 4 + 3
        // above the foot.
        [Fact]
        public void AsSphereAndAsTree_AreOfFamilySizeAroundInsertionPointTheTreeCrownOnTrunkStandingOnIt()
        {
            var drawing = new TestDrawing();
            var oak = OakReference(drawing);
            var (_, sphere) = Export(drawing, oak, ExportableBlockType.SPHERE, 2);
            // The same reference exported twice: size 2 for the sphere, size 10 for the tree.
            var (_, tree) = Export(drawing, oak, ExportableBlockType.Tree, 10);

            // Sphere radius is half the size 2, so every vertex lies 1 from the insertion point,
            // to 9 decimal places.
            Assert.All(Points(Assert.Single(sphere)), p => Assert.Equal(1.0, p.DistanceTo(new Point3d(10, 20, 3)), 9));
            Assert.Equal(2, tree.Count);
            // Crown radius 3 (6 across), centred at z = 3 + 4 + 3 = 10: foot height, plus trunk
            // height, plus crown radius.
            Assert.All(Points(tree[0]), p => Assert.Equal(3.0, p.DistanceTo(new Point3d(10, 20, 10)), 9));
            var trunk = Points(tree[1]).ToList();
            // The trunk has only two heights, the foot z = 3 and the top 3 + 4 = 7.
            Assert.Equal(new[] { 3.0, 7.0 }, trunk.Select(p => p.Z).Distinct().OrderBy(z => z));
            // Horizontal distance from the vertical axis through (10,20): at most 0.75 at the foot
            // (1.5 wide) and 0.5 at the top (1 wide).
            Assert.Equal(0.75, trunk.Where(p => p.Z == 3).Max(p => Horizontal(p)), 9);
            Assert.Equal(0.5, trunk.Where(p => p.Z == 7).Max(p => Horizontal(p)), 9);
        }

        private static double Horizontal(Point3d p) => Math.Sqrt((p.X - 10) * (p.X - 10) + (p.Y - 20) * (p.Y - 20));

        private static IEnumerable<Point3d> Points(IEnumerable<Point3dCollection> faces) => faces.SelectMany(f => f.Cast<Point3d>());

        /// <summary>
        /// Adds an empty block definition of that name to the block table, opened for write, and
        /// returns its id.
        /// </summary>
        private static ObjectId Definition(TestDrawing drawing, string name) => drawing.Read(tr =>
            ((BlockTable)tr.GetObject(drawing.Database.BlockTableId, OpenMode.ForWrite)).Add(new BlockTableRecord { Name = name }));

        /// <summary>An "Oak" reference at (10, 20, 3) on layer Vegetation with a SPECIES attribute and one without text.</summary>
        private static ObjectId OakReference(TestDrawing drawing)
        {
            var reference = new BlockReference(new Point3d(10, 20, 3), Definition(drawing, "Oak")) { Layer = "Vegetation" };
            reference.AttributeCollection.AppendAttribute(new AttributeReference { Tag = "SPECIES", TextString = "Quercus robur" });
            // An attribute whose text is null, which the expected properties show is left out.
            reference.AttributeCollection.AppendAttribute(new AttributeReference { Tag = "NOTE", TextString = null });
            return drawing.Add(reference);
        }

        /// <summary>What Blockhandling.ExportBlocks asks of the reference's representation for a family of that size.</summary>
        private static (CpiObject, List<List<Point3dCollection>>) Export(TestDrawing drawing, ObjectId id, ExportableBlockType type, double size)
        {
            // GetUninitializedObject skips every constructor, so only TextBoxValueBlock is set and
            // all other fields keep their defaults.
            var family = (CpiFamily)FormatterServices.GetUninitializedObject(typeof(CpiFamily));
            family.TextBoxValueBlock = size;
            // The representation used below depends on the Type set on the ExportableBlock.
            var information = BlockInformation.GetBlockInformation(new ExportableBlock(id) { Type = type });
            var obj = new CpiObject(1, "Blocks_Oak");
            var groups = drawing.Read(tr =>
            {
                var reference = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                // Vertices are taken before properties are set, with the reference open for read
                // in the same transaction.
                var vertices = information.GetVertices(reference, obj, null, tr, family);
                information.SetCpiProperties(reference, obj, tr, family);
                return vertices;
            });
            return (obj, groups);
        }
    }
}
