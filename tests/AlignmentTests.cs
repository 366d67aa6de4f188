/*
 * Checks alignment listing and vertex sampling on an in-memory drawing. Each test builds a
 * TestDrawing and turns polylines into alignments through AddCentreline and AddAlignment. It then
 * reads them back through AlignmentHandling.GetAlignmentIds or AlignmentHelper. AddAlignment
 * creates alignments in CivilApplication.ActiveDocument, the same document that GetAlignmentIds is
 * given, so both work on the same alignments.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using CPIXML.Model;
using Xunit;
using Alignment = Autodesk.Civil.DatabaseServices.Alignment;
using PolylineOptions = Autodesk.Civil.DatabaseServices.PolylineOptions;

namespace CPIXML.Tests
{
    public class AlignmentTests
    {
        [Fact]
        public void GetAlignmentIdsListsAlignmentsThatHaveEntities()
        {
            var drawing = new TestDrawing();
            var centreline = AddCentreline(drawing);
            // A one-vertex polyline has no segment, so this alignment has no entities and must be
            // left out; Single would throw if it were listed.
            AddAlignment(drawing, "Empty", Tuple.Create(5.0, 5.0, 0.0));

            var listed = AlignmentHandling.GetAlignmentIds(CivilApplication.ActiveDocument).Single();

            // Type reads Centerline although Alignment.Create is given no type, and Description is
            // the one AddCentreline sets after creation.
            Assert.Equal(centreline, listed.ObjectId.OId);
            Assert.Equal("CL|C-ALIGN|Centerline|main road", string.Join("|", listed.Name, listed.Layer, listed.Type, listed.Description));
        }

        /// <summary>
        /// Line (0,0)-(10,0), quarter arc of radius 10 about (10,10) to (20,10), line to (20,20).
        /// Lines give both ends; the arc is sampled every 5 from its start (distance 10 along the
        /// alignment) while short of its end (25.708): angles 0, 0.5, 1 and 1.5 rad past (10,0).
        /// </summary>
        [Fact]
        public void AlignmentHelperGivesLineEndsAndArcSamplesAtTheInterval()
        {
            var drawing = new TestDrawing();
            var id = AddCentreline(drawing);

            // The interval 5 only steps along the arc; each straight line gives just its two ends.
            var vertices = new AlignmentHelper(id, 5).Vertices;

            // The arc's start (10,0) appears twice: as the first line's end and as the arc's first
            // sample. Its end (20,10) is not sampled but comes back as the last line's start.
            Assert.Equal(new[]
            {
                "(0,0,0)", "(10,0,0)",
                "(10,0,0)", "(14.794255,1.224174,0)", "(18.41471,4.596977,0)", "(19.97495,9.292628,0)",
                "(20,10,0)", "(20,20,0)",
            }, ExportText.Of(vertices));
        }

        private static ObjectId AddCentreline(TestDrawing drawing)
        {
            // Bulge tan(π/8) is the tangent of a quarter of 90°, so the segment from (10,0) to
            // (20,10) is a counterclockwise quarter arc about (10,10).
            var id = AddAlignment(drawing, "CL", Tuple.Create(0.0, 0.0, 0.0), Tuple.Create(10.0, 0.0, Math.Tan(Math.PI / 8)),
                Tuple.Create(20.0, 10.0, 0.0), Tuple.Create(20.0, 20.0, 0.0));
            // Alignment.Create takes no description, so it is set afterwards by opening the new
            // alignment for write in the transaction that drawing.Read gives.
            drawing.Read(tr => ((Alignment)tr.GetObject(id, OpenMode.ForWrite)).Description = "main road");
            return id;
        }

        /// <summary>An alignment made from a polyline of the given (x, y, bulge) vertices.</summary>
        private static ObjectId AddAlignment(TestDrawing drawing, string name, params Tuple<double, double, double>[] vertices)
        {
            var polyline = new Polyline();
            for (int i = 0; i < vertices.Length; i++)
            {
                // Each tuple is (x, y, bulge), applied to the segment starting at that vertex;
                // start and end widths are 0.
                polyline.AddVertexAt(i, new Point2d(vertices[i].Item1, vertices[i].Item2), vertices[i].Item3, 0, 0);
            }
            var options = new PolylineOptions { PlineId = drawing.Add(polyline), EraseExistingEntities = true };
            // After the name come no site (null), layer "C-ALIGN", style "Basic" and an empty
            // label set name.
            return Alignment.Create(CivilApplication.ActiveDocument, options, name, null, "C-ALIGN", "Basic", "");
        }
    }
}
