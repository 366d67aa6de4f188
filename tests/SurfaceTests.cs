/*
 * Tests Civil 3D surface export on TINs built from one sloped quadrilateral. Tin creates and fills
 * a named TinSurface, and Export gets its faces and properties from the surface exporter inside
 * one transaction. The facts compare names, counts, 2D and 3D areas, the material fallback, the
 * cut and fill of a volume surface, and the property set written onto solids made from a surface.
 * Each fact starts its own TestDrawing, which becomes the active document that
 * SurfacesHandling.GetSurfaceIds reads through CivilApplication.ActiveDocument.
 */
using System.Collections.Generic;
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
    public class SurfaceTests
    {
        // The quadrilateral (0,0) (10,0) (10,10) (0,12) on the plane z = 0.75 y + dz: plan area
        // 110 (shoelace: (100 + 120) / 2), slope factor sqrt(1 + 0.75²) = 1.25, so 3D area 137.5;
        // triangulated into two triangles whatever the diagonal.
        private static readonly Point3d[] Quad = { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 7.5), new Point3d(0, 12, 9) };

        /// <summary>
        /// Creates a TIN named name and, in one committed transaction, gives it a description built
        /// from the name, a style and the Terrain layer, then adds Quad's four points. A dz of 2
        /// gives a surface parallel to the first one and 2 above it.
        /// </summary>
        private static ObjectId Tin(TestDrawing drawing, string name, double dz = 0)
        {
            var id = TinSurface.Create(drawing.Database, name);
            drawing.Read(tr =>
            {
                var surface = (TinSurface)tr.GetObject(id, OpenMode.ForWrite);
                surface.Description = name + " description";
                surface.StyleName = "Contours 1m";
                surface.Layer = "Terrain";
                // Each point moves by a purely vertical vector, so plan positions stay the same
                // and only heights change.
                surface.AddVertices(new Point3dCollection(Quad.Select(p => p + new Vector3d(0, 0, dz)).ToArray()));
                return 0;
            });
            return id;
        }

        /// <summary>The faces and the properties of the surface, as ExportSurfaces builds them.</summary>
        private static (List<Point3dCollection> Faces, Dictionary<string, C3DSolidProperties> Properties) Export(TestDrawing drawing, ObjectId id) =>
            drawing.Read(tr =>
            {
                // GetSurfaceExporter is called twice on the same id: once for the faces stored on
                // VertixofEachFace, and once to fill Properties through the same transaction.
                var cpiObject = new CpiObject(1, "surface") { VertixofEachFace = SurfaceInformation.GetSurfaceExporter(id).GetFacesWithVertices() };
                SurfaceInformation.GetSurfaceExporter(id).SetCpiSurfaceProperties(cpiObject, tr);
                // Keying by Name makes ToDictionary throw if the exporter ever writes two
                // properties with the same name.
                return (cpiObject.VertixofEachFace, cpiObject.Properties.ToDictionary(p => p.Name));
            });

        [Fact]
        public void GetSurfaceIdsListsTinAndVolumeSurfacesWithANameOnly()
        {
            var drawing = new TestDrawing();
            var ground = Tin(drawing, "Ground");
            var design = Tin(drawing, "Design", 2);
            // This unnamed TIN must be left out of the list. The volume surface is listed, and its
            // expected description is empty.
            Tin(drawing, "");
            TinVolumeSurface.Create("Earthworks", ground, design);

            var surfaces = SurfacesHandling.GetSurfaceIds(CivilApplication.ActiveDocument);

            // The expected order matches the order in which the surfaces were created.
            Assert.Equal(new[] { "Ground", "Design", "Earthworks" }, surfaces.Select(s => s.SurfaceName));
            Assert.Equal(new[] { "Ground description", "Design description", "" }, surfaces.Select(s => s.SurfaceDescription));
        }

        [Fact]
        public void TinSurfaceGivesItsClosedTrianglesAndProperties()
        {
            var drawing = new TestDrawing();
            var id = Tin(drawing, "Ground");

            var (faces, properties) = Export(drawing, id);

            // Four points yield two triangles, and each face is closed, with its fourth point
            // repeating the first.
            Assert.Equal(2, faces.Count);
            Assert.All(faces, f => Assert.Equal(new[] { f[0], f[1], f[2], f[0] }, f.Cast<Point3d>()));
            // The distinct vertices, sorted by X and then Y, must be exactly Quad's points, with
            // their heights unchanged.
            Assert.Equal(Quad.OrderBy(p => p.X).ThenBy(p => p.Y), faces.SelectMany(f => f.Cast<Point3d>()).Distinct().OrderBy(p => p.X).ThenBy(p => p.Y));
            Assert.Equal("surface", properties["cpiComponentType"].Value);
            Assert.Equal("TinSurface", properties["cpixml_c3d_ComponentType"].Value);
            Assert.Equal(4, properties["cpixml_c3d_surface_pointcount"].ValueLong);
            Assert.Equal(2, properties["cpixml_c3d_surface_trianglecount"].ValueLong);
            Assert.Equal("Ground", properties["cpixml_c3d_surface_name"].Value);
            Assert.Equal("Ground description", properties["cpixml_c3d_surface_description"].Value);
            // These are compared to 9 decimal places against the plan area and sloped area worked
            // out for Quad.
            Assert.Equal(110, properties["cpixml_c3d_surface_area_2D"].ValueDouble, 9);
            Assert.Equal(137.5, properties["cpixml_c3d_surface_area_3D"].ValueDouble, 9);
            Assert.Equal("Contours 1m", properties["cpixml_c3d_surface_style"].Value);
            Assert.Equal("Terrain", properties["cpixml_c3d_surface_layer"].Value);
        }

        /// <summary>
        /// ByLayer resolves to the surface's layer and ByBlock to the model space block name. Any
        /// other material name passes through unchanged.
        /// </summary>
        [Theory]
        [InlineData("ByLayer", "Terrain")]
        [InlineData("ByBlock", BlockTableRecord.ModelSpace)]
        [InlineData("Gravel", "Gravel")]
        public void SurfaceMaterialIsItsLayerOrBlockWhenItHasNoneOfItsOwn(string material, string expected)
        {
            var drawing = new TestDrawing();
            var id = Tin(drawing, "Ground");
            // The lambda returns the assigned string, which satisfies Read's Func, and the change
            // is committed with the transaction.
            drawing.Read(tr => ((TinSurface)tr.GetObject(id, OpenMode.ForWrite)).Material = material);

            Assert.Equal(expected, Export(drawing, id).Properties["cpixml_c3d_surface_material"].Value);
        }

        [Fact]
        public void VolumeSurfaceGivesItsTrianglesAndVolumes()
        {
            var drawing = new TestDrawing();
            var ground = Tin(drawing, "Ground");
            var design = Tin(drawing, "Design", 2);
            // Ground is passed as the base surface and Design as the comparison surface, and the
            // basesurface and comparisonsurface properties below check that order.
            var id = TinVolumeSurface.Create("Earthworks", ground, design);

            var (faces, properties) = Export(drawing, id);

            // Design lies 2 above Ground over the whole quadrilateral: fill 110 * 2, no cut.
            Assert.Equal(2, faces.Count);
            Assert.All(faces, f => Assert.Equal(new[] { f[0], f[1], f[2], f[0] }, f.Cast<Point3d>()));
            // Vertex heights equal Design minus Ground, which is 2 at every plan position of Quad.
            Assert.Equal(Quad.Select(p => new Point3d(p.X, p.Y, 2)).OrderBy(p => p.X).ThenBy(p => p.Y),
                faces.SelectMany(f => f.Cast<Point3d>()).Distinct().OrderBy(p => p.X).ThenBy(p => p.Y));
            Assert.Equal("Volume surface", properties["cpixml_c3d_ComponentType"].Value);
            Assert.Equal(4, properties["cpixml_c3d_surface_pointcount"].ValueLong);
            Assert.Equal(2, properties["cpixml_c3d_surface_trianglecount"].ValueLong);
            Assert.Equal("Earthworks", properties["cpixml_c3d_surface_name"].Value);
            Assert.Equal("Ground", properties["cpixml_c3d_surface_basesurface"].Value);
            Assert.Equal("Design", properties["cpixml_c3d_surface_comparisonsurface"].Value);
            // With a fill of 110 * 2 = 220 and no cut, the net is cut minus fill = -220. The
            // adjusted values equal the unadjusted ones here.
            Assert.Equal(0, properties["cpixml_c3d_surface_unadjusted_cutvolume"].ValueDouble, 9);
            Assert.Equal(220, properties["cpixml_c3d_surface_unadjusted_fillvolume"].ValueDouble, 9);
            Assert.Equal(-220, properties["cpixml_c3d_surface_unadjusted_netvolume"].ValueDouble, 9);
            Assert.Equal(0, properties["cpixml_c3d_surface_adjusted_cutvolume"].ValueDouble, 9);
            Assert.Equal(220, properties["cpixml_c3d_surface_adjusted_fillvolume"].ValueDouble, 9);
            Assert.Equal(-220, properties["cpixml_c3d_surface_adjusted_netvolume"].ValueDouble, 9);
        }

        [Fact]
        public void SurfaceSolidsAtADepthGetTheSurfacePropertiesSetFilled()
        {
            var drawing = new TestDrawing();
            var id = Tin(drawing, "Ground");

            drawing.Read(tr =>
            {
                // The definition is added first, so the SurfaceProperties set that is read back
                // below exists for ApplyProperties to fill.
                SurfaceSolids.AddingPropertysetDefinationSurface(tr);
                // Each solid made at depth 1.5 gets its properties from the surface id. The two
                // triangles lead to the two solids counted below.
                foreach (var solidId in SurfaceInformation.GetSurfaceExporter(id).CreateSurfaceSolids(tr, 1.5))
                {
                    SurfaceSolids.ApplyProperties(id, solidId, tr);
                }
                return 0;
            });

            // Collected after the transaction above has committed, so the query sees the newly
            // added solids.
            var solids = drawing.Database.GetAllObjectIdsOfType<Solid3d>();
            Assert.Equal(2, solids.Count);
            drawing.Read(tr =>
            {
                foreach (var solidId in solids)
                {
                    var solid = tr.GetObject(solidId, OpenMode.ForRead);
                    // A local helper that reads one named property of the SurfaceProperties set on
                    // this solid.
                    object Value(string name) => PropertySets.Value(tr, solid, "SurfaceProperties", name);
                    Assert.Equal("Ground", Value("Name"));
                    Assert.Equal("Ground description", Value("Description"));
                    Assert.Equal(110, (double)Value("Area2D"), 9);
                    Assert.Equal(137.5, (double)Value("Area3D"), 9);
                    Assert.Equal("Terrain", Value("Layer"));
                    Assert.Equal("Contours 1m", Value("Style"));
                    // The material reads as the Terrain layer, matching the ByLayer case of the
                    // theory above.
                    Assert.Equal("Terrain", Value("Material"));
                }
                return 0;
            });
        }
    }
}
