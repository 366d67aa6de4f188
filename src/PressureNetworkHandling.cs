/*
 * Reads Civil 3D pressure pipe networks from the drawing database and turns them into CPI
 * containers and objects for export. GetNetworkIds lists the networks that have at least one part,
 * and ExportPressureNetwork walks the networks chosen in the ExportModel inside one transaction.
 * For each exported network it builds a container with sub-containers for appurtenances, fittings
 * and pipes. Each part's 3D body becomes a CpiObject through GetCpiObject, and SetCPIProperties
 * and SetPressurePartProperties then attach name/value properties to it. When the model asks for
 * it, property set definitions are created and the part solids are also written into the drawing
 * through PressureNetworkSolids.
 */
using AutoCAD.Extensions.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CPIXML.Model
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state apart from the objects
    /// passed in.
    /// </summary>
    public class PressureNetworkHandling
    {
        /// <summary>
        /// Get All Pressure Pipe Network Id from Civildocument
        /// </summary>
        /// <param name="civilDoc"></param>
        /// <returns></returns>
        public static List<ExportablePressureNetwork> GetNetworkIds(CivilDocument civilDoc)
        {
            // The lambda given to TransactionHelper.Wrap fills this list, and the list is returned
            // afterwards; with no qualifying networks it comes back empty rather than null.
            var ListofNetwork = new List<ExportablePressureNetwork>();
            // this is a wrap using AutoCAD.Extensions.DatabaseServices.

            TransactionHelper.Wrap(ta =>
            {
                var ids = civilDoc.GetPressurePipeNetworkIds();
                foreach (ObjectId objectId in ids)
                {
                    // The network is opened ForRead only, because its name, description and part
                    // id lists are all that is read here.
                    var network = (PressurePipeNetwork)ta.GetObject(objectId, OpenMode.ForRead);

                    // The untyped id is cast to the typed ObjectId<PressurePipeNetwork> from the
                    // extensions library; ExportPressureNetwork later reopens the network through
                    // its OId.
                    var exportableNetwork = new ExportablePressureNetwork((ObjectId<PressurePipeNetwork>)objectId);
                    exportableNetwork.NetworkName = network.Name;
                    exportableNetwork.NetworkDescription = network.Description;
                    // Avoiding Empty Network
                    if (network.GetAppurtenanceIds().Count > 0 || network.GetFittingIds().Count > 0 || network.GetPipeIds().Count > 0)
                    {
                        // A network is kept if any one of the three id lists is non-empty, e.g. 0
                        // appurtenances, 0 fittings and 2 pipes is kept, while 0/0/0 is dropped.
                        ListofNetwork.Add(exportableNetwork);
                    }

                }
            });
            // Entries come back in the order GetPressurePipeNetworkIds returned the ids.
            return ListofNetwork;
        }

        /// <summary>
        /// Adding Pressure Network in CpiContainer File
        /// </summary>
        /// <param name="cpicontainerfile"></param>
        /// <param name="model"></param>
        public static void ExportPressureNetwork(CpiContainerFile cpicontainerfile, ExportModel model)
        {

            // These are the networks the caller put into the model, normally entries built by
            // GetNetworkIds.
            var ListOfPipeNetworkIds = model.PressureNetworks;
            // With no networks selected, no transaction is opened and the container file is left
            // as it was.
            if (ListOfPipeNetworkIds.Count() > 0)
            {
                // this is a wrap using AutoCAD.Extensions.DatabaseServices.
                TransactionHelper.Wrap(ta =>
                {

                    // The top container's external id joins the drawing name and the type name,
                    // e.g. DrawingName "Site" gives "Site::PressurePipeNetwork".
                    CpiContainer pipecontainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + CpiObjectType.PressurePipeNetwork.ToString());
                    pipecontainer.Name = CpiObjectType.PressurePipeNetwork.ToString();
                    foreach (ExportablePressureNetwork exportableNetwork in ListOfPipeNetworkIds)
                    {
                        // Each network is reopened by the id stored in its exportable entry, so
                        // that id has to still be valid in this database.
                        PressurePipeNetwork pipenetwork = (PressurePipeNetwork)ta.GetObject(exportableNetwork.ObjectId.OId, OpenMode.ForRead);
                        // The family entry is looked up by network name. First throws when no
                        // entry has that name, so every exported network needs a matching entry.
                        // When several entries share the name, only the first one counts.
                        var exportNetwork = model.Families_PressureNetwork.Where(f => f.Name == pipenetwork.Name).First().Export;

                        // A network whose family entry has Export set to false gets no container
                        // at all, and none of its parts are read.
                        if (exportNetwork != false)
                        {
                            #region make new container
                            // The handle value is appended so that two networks with the same name
                            // still get distinct ids, e.g. "Site::Water_6789". The category
                            // sub-containers below reuse this id as their prefix.
                            string NetworkContainerID = model.DrawingName + "::" + pipenetwork.Name + "_" + pipenetwork.ObjectId.Handle.Value;
                            CpiContainer pipenetworkcontainer = new CpiContainer(CpiId.GetId(), NetworkContainerID);
                            pipenetworkcontainer.Name = pipenetwork.Name;
                            #endregion



                            #region To Create Solids in Drawing
                            // These definition calls run once for every exported network and
                            // always before any part solid is added to the drawing, so the
                            // Add...SolidsInDrawing calls below come after them.
                            if (model.AddPNetworkSolids == true)
                            {
                                PressureNetworkSolids.AddingPropertysetDefinationPipe(ta);
                                PressureNetworkSolids.AddingPropertysetDefinationFitting(ta);
                                PressureNetworkSolids.AddingPropertysetDefinationAppurtenance(ta);
                            }
                            #endregion


                            #region From Appurtance.
                            // An appurtenance sub-container is made only when the network has
                            // appurtenances; the same guard is used for fittings and pipes.
                            if (pipenetwork.GetAppurtenanceIds().Count > 0)
                            {
                                // The id suffix keeps the three category containers of one network
                                // apart, e.g. "Site::Water_6789_Appurtenance".
                                CpiContainer pipefamilycontainer = new CpiContainer(CpiId.GetId(), NetworkContainerID + "_Appurtenance");
                                pipefamilycontainer.Name = CpiObjectType.Appurtenance.ToString();
                                var AppurtenanceIds = pipenetwork.GetAppurtenanceIds();

                                foreach (ObjectId objectId in AppurtenanceIds)
                                {
                                    // Everything for one appurtenance sits in this try with an
                                    // empty catch. Any exception, including a failing cast or a
                                    // throwing property getter, silently drops that appurtenance,
                                    // and the loop moves on to the next one. The fitting and pipe
                                    // loops have no such guard, so an exception there leaves
                                    // ExportPressureNetwork.
                                    try
                                    {
                                        PressureAppurtenance appurtenance = (PressureAppurtenance)ta.GetObject(objectId, OpenMode.ForRead);

                                        //Creating Solid
                                        var sol = appurtenance.Get3dBody();

                                        // The part id is the drawing name, the network name, the
                                        // part name and the handle value, e.g.
                                        // "Site::Water_Valve1_7001". The handle keeps parts with
                                        // equal names unique.
                                        string AppurtenanceID = model.DrawingName + "::" + pipenetwork.Name + "_" + appurtenance.Name + "_" + appurtenance.ObjectId.Handle.Value;

                                        // GetCpiObject pulls face vertices from the body and
                                        // applies the model's transformation before any properties
                                        // are set.
                                        var AppurtenanceCPIObject = GetCpiObject(AppurtenanceID, CpiObjectType.Appurtenance, sol, model, appurtenance.Name);

                                        // A part whose body yields no faces is left out of the
                                        // export and is not added to the drawing. Its solid is
                                        // still disposed below.
                                        if (AppurtenanceCPIObject.VertixofEachFace.Count > 0)
                                        {

                                            #region To Create Solids in Drawing
                                            if (model.AddPNetworkSolids == true)
                                            {
                                                // The appurtenance solid is written to the drawing
                                                // only after the definitions above have been set up
                                                // for this network.
                                                PressureNetworkSolids.AddAppurtenanceSolidsInDrawing(appurtenance, pipenetwork, sol, ta);
                                            }
                                            #endregion


                                            // The object is added to the container first and then
                                            // filled in; every later call changes that same
                                            // instance.
                                            pipefamilycontainer.Objects.Add(AppurtenanceCPIObject);

                                            // The fixed properties come first, then the catalog
                                            // part data. A failure in part data is ignored here,
                                            // so the fixed properties already added stay on the
                                            // object.
                                            SetCPIProperties(AppurtenanceCPIObject, CpiObjectType.Appurtenance, appurtenance);
                                            try
                                            {
                                                SetPressurePartProperties(AppurtenanceCPIObject, CpiObjectType.Appurtenance, appurtenance);
                                            }
                                            catch { }
                                            // Extended data is appended to the same Properties
                                            // list, after the part data properties.
                                            CivilHelper.SetExtendedDataProperties(appurtenance, AppurtenanceCPIObject.Properties, ta);

                                            // This sets the key property from the part's ObjectId,
                                            // and the next call adds layer, block and color
                                            // information through the open transaction.
                                            AppurtenanceCPIObject.SetDBDBIMKeyProperty(appurtenance.ObjectId, AppurtenanceCPIObject);
                                            AppurtenanceCPIObject.SetLayerInfo(appurtenance.LayerId, appurtenance.BlockId, ta, appurtenance.Color);
                                        }
                                        // The body is disposed once its faces have been read and
                                        // any drawing solid has been made from it.
                                        sol.Dispose();
                                    }
                                    catch { }
                                }
                                // The category container is attached even if none of its parts
                                // yielded faces, so it can be empty.
                                pipenetworkcontainer.SubContainers.Add(pipefamilycontainer);
                            }
                            #endregion


                            #region From Fitting.
                            // The fittings are processed the same way as the appurtenances, but
                            // without the per-part try. A failing cast or Get3dBody here stops the
                            // whole export.
                            if (pipenetwork.GetFittingIds().Count > 0)
                            {
                                CpiContainer pipefamilycontainer = new CpiContainer(CpiId.GetId(), NetworkContainerID + "_Fitting");
                                // The container is named "PressureFitting", while the external id
                                // suffix is "_Fitting".
                                pipefamilycontainer.Name = CpiObjectType.PressureFitting.ToString();
                                var FittingIds = pipenetwork.GetFittingIds();

                                foreach (ObjectId objectId in FittingIds)
                                {
                                    // Every id in GetFittingIds is cast straight to
                                    // PressureFitting. Any other type throws InvalidCastException.
                                    PressureFitting PFit = (PressureFitting)ta.GetObject(objectId, OpenMode.ForRead);

                                    //Creating Solid
                                    var sol = PFit.Get3dBody();

                                    string FittingID = model.DrawingName + "::" + pipenetwork.Name + "_" + PFit.Name + "_" + PFit.ObjectId.Handle.Value;

                                    // The object type passed here also chooses the fitting branch
                                    // in SetCPIProperties, so it has to match the part's real
                                    // class.
                                    var FittingCPIObject = GetCpiObject(FittingID, CpiObjectType.PressureFitting, sol, model, PFit.Name);

                                    if (FittingCPIObject.VertixofEachFace.Count > 0)
                                    {

                                        #region To Create Solids in Drawing
                                        if (model.AddPNetworkSolids == true)
                                        {
                                            // This call runs only when AddPNetworkSolids is true
                                            // and the face check above passed.
                                            PressureNetworkSolids.AddFittingSolidsInDrawing(PFit, pipenetwork, sol, ta);
                                        }
                                        #endregion

                                        pipefamilycontainer.Objects.Add(FittingCPIObject);

                                        SetCPIProperties(FittingCPIObject, CpiObjectType.PressureFitting, PFit);
                                        try
                                        {
                                            // Part data failures for a fitting are swallowed, just
                                            // as for appurtenances.
                                            SetPressurePartProperties(FittingCPIObject, CpiObjectType.PressureFitting, PFit);
                                        }
                                        catch { }
                                        CivilHelper.SetExtendedDataProperties(PFit, FittingCPIObject.Properties, ta);

                                        FittingCPIObject.SetDBDBIMKeyProperty(PFit.ObjectId, FittingCPIObject);
                                        FittingCPIObject.SetLayerInfo(PFit.LayerId, PFit.BlockId, ta, PFit.Color);
                                    }
                                    // The solid is disposed whether or not the fitting was
                                    // exported.
                                    sol.Dispose();

                                }

                                // The fittings sub-container is attached even when it ends up
                                // holding no objects.
                                pipenetworkcontainer.SubContainers.Add(pipefamilycontainer);
                            }
                            #endregion


                            #region From Pipe.
                            // Pipes come last, so inside each network container the sub-containers
                            // are ordered appurtenance, fitting, pipe.
                            if (pipenetwork.GetPipeIds().Count > 0)
                            {
                                CpiContainer pipefamilycontainer = new CpiContainer(CpiId.GetId(), NetworkContainerID + "_Pipe");
                                pipefamilycontainer.Name = CpiObjectType.PressurePipe.ToString();

                                var pipeIds = pipenetwork.GetPipeIds();


                                foreach (ObjectId objectId in pipeIds)
                                {
                                    // Each id is cast to PressurePipe, which SetCPIProperties
                                    // needs for its pipe branch to read start and end geometry.
                                    PressurePipe PPipe = (PressurePipe)ta.GetObject(objectId, OpenMode.ForRead);
                                    //Creating Solid
                                    var sol = PPipe.Get3dBody();

                                    string PipeId = model.DrawingName + "::" + pipenetwork.Name + "_" + PPipe.Name + "_" + PPipe.ObjectId.Handle.Value;

                                    // PressurePipe as the type makes SetCPIProperties add station,
                                    // diameter, slope and cover properties.
                                    var PipeCPIObject = GetCpiObject(PipeId, CpiObjectType.PressurePipe, sol, model, PPipe.Name);

                                    if (PipeCPIObject.VertixofEachFace.Count > 0)
                                    {
                                        #region To Create Solids in Drawing
                                        if (model.AddPNetworkSolids == true)
                                        {
                                            // The pipe solid is added to the drawing together with
                                            // its network, after the definitions from earlier.
                                            PressureNetworkSolids.AddPipeSolidsInDrawing(PPipe, pipenetwork, sol, ta);
                                        }
                                        #endregion
                                        pipefamilycontainer.Objects.Add(PipeCPIObject);

                                        SetCPIProperties(PipeCPIObject, CpiObjectType.PressurePipe, PPipe);
                                        try
                                        {
                                            // A failing part data read only loses the catalog
                                            // properties of this pipe.
                                            SetPressurePartProperties(PipeCPIObject, CpiObjectType.PressurePipe, PPipe);
                                        }
                                        catch { }
                                        CivilHelper.SetExtendedDataProperties(PPipe, PipeCPIObject.Properties, ta);

                                        PipeCPIObject.SetDBDBIMKeyProperty(PPipe.ObjectId, PipeCPIObject);
                                        PipeCPIObject.SetLayerInfo(PPipe.LayerId, PPipe.BlockId, ta, PPipe.Color);
                                    }
                                    // The solid is disposed whether or not the pipe was exported.
                                    sol.Dispose();

                                }
                                // The pipes sub-container is attached even when no pipe produced
                                // faces.
                                pipenetworkcontainer.SubContainers.Add(pipefamilycontainer);
                            }
                            #endregion
                            // The network container is attached even when it has no category
                            // sub-containers, for example when the network has no parts.
                            pipecontainer.SubContainers.Add(pipenetworkcontainer);
                        }


                    }
                    // The top container goes into the file only if at least one network was
                    // exported. When every network was skipped, nothing is written.
                    if (pipecontainer.SubContainers.Count > 0)
                    {
                        cpicontainerfile.Add(pipecontainer);
                    }


                });
            }
        }

        /// <summary>
        /// Getting CPIXML Object with Vertices
        /// </summary>
        /// <param name="externalID"></param>
        /// <param name="type"></param>
        /// <param name="sol"></param>
        /// <param name="model"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public static CpiObject GetCpiObject(string externalID, CpiObjectType type, Solid3d sol, Export.ExportModel model, string objectName)
        {
            // A fresh id comes from CpiId.GetId, and externalID is the readable id built by the
            // caller. The face vertices are taken from the solid when the object is created.
            CpiObject cpiObject = new CpiObject(CpiId.GetId(), externalID)
            {
                objectType = type,
                VertixofEachFace = SolidHelper.GetFacesWithVertices(sol)
            };

            // The transformation is applied only once the object has its type and face vertices.
            cpiObject.CpiObjectTransformation(model);
            cpiObject.CpiObjectName = objectName;
            return cpiObject;
        }

        /// <summary>
        /// Setting Properties in CPIXML
        /// </summary>
        /// <param name="cpiobject"></param>
        /// <param name="type"></param>
        /// <param name="part"></param>
        public static void SetCPIProperties(CpiObject cpiobject, CpiObjectType type, PressurePart part)
        {

            // The enum name is the middle of every key, e.g. PressurePipe gives
            // "cpixml_c3d_PressurePipe_name".
            string PressurePartTypename = type.ToString();
            // Every part gets "cpiComponentType" with the constant value "default", whatever its
            // type.
            cpiobject.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpiComponentType",
                Value = "default"
            });

            cpiobject.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_ComponentType",
                Value = PressurePartTypename
            });

            cpiobject.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_" + PressurePartTypename + "_name",
                Value = part.Name
            });

            // A null description adds no property, while an empty string is still added.
            if (part.Description != null)
            {
                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_description",
                    Value = part.Description
                });
            }

            cpiobject.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_" + PressurePartTypename + "_stylename",
                Value = part.StyleName
            });

            cpiobject.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_" + PressurePartTypename + "_networkname",
                Value = part.NetworkName
            });
            cpiobject.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_" + PressurePartTypename + "_material",
                Value = part.Material
            });

            // Reading the reference alignment or surface name can throw for some parts. Each read
            // has its own try, so only that one property is left out.
            try
            {
                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_referencealignment",
                    Value = part.ReferenceAlignmentName
                });
            }
            catch { }

            try
            {
                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_surface",
                    Value = part.ReferenceSurfaceName
                });
            }
            catch { }

            // The branch is picked from the type argument, not from the part itself. A mismatch
            // throws InvalidCastException outside any try. Types other than these three get only
            // the shared properties above.
            if (type == CpiObjectType.Appurtenance)
            {
                PressureAppurtenance PA = (PressureAppurtenance)part;
                // The X, Y and Z of the location become easting, northing and elevation, stored as
                // doubles in ValueDouble.
                Point3d location = PA.Location;
                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_easting",
                    ValueDouble = location.X
                });

                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_northing",
                    ValueDouble = location.Y
                });

                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_elevation",
                    ValueDouble = location.Z
                });

                // Station and offset are read separately because either getter can throw; a
                // failure omits just that key.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_insertionstation",
                        ValueDouble = PA.InsertionPointStation
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_insertionoffset",
                        ValueDouble = PA.InsertionPointOffset
                    });
                }
                catch { }
            }
            #region Fitting Properties
            else if (type == CpiObjectType.PressureFitting)
            {
                // The fitting branch mirrors the appurtenance branch with the same key suffixes,
                // only with the fitting type name in the key.
                PressureFitting PF = (PressureFitting)part;
                Point3d location = PF.Location;
                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_easting",
                    ValueDouble = location.X
                });

                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_northing",
                    ValueDouble = location.Y
                });

                cpiobject.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_" + PressurePartTypename + "_elevation",
                    ValueDouble = location.Z
                });
                // The fitting's insertion station and offset are optional in the same way; a
                // throwing getter skips the key.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_insertionstation",
                        ValueDouble = PF.InsertionPointStation
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_insertionoffset",
                        ValueDouble = PF.InsertionPointOffset
                    });
                }
                catch { }
            }
            #endregion

            #region Pipe Properties
            else if (type == CpiObjectType.PressurePipe)
            {
                // Start and end points give the plan coordinates. The elevations below come from
                // StartElevation and EndElevation, not from the point Z values.
                PressurePipe PPipe = (PressurePipe)part;
                Point3d startPoint = PPipe.StartPoint;
                Point3d endPoint = PPipe.EndPoint;

                // Every pipe value has its own try, so a getter that throws (for example, station
                // when the pipe has no reference alignment) drops only that key and the rest are
                // still added.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_start_easting",
                        ValueDouble = startPoint.X
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_start_northing",
                        ValueDouble = startPoint.Y
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_start_elevation",
                        ValueDouble = PPipe.StartElevation
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_end_easting",
                        ValueDouble = endPoint.X
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_end_northing",
                        ValueDouble = endPoint.Y
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_end_elevation",
                        ValueDouble = PPipe.EndElevation
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_wallthickness",
                        ValueDouble = PPipe.WallThickness
                    });
                }
                catch { }
                // The slope is stored as PPipe.Slope returns it, with no unit conversion.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_slope",
                        ValueDouble = PPipe.Slope
                    });
                }
                catch { }
                // The nominal, outer and inner diameters are stored as three separate keys, each
                // in the drawing's units as the API returns them.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_nominaldiameter",
                        ValueDouble = PPipe.NominalDiameter
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_outerdiameter",
                        ValueDouble = PPipe.OuterDiameter
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_innerdiameter",
                        ValueDouble = PPipe.InnerDiameter
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_length3dcentertocenter",
                        ValueDouble = PPipe.Length3DCenterToCenter
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_length2dcentertocenter",
                        ValueDouble = PPipe.Length2DCenterToCenter
                    });
                }
                catch { }
                // Start and end stations are added in the same way, and a getter failure omits
                // only that station.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_startstation",
                        ValueDouble = PPipe.StartStation
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_endstation",
                        ValueDouble = PPipe.EndStation
                    });
                }
                catch { }
                // Maximum and minimum cover are stored as the last pipe properties.
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_maxcover",
                        ValueDouble = PPipe.MaximumCover
                    });
                }
                catch { }
                try
                {
                    cpiobject.Properties.Add(new C3DSolidProperties()
                    {
                        Name = "cpixml_c3d_" + PressurePartTypename + "_mincover",
                        ValueDouble = PPipe.MinimumCover
                    });
                }
                catch { }
            }
            #endregion
        }

        /// <summary>
        /// Setting Pressurepart Properties in CPIXML
        /// </summary>
        /// <param name="cpiobject"></param>
        /// <param name="type"></param>
        /// <param name="part"></param>
        public static void SetPressurePartProperties(CpiObject cpiobject, CpiObjectType type, PressurePart part)
        {
            // The whole loop sits in one try, so an exception partway keeps the properties already
            // added and skips the remaining ones.
            try
            {
                var partTypeName = type.ToString();

                // PartData holds the catalog fields of the part; each field found by
                // GetAllPropertyIds becomes one property.
                var partData = part.PartData;
                var propertyIds = partData.GetAllPropertyIds();

                foreach (var propertyId in propertyIds)
                {
                    var PartProperty = partData.GetProperty(propertyId);
                    // Fields without a value are skipped and add no key.
                    if (PartProperty.HasValue)
                    {
                        // The exact runtime type decides where the value goes: a double goes to
                        // ValueDouble, a string to Value, and anything else is stored as its
                        // ToString text, e.g. a boxed int 3 becomes "3".
                        if (PartProperty.Value.GetType() == typeof(double))
                        {
                            // The key is the prefix and the part data field name joined by an
                            // underscore, e.g. "cpixml_c3d_PressureFitting_" followed by that
                            // field's Name.
                            cpiobject.Properties.Add(new C3DSolidProperties()
                            {
                                Name = "cpixml_c3d_" + partTypeName + "_" + PartProperty.Name,
                                ValueDouble = (double)PartProperty.Value
                            });
                        }
                        else if (PartProperty.Value.GetType() == typeof(string))
                        {
                            cpiobject.Properties.Add(new C3DSolidProperties()
                            {
                                Name = "cpixml_c3d_" + partTypeName + "_" + PartProperty.Name,
                                Value = (string)PartProperty.Value
                            });
                        }
                        else
                        {
                            // Values that are neither double nor string, such as ints or enums,
                            // are kept only as text, so a consumer gets no numeric value for them.
                            cpiobject.Properties.Add(new C3DSolidProperties()
                            {
                                Name = "cpixml_c3d_" + partTypeName + "_" + PartProperty.Name,
                                Value = PartProperty.Value.ToString()
                            });
                        }
                    }

                }


            }
            catch { }
        }



    }
}
