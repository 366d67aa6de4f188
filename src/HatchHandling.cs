/*
 * Exports associative hatches and their boundary geometry into the CPI container file. GetHatchIds
 * scans the working database and records each associative hatch's layer, pattern, elevation and
 * area in an ExportableHatch. ExportHatches works from such records in the model and groups them
 * by layer, keeping layers whose hatch family allows export. It builds a tree of a root container,
 * one container per layer, one per hatch and one CpiObject per boundary object. Boundary points
 * come from the line exporters and are flattened to the hatch elevation, and attached property
 * sets are copied as extra properties.
 */
using AutoCAD.Extensions.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Xml.Linq;

namespace CPIXML.Model
{
    public class HatchHandling
    {
        public static List<ExportableHatch> GetHatchIds(CivilDocument civilDoc)
        {
            var ListofHatches = new List<ExportableHatch>();
            TransactionHelper.Wrap(ta =>
            {
                // Only associative hatches are kept, because the export later reads boundary
                // geometry from the objects they stay linked to.
                foreach (var hatchid in AutoCAD.Extensions.DatabaseServices.DatabaseExtensions
             .GetAllObjectIdsOfType<Hatch>(HostApplicationServices.WorkingDatabase))
                {
                    Hatch hatch = ta.GetObject(hatchid.OId, OpenMode.ForRead) as Hatch;
                    if (hatch.Associative == true)
                    {
                        var exportableHatch = new ExportableHatch(hatch.ObjectId);
                        exportableHatch.Layer = hatch.Layer;
                        exportableHatch.PatternName = hatch.PatternName;
                        exportableHatch.LayerId = hatch.LayerId;
                        exportableHatch.Elevation = hatch.Elevation;
                        // Reading Area can throw; such a hatch is still recorded, with area 0.
                        try
                        {
                            exportableHatch.Area = hatch.Area;
                        }
                        catch (Exception)
                        {
                            exportableHatch.Area = 0;
                        }


                        ListofHatches.Add(exportableHatch);
                    }


                }
            });
            return ListofHatches;
        }
        public static void ExportHatches(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            if(model.Hatches.Count() < 0) return;
            TransactionHelper.Wrap(ta =>
            {
                // Any exception escaping this block drops the whole hatch export, including
                // layers already built, and is reported on the command line.
                try
                {
                // The root id is the drawing name plus "::Hatches", so a drawing named Site gives
                // "Site::Hatches". The root reaches the file only if at least one layer produced a
                // subcontainer.
                var cpiContainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + CpiObjectType.Hatches.ToString());
                cpiContainer.Name = CpiObjectType.Hatches.ToString();
                var subcontainerslist = new List<CpiContainer>();
                // Layers keep the order in which they first occur. Each layer needs a hatch family
                // of the same name, since First throws when none matches. A layer is skipped only
                // when that family's Export is false.
                foreach (var hatchlayergroup in model.Hatches.GroupBy(h => h.Layer, (key, exportablehatch) => new { LayerName = key, Hatches = exportablehatch.ToList() }).ToList())
                {
                    //check worker-config
                    if (model.Families_Hatch.Where(f => f.Name == hatchlayergroup.LayerName).First().Export != false)
                    {
                        var CPIRelationContainer = new CpiContainer(CpiId.GetId(), cpiContainer.Name + "_" + hatchlayergroup.LayerName);
                        CPIRelationContainer.Name = hatchlayergroup.LayerName; 
                        subcontainerslist.Add(CPIRelationContainer);
                        var hatchContainers = new List<CpiContainer>();

                        foreach (var hatch in hatchlayergroup.Hatches)
                        {
                            Hatch hatentity = ta.GetObject(hatch.ObjectId.OId, OpenMode.ForRead) as Hatch;
                            // Ids use the decimal handle value: a hatch with handle value 1234 in
                            // drawing Site gets "Site::hatch_1234" and the name "hatch.1234".
                            string hatchID = model.DrawingName + "::hatch_" + hatch.ObjectId.OId.Handle.Value.ToString();
                            var hatchContainer = new CpiContainer(CpiId.GetId(), hatchID);
                            hatchContainer.Name = "hatch." + hatch.ObjectId.OId.Handle.Value.ToString();
                            SetProperties(hatchContainer, hatch);
                            SetExtendedDataProperties(hatentity, hatchContainer, ta);
                            // Counts only boundaries actually exported, so an object yielding no
                            // points or throwing does not advance it. With three linked objects
                            // where the second yields no points, ids end in _Entity_1_ and
                            // _Entity_2_ plus each object's handle.
                            var boundaryCounter = 1;
                            foreach (var startId in hatentity.GetAssociatedObjectIds())
                            {
                                try
                                {
                                    // Each linked object goes through the line exporter. A failure
                                    // for one object, such as a non-curve failing the cast, is
                                    // swallowed, so the hatch keeps its other boundaries.
                                    DBObject ent = ta.GetObject(startId, OpenMode.ForRead);
                                    var pointsconvert = CpiBaseLineObject.GetLineExporter(ent)
                                    .GetVertices(ta ,model);
                                    if (pointsconvert.Count == 0) continue;
                                    // Whatever Z the exporter returned is replaced by the hatch's
                                    // elevation.
                                    var points = GetVerticesWithElevation(pointsconvert, hatch.Elevation);
                                    var hatchEntityId = hatchID + "_Entity_" + boundaryCounter.ToString() + "_"+ startId.Handle.Value.ToString();
                                    var cpiObject = new CpiObject(CpiId.GetId(), hatchEntityId);
                                    cpiObject.IsClosed = CpiBaseLineObject.GetLineExporter(ent)
                                        .GetIsClosed();
                                    cpiObject.CpiObjectName = CpiBaseLineObject.GetLineExporter(ent)
                                        .GetLayer();
                                    cpiObject.objectType = CpiObjectType.Hatches;
                                    cpiObject.VertixofEachFace.Add(points);
                                    cpiObject.CpiObjectTransformation(model);
                                    cpiObject.SetLayerInfo(hatch.LayerId, hatentity.BlockId,ta, hatentity.Color);
                                    SetProperties(cpiObject, hatch);
                                    hatchContainer.Objects.Add(cpiObject);
                                    boundaryCounter++;
                                }
                                catch (Exception e)
                                {

                                }
                            }
                            hatchContainers.Add(hatchContainer);
                            // Attached even when no boundary was exported, so a hatch can appear
                            // with properties but no objects.
                            CPIRelationContainer.SubContainers.Add(hatchContainer);
                        }
                        if (subcontainerslist.Count() > 0)
                        {
                            // The same list object is assigned each time, so layers added later
                            // still appear under the root.
                            cpiContainer.SubContainers = subcontainerslist;
                        }
                    }

                }
                if(cpiContainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(cpiContainer);
                }
                	
                }
                catch (Exception ex)
                {
                    CivilHelper.ReportFailure("hatches not exported", ex);
                }

            });

        }

        /// <summary>
        /// Returns a new collection with X and Y kept and every Z set to Elevation. The input is
        /// unchanged, and an empty input gives an empty result.
        /// </summary>
        public static Point3dCollection GetVerticesWithElevation(Point3dCollection Points, double Elevation)
        {
            var points = new Point3dCollection(); 
                    foreach (Point3d point in Points)
                    {
                        points.Add(new Point3d(point.X, point.Y, Elevation));
                        
                    }
            return points;
        }

        

        /// <summary>
        /// Boundary objects carry only layer and pattern, tagged hatchentity; area, elevation and
        /// the key go on the hatch container.
        /// </summary>
        public static void SetProperties(CpiObject cpiobject, ExportableHatch hatch)
        {
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "line" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "hatchentity" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_hatch_layer", Value = hatch.Layer });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_hatch_patterntype", Value = hatch.PatternName });
        }
        public static void SetProperties(CpiContainer container, ExportableHatch hatch)
        {
            container.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "line" });
            container.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "hatch" });
            container.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_hatch_layer", Value = hatch.Layer });
            container.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_hatch_patterntype", Value = hatch.PatternName });
            container.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_hatch_area_2D", ValueDouble = hatch.Area, Unit = "m2" });
            container.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_hatch_elevation", ValueDouble = hatch.Elevation, Unit = "m" });
            // The key property is added only when the lookup returns a non-empty string.
            var DBDBIMKey = CivilHelper.GetDBDBimKey(hatch.ObjectId);
            if (!string.IsNullOrEmpty(DBDBIMKey))
            {
                container.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_DBDBIMKey", Value = DBDBIMKey });
            }

        }
        /// <summary>
        /// Copies every property of every property set attached to the hatch onto the container.
        /// Each entry is named definition name, underscore, property name, and null values become
        /// empty strings. Sets and definitions are opened read-only through the caller's
        /// transaction, which must still be open.
        /// </summary>
        public static void SetExtendedDataProperties(Hatch entHatch, CpiContainer container, Transaction trans)
        {
            foreach (var propertySetId in PropertyDataServices.GetPropertySets(entHatch))
            {
                
                var propertySet = trans.GetObject(propertySetId, OpenMode.ForRead, false, false) as PropertySet;
                var psd = trans.GetObject(propertySet.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;

                foreach (PropertyDefinition pd in psd.Definitions)
                {
                    int nPropId = propertySet.PropertyNameToId(pd.Name);
                    object value = propertySet.GetAt(nPropId);
                    container.Properties.Add(new C3DSolidProperties { Name = psd.Name + "_" + pd.Name, Value = value?.ToString() ?? "" });
                }

            }
        }
    }
}
