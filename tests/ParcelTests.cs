/*
 * Checks how Civil 3D parcels are listed and exported. AddLot builds a 20 by 10 lot of site
 * "North" in the active civil document. The first test reads it back through
 * ParcelHandling.GetParcelIds. ExportLot follows the same listing and then passes the parcel's
 * base curve to CpiParcelObject.GetBoundaryType, which gives the vertices, length and properties.
 * Each test starts from a new TestDrawing before adding the lot, so the listing holds just that
 * one parcel.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using CPIXML.Model;
using CPIXML.Model.Export;
using Xunit;
using Parcel = Autodesk.Civil.DatabaseServices.Parcel;
using Site = Autodesk.Civil.DatabaseServices.Site;

namespace CPIXML.Tests
{
    public class ParcelTests
    {
        [Fact]
        public void GetParcelIdsListsParcelsWithSiteNameAndDescription()
        {
            var drawing = new TestDrawing();
            var id = AddLot(drawing);

            // Single() fails unless exactly one parcel is listed, so no other parcel may be added
            // to this drawing.
            var listed = ParcelHandling.GetParcelIds(CivilApplication.ActiveDocument).Single();

            Assert.Equal(id, listed.ObjectId.OId);
            // The area 200 is 20 x 10. ExportText.Of prints it rounded and culture-free.
            Assert.Equal("Lot 1|corner lot|Standard|Parcels|North|north estate|200",
                string.Join("|", listed.Name, listed.Description, listed.Style, listed.LayerName, listed.SiteName, listed.SiteDescription, ExportText.Of(listed.Area)));
        }

        [Fact]
        public void ParcelBoundaryIsItsVerticesFlatAtZeroAndItsLengthThePerimeterAndItsPropertiesCarryNameSiteAreaAndPerimeter()
        {
            var (vertices, length, properties) = ExportLot();

            // The boundary was built at elevation 3, yet every vertex comes out at Z 0.
            Assert.Equal(new[] { "(0,0,0)", "(20,0,0)", "(20,10,0)", "(0,10,0)" }, vertices);
            // The perimeter is 2 x (20 + 10) = 60, compared to 9 decimals.
            Assert.Equal(60, length, 9);
            Assert.Equal(new[]
            {
                "cpiComponentType=line", "cpixml_c3d_ComponentType=parcel", "cpixml_c3d_parcel_pointcount=4",
                "cpixml_c3d_parcel_name=Lot 1", "cpixml_c3d_parcel_description=corner lot", "cpixml_c3d_parcel_site=North",
                "cpixml_c3d_parcel_area_2D=200 m2", "cpixml_c3d_parcel_perimeter_2D=60 m", "cpixml_c3d_parcel_style=Standard",
                "cpixml_c3d_parcel_layer=Parcels",
            }, properties);
        }

        /// <summary>A 20 x 10 parcel of site "North", bounded by a closed polyline at elevation 3.</summary>
        private static ObjectId AddLot(TestDrawing drawing)
        {
            // Elevation 3 is what lets the export show that it flattens the boundary to zero, and
            // the layer name comes back as the parcel's LayerName.
            var boundary = new Polyline { Closed = true, Elevation = 3, Layer = "Parcels" };
            boundary.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            boundary.AddVertexAt(1, new Point2d(20, 0), 0, 0, 0);
            boundary.AddVertexAt(2, new Point2d(20, 10), 0, 0, 0);
            boundary.AddVertexAt(3, new Point2d(0, 10), 0, 0, 0);
            // The site is created first because Parcel.Create takes the site and the id of the
            // added boundary.
            var site = Site.Create(CivilApplication.ActiveDocument, "North");
            var id = Parcel.Create(site, "Lot 1", drawing.Add(boundary));
            // The lambda returns the assigned description only because this Read callback yields a
            // value.
            drawing.Read(tr =>
            {
                ((Site)tr.GetObject(site, OpenMode.ForWrite)).Description = "north estate";
                var parcel = (Parcel)tr.GetObject(id, OpenMode.ForWrite);
                parcel.StyleName = "Standard";
                return parcel.Description = "corner lot";
            });
            return id;
        }

        /// <summary>What ExportParcels takes from the listed parcel's boundary: vertices, length (its perimeter) and properties.</summary>
        private static (string[] Vertices, double Length, string[] Properties) ExportLot()
        {
            var drawing = new TestDrawing();
            AddLot(drawing);
            var parcel = ParcelHandling.GetParcelIds(CivilApplication.ActiveDocument).Single();
            return drawing.Read(tr =>
            {
                // The base curve is read from the parcel opened by the listed entry's id, and the
                // listed entry goes along with it.
                var boundary = CpiParcelObject.GetBoundaryType(((Parcel)tr.GetObject(parcel.ObjectId.OId, OpenMode.ForRead)).BaseCurve, parcel);
                var vertices = boundary.GetVertices();
                // The length is stored on the listed entry before GetProperties runs, and it is
                // returned as the boundary length.
                parcel.Length = boundary.GetLength();
                // The vertex count passed in is what shows up as "cpixml_c3d_parcel_pointcount=4".
                return (ExportText.Of(vertices), parcel.Length, ExportText.Of(boundary.GetProperties(vertices.Count)));
            });
        }
    }
}
