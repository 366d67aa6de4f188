/*
 * Reads features from the layers of the current AutoCAD Map through the MapGuide feature service
 * and turns them into CPI export objects. GetGisLayer scans the visible layers and records one
 * entry per layer, typed by the first feature it can classify. ExportGISData goes through the
 * model's GIS entries. For each layer whose family is not excluded, it queries the features again,
 * converts every geometry to CpiObjects inside one subcontainer per layer name, and adds a single
 * GIS container to the file. Work that depends on the geometry type (vertices, attributes,
 * closedness, type) goes to the GISInformation subclass that GetGeometryInformation picks. Point
 * features that yield several vertex groups become tree subcontainers through AddTreeContainer.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Gis.Map.Platform;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using OSGeo.MapGuide;
using System;
using System.Collections.Generic;
using System.Linq;




namespace CPIXML.Model
{
    /// <summary>
    /// Every member is static and the class has no fields, so calls share no state beyond the
    /// current map and the objects passed in.
    /// </summary>
    public class GISHandling
    {
        /// <summary>
        /// Walks every layer of the current map and reads each feature's AREA and FID values and
        /// its geometry. Line strings are buffered so they can take the polygon path, and the
        /// coordinates of polygon geometries are iterated.
        /// </summary>
        public static void GetGISDataIds()
        {
            // The transaction is committed only after all layers are read; an exception leaves the
            // using block without Commit, and disposing an uncommitted AutoCAD transaction aborts
            // it.
            using (var transaction = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // Get the current map
               
                var currentMap = AcMapMap.GetCurrentMap();

                // Get all layers in the map
                MgLayerCollection layers = currentMap.GetLayers();
                List<string> names = new List<string>();
                // Iterate through the layers
                foreach (AcMapLayer layer in layers)
                {
           
                    names.Add(layer.GetName());

                    // Looks the layer up again by name in a fresh layer collection to get the
                    // MgLayerBase view that supplies feature source, class name and geometry
                    // property.
                    MgLayerBase layerbase = currentMap.GetLayers().GetItem(layer.GetName());
                    string resourcesID = layerbase.GetFeatureSourceId();
                    string featureClassName = layerbase.GetFeatureClassName();
                    MgClassDefinition featureClassDef = layerbase.GetClassDefinition();
                    string layerName = layer.GetName();

                    MgFeatureService service = AcMapServiceFactory.GetService(MgServiceType.FeatureService) as MgFeatureService;
                    MgFeatureQueryOptions fo = new MgFeatureQueryOptions();
                    fo.SetFilter("FID <> 0");
                    MgResourceIdentifier resourceIdentifier = new MgResourceIdentifier(resourcesID);

                    MgAgfReaderWriter agfReaderWriter = new MgAgfReaderWriter();
                    var layerClassName = layerbase.GetFeatureClassName();

                    // The filter string comes from an AcMapSelection on the current map for this
                    // layer and class, and it is what actually restricts the query below.
                    var filter = new AcMapSelection(currentMap).GenerateFilter(layerbase, layerClassName);
                    MgFeatureQueryOptions filterOptions = new MgFeatureQueryOptions();
                    filterOptions.SetFilter(filter);
                    MgResourceIdentifier layerResourceIdentifier = new MgResourceIdentifier(layerbase.GetFeatureSourceId());
                    // SelectFeatures returns a forward-only reader that must be closed once the
                    // loop ends, which happens at the Close call below.
                    MgFeatureReader reader = service.SelectFeatures(layerResourceIdentifier, layerClassName, filterOptions);

                    while (reader.ReadNext())
                    {
                        MgClassDefinition classDefinition = reader.GetClassDefinition();
                        // A missing AREA or FID property, or one that is not a string, throws here
                        // and is swallowed, so the feature is still processed.
                        try
                        {
                            // Get the area value
                            var area = reader.GetString("AREA");
                            var fid = reader.GetString("FID");
                        }
                        catch
                        {
                        }

                        // Feature geometry is stored as AGF bytes under the layer's geometry
                        // property name, and the reader parses it into an MgGeometry subclass.
                        var geometry = agfReaderWriter.Read(reader.GetGeometry(layerbase.GetFeatureGeometryName()));

                        if (geometry is MgLineString)
                        {
                            // Buffering by 0.001 (in the layer's coordinate units) gives the line
                            // a thin area, so the result can take the MgPolygon branch that
                            // follows.
                            geometry = geometry.Buffer(0.001, null);
                        }

                        if (geometry is MgPolygon polygon)
                        {
                            var coordinates = polygon.GetCoordinates();
                            // The MapGuide coordinate iterator is used as MoveNext followed by
                            // GetCurrent; calling GetCurrent before the first MoveNext has no
                            // current element.
                            while (coordinates.MoveNext())
                            {
                                var coord = coordinates.GetCurrent();
                            }
                        }
                    }
                    // Closing releases the feature source connection for this layer before the
                    // next layer opens its own reader.
                    reader.Close();
                }

                transaction.Commit();

            }

        }

        /// <summary>
        /// Builds one ExportableGISData per visible layer. The loop reads features until the first
        /// one of a handled geometry type, then stops. A layer with no such feature, or one whose
        /// query throws, gets no entry and no message.
        /// </summary>
        public static List<ExportableGISData> GetGisLayer()
        {
            List<ExportableGISData> GisData = new List<ExportableGISData>();
            var currentMap = AcMapMap.GetCurrentMap();
            MgAgfReaderWriter agfReaderWriter = new MgAgfReaderWriter();
            foreach (AcMapLayer layer in currentMap.GetLayers())
            {
                try
                {

                    // Hidden layers are skipped before any query is run, so they never reach the
                    // list that is returned.
                    if (!layer.IsVisible())
                        continue;
                    string featureClassName = layer.GetFeatureClassName();

                    // The filter is built per layer from the map selection, and the features it
                    // admits are the only ones checked for a type.
                    var filter = new AcMapSelection(currentMap).GenerateFilter(layer, featureClassName);

                    MgFeatureQueryOptions fo = new MgFeatureQueryOptions();
                    fo.SetFilter(filter);
                    MgFeatureService service = AcMapServiceFactory.GetService(MgServiceType.FeatureService) as MgFeatureService;
                    MgResourceIdentifier resourceIdentifier = new MgResourceIdentifier(layer.GetFeatureSourceId());
                    MgFeatureReader reader = service.SelectFeatures(resourceIdentifier, featureClassName, fo);


                    while (reader.ReadNext())
                    {

                        var geometry = agfReaderWriter.Read(reader.GetGeometry(layer.GetFeatureGeometryName()));
                        // All five single-geometry types here have a case in
                        // GetGeometryInformation, so the returned wrapper is never null and its
                        // GetTypeOfObject decides the entry's type.
                        if (geometry.GeometryType == MgGeometryType.Point || geometry.GeometryType == MgGeometryType.LineString || geometry.GeometryType == MgGeometryType.Polygon || geometry.GeometryType == MgGeometryType.CurveString || geometry.GeometryType == MgGeometryType.CurvePolygon)
                        {
                            ExportableGISData layerData = new ExportableGISData(layer.GetName());
                            layerData.type = GISInformation.GetGeometryInformation(geometry).GetTypeOfObject();
                            GisData.Add(layerData);
                            // Only the first handled feature decides the layer's type. For
                            // example, a layer whose first feature is a MultiPoint and whose
                            // second is a Polygon skips the MultiPoint and records Polygon.
                            break;
                        }
                        else if (geometry.GeometryType == MgGeometryType.MultiCurvePolygon || geometry.GeometryType == MgGeometryType.MultiPolygon)
                        {

                            // Multi-polygon types have no case in GetGeometryInformation, which
                            // would return null for them, so they are typed as Polygon directly.
                            ExportableGISData layerData = new ExportableGISData(layer.GetName());
                            layerData.type = GisType.Polygon;
                            GisData.Add(layerData);
                            break;
                        }
                    }
                    // Reached only when no exception occurred; the catch below swallows failures
                    // per layer, and the loop moves on to the next layer.
                    reader.Close();
                }
                catch
                {

                }

            }
            return GisData;
        }
        /// <summary>
        /// Exports each entry of model.GisData whose matching family is not excluded. Each layer's
        /// features are queried again and converted to CpiObjects, which are grouped into one
        /// subcontainer per layer name under a single GIS container added to the file. Failures for
        /// one layer are reported and the remaining layers still export.
        /// </summary>
        public static void ExportGISData(CpiContainerFile cpicontainerfile, ExportModel model)
        {


            // With no GIS entries the method returns before creating the GIS container, so the
            // file gains nothing.
            if (model.GisData.Count() == 0)
                return;

            // The top-level container gets a fresh id from CpiId and the GIS object type's name as
            // its Name.
            var GisContainer = new CpiContainer(CpiId.GetId(), "");

            GisContainer.Name = CpiObjectType.GIS.ToString();

            // Subcontainers are created on first use per layer name and collected here; the same
            // list instance is later handed to GisContainer.
            List<CpiContainer> subCpicontainers = new List<CpiContainer>();
            foreach (ExportableGISData data in model.GisData)
            {
                // Outside the try, so every entry must have a family with exactly the same Name;
                // otherwise First throws and the export stops for all remaining layers.
                var Family = model.Families_GIS.Where(f => f.Name == data.LayerName).First();
                // Only a family whose Export equals false is skipped; any other value lets the
                // layer export.
                if (Family.Export != false)
                {
                    // Entries sharing a layer name reuse one subcontainer instead of creating a
                    // second one with the same name.
                    if (!subCpicontainers.Where(n => n.Name == data.LayerName).Any())
                    {
                        var container = new CpiContainer(CpiId.GetId(), "");
                        container.Name = data.LayerName;
                        subCpicontainers.Add(container);
                    }

                    // Any exception for this layer, including GetItem failing on an unknown layer
                    // name, is caught below and reported with the layer name.
                    try
                    {

                        var featureService = AcMapServiceFactory.GetService(MgServiceType.FeatureService) as MgFeatureService;

                        // Get the current map
                        var currentMap = AcMapMap.GetCurrentMap();
                        var layer = currentMap.GetLayers().GetItem(data.LayerName);
                        // The GISCOLOR built from the layer supplies the Line, Fill and Point
                        // colours that the branches below copy into C3DLayerInfo.
                        var color = new GISCOLOR(layer);
                        // Property names are resolved once per layer and passed to every
                        // SetCpiProperties call, so each object gets the same attribute set.
                        List<string> PropertyNames = GetNamesOfProperties(layer);

                        MgAgfReaderWriter agfReaderWriter = new MgAgfReaderWriter();

                        var layerClassName = layer.GetFeatureClassName();

                        var filter = new AcMapSelection(currentMap).GenerateFilter(layer, layerClassName);

                        MgFeatureQueryOptions fo = new MgFeatureQueryOptions();
                        fo.SetFilter(filter);

                        MgResourceIdentifier resourceIdentifier = new MgResourceIdentifier(layer.GetFeatureSourceId());
                        MgFeatureReader reader = featureService.SelectFeatures(resourceIdentifier, layerClassName, fo);

                        // This catch ends the feature loop silently if the reader itself fails;
                        // the try inside the loop handles failures per feature.
                        try
                        {
                            // The counter starts at 1 per layer and advances once per object
                            // emitted, not per feature, so a multi-polygon with three members
                            // consumes three values.
                            int id = 1;
                            while (reader.ReadNext())
                            {

                                // The geometry is parsed from the AGF bytes of the layer's
                                // geometry property, as in GetGisLayer.
                                MgGeometry geometry = agfReaderWriter.Read(reader.GetGeometry(layer.GetFeatureGeometryName()));


                                // A feature that throws during conversion is skipped without a
                                // message and without advancing the id. One cause is Math.Abs
                                // receiving int.MinValue from GetHashCode, which raises
                                // OverflowException.
                                try
                                {
                                    
                                    // Line-type features use the layer's line colour; the polygon
                                    // and point branches below use the fill colour instead.
                                    if (geometry.GeometryType == MgGeometryType.CurveString || geometry.GeometryType == MgGeometryType.LineString)
                                    {
                                        // The object key is the absolute hash of "layer.id", for
                                        // example "Roads.1" for the first object of layer Roads.
                                        // Equal strings hash equally within one run of the
                                        // process.
                                        CpiObject cpiObject = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{id}".GetHashCode()).ToString());
                                        // GetVertices returns groups of face lists; lines and
                                        // polygons use only the first group.
                                        List<Point3dCollection> CpiVertices = GISInformation.GetGeometryInformation(geometry).GetVertices(cpiObject, model, Family).First();

                                        GISInformation.GetGeometryInformation(geometry).SetCpiProperties(cpiObject, PropertyNames, reader, model);
                                        // Closedness comes from the wrapped geometry's own
                                        // IsClosed.
                                        cpiObject.IsClosed = GISInformation.GetGeometryInformation(geometry).GetIsclosed();

                                        // The name is the layer name with the object's CpiObjectID
                                        // appended.
                                        cpiObject.CpiObjectName = data.LayerName + cpiObject.CpiObjectID;
                                        cpiObject.VertixofEachFace = CpiVertices;
                                        // Called after vertices and properties are assigned,
                                        // matching the order used in every branch.
                                        cpiObject.CpiObjectTransformation(model);
                                        // Add Lineinformation
                                        cpiObject.C3DLayerInfo = new C3DLayerInfo { Name = layer.Name + "_Fill", Red = color.Line.R.ToString(), Green = color.Line.G.ToString(), Blue = color.Line.B.ToString() };

                                        // Finds the subcontainer created for this layer name
                                        // above; it always exists because it was added before this
                                        // try.
                                        subCpicontainers.Where(c => c.Name == data.LayerName).First().Objects.Add(cpiObject);
                                        id++;
                                    }
                                    else if (geometry.GeometryType == MgGeometryType.Polygon || geometry.GeometryType == MgGeometryType.CurvePolygon)
                                    {
                                        CpiObject cpiObject = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{id}".GetHashCode()).ToString());
                                        List<Point3dCollection> CpiVertices = GISInformation.GetGeometryInformation(geometry).GetVertices(cpiObject, model, Family).First();

                                        GISInformation.GetGeometryInformation(geometry).SetCpiProperties(cpiObject, PropertyNames, reader, model);
                                        cpiObject.IsClosed = GISInformation.GetGeometryInformation(geometry).GetIsclosed();

                                        cpiObject.CpiObjectName = data.LayerName + cpiObject.CpiObjectID;
                                        cpiObject.VertixofEachFace = CpiVertices;
                                        cpiObject.CpiObjectTransformation(model);
                                        // Add Lineinformation
                                        cpiObject.C3DLayerInfo = new C3DLayerInfo { Name = layer.Name + "_Fill", Red = color.Fill.R.ToString(), Green = color.Fill.G.ToString(), Blue = color.Fill.B.ToString() };

                                        subCpicontainers.Where(c => c.Name == data.LayerName).First().Objects.Add(cpiObject);
                                        id++;
                                    }
                                    else if (geometry.GeometryType == MgGeometryType.MultiCurvePolygon)
                                    {
                                        // Each member of a multi curve polygon becomes its own
                                        // object. With id 5 and two members, the keys are "L.5.0"
                                        // and "L.6.1", and id ends at 7.
                                        var multipolygon = (MgMultiCurvePolygon)geometry;
                                        for (var i = 0; i < multipolygon.GetCount(); i++)
                                        {
                                            // Each member is a curve polygon, which
                                            // GetGeometryInformation wraps in CpiCurvePolygon.
                                            MgGeometry subGeometry = multipolygon.GetCurvePolygon(i);

                                            CpiObject cpiObject = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{id}.{i}".GetHashCode()).ToString());
                                            // Attributes are read from the feature while vertices
                                            // come from the member, so all members carry the same
                                            // attributes.
                                            GISInformation.GetGeometryInformation(subGeometry).SetCpiProperties(cpiObject, PropertyNames, reader, model);
                                            List<Point3dCollection> CpiVertices = GISInformation.GetGeometryInformation(subGeometry).GetVertices(cpiObject, model, Family).First();
                                            cpiObject.IsClosed = GISInformation.GetGeometryInformation(subGeometry).GetIsclosed();

                                            cpiObject.CpiObjectName = data.LayerName + cpiObject.CpiObjectID;
                                            // Only this branch also sets Civil3DObjectID, using
                                            // the same hash string as the object key.
                                            cpiObject.Civil3DObjectID = Math.Abs($"{data.LayerName}.{id}.{i}".GetHashCode()).ToString();
                                            cpiObject.VertixofEachFace = CpiVertices;
                                            cpiObject.CpiObjectTransformation(model);
                                            // Add Lineinformation
                                            cpiObject.C3DLayerInfo = new C3DLayerInfo { Name = layer.Name + "_Fill", Red = color.Fill.R.ToString(), Green = color.Fill.G.ToString(), Blue = color.Fill.B.ToString() };
                                            subCpicontainers.Where(c => c.Name == data.LayerName).First().Objects.Add(cpiObject);
                                            id++;

                                        }
                                    }
                                    else if (geometry.GeometryType == MgGeometryType.MultiPolygon)
                                    {
                                        // Members of a plain multi-polygon are MgPolygon values,
                                        // which CpiGisPolygon handles.
                                        var multipolygon = (MgMultiPolygon)geometry;
                                        for (var i = 0; i < multipolygon.GetCount(); i++)
                                        {
                                            MgGeometry subGeometry = multipolygon.GetPolygon(i);

                                            // Keys combine id and member index just as in the
                                            // multi curve polygon branch.
                                            CpiObject cpiObject = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{id}.{i}".GetHashCode()).ToString());
                                            GISInformation.GetGeometryInformation(subGeometry).SetCpiProperties(cpiObject, PropertyNames, reader, model);
                                            List<Point3dCollection> CpiVertices = GISInformation.GetGeometryInformation(subGeometry).GetVertices(cpiObject, model, Family).First();
                                            cpiObject.IsClosed = GISInformation.GetGeometryInformation(subGeometry).GetIsclosed();

                                            cpiObject.CpiObjectName = data.LayerName + cpiObject.CpiObjectID;
                                            cpiObject.VertixofEachFace = CpiVertices;
                                            cpiObject.CpiObjectTransformation(model);
                                            // Add Lineinformation
                                            cpiObject.C3DLayerInfo = new C3DLayerInfo { Name = layer.Name + "_Fill", Red = color.Fill.R.ToString(), Green = color.Fill.G.ToString(), Blue = color.Fill.B.ToString() };
                                            subCpicontainers.Where(c => c.Name == data.LayerName).First().Objects.Add(cpiObject);

                                            id++;
                                        }
                                    }
                                    else if (geometry.GeometryType == MgGeometryType.Point)
                                    {
                                        // Point vertices may come back as one group (a plain
                                        // point) or several (a tree), and the count picks the
                                        // branch below.
                                        CpiObject cpiObject = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{id}".GetHashCode()).ToString());
                                        List<List<Point3dCollection>> CpiVertices = GISInformation.GetGeometryInformation(geometry).GetVertices(cpiObject, model, Family);
                                        cpiObject.C3DLayerInfo = new C3DLayerInfo { Name = layer.Name + "_Point", Red = color.Point.R.ToString(), Green = color.Point.G.ToString(), Blue = color.Point.B.ToString() };


                                        // With exactly one group the point is exported like the
                                        // other single geometries, using the fill colour for its
                                        // layer info.
                                        if (CpiVertices.Count == 1)
                                        {

                                            GISInformation.GetGeometryInformation(geometry).SetCpiProperties(cpiObject, PropertyNames, reader, model);
                                            cpiObject.IsClosed = GISInformation.GetGeometryInformation(geometry).GetIsclosed();
                                            cpiObject.CpiObjectName = data.LayerName + cpiObject.CpiObjectID;
                                            cpiObject.VertixofEachFace = CpiVertices.First();
                                            cpiObject.CpiObjectTransformation(model);
                                            // Add Lineinformation
                                            cpiObject.C3DLayerInfo = new C3DLayerInfo { Name = layer.Name + "_Fill", Red = color.Fill.R.ToString(), Green = color.Fill.G.ToString(), Blue = color.Fill.B.ToString() };
                                            subCpicontainers.Where(c => c.Name == data.LayerName).First().Objects.Add(cpiObject);
                                            id++;
                                        }
                                        else
                                        {
                                            // Baum Erkennung
                                            var container = subCpicontainers.Where(c => c.Name == data.LayerName).First();
                                            // With zero or several groups the groups go to
                                            // AddTreeContainer, and the cpiObject built above is
                                            // not added. The returned id continues the per-layer
                                            // counter.
                                            id = AddTreeContainer(CpiVertices, container, data, geometry, PropertyNames, reader, model, id, Family);
                                        }
                                    }

                                }
                                catch
                                {

                                }


                            }
                        }
                        catch
                        {

                        }
                        // Reached even after a failing loop, because the surrounding catch absorbs
                        // reader errors.
                        reader.Close();

                        // The current layer's subcontainer was added above, so the list is
                        // non-empty here. The same list instance is assigned each time, so
                        // GisContainer sees every layer gathered so far.
                        if (subCpicontainers.Count() > 0)
                        {
                            GisContainer.SubContainers = subCpicontainers;
                        }


                        // Runs once per exported layer; the file's container set keeps the same
                        // GisContainer once however often it is added.
                        if (GisContainer.SubContainers.Count > 0)
                        {
                            cpicontainerfile.Add(GisContainer);
                        }


                    }
                    catch (Exception ex)
                    {
                        // Reports the failure with the layer name, and the loop continues with the
                        // next GIS entry.
                        CivilHelper.ReportFailure("GIS layer " + data.LayerName + " not exported", ex);
                    }



                }
            }

        }
        /// <summary>
        /// Returns the names of data properties whose type IsSupportedDataType accepts, in the
        /// class definition's order. Geometric and other non-data properties are left out.
        /// </summary>
        public static List<string> GetNamesOfProperties(MgLayerBase layer)
        {
            // Get the class definition of the layer
            List<string> PropertyNames = new List<string>();
            var classDefinition = layer.GetClassDefinition();
            
            foreach (MgPropertyDefinition propertyDefinition in classDefinition.GetProperties())
            {
                // Check if the property is a data property
                if (propertyDefinition.GetPropertyType() == MgFeaturePropertyType.DataProperty)
                {
                    // The cast is valid because the property type was checked to be DataProperty
                    // just above.
                    MgDataPropertyDefinition dataPropertyDefinition = (MgDataPropertyDefinition)propertyDefinition;
                    // Check if the property data type is supported
                    if (IsSupportedDataType(dataPropertyDefinition.GetDataType()))
                    {
                        PropertyNames.Add(dataPropertyDefinition.GetName());
                    }
                }
            }
            return PropertyNames;
        }
        /// <summary>
        /// Works as a deny list: only the six listed type codes return false, and any other code,
        /// including String or Int32, returns true.
        /// </summary>
        private static bool IsSupportedDataType(int type)
        {
            bool ret = true;
            switch (type)
            { 
                case MgPropertyType.Null:
                case MgPropertyType.Byte:
                case MgPropertyType.Blob:
                case MgPropertyType.Clob:
                case MgPropertyType.Feature:
                case MgPropertyType.Geometry:
                    ret = false;
                    break;
                default:
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Builds one tree subcontainer for a point feature. The feature's attributes go on the
        /// container, the first vertex group becomes a "top" solid, and the groups after it become
        /// "base" solids. Each created item consumes one ExtID, and the next free value is
        /// returned.
        /// </summary>
        private static int AddTreeContainer(List<List<Point3dCollection>> Vertices, CpiContainer Maincontainer, ExportableGISData data, MgGeometry geometry, List<string> PropertyNames, MgFeatureReader featureReader, ExportModel model, int ExtID, CpiFamily family)
        {

            // Container key is the absolute hash of "layer.ExtID". With ExtID 3, the container
            // uses "L.3", the top "L.4" and the base "L.5", and 6 is returned.
            CpiContainer container = new CpiContainer(CpiId.GetId(), Math.Abs($"{data.LayerName}.{ExtID}".GetHashCode()).ToString());
            container.Name = data.LayerName + container.Id;
            ExtID++;

            //set properties
            CpiObject cpiObject = new CpiObject(1, "");
            // Attributes are read into a throwaway CpiObject only so that its Properties can be
            // moved onto the container.
            GISInformation.GetGeometryInformation(geometry).SetCpiProperties(cpiObject, PropertyNames, featureReader, model);
            // The container receives the temporary object's Properties collection itself.
            container.Properties = cpiObject.Properties;

            int i = 0;
            foreach (List<Point3dCollection> tree in Vertices)
            {

                // Only this branch increments i, so every group after the first goes to the base
                // branch.
                if (i == 0)
                {
                    //the first list is the top
                    CpiObject treetop = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{ExtID}".GetHashCode()).ToString());
                    treetop.CpiObjectName = "top";
                    treetop.objectType = CpiObjectType.Solids;
                    treetop.VertixofEachFace = tree;
                    treetop.CpiObjectTransformation(model);
                    // The top and base use fixed layer names and RGB strings, not the layer
                    // colours from GISCOLOR.
                    treetop.C3DLayerInfo = new C3DLayerInfo("treetop", "31", "127", "0");
                    // Tree top properties are derived from the family's TextBoxValueGIS value.
                    treetop.SetTreeTopProperties(family.TextBoxValueGIS);
                    ExtID++;
                    container.Objects.Add(treetop);
                    i++;
                }
                else if (i == 1)
                {
                    //base
                    CpiObject treeBase = new CpiObject(CpiId.GetId(), Math.Abs($"{data.LayerName}.{ExtID}".GetHashCode()).ToString());
                    treeBase.CpiObjectName = "base";
                    treeBase.objectType = CpiObjectType.Solids;
                    treeBase.VertixofEachFace = tree;
                    treeBase.CpiObjectTransformation(model);
                    treeBase.C3DLayerInfo = new C3DLayerInfo("treebase", "127", "95", "0");
                    // The base properties come from the same family value as the top.
                    treeBase.SetTreeBaseProperties(family.TextBoxValueGIS);
                    ExtID++;
                    container.Objects.Add(treeBase);

                }
            }


            // The finished tree container is nested under the layer's subcontainer, not added
            // directly to the GIS container.
            Maincontainer.SubContainers.Add(container);
            // The caller continues its per-layer counter from this value.
            return ExtID;
        }
    }
}
