/*
 * Checks which 3D solids count as corridor solids and what CorridorsHandling reads from their
 * property sets, with English and German set and property names. PropertySets builds and reads
 * those sets, and the solid, surface and network tests use it too. Attach creates a definition the
 * first time a set name is used and then attaches and fills a set. AddToDefinition later adds a
 * property to the definition, so an attached set can lack one of its definition's properties.
 */
using System.Linq;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using CPIXML.Model;
using Xunit;

namespace CPIXML.Tests
{
    public class CorridorTests
    {
        /// <summary>
        /// Each row gives the corridor set name followed by its property names in one language; the
        /// same values must come out in both languages.
        /// </summary>
        [Theory]
        [InlineData(CorridorsHandling.CorridorIdentityEN, "CorridorName", "RegionName", "CodeName", "CorridorDesc", "Side")]
        [InlineData(CorridorsHandling.CorridorIdentityDE, "3DProfilkörpername", "Bereichsname", "Codename", "3DProfilkörperbeschr", "Seite")]
        public void GetCorridorsolidIdsReadsCorridorRegionCodeAndStationsOfCorridorSolidsOnly(string set, string corridor, string region, string code, string description, string side)
        {
            var drawing = new TestDrawing();
            var plain = new Solid3d();
            plain.CreateBox(1, 1, 1);
            // A solid with no property set, which the listing must skip; Single fails if it is
            // listed.
            drawing.Add(plain);
            var solid = new Solid3d();
            solid.CreateBox(2, 2, 2);
            var id = drawing.Add(solid);
            // The station properties keep the names cpiStartStation and cpiEndStation in both
            // languages.
            PropertySets.Attach(drawing, id, set, (corridor, "Main Road"), (region, "Region 1"), (code, "Pave"),
                (description, "Two lanes"), (side, "Left"), ("cpiStartStation", "0+100"), ("cpiEndStation", "0+200"));
            // A property added to the definition later, which the set does not hold, is passed over.
            PropertySets.AddToDefinition(drawing, set, "Added");

            // Called with null, yet it finds the solid in the drawing.
            var found = Assert.Single(CorridorsHandling.GetCorridorsolidIds(null));

            Assert.Equal(id, found.ObjectId.OId);
            Assert.Equal("Main Road", found.CorridorName);
            Assert.Equal("Region 1", found.RegionName);
            Assert.Equal("Pave", found.CodeName);
            Assert.Equal("Two lanes", found.Description);
            Assert.Equal("Left", found.Side);
            Assert.Equal("0+100", found.SegmentStartStation);
            Assert.Equal("0+200", found.SegmentEndStation);
        }

        /// <summary>
        /// Only the corridor model set name marks a solid: another set name or no set at all gives
        /// false.
        /// </summary>
        [Theory]
        [InlineData(CorridorsHandling.CorridorModelInfoEN, true)]
        [InlineData("PipeProperties", false)]
        [InlineData(null, false)]
        public void IsCorridorSolidOnlyForTheCorridorPropertySets(string set, bool expected)
        {
            var drawing = new TestDrawing();
            var solid = new Solid3d();
            solid.CreateBox(1, 1, 1);
            var id = drawing.Add(solid);
            if (set != null)
            {
                // A single property is enough; only the set's definition name decides the result.
                PropertySets.Attach(drawing, id, set, ("Name", "x"));
            }

            // IsCorridorSolid reads the solid's property sets through the given transaction.
            Assert.Equal(expected, drawing.Read(tr => CorridorsHandling.IsCorridorSolid((Solid3d)tr.GetObject(id, OpenMode.ForRead), tr)));
        }
    }

    /// <summary>Property sets on objects of a test drawing (used by the solid, surface and network tests too).</summary>
    internal static class PropertySets
    {
        /// <summary>Attaches to the object a property set of the named definition (made when missing) holding the values.</summary>
        public static void Attach(TestDrawing drawing, ObjectId objectId, string setName, params (string Name, object Value)[] values)
        {
            drawing.Read(tr =>
            {
                // Property names are set only when the definition is first made. A later Attach
                // with the same set name reuses that definition whatever names it passes.
                var definitions = new DictionaryPropertySetDefinitions(drawing.Database);
                if (!definitions.Has(setName, tr))
                {
                    var definition = new PropertySetDefinition();
                    foreach (var value in values)
                    {
                        definition.Definitions.Add(new PropertyDefinition { Name = value.Name });
                    }
                    definitions.AddNewRecord(setName, definition);
                }
                var target = tr.GetObject(objectId, OpenMode.ForWrite);
                PropertyDataServices.AddPropertySet(target, definitions.GetAt(setName));
                // The new set is taken as the last id that GetPropertySets returns for the object.
                var set = (PropertySet)tr.GetObject(PropertyDataServices.GetPropertySets(target).Last(), OpenMode.ForWrite);
                foreach (var value in values)
                {
                    // Values are written by property id, which PropertyNameToId looks up from the
                    // name in this set.
                    set.SetAt(set.PropertyNameToId(value.Name), value.Value);
                }
                // drawing.Read needs a result, and the 0 is not used.
                return 0;
            });
        }

        /// <summary>Adds a property to the named definition, after sets of it were attached.</summary>
        public static void AddToDefinition(TestDrawing drawing, string setName, string property) =>
            drawing.Read(tr => ((PropertySetDefinition)tr.GetObject(new DictionaryPropertySetDefinitions(drawing.Database).GetAt(setName), OpenMode.ForWrite)).Definitions.Add(new PropertyDefinition { Name = property }));

        /// <summary>The value of the property in the object's set of the named definition.</summary>
        public static object Value(Transaction tr, DBObject target, string setName, string property)
        {
            // Single throws unless the object has exactly one set of that definition name.
            var set = PropertyDataServices.GetPropertySets(target)
                .Select(id => (PropertySet)tr.GetObject(id, OpenMode.ForRead))
                .Single(s => s.PropertySetDefinitionName == setName);
            return set.GetAt(set.PropertyNameToId(property));
        }
    }
}
