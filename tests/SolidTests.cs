/*
 * Checks solid export against boxes built with Solid3d.CreateBox. SolidsHandling.GetSolidIds must
 * report a plain box's id, layer, area and volume, and skip a box that carries the corridor shape
 * property set. SolidHelper.GetFacesWithVertices must split a box into closed triangles that lie
 * on its corners.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CPIXML.Model;
using CPIXML.Model.Common;
using Xunit;

namespace CPIXML.Tests
{
    public class SolidTests
    {
        [Fact]
        public void GetSolidIdsListsSolidsWithLayerAreaAndVolumeButNoCorridorSolids()
        {
            var drawing = new TestDrawing();
            var box = new Solid3d { Layer = "Walls" };
            box.CreateBox(1, 2, 3);
            var boxId = drawing.Add(box);
            var corridorSolid = new Solid3d();
            corridorSolid.CreateBox(1, 1, 1);
            var corridorId = drawing.Add(corridorSolid);
            // Attaching the corridor shape set is what must keep this second box out of the list,
            // so Assert.Single fails if it is counted.
            PropertySets.Attach(drawing, corridorId, CorridorsHandling.CorridorShapeInfoEN, ("CodeName", "Pave"));

            var solid = Assert.Single(SolidsHandling.GetSolidIds());

            Assert.Equal(boxId, solid.ObjectId.OId);
            Assert.Equal("Walls", solid.LayerName);
            // For a 1 by 2 by 3 box the surface is 2 * (2 + 3 + 6) = 22 and the volume is 1 * 2 *
            // 3 = 6, both compared to 9 decimal places.
            Assert.Equal(2 * (1 * 2 + 1 * 3 + 2 * 3), solid.Area, 9);
            Assert.Equal(6, solid.Volume, 9);
        }

        [Fact]
        public void GetFacesWithVerticesGivesTheBoxsTwelveClosedTrianglesOnItsCorners()
        {
            var box = new Solid3d();
            box.CreateBox(1, 2, 3);
            // CreateBox centres the box on the origin, so each corner lies at plus or minus half
            // of each side: ±0.5, ±1 and ±1.5.
            var corners = new HashSet<Point3d>(
                from x in new[] { -0.5, 0.5 } from y in new[] { -1.0, 1.0 } from z in new[] { -1.5, 1.5 } select new Point3d(x, y, z));

            var faces = SolidHelper.GetFacesWithVertices(box);

            // Six faces split into two triangles each give 12, and each triangle is stored as four
            // points with the first repeated to close it.
            Assert.Equal(12, faces.Count);
            Assert.All(faces, f =>
            {
                Assert.Equal(4, f.Count);
                Assert.Equal(f[0], f[3]);
                Assert.Subset(corners, new HashSet<Point3d>(f.Cast<Point3d>()));
            });
            // All 8 corners must appear among the vertices, so no corner may be dropped or merged.
            Assert.Equal(8, faces.SelectMany(f => f.Cast<Point3d>()).Distinct().Count());
            // The triangles cover the box's surface: 2 * (1*2 + 1*3 + 2*3) = 22.
            Assert.Equal(22, faces.Sum(f => (f[1] - f[0]).CrossProduct(f[2] - f[0]).Length / 2), 9);
        }
    }
}
