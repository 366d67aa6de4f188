/*
 * Builds the solid part of a CPIXML export from the drawing's Solid3d entities. GetSolidIds scans
 * the working database, drops solids that CorridorsHandling reports as corridor solids, and
 * records each remaining solid's id, layer, area and volume as an ExportableSolid. ExportSolids
 * works from model.Solids and model.Families_Solids. It reopens each solid whose layer family is
 * exported, converts it to a CpiObject with properties, layer info, extended data, face vertices
 * and the model transformation, and groups the objects into one child container per layer under a
 * single Solids container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoCAD.Extensions.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;

namespace CPIXML.Model
{
    public class SolidsHandling
    {
        public static List<ExportableSolid> GetSolidIds()
        {
            List<ExportableSolid> ListofSolids = new List<ExportableSolid>();

            // Ids are collected before the transaction opens; the corridor test later receives
            // that transaction.
            IEnumerable<ObjectId<Solid3d>> solidIds = HostApplicationServices
                .WorkingDatabase
                .GetAllObjectIdsOfType<Solid3d>();

            TransactionHelper.Wrap((Transaction ta) =>
            {
                foreach (ObjectId<Solid3d> oid in solidIds)
                {
                    // Any failure for one solid, whether opening it, the corridor test or reading
                    // its area, silently drops that solid, and the loop continues with the next
                    // id.
                    try
                    {
                        Solid3d solid = oid.GetObject(OpenMode.ForRead);

                        if (!CorridorsHandling.IsCorridorSolid(solid, ta))
                        {
                            ExportableSolid exportableSolid = new ExportableSolid(oid);
                            exportableSolid.LayerName = solid.Layer;
                            // Area is read outside the inner try, so an exception here discards
                            // the whole solid rather than just leaving the area unset.
                            exportableSolid.Area = solid.Area;

                            try
                            {
                                // A failing volume calculation only leaves Volume at its default;
                                // the solid is still added.
                                exportableSolid.Volume = solid != null ? solid.MassProperties.Volume : 0;
                            }
                            catch { }

                            ListofSolids.Add(exportableSolid);
                        }
                    }
                    catch { }
                }
            });

            // Empty when the database has no solids or every solid was excluded or failed.
            return ListofSolids;
        }

        public static void ExportSolids(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            List<CpiContainer> LayerContainers;

            // With no solids in the model, nothing at all is added to the container file.
            if (model.Solids.Count() > 0)
            {
                // The container key joins the drawing name and the enum name, e.g. drawing "Site"
                // gives "Site::Solids".
                CpiContainer SolidContainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + CpiObjectType.Solids.ToString());
                SolidContainer.Name = CpiObjectType.Solids.ToString();

                // Layer containers are matched by Name across the whole loop, so all solids on one
                // layer share one container.
                LayerContainers = new List<CpiContainer>();

                // WigMaster requires layer tracking, so SOLIDs have to be in layer containers
                TransactionHelper.Wrap((Transaction ta) =>
                {
                    ta.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead);
                    foreach (ExportableSolid exportableSolid in model.Solids)
                    {
                        // A solid is skipped only when the first family whose Name equals its
                        // layer name has Export false.
                        if (model.Families_Solids.Where(f => f.Name == exportableSolid.LayerName).First().Export != false)
                        {
                            try
                            {
                                // Reopened by the stored id inside this transaction; a failure
                                // here is caught by the outer catch and the solid is skipped.
                                Solid3d solid = (Solid3d)ta.GetObject(exportableSolid.ObjectId.OId, OpenMode.ForRead);

                                // first we need to determine if container for this layer exists in LayerContainers (the CPIXML container for object in the same layer)
                                if (!LayerContainers.Where(n => n.Name == exportableSolid.LayerName).Any())
                                {
                                    // if the layercontainer doesnt exist we have to create it
                                    CpiContainer layercontainer = new CpiContainer(CpiId.GetId(), "");
                                    // The layer container is created before the solid is
                                    // converted, so a layer whose solids all fail or have no faces
                                    // still leaves an empty container in the list.
                                    layercontainer.Name = exportableSolid.LayerName;
                                    LayerContainers.Add(layercontainer);
                                }
                                try
                                {
                                    // The handle's numeric value is written in decimal, e.g. layer
                                    // "Walls" with handle value 499 in drawing "Site" gives
                                    // "Site::Solid_Walls_499".
                                    string SolidName = model.DrawingName + "::" + "Solid_" + solid.Layer + "_" + solid.ObjectId.Handle.Value.ToString();
                                    CpiObject cpiObject = new CpiObject(CpiId.GetId(), SolidName);
                                    cpiObject.objectType = CpiObjectType.Solids;
                                    // The fixed solid properties come first, followed by layer
                                    // info, extended data and the key property in this order.
                                    SetProperties(exportableSolid, cpiObject);
                                    
                                    cpiObject.SetLayerInfo(solid.LayerId, solid.BlockId, ta, solid.Color);
                                    CivilHelper.SetExtendedDataProperties(solid, cpiObject.Properties, ta);
                                    cpiObject.SetDBDBIMKeyProperty(solid.ObjectId, cpiObject);
                                    // Faces are gathered before the transformation is applied, so
                                    // CpiObjectTransformation has the vertices to work on.
                                    cpiObject.VertixofEachFace = Common.SolidHelper.GetFacesWithVertices(solid);
                                    cpiObject.CpiObjectTransformation(model);

                                    // A solid that yields no faces is dropped, although its layer
                                    // container has already been created.
                                    if (cpiObject.VertixofEachFace.Count > 0)
                                    {
                                        // add it to the layer container
                                        LayerContainers.Where(c => c.Name == exportableSolid.LayerName).FirstOrDefault().Objects.Add(cpiObject);
                                    }
                                }
                                catch
                                {
                                    // invalid solid error catch
                                }
                            }
                            catch
                            { // not valid entity 
                            }
                        }
                    }
                });

                SolidContainer.SubContainers = LayerContainers;
                // The Solids container is added whenever at least one layer container exists, even
                // if every one of them has no objects.
                if (SolidContainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(SolidContainer);
                }
            }
        }

        /// <summary>
        /// Adds five properties in fixed order; area and volume are labelled m2 and m3 as they come
        /// from the solid, with no unit conversion.
        /// </summary>
        private static void SetProperties(ExportableSolid Solid, CpiObject cpiobject)
        {
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpiComponentType", Value = "default" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_ComponentType", Value = "solid" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_solid_layer", Value = Solid.LayerName });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_solid_area", ValueDouble = Solid.Area, Unit = "m2" });
            cpiobject.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_solid_volume", ValueDouble = Solid.Volume, Unit = "m3" });
        }
    }
}
