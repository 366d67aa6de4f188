using System.Linq;
using AutoCAD.Extensions.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model;
using CPIXML.Model.Common;
using Xunit;

namespace CPIXML.Tests
{
    public class NetworkTests
    {
        private static Network AddNetwork(TestDrawing drawing, string name, string description = "")
        {
            var id = Network.Create(CivilApplication.ActiveDocument, ref name);
            return drawing.Read(tr =>
            {
                var network = (Network)tr.GetObject(id, OpenMode.ForWrite);
                network.Description = description;
                return network;
            });
        }

        /// <summary>
        /// Network "Storm": manholes of 1.0 inside diameter, wall 0.1, 3 deep at (0,0,10) and
        /// (30,40,10), and between them a pipe of 0.3 inside diameter and wall 0.05: centre to
        /// centre 50, inside edge to inside edge 50 - 0.5 - 0.5 = 49.
        /// </summary>
        private static (Network Network, Pipe Pipe, Structure Structure) Storm(TestDrawing drawing)
        {
            var network = AddNetwork(drawing, "Storm", "Rain water");
            return drawing.Read(tr =>
            {
                var first = (Structure)tr.GetObject(network.AddStructure(new Point3d(0, 0, 10), 1.0, 3), OpenMode.ForWrite);
                var second = network.AddStructure(new Point3d(30, 40, 10), 1.0, 3);
                first.Name = "MH 1";
                first.Description = "Manhole";
                first.StyleName = "Concentric";
                first.Material = "Concrete";
                first.WallThickness = 0.1;
                var pipe = (Pipe)tr.GetObject(network.AddLinePipe(new Point3d(0, 0, 8), new Point3d(30, 40, 8), 0.3, 0.05), OpenMode.ForWrite);
                pipe.Name = "P 1";
                pipe.Description = "Storm pipe";
                pipe.StyleName = "Single line";
                pipe.Material = "PVC";
                pipe.ConnectToStructure(ConnectorPositionType.Start, first.ObjectId, true);
                pipe.ConnectToStructure(ConnectorPositionType.End, second, true);
                return (network, pipe, first);
            });
        }

        [Fact]
        public void GetNetworkIdsListsNetworksWithPipesOrStructuresOnly()
        {
            var drawing = new TestDrawing();
            Storm(drawing);
            AddNetwork(drawing, "Empty");
            var sewer = AddNetwork(drawing, "Sewer", "Foul water");
            drawing.Read(tr => sewer.AddStructure(new Point3d(5, 5, 10), 1, 2));

            var networks = NetworksHandling.GetNetworkIds(CivilApplication.ActiveDocument);

            Assert.Equal(new[] { "Storm", "Sewer" }, networks.Select(n => n.NetworkName));
            Assert.Equal(new[] { "Rain water", "Foul water" }, networks.Select(n => n.NetworkDescription));
        }

        [Fact]
        public void PipeSolidAddedToTheDrawingGetsThePipePropertiesSetFilled()
        {
            var drawing = new TestDrawing();
            var (network, pipe, _) = Storm(drawing);

            drawing.Read(tr =>
            {
                NetworkSolids.AddingPropertysetDefinationPipe(tr);
                NetworkSolids.AddPipeSolidsInDrawing(pipe, network, pipe.Solid3dBody, tr);
                return 0;
            });

            drawing.Read(tr =>
            {
                var solid = tr.GetObject(drawing.Database.GetAllObjectIdsOfType<Solid3d>().Single().OId, OpenMode.ForRead);
                object Value(string name) => PropertySets.Value(tr, solid, "PipeProperties", name);
                Assert.Equal("P 1", Value("Name"));
                Assert.Equal("Storm pipe", Value("Description"));
                Assert.Equal("Single line", Value("StyleName"));
                Assert.Equal("Storm", Value("NetworkName"));
                Assert.Equal("PVC", Value("Material"));
                Assert.Equal(50, (double)Value("Length3DCenterToCenter"), 9);
                Assert.Equal(49, (double)Value("Length3DToInsideEdge"), 9);
                Assert.Equal("Circular", Value("CrossSectionalShape"));
                Assert.Equal(0.3, (double)Value("InnerDiameterOrWidth"), 9);
                Assert.Equal(0.4, (double)Value("OuterDiameterOrWidth"), 9);
                Assert.Equal(0.05, (double)Value("WallThickness"), 9);
                return 0;
            });
        }

        [Fact]
        public void StructureSolidAddedToTheDrawingGetsTheStructurePropertiesSetFilled()
        {
            var drawing = new TestDrawing();
            var (network, _, structure) = Storm(drawing);

            drawing.Read(tr =>
            {
                NetworkSolids.AddingPropertysetDefinationStructure(tr);
                NetworkSolids.AddStructureSolidsInDrawing(structure, network, structure.Solid3dBody, tr);
                return 0;
            });

            drawing.Read(tr =>
            {
                var solid = tr.GetObject(drawing.Database.GetAllObjectIdsOfType<Solid3d>().Single().OId, OpenMode.ForRead);
                object Value(string name) => PropertySets.Value(tr, solid, "StructureProperties", name);
                Assert.Equal("MH 1", Value("Name"));
                Assert.Equal("Manhole", Value("Description"));
                Assert.Equal("Concentric", Value("StyleName"));
                Assert.Equal("Storm", Value("NetworkName"));
                Assert.Equal("Concrete", Value("Material"));
                Assert.Equal(3, (double)Value("Height"), 9);
                Assert.Equal("Cylinder", Value("BoundingShape"));
                Assert.Equal(1.0, (double)Value("DiameterOrWidth"), 9);
                Assert.Equal(0, (double)Value("InnerLength"), 9);
                Assert.Equal(0.1, (double)Value("WallThickness"), 9);
                return 0;
            });
        }

        [Theory]
        [InlineData(BoundingShapeType.Cylinder, "cpixml_c3d_structure_innerdiameter")]
        [InlineData(BoundingShapeType.Box, "cpixml_c3d_structure_innerwidth")]
        public void StructurePropertiesNameItsSizeByItsShape(BoundingShapeType shape, string sizeName)
        {
            var drawing = new TestDrawing();
            var (network, _, structure) = Storm(drawing);
            structure.BoundingShape = shape;
            var cpiObject = new CpiObject(1, "structure");

            NetworksHandling.SetPropertiesStructure(cpiObject, network, structure);

            var properties = cpiObject.Properties.ToDictionary(p => p.Name);
            Assert.Equal("structure", properties["cpixml_c3d_ComponentType"].Value);
            Assert.Equal("MH 1", properties["cpixml_c3d_structure_name"].Value);
            Assert.Equal("Storm", properties["cpixml_c3d_structure_networkname"].Value);
            Assert.Equal(3, properties["cpixml_c3d_structure_height"].ValueDouble, 9);
            Assert.Equal(shape.ToString(), properties["cpixml_c3d_structure_boundingshape"].Value);
            Assert.Equal(1.0, properties[sizeName].ValueDouble, 9);
            Assert.Equal(0.1, properties["cpixml_c3d_structure_wallthickness"].ValueDouble, 9);
            Assert.Equal("Concrete", properties["cpixml_c3d_structure_material"].Value);
        }

        [Fact]
        public void PipePropertiesGiveItsLengthsAndDiameters()
        {
            var drawing = new TestDrawing();
            var (network, pipe, _) = Storm(drawing);
            var cpiObject = new CpiObject(1, "pipe");

            NetworksHandling.SetPropertiespipe(cpiObject, network, pipe);

            var properties = cpiObject.Properties.ToDictionary(p => p.Name);
            Assert.Equal("pipe", properties["cpixml_c3d_ComponentType"].Value);
            Assert.Equal("P 1", properties["cpixml_c3d_pipe_name"].Value);
            Assert.Equal("Storm pipe", properties["cpixml_c3d_pipe_description"].Value);
            Assert.Equal("Storm", properties["cpixml_c3d_pipe_networkname"].Value);
            Assert.Equal("PVC", properties["cpixml_c3d_pipe_material"].Value);
            Assert.Equal(50, properties["cpixml_c3d_pipe_length_middle_middle"].ValueDouble, 9);
            Assert.Equal(49, properties["cpixml_c3d_pipe_length_structure_structure"].ValueDouble, 9);
            Assert.Equal("Circular", properties["cpixml_c3d_pipe_crosssectionalshape"].Value);
            Assert.Equal(0.3, properties["cpixml_c3d_pipe_innerdiameter"].ValueDouble, 9);
            Assert.Equal(0.4, properties["cpixml_c3d_pipe_outerdiameter"].ValueDouble, 9);
            Assert.Equal(0.05, properties["cpixml_c3d_pipe_wallthickness"].ValueDouble, 9);

            // A pipe that is not circular gives its inner width and inner height.
            pipe.CrossSectionalShape = SweptShapeType.Rectangular;
            pipe.InnerHeight = 0.2;
            var box = new CpiObject(2, "box");
            NetworksHandling.SetPropertiespipe(box, network, pipe);
            Assert.Equal(0.2, box.Properties.Single(p => p.Name == "cpixml_c3d_pipe_innerheight").ValueDouble, 9);
        }
    }
}
