/*
 * Holds the geometry, colour and property data for one exported Civil 3D entity and turns it into
 * CPIXML schema objects. Vertices come in through VertixofEachFace, optionally shifted by
 * CpiObjectTransformation, and SetLayerInfo records the colour. GetPoints then numbers those
 * vertices into Cpipoints. GetItems, GetCpiPointsArray and the static GetCpiProperties and
 * GetMaterialSection read those numbers, the layer data and the properties to build triangles,
 * polylines, point records, property entries and materials. Geometry refers to vertices only by
 * PointNumber, so GetPoints must run before GetItems and GetCpiPointsArray.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using CPIXML.Model.Export;
using CPIXML.Schema;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CPIXML.Model.Common
{
    public class CpiObject
    {
        // Represents an object in CPI. This encapsulates a Civil 3D object and its properties
        public CpiObjectType objectType { get; set; }

        public string CpiObjectName { get; set; }
        /// <summary>
        /// Written as the refID of every property entry GetCpiProperties emits for this object,
        /// which is how those entries stay tied to it.
        /// </summary>
        public int CpiObjectID { get; set; }

        // civil 3d properties
        public string Civil3DObjectID { get; set; }

        /// <summary>
        /// Filled by GetMaterialSection with the ID of the material whose name matches
        /// C3DLayerInfo.Name; it stays unset when C3DLayerInfo is null.
        /// </summary>
        public string CPIMaterialID { get; set; }

        // list of vertices that compose all of the objects faces
        // assumes each face is a collection of 3d points
        public List<Point3dCollection> VertixofEachFace { get; set; }

        //CPI Properties
        public List<C3DSolidProperties> Properties { get; set; }

        /// <summary>
        /// Set by SetLayerInfo; its Name is the key GetMaterialSection groups materials by, and its
        /// Red, Green and Blue strings become the diffuse colour.
        /// </summary>
        public C3DLayerInfo C3DLayerInfo { get; set; }

        //List of All Cpi Points
        public List<CpiPoint> Cpipoints { get; set; }

        /// <summary>
        /// When true, GetCpiLine repeats the first point number at the end so the polyline returns
        /// to its start.
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// Starts with empty vertex, property and point lists so the Add calls elsewhere need no
        /// null checks; a null externalId makes the Replace call throw.
        /// </summary>
        public CpiObject(int internalid, string externalId)
        {
            CpiObjectID = internalid;
            // For example "Pipe 12" is stored as "Pipe_12", and GetCpiProperties exports this form
            // as cpiExtID.
            Civil3DObjectID = externalId.Replace(" ", "_");


            VertixofEachFace = new List<Point3dCollection>();
            Properties = new List<C3DSolidProperties>();
            Cpipoints = new List<CpiPoint>();
        }

        /// <summary>
        /// Fills Cpipoints from VertixofEachFace by object type. Solid and surface types go through
        /// GetListofCpiPoints, where equal vertices share one number. Line, parcel, hatch,
        /// alignment and point types go through GetListofCpiPointsforline, which keeps every vertex
        /// in order. Returns the Cpipoints list itself, or null for an unlisted type, in which case
        /// Cpipoints is left as it was.
        /// </summary>
        public List<CpiPoint> GetPoints()
        {
            switch (objectType)
            {
                case CpiObjectType.Corridors:
                    return GetListofCpiPoints();

                case CpiObjectType.Surfaces:
                    return GetListofCpiPoints();

                case CpiObjectType.Structures:
                    return GetListofCpiPoints();

                case CpiObjectType.Pipes:
                    return GetListofCpiPoints();

                case CpiObjectType.PipeNetworks:
                    return GetListofCpiPoints();

                case CpiObjectType.Appurtenance:
                    return GetListofCpiPoints();

                case CpiObjectType.PressurePipe:
                    return GetListofCpiPoints();

                case CpiObjectType.PressureFitting:
                    return GetListofCpiPoints();


                case CpiObjectType.Lines:
                    return GetListofCpiPointsforline();
                case CpiObjectType.Parcels:
                    return GetListofCpiPointsforline();
                case CpiObjectType.CPIPOINT:
                    return GetListofCpiPointsforline();

                case CpiObjectType.SPHERE:
                    return GetListofCpiPoints();
                case CpiObjectType.CUBE:
                    return GetListofCpiPoints();
                case CpiObjectType.Tree:
                    return GetListofCpiPoints();

                case CpiObjectType.Hatches:
                    return GetListofCpiPointsforline();
                case CpiObjectType.Alignments:
                    return GetListofCpiPointsforline();
                case CpiObjectType.GISLine:
                    return GetListofCpiPointsforline();


                case CpiObjectType.GISCPIPoint:
                    return GetListofCpiPointsforline();

                case CpiObjectType.Solids:
                    return GetListofCpiPoints();
                case CpiObjectType.BlockCPIPoint:
                    return GetListofCpiPointsforline();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds this object's geometry from Cpipoints numbers, so GetPoints must run first. Solid
        /// types give a one-element array holding a solid, Surfaces give a bare face of triangles,
        /// and line-like types give a polyline. Returns null for PipeNetworks and any unlisted
        /// type; the builders also return null when they fail.
        /// </summary>
        public Object[] GetItems()
        {
            switch (objectType)
            {
                case CpiObjectType.Corridors:
                    return GetCpiSolidNew();
                case CpiObjectType.Surfaces:
                    return GetCpiTriangles();
                case CpiObjectType.Structures:
                    return GetCpiSolidNew();
                case CpiObjectType.Pipes:
                    return GetCpiSolidNew();

                case CpiObjectType.PipeNetworks:
                    return null;
                case CpiObjectType.Appurtenance:
                    return GetCpiSolidNew();
                case CpiObjectType.PressureFitting:
                    return GetCpiSolidNew();
                case CpiObjectType.PressurePipe:
                    return GetCpiSolidNew();

                case CpiObjectType.Lines:
                    return GetCpiLine();
                case CpiObjectType.Parcels:
                    return GetCpiLine();
                case CpiObjectType.SPHERE:
                    return GetCpiSolidNew();
                case CpiObjectType.CPIPOINT:
                    return GetCpiLine();
                case CpiObjectType.CUBE:
                    return GetCpiSolidNew();
                case CpiObjectType.Tree:
                    return GetCpiSolidNew();

                case CpiObjectType.Hatches:
                    return GetCpiLine();
                case CpiObjectType.Alignments:
                    return GetCpiLine();
                case CpiObjectType.GISLine:
                    return GetCpiLine();

                case CpiObjectType.GISCPIPoint:
                    return GetCpiLine();

                case CpiObjectType.Solids:
                    return GetCpiSolidNew();

                case CpiObjectType.BlockCPIPoint:
                    return GetCpiLine();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a solid with one convex face per vertex collection, each face carrying a closed
        /// polyline of point numbers and its own tessellation. Only collections of four or five
        /// points get triangles; any other size gives an empty tess array. Returns null if anything
        /// throws before the array is filled.
        /// </summary>
        public Object[] GetCpiSolid()
        {
            Object[] ObjArray = null;

            try
            {
                solid Solid = new solid();


                var ListFaces = new List<face>();
                foreach (var point3dCollection in VertixofEachFace)
                {
                    var face = new face();
                    face.shape = faceShape.convex;

                    var pl = new pl();
                    // Counts the vertices exactly as given, including any repeated point.
                    pl.length = point3dCollection.Count;
                    pl.type = plType.closed;
                    var listpointnumbers = new List<int>();

                    foreach (Point3d pnt in point3dCollection)
                    {
                        // Maps a vertex to its number by Point3d equality against Cpipoints. A
                        // vertex not found there gets 0, the default int, so Cpipoints must
                        // already hold these vertices.
                        var pointNumber = Cpipoints.Where(s => s.Point == pnt).Select(a => a.PointNumber).FirstOrDefault();
                        listpointnumbers.Add(pointNumber);
                    }

                    pl.points = listpointnumbers.ToArray();

                    List<t> ListofTs = new List<t>();

                    // Four points give the triangle (0,1,2). Five points [a,b,c,d,e] give (a,b,d)
                    // and (b,c,d), so the fifth point takes part in no triangle.
                    if (listpointnumbers.Count == 4)
                    {
                        ListofTs.Add(new t { p1 = listpointnumbers[0], p2 = listpointnumbers[1], p3 = listpointnumbers[2] });
                    }
                    else if (listpointnumbers.Count == 5)
                    {
                        ListofTs.Add(new t { p1 = listpointnumbers[0], p2 = listpointnumbers[1], p3 = listpointnumbers[3] });
                        ListofTs.Add(new t { p1 = listpointnumbers[1], p2 = listpointnumbers[2], p3 = listpointnumbers[3] });
                    }
                    pl.tess = ListofTs.ToArray();
                    var pllist = new List<pl>();
                    pllist.Add(pl);
                    face.pl = pllist.ToArray();
                    ListFaces.Add(face);
                }

                Solid.face = ListFaces.ToArray();
                // Array.Resize on a null array creates a one-element array, which then receives
                // the solid.
                Array.Resize(ref ObjArray, 1);
                ObjArray.SetValue(Solid, 0);
            }
            catch (System.Exception ex)
            {
            }
            return ObjArray;
        }

        // a solid in cpi is composed of one or more faces
        public Object[] GetCpiSolidNew()
        {
            // Collects the triangles of all vertex collections into one face inside one solid,
            // instead of one face per collection as GetCpiSolid does. Returns null if anything
            // throws before the array is filled.
            Object[] ObjArray = null;

            try
            {
                solid Solid = new solid();
                var face = new face();

                var ListFaces = new List<face>();
                var ListofTs = new List<t>();

                foreach (var point3dCollection in VertixofEachFace)
                {
                    var triangle = new t();
                    var listpointnumbers = new List<int>();
                    foreach (Point3d pnt in point3dCollection)
                    {
                        var pointNumber = Cpipoints.Where(s => s.Point == pnt).Select(a => a.PointNumber).FirstOrDefault();
                        listpointnumbers.Add(pointNumber);
                    }

                    // Four points give one triangle from the first three numbers, e.g. numbers
                    // [4,7,9,4] give p1=4, p2=7, p3=9. A collection of any other size still adds a
                    // t whose fields keep their default values.
                    if (listpointnumbers.Count == 4)
                    {
                        triangle.p1 = listpointnumbers[0];
                        triangle.p2 = listpointnumbers[1];
                        triangle.p3 = listpointnumbers[2];
                    }
                    ListofTs.Add(triangle);
                }

                face.t = ListofTs.ToArray();

                ListFaces.Add(face);

                Solid.face = ListFaces.ToArray();
                Array.Resize(ref ObjArray, 1);
                ObjArray.SetValue(Solid, 0);
            }
            catch (System.Exception ex)
            {
            }
            return ObjArray;
        }

        /// <summary>
        /// Builds triangles the same way as GetCpiSolidNew, but the one-element array holds the
        /// face itself with no solid around it; GetItems uses this for Surfaces.
        /// </summary>
        public Object[] GetCpiTriangles()
        {
            Object[] ObjArray = null;

            try
            {
                var face = new face();

                var ListofTs = new List<t>();

                foreach (var point3dCollection in VertixofEachFace)
                {
                    var t = new t();
                    var listpointnumbers = new List<int>();
                    foreach (Point3d pnt in point3dCollection)
                    {
                        var pointNumber = Cpipoints.Where(s => s.Point == pnt).Select(a => a.PointNumber).FirstOrDefault();
                        listpointnumbers.Add(pointNumber);
                    }
                    if (listpointnumbers.Count == 4)
                    {
                        t.p1 = listpointnumbers[0];
                        t.p2 = listpointnumbers[1];
                        t.p3 = listpointnumbers[2];
                    }
                    ListofTs.Add(t);
                }
                face.t = ListofTs.ToArray();

                Array.Resize(ref ObjArray, 1);
                ObjArray.SetValue(face, 0);
            }
            catch (System.Exception ex)
            {
            }
            return ObjArray;
        }

        /// <summary>
        /// Builds one polyline from Cpipoints in list order, so the order in which
        /// GetListofCpiPointsforline added the points becomes the drawing order.
        /// </summary>
        public Object[] GetCpiLine()
        {
            Object[] ObjArray = null;

            try
            {
                var pl = new pl();
                pl.length = Cpipoints.Count();

                var listpointnumbers = new List<int>();
                foreach (var item in Cpipoints)
                {
                    listpointnumbers.Add(item.PointNumber);
                }

                // Closing example: numbers 0,1,2 give points [0,1,2,0] and length 4. With IsClosed
                // set and Cpipoints empty, Cpipoints[0] throws and the method returns null.
                if (IsClosed)
                {
                    listpointnumbers.Add(Cpipoints[0].PointNumber);
                    pl.length += 1;
                }

                pl.points = listpointnumbers.ToArray();

                Array.Resize(ref ObjArray, 1);
                ObjArray.SetValue(pl, 0);
            }
            catch (System.Exception ex)
            {

            }
            return ObjArray;
        }
        /// <summary>
        /// Numbers vertices across all faces so that equal Point3d values share one number, in
        /// first-seen order. Example: faces [A,B,C,A] and [A,C,D,A] give A=0, B=1, C=2, D=3.
        /// Cpipoints is appended to, not reset, and the counter restarts at 0, so numbers are
        /// unique only when the list starts empty; a repeat call adds nothing because every vertex
        /// is already present.
        /// </summary>
        public List<CpiPoint> GetListofCpiPoints()
        {
            var i = 0;
            foreach (var point3dCollection in VertixofEachFace)
            {
                foreach (Point3d pnt in point3dCollection)
                {
                    var cpipoint = new CpiPoint();
                    cpipoint.Point = pnt;
                    cpipoint.PointNumber = i;

                    // i advances only when a point is added, so numbers stay dense, with no gaps
                    // left by repeated vertices.
                    if (Cpipoints.Where(point => point.Point == cpipoint.Point).Any() == false)
                    {
                        Cpipoints.Add(cpipoint);
                        i++;
                    }
                }
            }
            return Cpipoints;
        }

        /// <summary>
        /// Gives every vertex its own number in visiting order and keeps repeats, so a path that
        /// returns to a point keeps both visits. The list is appended to, not reset, and numbering
        /// restarts at 0, so a second call adds a second run with repeated numbers.
        /// </summary>
        public List<CpiPoint> GetListofCpiPointsforline()
        {
            var i = 0;
            foreach (var point3dCollection in VertixofEachFace)
            {
                foreach (Point3d pnt in point3dCollection)
                {
                    var cpipoint = new CpiPoint();
                    cpipoint.Point = pnt;
                    cpipoint.PointNumber = i;

                    Cpipoints.Add(cpipoint);
                    i++;
                }
            }
            return Cpipoints;
        }

        /// <summary>
        /// Converts Cpipoints to schema point records holding coordinates, with the number in nr.
        /// The result is empty until GetPoints has filled Cpipoints.
        /// </summary>
        public p[] GetCpiPointsArray()
        {
            var listOfp = new List<p>();

            foreach (var cpipoint in Cpipoints)
            {
                var point = new p();

                point.x = cpipoint.Point.X;
                point.y = cpipoint.Point.Y;
                point.z = cpipoint.Point.Z;
                point.nr = cpipoint.PointNumber;

                listOfp.Add(point);
            }

            return listOfp.ToArray();
        }

        /// <summary>
        /// Adds the key to the cpiobject argument, not to this instance. A null id or an empty key
        /// adds nothing, and any exception from the lookup is ignored.
        /// </summary>
        public void SetDBDBIMKeyProperty(ObjectId EntityID, CpiObject cpiobject)
        {
            if (EntityID.IsNull)
            {
                return;
            }
            try
            {
                var DBDBIMKey = CivilHelper.GetDBDBimKey(EntityID);

                if (!string.IsNullOrEmpty(DBDBIMKey))
                {
                    cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_DBDBIMKey", Value = DBDBIMKey });
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Flattens the properties of all objects into one list, each entry pointing back to its
        /// object through refID = CpiObjectID. Each object first gets a cpiExtID string entry
        /// holding its Civil3DObjectID. It then gets one entry per item in Properties, typed by
        /// which value field is set.
        /// </summary>
        public static List<property> GetCpiProperties(List<CpiObject> Cpiobjects)
        {
            var PropList = new List<property>();

            foreach (var obj in Cpiobjects)
            {
                try
                {
                    if (!string.IsNullOrEmpty(obj.Civil3DObjectID))
                    {
                        var values = new List<string>();
                        values.Add(obj.Civil3DObjectID);
                        PropList.Add(new property
                        {
                            name = "cpiExtID",
                            datatype = xsType.String,
                            Text = values.ToArray(),
                            refID = obj.CpiObjectID.ToString(),
                        });
                    }
                }
                catch (System.Exception ex)
                {
                }

                foreach (var objectProperty in obj.Properties)
                {
                    var prop = new property();
                    // An empty name leaves prop.name at its default rather than writing "".
                    if (objectProperty.Name != "")
                        prop.name = objectProperty.Name;
                    // The type is chosen in this order. Text is used when Value is non-empty and
                    // ValueDouble is NaN. Decimal is used when ValueDouble is a number and
                    // ValueLong is 0. Integer is used when ValueLong is non-zero, even if
                    // ValueDouble is also set. A property with empty Value, NaN ValueDouble and
                    // zero ValueLong is dropped.
                    if (!string.IsNullOrEmpty(objectProperty.Value) && double.IsNaN(objectProperty.ValueDouble))
                    {
                        var values = new List<string>();
                        values.Add(objectProperty.Value);
                        prop.datatype = xsType.String;
                        prop.Text = values.ToArray();
                        prop.refID = obj.CpiObjectID.ToString();
                        PropList.Add(prop);
                    }
                    else if (!double.IsNaN(objectProperty.ValueDouble) && objectProperty.ValueLong == 0)
                    {
                        // Invariant culture keeps the decimal point, e.g. 2.5 is written as "2.5"
                        // whatever the system locale; only decimal entries carry Unit.
                        var values = new List<string>();
                        values.Add(objectProperty.ValueDouble.ToString(CultureInfo.InvariantCulture));
                        prop.Text = values.ToArray();
                        prop.unit = objectProperty.Unit;
                        prop.datatype = xsType.Decimal;
                        prop.refID = obj.CpiObjectID.ToString();
                        PropList.Add(prop);
                    }
                    else if (objectProperty.ValueLong != 0)
                    {
                        var values = new List<string>();
                        values.Add(objectProperty.ValueLong.ToString(CultureInfo.InvariantCulture));
                        prop.Text = values.ToArray();
                        prop.datatype = xsType.Integer;
                        prop.refID = obj.CpiObjectID.ToString();
                        PropList.Add(prop);
                    }
                }
            }

            return PropList;
        }

        /// <summary>
        /// Builds one material per distinct C3DLayerInfo.Name and records the chosen material ID on
        /// each object. The first object with a given name decides that material's diffuse colour;
        /// later objects with the same name only receive its ID. Each new material adds an entry to
        /// IDlist mapping its numeric ID to its name. Objects without layer info are skipped, and
        /// if none has it, the section's material array stays unset.
        /// </summary>
        public static materialSection GetMaterialSection(List<CpiObject> Cpiobjects, List<IDMappingID> IDlist)
        {
            var materialList = new materialSection();

            var materUniqList = new List<material>();
            foreach (var cpiobject in Cpiobjects)
            {
                if (cpiobject.C3DLayerInfo != null && materUniqList.Where(m => m.name == cpiobject.C3DLayerInfo.Name).Any() == false)
                {
                    // The same value goes into material.ID as text and into IDlist as ulong, which
                    // keeps the two in step.
                    var cpiid = CpiId.GetId();
                    var material = new material();
                    material.ID = cpiid.ToString();
                    material.name = cpiobject.C3DLayerInfo.Name;

                    // Colour strings are parsed as Int16 with invariant culture; a non-numeric
                    // string makes Convert.ToInt16 throw, and nothing in this method catches it.
                    // Alpha is 1 on each of the three colours.
                    material.diff = new color
                    {
                        r = Convert.ToInt16(cpiobject.C3DLayerInfo.Red, CultureInfo.InvariantCulture),
                        g = Convert.ToInt16(cpiobject.C3DLayerInfo.Green, CultureInfo.InvariantCulture),
                        b = Convert.ToInt16(cpiobject.C3DLayerInfo.Blue, CultureInfo.InvariantCulture),
                        a = 1
                    };

                    material.spec = new color
                    {
                        r = 255,
                        g = 255,
                        b = 255,
                        a = 1
                    };

                    material.amb = new color
                    {
                        r = 0,
                        g =0,
                        b =0,
                        a = 1
                    };

                    material.trans = new materialTrans
                    {
                        v = 0,
                    };

                    cpiobject.CPIMaterialID = material.ID;
                    materUniqList.Add(material);
                    IDlist.Add(new IDMappingID { k = (ulong)cpiid, v = material.name });
                }
                else if (cpiobject.C3DLayerInfo != null && materUniqList.Where(m => m.name == cpiobject.C3DLayerInfo.Name).Any() == true)
                {
                    // Reuses the ID of the material created for the first object with this name.
                    cpiobject.CPIMaterialID = materUniqList.Where(m => m.name == cpiobject.C3DLayerInfo.Name).First().ID;
                }
            }

            if (materUniqList.Count > 0)
            {
                materialList.material = materUniqList.ToArray();
            }

            return materialList;
        }

        /// <summary>
        /// Fills C3DLayerInfo from an entity colour. ByLayer reads the colour and name of the layer
        /// record opened through the given transaction. ByColor, ByAci and ByBlock use Colour's own
        /// value and display name. A failure in any branch stores name "0" with black, and any
        /// other colour method leaves C3DLayerInfo unchanged. Because GetMaterialSection groups by
        /// Name, entities on one layer share a material, while explicit colours group by display
        /// name.
        /// </summary>
        public void SetLayerInfo(ObjectId layerid, ObjectId blockid, Transaction trans, Color Colour)
        {
            if (Colour.IsByLayer)
            {
                try
                {
                    // Get the layer reference of the Entity
                    var layer = (LayerTableRecord)trans.GetObject(layerid, OpenMode.ForRead);

                    // The RGB values come from the layer here, since Colour itself only says
                    // ByLayer.
                    var color = layer.Color.ColorValue;
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = layer.Name,
                        Red = color.R.ToString(),
                        Green = color.G.ToString(),
                        Blue = color.B.ToString()
                    };
                }
                catch (System.Exception ex)
                {
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = "0",
                        Red = "0",
                        Green = "0",
                        Blue = "0"
                    };
                }
            }
            else if (Colour.IsByColor || Colour.IsByAci)
            {
                try
                {
                    var color = Colour.ColorValue;

                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = Colour.ColorNameForDisplay,
                        Red = color.R.ToString(),
                        Green = color.G.ToString(),
                        Blue = color.B.ToString()
                    };
                }
                catch (System.Exception ex)
                {
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = "0",
                        Red = "0",
                        Green = "0",
                        Blue = "0"
                    };
                }
            }
            else if (Colour.IsByBlock)
            {
                try
                {
                    // Uses Colour's own value even for ByBlock; no block reference colour is
                    // looked up.
                    var color = Colour.ColorValue;


                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = Colour.ColorNameForDisplay,
                        Red = color.R.ToString(),
                        Green = color.G.ToString(),
                        Blue = color.B.ToString()
                    };
                }
                catch (System.Exception ex)
                {
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = "0",
                        Red = "0",
                        Green = "0",
                        Blue = "0"
                    };
                }
            }
        }

        /// <summary>
        /// Runs the same branches and fallback as the other overload, but each successful branch
        /// stores the given Name. GetMaterialSection therefore groups these objects by that name
        /// instead of by layer or colour name. The fallback still uses "0".
        /// </summary>
        public void SetLayerInfo(ObjectId layerid, ObjectId blockid, Transaction trans, Color Colour, string Name)
        {
            if (Colour.IsByLayer)
            {
                try
                {
                    // Get the layer reference of the Entity
                    var layer = (LayerTableRecord)trans.GetObject(layerid, OpenMode.ForRead);

                    var color = layer.Color.ColorValue;
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = Name,
                        Red = color.R.ToString(),
                        Green = color.G.ToString(),
                        Blue = color.B.ToString()
                    };
                }
                catch (System.Exception ex)
                {
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = "0",
                        Red = "0",
                        Green = "0",
                        Blue = "0"
                    };
                }
            }
            else if (Colour.IsByColor || Colour.IsByAci)
            {
                try
                {
                    var color = Colour.ColorValue;

                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = Name,
                        Red = color.R.ToString(),
                        Green = color.G.ToString(),
                        Blue = color.B.ToString()
                    };
                }
                catch (System.Exception ex)
                {
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = "0",
                        Red = "0",
                        Green = "0",
                        Blue = "0"
                    };
                }
            }
            else if (Colour.IsByBlock)
            {
                try
                {
                    var color = Colour.ColorValue;


                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = Name,
                        Red = color.R.ToString(),
                        Green = color.G.ToString(),
                        Blue = color.B.ToString()
                    };
                }
                catch (System.Exception ex)
                {
                    this.C3DLayerInfo = new C3DLayerInfo
                    {
                        Name = "0",
                        Red = "0",
                        Green = "0",
                        Blue = "0"
                    };
                }
            }
        }

        /// <summary>
        /// Shifts every vertex by the model's dx, dy, dz offset; e.g. with dx=1000 and dy=dz=0 the
        /// vertex (5,5,0) becomes (1005,5,0). It changes only VertixofEachFace, so points that
        /// GetPoints has already copied into Cpipoints do not move, which means this must run
        /// before GetPoints.
        /// </summary>
        public void CpiObjectTransformation(ExportModel model)
        {
            var gridPoint = new Point3d(model.dx, model.dy, model.dz);

            // A zero offset leaves the vertices untouched and skips the copy.
            if (gridPoint == Point3d.Origin)
                return;

            var newpoints3dCollection = new List<Point3dCollection>();

            //Assuming that each Point3dcollection is one face
            foreach (var points3dcollections in VertixofEachFace)
            {
                var newpoints = new Point3dCollection();
                //Region to Transform each 3d point
                foreach (Point3d pointNow in points3dcollections)
                {
                    var newpoint = new Point3d(
                      pointNow.X + gridPoint.X,
                      pointNow.Y + gridPoint.Y,
                      pointNow.Z + gridPoint.Z
                            );

                    newpoints.Add(newpoint);
                }
                newpoints3dCollection.Add(newpoints);
            }
            // Faces keep their order and size, so the face-to-point structure is unchanged.
            VertixofEachFace = newpoints3dCollection;
        }

        /// <summary>
        /// Tags this object as a tree top and adds its diameter in metres, computed from size by
        /// SolidHelper. The properties are appended, so calling twice adds duplicates.
        /// </summary>
        public void SetTreeTopProperties(double size)
        {
            Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "default" });
            Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "treetop" });
            Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_topdiameter", ValueDouble = SolidHelper.GetTreeTopDiameter(size), Unit = "m" });
        }

        /// <summary>
        /// Works like the tree top method, tagging a tree base with its bottom and top diameters
        /// and its height in metres.
        /// </summary>
        public void SetTreeBaseProperties(double size)
        {
            Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "default" });
            Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "treebase" });
            Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_basebuttomdiameter", ValueDouble = SolidHelper.GetTreeBaseButtomDiameter(size), Unit = "m" });
            Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_basetopdiameter", ValueDouble = SolidHelper.GetTreeBaseTopDiameter(size), Unit = "m" });
            Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_baseheight", ValueDouble = SolidHelper.GetTreeBaseHeight(size), Unit = "m" });
        }

        /// <summary>
        /// Returns the object type name, e.g. "Pipes".
        /// </summary>
        public override string ToString() => objectType.ToString();
    }
}
