using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using CPIXML.Model;
using CPIXML.Model.Common;
using Xunit;

namespace CPIXML.Tests
{
    public class HatchTests
    {
        [Fact]
        public void GetHatchIdsListsAssociativeHatchesWithLayerPatternElevationAndArea()
        {
            var drawing = new TestDrawing();
            var fill = drawing.AddLayer("Fill", Color.FromColorIndex(ColorMethod.ByAci, 3));
            var rectangle = new Polyline { Closed = true, Layer = "Fill" };
            rectangle.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            rectangle.AddVertexAt(1, new Point2d(4, 0), 0, 0, 0);
            rectangle.AddVertexAt(2, new Point2d(4, 3), 0, 0, 0);
            rectangle.AddVertexAt(3, new Point2d(0, 3), 0, 0, 0);
            var boundary = drawing.Add(rectangle);
            var hatch = AddHatch(drawing, true, boundary);
            AddHatch(drawing, false, boundary);

            var listed = HatchHandling.GetHatchIds(CivilApplication.ActiveDocument).Single();

            Assert.Equal(hatch, listed.ObjectId.OId);
            Assert.Equal("Fill|ANSI31|2.5|12", listed.Layer + "|" + listed.PatternName + "|" + ExportText.Of(listed.Elevation) + "|" + ExportText.Of(listed.Area));
            Assert.Equal(fill, listed.LayerId);
        }

        [Fact]
        public void HatchBoundaryCurvesGiveTheirVerticesAtTheHatchElevation()
        {
            var drawing = new TestDrawing();
            var edge = drawing.Add(new Polyline3d(Poly3dType.SimplePoly,
                new Point3dCollection(new[] { new Point3d(0, 0, 9), new Point3d(4, 0, 9), new Point3d(4, 3, 7) }), false) { Layer = "Edge" });
            var closing = drawing.Add(new Line(new Point3d(4, 3, 7), new Point3d(0, 0, 9)) { Layer = "Edge" });
            AddHatch(drawing, true, edge, closing);
            var hatch = HatchHandling.GetHatchIds(CivilApplication.ActiveDocument).Single();

            // The pieces ExportHatches runs for each boundary object of the hatch.
            var objects = drawing.Read(tr =>
                ((Hatch)tr.GetObject(hatch.ObjectId.OId, OpenMode.ForRead)).GetAssociatedObjectIds().Cast<ObjectId>().Select(id =>
                {
                    var exporter = CpiBaseLineObject.GetLineExporter(tr.GetObject(id, OpenMode.ForRead));
                    var target = new CpiObject(1, "boundary") { CpiObjectName = exporter.GetLayer(), IsClosed = exporter.GetIsClosed() };
                    target.VertixofEachFace.Add(HatchHandling.GetVerticesWithElevation(exporter.GetVertices(tr, null), hatch.Elevation));
                    HatchHandling.SetProperties(target, hatch);
                    return target;
                }).ToList());

            Assert.Equal(new[] { "(0,0,2.5)|(4,0,2.5)|(4,3,2.5)", "(4,3,2.5)|(0,0,2.5)" },
                objects.Select(o => string.Join("|", ExportText.Of(o.VertixofEachFace.Single()))));
            Assert.All(objects, o => Assert.Equal("Edge", o.CpiObjectName));
            Assert.All(objects, o => Assert.False(o.IsClosed));
            Assert.Equal(new[] { "cpiComponentType=line", "cpixml_c3d_ComponentType=hatchentity", "cpixml_c3d_hatch_layer=Fill", "cpixml_c3d_hatch_patterntype=ANSI31" },
                ExportText.Of(objects[0].Properties));
        }

        private static ObjectId AddHatch(TestDrawing drawing, bool associative, params ObjectId[] boundary)
        {
            var hatch = new Hatch { Layer = "Fill", Elevation = 2.5, Associative = associative };
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "ANSI31");
            hatch.AppendLoop(HatchLoopTypes.Outermost, new ObjectIdCollection(boundary));
            return drawing.Add(hatch);
        }
    }
}
