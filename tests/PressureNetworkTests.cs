/*
 * Checks pressure network listing and the export of pressure parts, mostly against the network
 * that Water builds. That network has an alignment along X, a flat surface at z = 0, and one pipe,
 * one fitting and one appurtenance. CpiProperties fills a fresh CpiObject through
 * PressureNetworkHandling.SetCPIProperties and keys the result by property name, so each value can
 * be looked up. The expected stations, offsets, slopes and covers follow from the coordinates in
 * Water's summary. The last test goes through PressureNetworkSolids: it adds the property set
 * definitions, then the solids, and reads the sets back in a second Read.
 */
using System;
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
    public class PressureNetworkTests
    {
        /// <summary>
        /// The opened network is returned and used after this Read, where callers add parts to it.
        /// </summary>
        private static PressurePipeNetwork AddNetwork(TestDrawing drawing, string name, string description = "") =>
            drawing.Read(tr =>
            {
                var network = (PressurePipeNetwork)tr.GetObject(PressurePipeNetwork.Create(drawing.Database, name), OpenMode.ForWrite);
                network.Description = description;
                return network;
            });

        /// <summary>
        /// Network "Water" along alignment "Main" (the X axis from 0 to 100, so station = x and a
        /// point's offset is -y) under the flat surface "Ground" at z = 0: a pipe of outer diameter
        /// 0.2 from (10,5,-1.5) to (40,45,-2) (plan length 50, cover 0 - (z + 0.1): 1.4 at its
        /// start, 1.9 at its end), a fitting at (40,-3,-2) and an appurtenance at (70,4,-1).
        /// </summary>
        private static (PressurePipeNetwork Network, PressurePipe Pipe, PressureFitting Fitting, PressureAppurtenance Appurtenance) Water(TestDrawing drawing)
        {
            var polyline = new Polyline();
            polyline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            polyline.AddVertexAt(1, new Point2d(100, 0), 0, 0, 0);
            // The alignment named "Main" is built from the added polyline, and parts refer to it
            // later by that name.
            Alignment.Create(CivilApplication.ActiveDocument, new PolylineOptions { PlineId = drawing.Add(polyline) }, "Main", null, "0", "Standard", "");
            var ground = TinSurface.Create(drawing.Database, "Ground");
            var network = AddNetwork(drawing, "Water", "Drinking water");
            return drawing.Read(tr =>
            {
                ((TinSurface)tr.GetObject(ground, OpenMode.ForWrite)).AddVertices(new Point3dCollection(new[]
                    { new Point3d(-10, -10, 0), new Point3d(110, -10, 0), new Point3d(110, 60, 0), new Point3d(-10, 70, 0) }));
                // The last argument, 0.2, is the outer diameter. The ends drop from -1.5 to -2.
                var pipe = (PressurePipe)tr.GetObject(network.AddLinePipe(new Point3d(10, 5, -1.5), new Point3d(40, 45, -2), 0.2), OpenMode.ForWrite);
                // Inner 0.18 with outer 0.2 gives the asserted wall thickness (0.2 - 0.18) / 2 =
                // 0.01.
                pipe.InnerDiameter = 0.18;
                pipe.NominalDiameter = 0.15;
                pipe.Description = "Main pipe";
                pipe.StyleName = "Pressure";
                pipe.Material = "PVC";
                // The part data holds a material ("PE 100") that differs from the Material
                // property ("PVC"). This lets the tests tell which of the two each export path
                // reads.
                pipe.PartData.Add("ID_MATERIAL", "PE 100");
                pipe.PartData.Add("DIAMETER_NOMINAL", "150");
                pipe.PartData.Add("CONNECTION_POINT_COUNT", "2");
                var fitting = (PressureFitting)tr.GetObject(network.AddFitting(new Point3d(40, -3, -2), 0.3), OpenMode.ForWrite);
                fitting.PartData.Add("ANGLE", "90");
                var appurtenance = (PressureAppurtenance)tr.GetObject(network.AddAppurtenance(new Point3d(70, 4, -1), 0.5), OpenMode.ForWrite);
                appurtenance.PartData.Add("MODEL_NAME", "Gate valve");
                // Each part is named after its runtime type plus " 1", for example
                // "PressureFitting 1", and points to "Main" and "Ground" by name.
                foreach (PressurePart part in new PressurePart[] { pipe, fitting, appurtenance })
                {
                    part.Name = part.GetType().Name + " 1";
                    part.ReferenceAlignmentName = "Main";
                    part.ReferenceSurfaceName = "Ground";
                }
                return (network, pipe, fitting, appurtenance);
            });
        }

        /// <summary>
        /// ToDictionary throws if two properties share a name, so this also checks that names are
        /// unique.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, C3DSolidProperties> CpiProperties(CpiObjectType type, PressurePart part)
        {
            var cpiObject = new CpiObject(1, "part");
            PressureNetworkHandling.SetCPIProperties(cpiObject, type, part);
            return cpiObject.Properties.ToDictionary(p => p.Name);
        }

        [Fact]
        public void GetNetworkIdsListsNetworksWithPipesFittingsOrAppurtenancesOnly()
        {
            var drawing = new TestDrawing();
            // "Empty" has no parts and is the one network the listing must leave out. The other
            // three each hold one kind of part.
            AddNetwork(drawing, "Empty");
            var pipes = AddNetwork(drawing, "Pipes", "Only pipes");
            var fittings = AddNetwork(drawing, "Fittings", "Only fittings");
            var appurtenances = AddNetwork(drawing, "Appurtenances", "Only appurtenances");
            pipes.AddLinePipe(new Point3d(0, 0, 0), new Point3d(10, 0, 0), 0.1);
            fittings.AddFitting(new Point3d(0, 0, 0), 0.1);
            appurtenances.AddAppurtenance(new Point3d(0, 0, 0), 0.1);

            var networks = PressureNetworkHandling.GetNetworkIds(CivilApplication.ActiveDocument);

            Assert.Equal(new[] { "Pipes", "Fittings", "Appurtenances" }, networks.Select(n => n.NetworkName));
            Assert.Equal(new[] { "Only pipes", "Only fittings", "Only appurtenances" }, networks.Select(n => n.NetworkDescription));
        }

        [Fact]
        public void PipePropertiesGiveItsNetworkNameEndsSizesStationsAndCover()
        {
            var drawing = new TestDrawing();
            var pipe = Water(drawing).Pipe;

            var properties = drawing.Read(tr => CpiProperties(CpiObjectType.PressurePipe, pipe));

            // Reads the numeric value of a property under the pipe's prefix.
            double Value(string name) => properties["cpixml_c3d_PressurePipe_" + name].ValueDouble;
            Assert.Equal("PressurePipe", properties["cpixml_c3d_ComponentType"].Value);
            Assert.Equal("PressurePipe 1", properties["cpixml_c3d_PressurePipe_name"].Value);
            Assert.Equal("Water", properties["cpixml_c3d_PressurePipe_networkname"].Value);
            Assert.Equal("Main pipe", properties["cpixml_c3d_PressurePipe_description"].Value);
            Assert.Equal("Pressure", properties["cpixml_c3d_PressurePipe_stylename"].Value);
            Assert.Equal("PVC", properties["cpixml_c3d_PressurePipe_material"].Value);
            Assert.Equal("Main", properties["cpixml_c3d_PressurePipe_referencealignment"].Value);
            Assert.Equal("Ground", properties["cpixml_c3d_PressurePipe_surface"].Value);
            Assert.Equal(new[] { 10, 5, -1.5, 40, 45, -2 },
                new[] { "start_easting", "start_northing", "start_elevation", "end_easting", "end_northing", "end_elevation" }.Select(Value));
            Assert.Equal(0.01, Value("wallthickness"), 9);
            // The slope is a fall of 0.5 (from -1.5 to -2) over the plan length 50 = sqrt(30² +
            // 40²), which is -0.01.
            Assert.Equal(-0.5 / 50, Value("slope"), 9);
            Assert.Equal(0.15, Value("nominaldiameter"), 9);
            Assert.Equal(0.2, Value("outerdiameter"), 9);
            Assert.Equal(0.18, Value("innerdiameter"), 9);
            // The 3D length adds the 0.5 drop to the plan length of 50.
            Assert.Equal(Math.Sqrt(50 * 50 + 0.5 * 0.5), Value("length3dcentertocenter"), 9);
            Assert.Equal(50, Value("length2dcentertocenter"), 9);
            // The alignment runs along X from 0, so the stations are simply the end x values, 10
            // and 40.
            Assert.Equal(10, Value("startstation"), 9);
            Assert.Equal(40, Value("endstation"), 9);
            // Cover is the surface at 0 minus (pipe z + 0.1, half the outer diameter). That gives
            // 0 - (-2 + 0.1) = 1.9 at the deeper end and 0 - (-1.5 + 0.1) = 1.4 at the start.
            Assert.Equal(1.9, Value("maxcover"), 9);
            Assert.Equal(1.4, Value("mincover"), 9);
        }

        [Fact]
        public void FittingAndAppurtenancePropertiesGiveTheirLocationStationAndOffset()
        {
            var drawing = new TestDrawing();
            var (_, _, fitting, appurtenance) = Water(drawing);

            drawing.Read(tr =>
            {
                // The expected values are easting, northing, elevation, station (= x) and offset
                // (= -y). The fitting at y -3 gives offset 3 and the appurtenance at y 4 gives -4.
                // The values are rounded to 9 decimals to absorb floating-point noise.
                foreach (var (type, part, expected) in new[]
                {
                    (CpiObjectType.PressureFitting, (PressurePart)fitting, new[] { 40, -3, -2, 40, 3.0 }),
                    (CpiObjectType.Appurtenance, appurtenance, new[] { 70, 4, -1, 70, -4.0 }),
                })
                {
                    var properties = CpiProperties(type, part);
                    // The prefix uses the enum member's name, so CpiObjectType.Appurtenance gives
                    // "cpixml_c3d_Appurtenance_".
                    var prefix = "cpixml_c3d_" + type + "_";
                    Assert.Equal(type.ToString(), properties["cpixml_c3d_ComponentType"].Value);
                    Assert.Equal(part.Name, properties[prefix + "name"].Value);
                    Assert.Equal(expected, new[] { "easting", "northing", "elevation", "insertionstation", "insertionoffset" }
                        .Select(n => Math.Round(properties[prefix + n].ValueDouble, 9)));
                }
                return 0;
            });
        }

        [Fact]
        public void PartDataValuesAreWrittenAsDoubleOrTextAndEmptyOnesLeftOut()
        {
            var drawing = new TestDrawing();
            var fitting = Water(drawing).Fitting;
            // These are added after Water's "ANGLE": a double, an integer and a null.
            fitting.PartData.Add("BEND_RADIUS", 0.45);
            fitting.PartData.Add("CONNECTION_POINT_COUNT", 3);
            fitting.PartData.Add("MODEL_NAME", null);
            var cpiObject = new CpiObject(1, "fitting");

            // This call writes only the part data, not the location or network properties.
            PressureNetworkHandling.SetPressurePartProperties(cpiObject, CpiObjectType.PressureFitting, fitting);

            var properties = cpiObject.Properties.ToDictionary(p => p.Name);
            // MODEL_NAME, being null, is left out. The text "90" stays text, the double goes into
            // ValueDouble, and the integer 3 is written as the text "3" with a NaN double.
            Assert.Equal(new[] { "ANGLE", "BEND_RADIUS", "CONNECTION_POINT_COUNT" }, properties.Keys.Select(k => k.Replace("cpixml_c3d_PressureFitting_", "")));
            Assert.Equal("90", properties["cpixml_c3d_PressureFitting_ANGLE"].Value);
            Assert.Equal(0.45, properties["cpixml_c3d_PressureFitting_BEND_RADIUS"].ValueDouble);
            Assert.Equal("3", properties["cpixml_c3d_PressureFitting_CONNECTION_POINT_COUNT"].Value);
            Assert.True(double.IsNaN(properties["cpixml_c3d_PressureFitting_CONNECTION_POINT_COUNT"].ValueDouble));
        }

        [Fact]
        public void PartSolidsAddedToTheDrawingGetTheirPartsPropertySetFilled()
        {
            var drawing = new TestDrawing();
            var (network, pipe, fitting, appurtenance) = Water(drawing);

            drawing.Read(tr =>
            {
                // The three definitions are added before any solid in the same transaction. The
                // values are then read back in a separate Read.
                PressureNetworkSolids.AddingPropertysetDefinationPipe(tr);
                PressureNetworkSolids.AddingPropertysetDefinationFitting(tr);
                PressureNetworkSolids.AddingPropertysetDefinationAppurtenance(tr);
                // Each part is passed with its own 3D body and its network.
                PressureNetworkSolids.AddPipeSolidsInDrawing(pipe, network, pipe.Get3dBody(), tr);
                PressureNetworkSolids.AddFittingSolidsInDrawing(fitting, network, fitting.Get3dBody(), tr);
                PressureNetworkSolids.AddAppurtenanceSolidsInDrawing(appurtenance, network, appurtenance.Get3dBody(), tr);
                return 0;
            });

            drawing.Read(tr =>
            {
                // The indices below assume the solids come back in the order they were added:
                // pipe, fitting, appurtenance.
                var solids = drawing.Database.GetAllObjectIdsOfType<Solid3d>().Select(id => tr.GetObject(id.OId, OpenMode.ForRead)).ToList();
                Assert.Equal(3, solids.Count);
                object Pipe(string name) => PropertySets.Value(tr, solids[0], "PressurePipeProperties", name);
                object Fitting(string name) => PropertySets.Value(tr, solids[1], "PressureFittingProperties", name);
                object Appurtenance(string name) => PropertySets.Value(tr, solids[2], "PressureAppurtenanceProperties", name);
                Assert.Equal("PressurePipe 1", Pipe("Name"));
                Assert.Equal("Water", Pipe("NetworkName"));
                // The property set's Material comes from the ID_MATERIAL part data, while
                // SetCPIProperties reports "PVC".
                Assert.Equal("PE 100", Pipe("Material"));
                Assert.Equal("150", Pipe("DiameterNominal"));
                // The part data text "2" comes back as the number 2.0, as "90" does for Angle
                // below.
                Assert.Equal(2.0, Pipe("ConnectionPointCount"));
                Assert.Equal(new[] { 10, 5, -1.5, 40, 45, -2 },
                    new[] { "StartEasting", "StartNorthing", "StartElevation", "EndEasting", "EndNorthing", "EndElevation" }.Select(n => (double)Pipe(n)));
                Assert.Equal(10, (double)Pipe("StartStation"), 9);
                Assert.Equal(40, (double)Pipe("EndStation"), 9);
                Assert.Equal(1.4, (double)Pipe("MinCover"), 9);
                Assert.Equal(1.9, (double)Pipe("MaxCover"), 9);
                Assert.Equal("PressureFitting 1", Fitting("Name"));
                Assert.Equal("Water", Fitting("NetworkName"));
                Assert.Equal(90.0, Fitting("Angle"));
                Assert.Equal(new[] { 40, -3, -2, 40, 3.0 },
                    new[] { "InsertionEasting", "InsertionNorthing", "InsertionElevation", "InsertionPointStation", "InsertionPointOffset" }.Select(n => Math.Round((double)Fitting(n), 9)));
                Assert.Equal("PressureAppurtenance 1", Appurtenance("Name"));
                // ModelName is taken from the MODEL_NAME part data set in Water.
                Assert.Equal("Gate valve", Appurtenance("ModelName"));
                Assert.Equal(new[] { 70, 4, -1, 70, -4.0 },
                    new[] { "InsertionEasting", "InsertionNorthing", "InsertionElevation", "InsertionPointStation", "InsertionPointOffset" }.Select(n => Math.Round((double)Appurtenance(n), 9)));
                return 0;
            });
        }
    }
}
