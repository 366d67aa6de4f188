/*
 * Reads every COGO point of the active Civil 3D document into exportable records and later writes
 * the chosen ones into a CPI container file. GetPointIds records name, raw description and full
 * description; ExportPoints groups the records by raw description, looks up each group's family to
 * decide whether to export and which representation type and size to use, then asks the
 * PointInformation factory for a subclass that yields geometry, properties and layer. A point
 * whose geometry has more than one group becomes a composite tree container, any other a single
 * object. The factory also stores the current point in a static shared by all instances.
 */
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using AutoCAD.Extensions.DatabaseServices;
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Point3dCollection = Autodesk.AutoCAD.Geometry.Point3dCollection;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using System.Linq;
using OSGeo.MapGuide;
using Autodesk.AutoCAD.Geometry;

namespace CPIXML.Model
{
    /// <summary>
    /// Point Handling
    /// </summary>
    public class PointHandling
    {
        /// <summary>
        /// Iterate through all Civil3d Point Objects in active Drawing and fill List "ExportablePoint"
        /// </summary>
        /// <param name="civilDoc">Civil3d Document</param>
        /// <returns>List of Exportable Points</returns>

        public static List<ExportablePoint> GetPointIds(CivilDocument civilDoc)
        {
            List<ExportablePoint> ListOfPoints = new List<ExportablePoint>();
            TransactionHelper.Wrap(ta =>
            {                
                // Every COGO point id of the active document is visited and opened read-only
                // through ta.
                foreach (ObjectId ObjId in CivilApplication.ActiveDocument.CogoPoints)
                {                    
                    CogoPoint Point = ta.GetObject(ObjId, OpenMode.ForRead) as CogoPoint;
                    ExportablePoint exportablePoint = new ExportablePoint(ObjId);
                    exportablePoint.Name = Point.PointName;
                    // Every record starts as CPIPOINT; ExportPoints overwrites Type with the
                    // family's selected value before building geometry.
                    exportablePoint.Type = ExportablePointType.CPIPOINT;
                    // The raw description becomes CodeName, which ExportPoints uses both as the
                    // grouping key and to find the point's family.
                    exportablePoint.CodeName = Point.RawDescription;
                    exportablePoint.FullDescription = Point.FullDescription;
                    
                    ListOfPoints.Add(exportablePoint);
                }
            }, false, false, false);

            return ListOfPoints;

        }
        
        /// <summary>
        /// Iterate through all ExportablePoints and open in Cpi object. 
        /// </summary>
        /// <param name="cpicontainerfile">Cpi container</param>
        /// <param name="model">Exportmodel</param>
        public static void ExportPoints(CpiContainerFile cpicontainerfile, ExportModel model)
        {

            // With no points nothing is opened and no container is written.
            if (model.Points.Count() > 0)
            {
                TransactionHelper.Wrap(ta => 
                {
                string containername = model.DrawingName + "::" + CpiObjectType.Points.ToString(); 

                CpiContainer rootcontainer = new CpiContainer(CpiId.GetId(), containername);  
                rootcontainer.Name = CpiObjectType.Points.ToString();
                List<CpiContainer> cpicontainer = new List<CpiContainer>();
                // Points sharing a raw description fall into one group and later one container;
                // GroupBy keeps groups in order of each key's first appearance.
                var GroupedPoints =  model.Points.GroupBy(s => s.CodeName,
                                                   (key, exportablepoint) => new Group<string, List<ExportablePoint>>(key, exportablepoint.ToList())).ToList();

                foreach (Group<string, List<ExportablePoint>> CodeNameGroup in GroupedPoints)
                {
                    
                    var CodeName = CodeNameGroup.CodeName;
                    // First throws InvalidOperationException when no family has this name, so
                    // every code name among the points needs a family in Families_Point.
                    CpiFamily CpiFamily = model.Families_Point.Where(f => f.Name == CodeName).First();
                    if (CpiFamily.Export == false)
                    {
                        continue;
                    }
                    // The code-name container is listed before its points are processed, so it is
                    // present even when all its points go into tree subcontainers.
                    CpiContainer codeNameContainer = new CpiContainer(CpiId.GetId(), containername + "_" + CodeName);  
                    codeNameContainer.Name = CodeName;
                    cpicontainer.Add(codeNameContainer);

                    foreach (ExportablePoint Point in CodeNameGroup.Points)
                    {
                        // Type and Size are written back onto the record in model.Points, so the
                        // family setting decides which PointInformation subclass the factory
                        // builds below.
                        Point.Type = CpiFamily.Selectedvalue;
                        // The size text is parsed with the invariant culture, so "1.5" gives 1.5
                        // on any locale; text that is not a number throws FormatException.
                        Point.Size = Convert.ToDouble(CpiFamily.TextBoxValue, System.Globalization.CultureInfo.InvariantCulture);
                        // The handle value keeps the id distinct for each point even when two
                        // points share a name in the same container.
                        string Id = codeNameContainer.CivilId + "_" + Point.Name + "_" + Point.ObjectId.OId.Handle.Value.ToString();
                        CpiObject c3dobject = new CpiObject(CpiId.GetId(), Id);
                        c3dobject.CpiObjectName = Point.Name;

                        // objectType is set only when the representation type's name is also a
                        // CpiObjectType member name; otherwise the object keeps its default type.
                        if (Enum.TryParse(Point.Type.ToString(), out CpiObjectType result))
                        {
                            c3dobject.objectType = result; // Points
                        }

                        // Each outer entry is one group of faces and each face is a collection of
                        // vertices; a plain point gives one group with one single-vertex face.
                        var groups = PointInformation.GetPointInformation(Point).GetFacesWithVertices(ta);

                        // create hierachical Datastructure for Trees (container for children c3d objects)
                        if (groups.Count > 1) // Tree has top and base
                        {
                            // In this branch c3dobject is not added anywhere; the tree container
                            // with its own objects takes its place.
                            AddTreeContainer(Id, groups, codeNameContainer, Point, ta, model);
                        }
                        else
                        {
                            c3dobject.VertixofEachFace = groups.First();
                            c3dobject.CpiObjectTransformation(model);
                            // Each GetPointInformation call builds a new instance that opens the
                            // COGO point again and resets the shared static.
                            PointInformation.GetPointInformation(Point).SetCpiPointProperties(c3dobject, ta);
                            PointInformation.GetPointInformation(Point).SetLayerInfo(c3dobject, ta);
                            c3dobject.SetDBDBIMKeyProperty(Point.ObjectId, c3dobject);
                            codeNameContainer.Objects.Add(c3dobject);
                        }
                    } 
                }
                if (cpicontainer.Count()>0)
                {
                    rootcontainer.SubContainers = cpicontainer;
                }
                // The root joins the file only when it holds subcontainers, so a run where every
                // family is set not to export writes no points container.
                if (rootcontainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(rootcontainer);
                }
                }, false, false, false);
            }
        }
        private static void AddTreeContainer(string externalId, List<List<Point3dCollection>> Vertices, CpiContainer codeNameContainer, ExportablePoint Point, Transaction ta, ExportModel model)
        {
            // The container id extends the point object's id with _tree, and its objects extend it
            // with _treetop and _treebase.
            CpiContainer treecontainer = new CpiContainer(CpiId.GetId(), externalId + "_tree");
            treecontainer.Name = Point.Name;
            treecontainer.IsComposite = true;

            /* get properties from civil object and apply to container */
            // A throwaway object is used only to gather the point's properties (property sets
            // included) so they can be moved onto the container.
            var dummy = new CpiObject(1, "test");
            PointInformation.GetPointInformation(Point).SetCpiPointProperties(dummy, ta);
            treecontainer.Properties = dummy.Properties;
            // The database key is set on the container itself; its top and base objects get none
            // here.
            treecontainer.SetDBDBIMKeyProperty(Point.ObjectId, treecontainer);

            // The first geometry group becomes the crown; i advances only in that branch, so every
            // later group takes the base branch.
            int i = 0; // for assigning layer to tree top and base
            foreach (List<Point3dCollection> points in Vertices)
            {
                if (i == 0) // tree top
                {
                    CpiObject treecrown = new CpiObject(CpiId.GetId(), externalId + "_treetop");
                    treecrown.CpiObjectName = "top";
                    treecrown.objectType = CpiObjectType.Solids;
                    treecrown.VertixofEachFace = points;
                    treecrown.CpiObjectTransformation(model);
                    // Crown layer info is fixed here rather than taken from the point's own layer.
                    treecrown.C3DLayerInfo = new C3DLayerInfo("treetop", "31", "127", "0");
                    // Size is the family's text box value parsed in ExportPoints.
                    treecrown.SetTreeTopProperties(Point.Size);
                    treecontainer.Objects.Add(treecrown);
                    i++;
                }
                else if (i == 1) // tree base
                {
                    CpiObject treebase = new CpiObject(CpiId.GetId(), externalId + "_treebase");
                    treebase.CpiObjectName = "base";
                    treebase.objectType = CpiObjectType.Solids;
                    treebase.VertixofEachFace = points;
                    treebase.CpiObjectTransformation(model);
                    treebase.C3DLayerInfo = new C3DLayerInfo("treebase", "127", "95", "0");
                    treebase.SetTreeBaseProperties(Point.Size);
                    treecontainer.Objects.Add(treebase);
                }
            }
            // The tree is nested as a subcontainer of its code-name container rather than added to
            // its objects.
            codeNameContainer.SubContainers.Add(treecontainer);
        }
    }

    internal abstract class PointInformation
    {
        /// <summary>
        /// Opened read-only in the constructor through ObjectId.GetObject, so an instance must be
        /// created inside an open transaction.
        /// </summary>
        protected CogoPoint PointToExport { get; set; }
        /// <summary>
        /// This is static, so it is shared across all instances and holds the point from the most
        /// recent GetPointInformation call.
        /// </summary>
        protected static ExportablePoint ExportablePoint { get; set; }

        /// <summary>
        /// Returns groups of faces, each face a collection of vertices; more than one group makes
        /// ExportPoints build a tree container.
        /// </summary>
        public abstract List<List<Point3dCollection>> GetFacesWithVertices(Transaction ta);

        public abstract void SetCpiPointProperties(CpiObject cpiobject, Transaction trans);
        public abstract void SetLayerInfo(CpiObject cpiobject, Transaction trans);

        public PointInformation(ObjectId pointToExport)
        {
            PointToExport = (CogoPoint)pointToExport.GetObject(OpenMode.ForRead);
        }

        public static PointInformation GetPointInformation(ExportablePoint exportablePoint)
        {
            ExportablePoint = exportablePoint;

            // Only the four listed types get a subclass; any other value returns null.
            switch (exportablePoint.Type)
            {
                case ExportablePointType.CPIPOINT:
                    return new CpiPointAsPoint(exportablePoint.ObjectId.OId);

                case ExportablePointType.SPHERE:
                    return new CpiPointAsSphere(exportablePoint.ObjectId.OId);
                case ExportablePointType.CUBE:
                    return new CpiPointAsCube(exportablePoint.ObjectId.OId);
                case ExportablePointType.Tree:
                    return new CpiPointAsTree(exportablePoint.ObjectId.OId);
                default:
                    return null;
            }
        }
    }

    internal class CpiPointAsPoint : PointInformation
    {
        public CpiPointAsPoint(ObjectId pointToExport) : base(pointToExport)
        {

        }
        public override List<List<Point3dCollection>> GetFacesWithVertices(Transaction ta)
        {
            List<List<Point3dCollection>> ListOfListOfPoints = new List<List<Point3dCollection>>();
            List<Point3dCollection> listOfPoints = new List<Point3dCollection>();
            Point3dCollection pointCollection = new Point3dCollection();

            // A NaN elevation is written as 0; a point at easting 100, northing 200 with no
            // elevation yields (100, 200, 0).
            if (!double.IsNaN(PointToExport.Elevation))
            {
                pointCollection.Add(new Point3d(PointToExport.Easting, PointToExport.Northing, PointToExport.Elevation));
            }
            else
            {
                pointCollection.Add(new Point3d(PointToExport.Easting, PointToExport.Northing, 0.0));
            }


            // The result is one group holding one face with this single vertex.
            listOfPoints.Add(pointCollection);
            ListOfListOfPoints.Add(listOfPoints);
            return ListOfListOfPoints;
        }
        public override void SetCpiPointProperties(CpiObject cpiobject, Transaction trans)
        {
            // Properties are appended to the object's existing list, so anything already in it
            // stays ahead of these.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "point" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "point" });

            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_name", Value = PointToExport.PointName });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_number", ValueLong = PointToExport.PointNumber });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_code", Value = PointToExport.RawDescription });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_codedescription", Value = PointToExport.FullDescription });
            // Any exception from opening or casting the style is swallowed, and the style property
            // is then left out.
            try
            {
                PointStyle ps = (PointStyle)PointToExport.StyleId.GetObject(OpenMode.ForRead);//return Autodesk.Civil.DatabaseServices.Styles.PointStyle name                                         
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_style", Value = ps.Name });
            }
            catch { }
            // Please note that normally all points within the same code are drawn on the same layer unless you are
            //using a point group and have assigned individual layers to the point within the group.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_layer", Value = PointToExport.Layer });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_representationtype", Value = "Point" });
            // X and Y come from Location here, while the geometry uses Easting and Northing.
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_X", ValueDouble = PointToExport.Location.X, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Y", ValueDouble = PointToExport.Location.Y, Unit = "m" });
            // A NaN Z is written as 0, matching the geometry's elevation fallback.
            if (!double.IsNaN(PointToExport.Location.Z))
            {
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Z", ValueDouble = PointToExport.Location.Z, Unit = "m" });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_point_Z", ValueDouble = 0, Unit = "m" });
            }
            // Extended data properties are appended after the fixed ones, read through the
            // caller's transaction.
            CivilHelper.SetExtendedDataProperties(PointToExport, cpiobject.Properties, trans);

            // One property is appended per user-defined point property of the active document, so
            // the count depends on the drawing.
            foreach (UDP pointDefinedProp in CivilApplication.ActiveDocument.PointUDPs)
            {
                cpiobject.Properties.Add(PointUDPHandling.GetProperty(pointDefinedProp).GetCpiProperty(PointToExport));
            }


        }
        public override void SetLayerInfo(CpiObject cpiobject, Transaction trans)
        {
            // Passes the point's layer id, owning block id and colour with the transaction to the
            // object's own SetLayerInfo.
            cpiobject.SetLayerInfo(PointToExport.LayerId, PointToExport.BlockId, trans, PointToExport.Color);
        }
    }
}
