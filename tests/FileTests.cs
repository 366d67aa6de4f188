/*
 * Checks the CPIXML output side on hand-built CpiObjects. GetPoints and GetItems turn collections
 * of face vertices into numbered points and then into polylines, faces or solids. Further tests
 * cover how properties and materials are typed and shared and whether a full objects document
 * survives an XmlSerializer round trip. Two private steps of CpiContainerFile are reached through
 * reflection. Line, Surface and Tetrahedron build the three geometries, and each test calls
 * GetPoints before it reads GetCpiPointsArray or GetItems.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;
using CPIXML.Model.Common;
using CPIXML.Schema;
using Xunit;

namespace CPIXML.Tests
{
    public class FileTests
    {
        // A line that comes back to its start without being closed keeps both ends as points.
        [Theory]
        [InlineData(CpiObjectType.Lines, false, false, "0 1 2")]
        [InlineData(CpiObjectType.Lines, true, false, "0 1 2 0")]
        [InlineData(CpiObjectType.GISLine, false, true, "0 1 2 3")]
        public void LineObject_IsPolylineThroughEveryVertexInOrderClosedOnesRepeatingTheFirst(CpiObjectType type, bool closed, bool backToStart, string expected)
        {
            // Line gives three points, (0,0,0), (4,0,0) and (4,3,1), numbered 0 to 2.
            var line = Line(type, closed);
            if (backToStart)
            {
                // The appended origin equals the first vertex. The expected "0 1 2 3" shows it
                // still gets its own number 3 instead of index 0.
                line.VertixofEachFace[0].Add(Point3d.Origin);
            }

            var points = line.GetPoints();
            var pl = (pl)Assert.Single(line.GetItems());

            // Only the first three points are compared, since the back-to-start case holds a
            // fourth.
            Assert.Equal(new[] { "0: 0 0 0", "1: 4 0 0", "2: 4 3 1" }, points.Take(3).Select(p => $"{p.PointNumber}: {p.Point.X} {p.Point.Y} {p.Point.Z}"));
            // A closed line repeats index 0 at the end instead of adding a point, giving "0 1 2
            // 0".
            Assert.Equal(expected, string.Join(" ", pl.points));
            // length counts the entries of points, including the closing repeat: 4 for a closed
            // line.
            Assert.Equal(pl.points.Length, pl.length);
        }

        [Fact]
        public void SurfaceObject_IsOneFaceOfTrianglesOnSharedPoints()
        {
            var surface = Surface();

            // The return value is unused; the call builds the points read below.
            surface.GetPoints();
            var face = (face)Assert.Single(surface.GetItems());

            // Each point is numbered once. a closes both triangles and is shared by them, so it is
            // 0, and c is shared as 2, which gives four points in all.
            Assert.Equal(new[] { "0 0 0", "1 0 0", "1 1 0", "0 1 0" }, surface.GetCpiPointsArray().OrderBy(p => p.nr).Select(p => $"{p.x} {p.y} {p.z}"));
            // Each closed four-vertex collection becomes one triangle of its first three points,
            // and both triangles sit in one face.
            Assert.Equal(new[] { "0 1 2", "0 2 3" }, face.t.Select(t => $"{t.p1} {t.p2} {t.p3}"));
        }

        [Fact]
        public void SolidObject_IsOneSolidWithATrianglePerFaceOnSharedPoints()
        {
            var tetrahedron = Tetrahedron();

            tetrahedron.GetPoints();
            var item = (solid)Assert.Single(tetrahedron.GetItems());

            // Numbered as first met: A 0, C 1, B 2, D 3.
            Assert.Equal(new[] { "0 0 0", "0 1 0", "1 0 0", "0 0 1" }, tetrahedron.GetCpiPointsArray().OrderBy(p => p.nr).Select(p => $"{p.x} {p.y} {p.z}"));
            // Triangles keep their vertex order: ACB gives 0 1 2, ABD 0 2 3, BCD 2 1 3 and CAD 1 0
            // 3, all in the solid's only face.
            Assert.Equal(new[] { "0 1 2", "0 2 3", "2 1 3", "1 0 3" }, Assert.Single(item.face).t.Select(t => $"{t.p1} {t.p2} {t.p3}"));
        }

        [Fact]
        public void GetCpiProperties_TypesTextDecimalAndIntegerAndDropsEmptyValues()
        {
            // The name contains a space, and the expected cpiExtID shows it written as an
            // underscore.
            var tree = new CpiObject(7, "Blocks Oak_2A");
            tree.Properties.Add(new C3DSolidProperties { Name = "Species", Value = "Oak" });
            tree.Properties.Add(new C3DSolidProperties { Name = "Height", ValueDouble = 12.5, Unit = "m" });
            tree.Properties.Add(new C3DSolidProperties { Name = "Age", ValueLong = 40 });
            // A property with no value of any kind, which must be dropped.
            tree.Properties.Add(new C3DSolidProperties { Name = "Nothing" });

            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes decimals with a comma. The expected "12.5" shows the value is
            // written with a period whatever the thread culture is.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // A cpiExtID text property comes before the object's own properties, and each
                // carries the object's ID 7 as refID.
                var written = CpiObject.GetCpiProperties(new List<CpiObject> { tree });

                // Value becomes String, ValueDouble becomes Decimal with its unit, and ValueLong
                // becomes Integer.
                Assert.Equal(new[] { "7 cpiExtID String Blocks_Oak_2A ", "7 Species String Oak ", "7 Height Decimal 12.5 m", "7 Age Integer 40 " },
                    written.Select(p => $"{p.refID} {p.name} {p.datatype} {string.Join("|", p.Text)} {p.unit}"));
            }
            finally
            {
                // Restores the thread culture so later tests on this thread are unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GetMaterialSection_GivesOneMaterialPerLayerSharedByItsObjects()
        {
            var road1 = new CpiObject(1, "a") { C3DLayerInfo = new C3DLayerInfo("Road", "255", "0", "0") };
            var grass = new CpiObject(2, "b") { C3DLayerInfo = new C3DLayerInfo("Grass", "0", "128", "0") };
            var road2 = new CpiObject(3, "c") { C3DLayerInfo = new C3DLayerInfo("Road", "255", "0", "0") };
            // No layer info, so this object must get no material.
            var none = new CpiObject(4, "d");
            var ids = new List<IDMappingID>();

            // Materials are made per layer, in the order first met; CPIMaterialID is set on each
            // object, and ids receives the material ID and name pairs.
            var section = CpiObject.GetMaterialSection(new List<CpiObject> { road1, grass, road2, none }, ids);

            Assert.Equal(new[] { "Road 255 0 0", "Grass 0 128 0" }, section.material.Select(m => $"{m.name} {m.diff.r} {m.diff.g} {m.diff.b}"));
            // road2 reuses road1's material ID, and the object without a layer keeps a null
            // CPIMaterialID.
            Assert.Equal(new[] { section.material[0].ID, section.material[1].ID, section.material[0].ID, null }, new[] { road1, grass, road2, none }.Select(o => o.CPIMaterialID));
            // ids holds each material's ID as k and its name as v, in material order.
            Assert.Equal(section.material.Select(m => m.ID + " " + m.name), ids.Select(i => i.k + " " + i.v));
        }

        [Fact]
        public void ObjectsDocument_SerializesAndReadsBack()
        {
            var objects = new List<CpiObject> { Line(CpiObjectType.Lines, true), Surface(), Tetrahedron() };
            objects[0].Properties.Add(new C3DSolidProperties { Name = "Length", ValueDouble = 9.5, Unit = "m" });
            // Each object gets a layer named after its object type, so three materials result.
            objects.ForEach(o => o.C3DLayerInfo = new C3DLayerInfo(o.objectType.ToString(), "10", "20", "30"));
            var ids = new List<IDMappingID>();
            // GetPoints runs inside the data section's lambda so each object's points exist before
            // GetCpiPointsArray and GetItems read them.
            var document = new objects
            {
                projectID = "Test_Site",
                cpiversion = "1.6",
                SchemaLocation = "CPI-Objects.xsd",
                objectSection = new objectSection
                {
                    unit = "m",
                    materialSection = CpiObject.GetMaterialSection(objects, ids),
                    rootContainer = new[] { new rootContainer { ID = "100", name = "Root", vTrans = "-100 -20.5 -5", container = new[] { new container
                    {
                        // A nested container with a composite child, to check that both survive
                        // the round trip.
                        ID = "101", name = "Lines",
                        object3D = objects.Select(o => new object3D { ID = o.CpiObjectID.ToString(), name = o.CpiObjectName, matID = o.CPIMaterialID }).ToArray(),
                        container1 = new[] { new container { ID = "102", name = "Oak", composite = true } },
                    } } } },
                    propertySection = new propertySection { property = CpiObject.GetCpiProperties(objects).ToArray() },
                },
                IDMapping = new IDMapping { ID = ids.ToArray() },
                objectDataSection = new objectDataSection { data3D = objects.Select(o => { o.GetPoints(); return new objectDataSectionData3D { refID = o.CpiObjectID.ToString(), p = o.GetCpiPointsArray(), Items = o.GetItems() }; }).ToArray() },
            };

            var serializer = new XmlSerializer(typeof(objects));
            var xml = new StringWriter();
            serializer.Serialize(xml, document);
            // The document is serialized to text and then read back from that text.
            var back = (objects)serializer.Deserialize(new StringReader(xml.ToString()));

            // The closed line's point indices are written as one space-separated attribute.
            Assert.Contains("points=\"0 1 2 0\"", xml.ToString());
            // Decimal properties carry the XML Schema type name and come back as xsType.Decimal.
            Assert.Contains("datatype=\"xs:decimal\"", xml.ToString());
            var data = back.objectDataSection.data3D;
            Assert.Equal(new[] { 0, 1, 2, 0 }, ((pl)Assert.Single(data[0].Items)).points);
            Assert.Equal(new[] { "0 1 2", "0 2 3" }, ((face)Assert.Single(data[1].Items)).t.Select(t => $"{t.p1} {t.p2} {t.p3}"));
            Assert.Equal(4, Assert.Single(((solid)Assert.Single(data[2].Items)).face).t.Length);
            // Point counts: 3 for the closed line, since its closing index repeats point 0, and 4
            // each for the surface and the tetrahedron.
            Assert.Equal(new[] { 3, 4, 4 }, data.Select(d => d.p.Length));
            Assert.Equal("4 3 1", $"{data[0].p[2].x} {data[0].p[2].y} {data[0].p[2].z}");
            Assert.Contains(back.objectSection.propertySection.property, p => p.name == "Length" && p.datatype == xsType.Decimal && p.Text.Single() == "9.5" && p.unit == "m");
            Assert.Equal(new[] { "Lines 10 20 30", "Surfaces 10 20 30", "Solids 10 20 30" }, back.objectSection.materialSection.material.Select(m => $"{m.name} {m.diff.r} {m.diff.g} {m.diff.b}"));
            var container = Assert.Single(Assert.Single(back.objectSection.rootContainer).container);
            // Each object3D's matID matches the CPIMaterialID that GetMaterialSection gave its
            // object.
            Assert.Equal(objects.Select(o => o.CPIMaterialID), container.object3D.Select(o => o.matID));
            Assert.True(Assert.Single(container.container1).composite);
        }

        [Fact]
        public void IdMapping_TakesTheObjectsOfANestedContainerAndOfItsSubcontainers()
        {
            var blocks = new CpiContainer(1, "Blocks");
            var oak = new CpiContainer(2, "Blocks_Oak");
            var tree = new CpiContainer(3, "Blocks_Oak_tree");
            oak.Objects.Add(new CpiObject(4, "Blocks_Oak_line"));
            tree.Objects.Add(new CpiObject(5, "Blocks_Oak_treetop"));
            oak.SubContainers.Add(tree);
            // Blocks holds Oak, which holds tree; objects sit only at the second and third levels.
            blocks.SubContainers.Add(oak);
            var file = new CpiContainerFile();
            file.Add(blocks);
            var document = new objects();

            // CreateIDMapping is private, so it is run through Invoke; it returns the objects it
            // mapped and fills document.IDMapping.
            var listed = (List<CpiObject>)Invoke(file, "CreateIDMapping", document);

            // The nested container's object comes before its subcontainer's, 4 then 5; the top
            // container has none of its own.
            Assert.Equal(new[] { 4, 5 }, listed.Select(o => o.CpiObjectID));
            Assert.Contains(document.IDMapping.ID, i => i.k == 5 && i.v == "Blocks_Oak_treetop");
        }

        [Fact]
        public void DataSection_FailsWhenAnObjectCannotBuildItsPoints()
        {
            // A null VertixofEachFace leaves this object no vertices to build points from.
            var broken = new CpiObject(2, "Lines_2") { objectType = CpiObjectType.Lines, VertixofEachFace = null };

            // Through reflection the failure arrives as a TargetInvocationException, and its inner
            // exception must be an AggregateException.
            var error = Assert.Throws<TargetInvocationException>(() =>
                Invoke(new CpiContainerFile(), "CreateObjectDataSection", new objects(), new List<CpiObject> { Line(CpiObjectType.Lines, false), broken }));
            Assert.IsType<AggregateException>(error.InnerException);
        }

        /// <summary>The file's steps that ToCpiXmlFile runs after reading the model.</summary>
        private static object Invoke(CpiContainerFile file, string step, params object[] arguments) =>
            typeof(CpiContainerFile).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(file, arguments);

        private static CpiObject Line(CpiObjectType type, bool closed)
        {
            // The constructor leaves an empty VertixofEachFace, to which one collection of three
            // points is added.
            var line = new CpiObject(1, "Lines_1") { objectType = type, IsClosed = closed };
            line.VertixofEachFace.Add(new Point3dCollection(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 1) }));
            return line;
        }

        /// <summary>Two triangles of a TIN face over the unit square, as SurfaceInformation gives them.</summary>
        private static CpiObject Surface()
        {
            var surface = new CpiObject(2, "Surfaces_Ground") { objectType = CpiObjectType.Surfaces };
            Point3d a = new Point3d(0, 0, 0), b = new Point3d(1, 0, 0), c = new Point3d(1, 1, 0), d = new Point3d(0, 1, 0);
            // Each triangle repeats its first vertex to close it, and a and c appear in both
            // triangles.
            surface.VertixofEachFace.Add(new Point3dCollection(new[] { a, b, c, a }));
            surface.VertixofEachFace.Add(new Point3dCollection(new[] { a, c, d, a }));
            return surface;
        }

        /// <summary>A tetrahedron A(0,0,0) B(1,0,0) C(0,1,0) D(0,0,1) as closed triangles, as SolidHelper gives a solid's faces.</summary>
        private static CpiObject Tetrahedron()
        {
            var tetrahedron = new CpiObject(3, "Solids_Tetrahedron") { objectType = CpiObjectType.Solids };
            Point3d a = new Point3d(0, 0, 0), b = new Point3d(1, 0, 0), c = new Point3d(0, 1, 0), d = new Point3d(0, 0, 1);
            // Each triangle runs counterclockwise seen from outside. For example, ACB has normal
            // AC × AB = (0,0,-1), pointing away from the solid.
            foreach (var t in new[] { new[] { a, c, b }, new[] { a, b, d }, new[] { b, c, d }, new[] { c, a, d } })
            {
                tetrahedron.VertixofEachFace.Add(new Point3dCollection(new[] { t[0], t[1], t[2], t[0] }));
            }
            return tetrahedron;
        }
    }
}
