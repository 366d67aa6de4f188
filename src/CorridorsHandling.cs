/*
 * Finds corridor solids in the working drawing and exports them as a tree of containers.
 * GetCorridorsolidIds scans every 3D solid, keeps those that IsCorridorSolid accepts by their
 * property set definition names, and copies corridor name, region, code, stations, description and
 * side from their property values into ExportableCorridor records. ExportCorridors then walks the
 * model's corridors in one transaction and skips those whose family member is not marked for
 * export. It places each remaining solid's object under a container per corridor name, and below
 * that under a region container or a station-range container. English and German names are both
 * checked, so either naming of the same sets and properties matches.
 */
namespace CPIXML.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AutoCAD.Extensions.DatabaseServices;
    using CPIXML.Model.Common;
    using CPIXML.Model.Export;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.Aec.DatabaseServices;
    using Autodesk.AutoCAD.Colors;
    using Autodesk.Aec.PropertyData.DatabaseServices;
    using Autodesk.Civil.ApplicationServices;

    /// <summary>
    /// CorridorsHandling class provide methods to export 3D Solids from corridors
    /// </summary>
    public class CorridorsHandling
    {
        // Define constants for Corridor Identity
        public const string CorridorIdentityEN = "Corridor Identity";
        /// <summary>
        /// Each EN/DE pair names one property set definition in English and in German.
        /// IsCorridorSolid compares against every constant here, so a new set name only counts once
        /// it is added to that test as well.
        /// </summary>
        public const string CorridorIdentityDE = "3D-Profilkörper-ID";

        // Define constants for Corridor Model Information
        public const string CorridorModelInfoEN = "Corridor Model Information";
        public const string CorridorModelInfoDE = "3D-Profilkörper-Modellinformationen";

        // Define constants for Corridor Shape Information
        public const string CorridorShapeInfoEN = "Corridor Shape Information";
        public const string CorridorShapeInfoDE = "Informationen zur Profilart des 3D-Profilkörpers";

        // Define Constant for Segmented Solid
        public const string SegmentedSolid = "CorridorSegmentedSolidProperties";

        /// <summary>
        /// Gets the corridorsolid ids.
        /// </summary>
        /// <param name="civilDoc">The civil document.</param>
        /// <returns>List of all corridors</returns>
        public static List<ExportableCorridor> GetCorridorsolidIds(CivilDocument civilDoc)
        {
            // Collects the ids of all 3D solids in the working database first; the filter down to
            // corridor solids runs on each solid inside the transaction.
            var solidIds = AutoCAD.Extensions.DatabaseServices.DatabaseExtensions.GetAllObjectIdsOfType<Solid3d>(HostApplicationServices.WorkingDatabase);
            var ListofCorridors = new List<ExportableCorridor>();
            TransactionHelper.Wrap(
                delegate (Transaction ta)
                {
                    foreach (AutoCAD.Extensions.DatabaseServices.ObjectId<Solid3d> solidId in solidIds)
                    {
                        // Each solid is opened read-only, because this scan only reads the
                        // drawing.
                        Solid3d Solid = solidId.GetObject(OpenMode.ForRead);
                        if (IsCorridorSolid(Solid, ta))
                        {
                            // The record is created before any property is read. A field whose
                            // property is never found keeps whatever value ExportableCorridor
                            // starts with.
                            ExportableCorridor corridor = new ExportableCorridor(solidId);
                            foreach (ObjectId psid in PropertyDataServices.GetPropertySets(Solid))
                            {
                                PropertySet ps = ta.GetObject(psid, OpenMode.ForRead, false, false) as PropertySet;
                                PropertySetDefinition pd = ta.GetObject(ps.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;
                                foreach (PropertyDefinition propertyDefinition in pd.Definitions)
                                {
                                    // An empty catch means a value that the set no longer holds
                                    // or that fails to convert leaves its field unset, and
                                    // reading carries on with the next property.
                                    try
                                    {
                                        // Every property set of the solid is read, so if two sets
                                        // hold a property with the same name, the later set's
                                        // value overwrites the earlier one.
                                        int propId = ps.PropertyNameToId(propertyDefinition.Name);
                                        var propValue = ps.GetAt(propId);
                                        // Names are compared exactly and are case-sensitive, so
                                        // English and German spellings are listed separately;
                                        // "CodeName" and "Codename" are both needed.
                                        if (propertyDefinition.Name == "CorridorName" || propertyDefinition.Name == "3DProfilkörpername")
                                        {
                                            corridor.CorridorName = propValue.ToString();
                                        }
                                        else if (propertyDefinition.Name == "RegionName" || propertyDefinition.Name == "Bereichsname")
                                        {
                                            corridor.RegionName = propValue.ToString();
                                        }
                                        else if (propertyDefinition.Name == "CodeName" || propertyDefinition.Name == "Codename")
                                        {
                                            corridor.CodeName = propValue.ToString();
                                        }
                                        else if (propertyDefinition.Name == "cpiStartStation")
                                        {
                                            // Stations are kept as text and later joined into a
                                            // container name; for example, start "100" and end
                                            // "200" give "100-200".
                                            corridor.SegmentStartStation = propValue.ToString();
                                        }
                                        else if (propertyDefinition.Name == "cpiEndStation")
                                        {
                                            corridor.SegmentEndStation = propValue.ToString();
                                        }
                                        else if (propertyDefinition.Name == "CorridorDesc" || propertyDefinition.Name == "3DProfilkörperbeschr")
                                        {
                                            corridor.Description = propValue.ToString();
                                        }
                                        else if (propertyDefinition.Name == "Seite" || propertyDefinition.Name == "Side")
                                        {
                                            corridor.Side = propValue.ToString();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            // Every corridor solid is added, even when none of its properties
                            // matched a known name.
                            ListofCorridors.Add(corridor);
                        }
                    }
                }, false, false, false);
            // Returns an empty list when the drawing has no corridor solids.
            return ListofCorridors;
        }

        /// <summary>
        /// Exports the corridors.
        /// </summary>
        /// <param name="cpicontainerfile">The cpicontainerfile.</param>
        /// <param name="model">The export model.</param>
        public static void ExportCorridors(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            // With no corridors in the model, nothing is added to the container file.
            if (model.Corridors.Count() > 0)
            {
                // The second argument joins the drawing name and the enum name; a drawing "Site"
                // gives "Site::Corridors".
                CpiContainer cpicontainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + CpiObjectType.Corridors.ToString());
                cpicontainer.Name = CpiObjectType.Corridors.ToString();

                List<CpiContainer> CorridorContainer = new List<CpiContainer>();
                TransactionHelper.Wrap(
                    delegate (Transaction ta)
                    {
                        ta.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead);

                        foreach (ExportableCorridor exportableCorridor in model.Corridors)
                        {
                            // This prefix becomes the corridor container's id, and with suffixes
                            // added, the region and segment container ids and the object id.
                            string cpiId = model.DrawingName + "::" + exportableCorridor.CorridorName;
                            Solid3d solid = (Solid3d)ta.GetObject(exportableCorridor.ObjectId.OId, OpenMode.ForRead);

                            // Finds the family whose name is the corridor name, then the member
                            // whose ToolTip is the corridor name and whose Name is the region.
                            // First() throws if either is missing, so every corridor needs both. A
                            // member with Export false is skipped before any object or container
                            // is made.
                            if (model.Families_Corridor.Where(f => f.Name == exportableCorridor.CorridorName)
                                .First()
                                .Members.Where(f => f.ToolTip == exportableCorridor.CorridorName && f.Name == exportableCorridor.RegionName)
                                .First()
                                .Export == false)
                            {
                                continue;
                            }

                            // Create cpiobject
                            string cpiobjectId = cpiId + "_" + exportableCorridor.ObjectId.OId.Handle.Value.ToString();
                            CpiObject cpiobject = new CpiObject(CpiId.GetId(), cpiobjectId);
                            // The display name is the code followed by the side; for example,
                            // "Top" and "Left" give "Top Left".
                            cpiobject.CpiObjectName = exportableCorridor.CodeName + " " + exportableCorridor.Side;
                            // The solid's area is stored on the exportable record, not on the
                            // exported object.
                            exportableCorridor.Area = solid.Area;
                            cpiobject.objectType = CpiObjectType.Corridors;
                            SetProperties(cpiobject);
                            cpiobject.SetDBDBIMKeyProperty(exportableCorridor.ObjectId, cpiobject);
                            // Searches the active Civil document's corridors for the first one
                            // with the same name and copies its extended data into the object's
                            // properties. If no corridor matches, none are added.
                            foreach (ObjectId cId in CivilApplication.ActiveDocument.CorridorCollection)
                            {
                                Autodesk.Civil.DatabaseServices.Corridor corridor = ta.GetObject(cId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Corridor;
                                if (corridor.Name == exportableCorridor.CorridorName)
                                {
                                    CivilHelper.SetExtendedDataProperties(corridor, cpiobject.Properties, ta);
                                    break;
                                }
                            }

                            // The code name is passed along with the solid's layer, block and
                            // colour when the layer information is set.
                            cpiobject.SetLayerInfo(solid.LayerId, solid.BlockId, ta, solid.Color, exportableCorridor.CodeName);

                            // Create subcontainer for each corridor
                            if (!CorridorContainer.Where(n => n.Name == exportableCorridor.CorridorName).Any())
                            {
                                CpiContainer newCorridorContainer = new CpiContainer(CpiId.GetId(), cpiId);
                                newCorridorContainer.Name = exportableCorridor.CorridorName;
                                CorridorContainer.Add(newCorridorContainer);
                            }

                            // A solid with neither station belongs to its region, any other to
                            // its station range.
                            bool regionSolid = string.IsNullOrEmpty(exportableCorridor.SegmentStartStation) && string.IsNullOrEmpty(exportableCorridor.SegmentEndStation);

                            // Create subcontainer for region web feature
                            if (!CorridorContainer.Where(n => n.Name == exportableCorridor.CorridorName).FirstOrDefault().SubContainers.Where(s => s.Name == exportableCorridor.RegionName).Any() && regionSolid)
                            {
                                CpiContainer regionContainer = new CpiContainer(CpiId.GetId(), cpiId + "_" + exportableCorridor.RegionName);
                                regionContainer.Name = exportableCorridor.RegionName;
                                CorridorContainer.Where(n => n.Name == exportableCorridor.CorridorName).FirstOrDefault().SubContainers.Add(regionContainer);
                            }
                            else if (!regionSolid && !CorridorContainer.Where(n => n.Name == exportableCorridor.CorridorName).FirstOrDefault().SubContainers.Where(s => s.Name == exportableCorridor.SegmentStartStation + "-" + exportableCorridor.SegmentEndStation).Any())
                            {
                                CpiContainer segmentContainer = new CpiContainer(CpiId.GetId(), cpiId + "_" + exportableCorridor.SegmentStartStation + "-" + exportableCorridor.SegmentEndStation);
                                segmentContainer.Name = exportableCorridor.SegmentStartStation + "-" + exportableCorridor.SegmentEndStation;
                                CorridorContainer.Where(n => n.Name == exportableCorridor.CorridorName).FirstOrDefault().SubContainers.Add(segmentContainer);
                            }

                            // The solid's own extended data is added after the corridor's, so the
                            // object carries both.
                            CivilHelper.SetExtendedDataProperties(solid, cpiobject.Properties, ta);

                            cpiobject.VertixofEachFace = SolidHelper.GetFacesWithVertices(solid);
                            cpiobject.CpiObjectTransformation(model);
                            // Add CpiObject
                            if (regionSolid)
                            {
                                CorridorContainer.Where(c => c.Name == exportableCorridor.CorridorName).FirstOrDefault().SubContainers.Where(s => s.Name == exportableCorridor.RegionName).FirstOrDefault().Objects.Add(cpiobject);
                            }
                            else
                            {
                                CorridorContainer.Where(c => c.Name == exportableCorridor.CorridorName).FirstOrDefault().SubContainers.Where(s => s.Name == exportableCorridor.SegmentStartStation + "-" + exportableCorridor.SegmentEndStation).FirstOrDefault().Objects.Add(cpiobject);
                            }
                        }
                    }, false, false, false);
                // The corridor containers built here replace the top container's subcontainers.
                cpicontainer.SubContainers = CorridorContainer;

                // Add CpiContainer
                if (cpicontainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(cpicontainer);
                }
            }
        }

        /// <summary>
        /// Sets the properties.
        /// </summary>
        /// <param name="cpiobject">The cpiobject.</param>
        private static void SetProperties(CpiObject cpiobject)
        {
            // sets native properties for later use on REST api.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "default" });
            // The block classes write "block" under the same property name, which sets corridor
            // objects apart from blocks.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "corridor" });
        }

        /// <summary>
        /// Is it a coridorsolid
        /// </summary>
        /// <param name="sol">The solid</param>
        /// <param name="ta">Transaction</param>
        /// <returns>true or false</returns>
        public static bool IsCorridorSolid(Solid3d sol, Transaction ta)
        {
            // Returns true at the first property set whose definition name equals one of the seven
            // constants. A solid with no property sets returns false.
            bool result = false;

            foreach (ObjectId psid in PropertyDataServices.GetPropertySets(sol))
            {
                PropertySet ps = (PropertySet)ta.GetObject(psid, OpenMode.ForRead, false, false);
                PropertySetDefinition pd = ta.GetObject(ps.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;

                if (pd.Name == CorridorModelInfoEN || pd.Name == CorridorModelInfoDE || pd.Name == CorridorShapeInfoEN || pd.Name == CorridorShapeInfoDE || pd.Name == CorridorIdentityEN || pd.Name == CorridorIdentityDE || pd.Name == SegmentedSolid)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
