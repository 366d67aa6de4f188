using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Gis.Map.Platform;
using CPIXML.Model;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using OSGeo.MapGuide;
using Xunit;

namespace CPIXML.Tests
{
    public class GisTests
    {
        private static readonly MgGeometryFactory Factory = new MgGeometryFactory();

        [Fact]
        public void GetGisLayer_ListsVisibleLayersWithASelectedFeatureByGeometryType()
        {
            new TestDrawing(); // the working drawing, whose map starts empty
            var square = Polygon(new[] { 0.0, 0, 1, 0, 1, 1, 0, 1, 0, 0 });
            AddLayer("Roads", true, new[] { 1 }, Feature(Line(0, 0, 1, 1)), Feature(Line(5, 5, 6, 6)));
            AddLayer("Parcels", true, new[] { 0 }, Feature(square));
            AddLayer("Wells", true, new[] { 0 }, Feature(Factory.CreatePoint(Factory.CreateCoordinateXY(3, 4))));
            AddLayer("Zones", true, new[] { 0 }, Feature(Factory.CreateMultiPolygon(new MgPolygonCollection { square })));
            AddLayer("Hidden", false, new[] { 0 }, Feature(Line(0, 0, 1, 1)));
            AddLayer("Unselected", true, new int[0], Feature(Line(0, 0, 1, 1)));

            var layers = GISHandling.GetGisLayer();

            Assert.Equal(new[] { "Roads Line", "Parcels Polygon", "Wells Point", "Zones Polygon" }, layers.Select(l => l.LayerName + " " + l.type));
        }

        [Fact]
        public void LineString_IsOpenGisLineThroughItsCoordinatesWithTypedAttributes()
        {
            new TestDrawing();
            var coordinates = new MgCoordinateCollection { Factory.CreateCoordinateXYZ(0, 0, 1), Factory.CreateCoordinateXYZ(3, 4, 1), Factory.CreateCoordinateXYZ(6, 0, 2) };
            var layer = AddLayer("Roads", true, new[] { 0 }, Feature(Factory.CreateLineString(coordinates),
                new MgStringProperty("Name", "Main Street"), new MgInt32Property("Lanes", 2), new MgDoubleProperty("Width", 7.5),
                new MgInt16Property("Speed", 0), new MgStringProperty("Note", null), new MgStringProperty("Ref", ""), new MgBooleanProperty("Paved", true)));

            var (obj, vertices) = ExportSelected(layer);

            Assert.Equal(new[] { new Point3d(0, 0, 1), new Point3d(3, 4, 1), new Point3d(6, 0, 2) }, Assert.Single(vertices).Cast<Point3d>());
            Assert.Equal(CpiObjectType.GISLine, obj.objectType);
            Assert.False(obj.IsClosed);
            // As written: the identity is an attribute too, an integer 0 is still written (as the
            // decimal 0), null and empty text become "--".
            Assert.Equal(new[] { "cpiComponentType String line", "cpixml_c3d_ComponentType String gisline", "FeatId Integer 1", "Name String Main Street", "Lanes Integer 2",
                "Width Decimal 7.5", "Speed Decimal 0", "Note String --", "Ref String --", "Paved String True" },
                CpiObject.GetCpiProperties(new List<CpiObject> { obj }).Select(p => $"{p.name} {p.datatype} {string.Join("|", p.Text)}"));
        }

        [Fact]
        public void Polygon_IsClosedGisLineOfItsExteriorRingWithoutTheRepeatedPoint()
        {
            new TestDrawing();
            var hole = Factory.CreateLinearRing(Coordinates(new[] { 2.0, 2, 3, 2, 3, 3, 2, 2 }));
            var polygon = Factory.CreatePolygon(Factory.CreateLinearRing(Coordinates(new[] { 0.0, 0, 10, 0, 10, 5, 0, 5, 0, 0 })), new MgLinearRingCollection { hole });
            var layer = AddLayer("Parcels", true, new[] { 0 }, Feature(polygon, new MgStringProperty("Owner", "City")));

            var (obj, vertices) = ExportSelected(layer);

            // XY data lies at Z = 0; the hole is left out.
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 5, 0), new Point3d(0, 5, 0) }, Assert.Single(vertices).Cast<Point3d>());
            Assert.Equal(CpiObjectType.GISLine, obj.objectType);
            Assert.True(obj.IsClosed);
            Assert.Equal(new[] { "cpiComponentType=line", "cpixml_c3d_ComponentType=gispolygon", "FeatId=1", "Owner=City" }, ExportText.Of(obj.Properties));
        }

        [Fact]
        public void Exporter_KeepsItsOwnGeometryWhenAnotherIsMade()
        {
            var square = GISInformation.GetGeometryInformation(Polygon(new[] { 0.0, 0, 1, 0, 1, 1, 0, 1, 0, 0 }));
            var line = GISInformation.GetGeometryInformation(Line(0, 0, 1, 1));

            Assert.True(square.GetIsclosed());
            Assert.False(line.GetIsclosed());
        }

        /// <summary>
        /// As GISHandling.ExportGISData handles the layer's first selected feature: its geometry
        /// read from AGF, the exporter's first vertex group, the layer's attributes by the reader.
        /// </summary>
        private static (CpiObject, List<Point3dCollection>) ExportSelected(AcMapLayer layer)
        {
            var filter = new MgFeatureQueryOptions();
            filter.SetFilter(new AcMapSelection(AcMapMap.GetCurrentMap()).GenerateFilter(layer, layer.GetFeatureClassName()));
            var service = (MgFeatureService)AcMapServiceFactory.GetService(MgServiceType.FeatureService);
            var reader = service.SelectFeatures(new MgResourceIdentifier(layer.GetFeatureSourceId()), layer.GetFeatureClassName(), filter);
            Assert.True(reader.ReadNext());

            var geometry = new MgAgfReaderWriter().Read(reader.GetGeometry(layer.GetFeatureGeometryName()));
            var obj = new CpiObject(1, "");
            var vertices = GISInformation.GetGeometryInformation(geometry).GetVertices(obj, null, null).First();
            GISInformation.GetGeometryInformation(geometry).SetCpiProperties(obj, GISHandling.GetNamesOfProperties(layer), reader, null);
            obj.IsClosed = GISInformation.GetGeometryInformation(geometry).GetIsclosed();
            return (obj, vertices);
        }

        /// <summary>
        /// A layer of the current map over a new feature source holding the features (identity
        /// FeatId 1, 2, ...; attributes as the first feature has them); the features at the
        /// indices in selected are selected.
        /// </summary>
        private static AcMapLayer AddLayer(string name, bool visible, int[] selected, params MgPropertyCollection[] features)
        {
            var source = "Library://" + Guid.NewGuid().ToString("N") + ".FeatureSource";
            var definition = new MgClassDefinition();
            definition.SetName(name);
            var identity = new MgDataPropertyDefinition("FeatId");
            identity.SetDataType(MgPropertyType.Int32);
            definition.GetProperties().Add(identity);
            definition.GetIdentityProperties().Add(identity);
            definition.GetProperties().Add(new MgGeometricPropertyDefinition("Geometry"));
            foreach (var attribute in features[0].Where(p => p.GetPropertyType() != MgPropertyType.Geometry))
            {
                var property = new MgDataPropertyDefinition(attribute.GetName());
                property.SetDataType(attribute.GetPropertyType());
                definition.GetProperties().Add(property);
            }

            var layer = new AcMapLayer(name, source, name, "Geometry", definition, null);
            layer.SetVisible(visible);
            var inserts = new MgFeatureCommandCollection();
            foreach (var feature in features)
            {
                inserts.Add(new MgInsertFeatures(name, feature));
            }
            ((MgFeatureService)AcMapServiceFactory.GetService(MgServiceType.FeatureService)).UpdateFeatures(new MgResourceIdentifier(source), inserts, false);

            var map = AcMapMap.GetCurrentMap();
            map.GetLayers().Add(layer);
            foreach (var index in selected)
            {
                new AcMapSelection(map).AddFeatureIdInt32(layer, name, index + 1);
            }
            return layer;
        }

        private static MgPropertyCollection Feature(MgGeometry geometry, params MgProperty[] attributes)
        {
            var feature = new MgPropertyCollection { new MgGeometryProperty("Geometry", new MgAgfReaderWriter().Write(geometry)) };
            foreach (var attribute in attributes)
            {
                feature.Add(attribute);
            }
            return feature;
        }

        private static MgCoordinateCollection Coordinates(double[] xy)
        {
            var coordinates = new MgCoordinateCollection();
            for (var i = 0; i < xy.Length; i += 2)
            {
                coordinates.Add(Factory.CreateCoordinateXY(xy[i], xy[i + 1]));
            }
            return coordinates;
        }

        private static MgLineString Line(double x1, double y1, double x2, double y2) => Factory.CreateLineString(Coordinates(new[] { x1, y1, x2, y2 }));

        private static MgPolygon Polygon(double[] xy) => Factory.CreatePolygon(Factory.CreateLinearRing(Coordinates(xy)), null);
    }
}
