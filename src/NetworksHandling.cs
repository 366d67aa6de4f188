/*
 * Lists a Civil 3D drawing's pipe networks and exports their structures and pipes into a nested
 * container tree added to a CPI container file. GetNetworkIds returns only networks holding at
 * least one pipe or structure. ExportPipe builds one top container for all networks, one child per
 * exported network, and under that a structure container and a pipe container; each part becomes
 * an object whose solid, name-keyed properties, extended data, key and layer are set through the
 * helpers below and others it calls. When AddNetworkSolids is on, it also has NetworkSolids place
 * a property-tagged copy of each part's solid in model space.
 */
using AutoCAD.Extensions.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System.Collections.Generic;
using System.Linq;
namespace CPIXML.Model
{
    public class NetworksHandling
    {
        /// <summary>
        /// Get All The Networks from A Civil Document
        /// </summary>
        /// <param name="civilDoc"></param>
        /// <returns>
        /// List Of ExportableNetwork
        /// </returns>
        public static List<ExportableNetwork> GetNetworkIds(CivilDocument civilDoc)
        {
            // Filled inside the wrapped transaction and returned after it; each entry keeps the
            // network's id, name and description.
            List<ExportableNetwork> ListofNetwork = new List<ExportableNetwork>();
            TransactionHelper.Wrap(ta =>
            {
                ObjectIdCollection ids = civilDoc.GetPipeNetworkIds();
                foreach (ObjectId id in ids)
                {
                    Network item = ta.GetObject(id, OpenMode.ForRead) as Network;
                    ExportableNetwork exportableNetwork = new ExportableNetwork(id)
                    {
                        NetworkName = item.Name,
                        NetworkDescription = item.Description
                    };
                    // A network with neither pipes nor structures is still opened but left out of
                    // the list.
                    if (item.GetPipeIds().Count > 0 || item.GetStructureIds().Count > 0)
                    {
                        ListofNetwork.Add(exportableNetwork);
                    }
                }
            });
            return ListofNetwork;
        }

        /// <summary>
        /// Initiates Export Of Pipe And Structures From A Network
        /// </summary>
        /// <param name="cpicontainerfile"></param>
        /// <param name="model"></param>
        public static void ExportPipe(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            // With no networks selected nothing is opened and the file is left unchanged.
            if (model.Networks.Count() > 0)
            {
                TransactionHelper.Wrap(ta =>
                {
                    // One top container named PipeNetworks collects every exported network; its id
                    // is the drawing name plus "::PipeNetworks".
                    CpiContainer cpiContainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + CpiObjectType.PipeNetworks.ToString());
                    cpiContainer.Name = CpiObjectType.PipeNetworks.ToString();

                    foreach (ExportableNetwork item in model.Networks)
                    {
                        Network network = ta.GetObject(item.ObjectId.OId, OpenMode.ForRead) as Network;
                        // Finds the network's family entry by name; First throws when no entry has
                        // that name, so every network in model.Networks needs one. The network is
                        // skipped only when that entry's Export is false.
                        if (model.Families_Network.Where(f => f.Name == network.Name).First().Export!=false)
                        {
                        // Ids are built from the drawing name, network name and handle value; for
                        // drawing "Site", network "Storm" and handle value 418 this gives
                        // "Site::Storm_418", and the child containers below add "_Structure" or
                        // "_Pipe".
                        CpiContainer networkContainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + network.Name + "_" + network.ObjectId.Handle.Value);
                        networkContainer.Name = network.Name;
                         
                        if (model.AddNetworkSolids)
                        {
                            // Both definitions are ensured before any solid gets a set attached;
                            // their existence checks make repeating this for each network
                            // harmless.
                            NetworkSolids.AddingPropertysetDefinationPipe(ta);
                            NetworkSolids.AddingPropertysetDefinationStructure(ta);
                        }
                        
                        // Structure
                        if (network.GetStructureIds().Count > 0)
                        {
                            // Structures are handled before pipes, so the structure container is
                            // the first child when both exist.
                            CpiContainer structureContainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + network.Name + "_" + network.ObjectId.Handle.Value + "_Structure");
                            structureContainer.Name = CpiObjectType.Structures.ToString();

                            foreach (ObjectId structureId in network.GetStructureIds())
                            {
                                Structure structure = ta.GetObject(structureId, OpenMode.ForRead) as Structure;
                                // The same body feeds both the drawing copy and the exported
                                // object and is disposed at the end of the iteration; the drawing
                                // holds a clone, so disposing it does not remove that entity.
                                Autodesk.AutoCAD.DatabaseServices.Solid3d structureSolidBody = structure.Solid3dBody;
                                if (model.AddNetworkSolids)
                                {
                                    NetworkSolids.AddStructureSolidsInDrawing(structure, network, structureSolidBody, ta);
                                }

                                // The object id adds the part's name and handle to the network
                                // name, for example "Site::Storm_MH1_530".
                                CpiObject structureObject = PressureNetworkHandling.GetCpiObject(model.DrawingName + "::" + network.Name + "_" + structure.Name + "_" + structure.ObjectId.Handle.Value, CpiObjectType.Structures, structureSolidBody, model, structure.Name);
                                structureContainer.Objects.Add(structureObject);
                                // Name-keyed properties are appended first, then extended data,
                                // then the key and layer info, all on the same object.
                                SetPropertiesStructure(structureObject, network, structure);

                                CivilHelper.SetExtendedDataProperties(structure, structureObject.Properties, ta);
                                structureObject.SetDBDBIMKeyProperty(structure.ObjectId, structureObject);
                                structureObject.SetLayerInfo(structure.LayerId, structure.BlockId, ta, structure.Color);
                                structureSolidBody.Dispose();
                            }
                            networkContainer.SubContainers.Add(structureContainer);
                        }

                        // Pipe
                        if (network.GetPipeIds().Count > 0)
                        {
                            CpiContainer pipeContainer = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + network.Name + "_" + network.ObjectId.Handle.Value + "_Pipe");
                            pipeContainer.Name = CpiObjectType.Pipes.ToString();

                            foreach (ObjectId pipeId in network.GetPipeIds())
                            {
                                Pipe pipe = ta.GetObject(pipeId, OpenMode.ForWrite) as Pipe;
                                Autodesk.AutoCAD.DatabaseServices.Solid3d pipeSolidBody = pipe.Solid3dBody;
                                if (model.AddNetworkSolids)
                                {
                                    NetworkSolids.AddPipeSolidsInDrawing(pipe, network, pipeSolidBody, ta);
                                }

                                // Pipe objects follow the same steps as structures, with the Pipes
                                // type and the pipe property set.
                                CpiObject pipeObject = PressureNetworkHandling.GetCpiObject(model.DrawingName + "::" + network.Name + "_" + pipe.Name + "_" + pipe.ObjectId.Handle.Value, CpiObjectType.Pipes, pipeSolidBody, model, pipe.Name);
                                pipeContainer.Objects.Add(pipeObject);
                                SetPropertiespipe(pipeObject, network, pipe);

                                CivilHelper.SetExtendedDataProperties(pipe, pipeObject.Properties, ta);
                                pipeObject.SetDBDBIMKeyProperty(pipe.ObjectId, pipeObject);
                                pipeObject.SetLayerInfo(pipe.LayerId, pipe.BlockId, ta, pipe.Color);
                                pipeSolidBody.Dispose();
                            }
                            networkContainer.SubContainers.Add(pipeContainer);
                        }
                        cpiContainer.SubContainers.Add(networkContainer);
                    }
                    }
                    // If every network was skipped by its family flag this container is empty and
                    // nothing is added to the file.
                    if (cpiContainer.SubContainers.Count > 0)
                    {
                        cpicontainerfile.Add(cpiContainer);
                    }
                });
            }
        }

        /// <summary>
        /// Add Different Structures Propertys to the object
        /// </summary>
        /// <param name="cpiobject"></param>
        /// <param name="structure"></param>
        public static void SetPropertiesStructure(CpiObject cpiobject, Network network, Structure structure)
        {
            // Default
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "default" });

            // Every structure object gets the shared default component type plus a component type
            // of "structure", which differs from the "pipe" value written for pipes.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "structure" });

            //structure
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_name", Value = structure.Name });
            // A null description is left out rather than written.
            if (structure.Description != null)
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_description", Value = structure.Description });
            }
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_stylename", Value = structure.StyleName });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_networkname", Value = network.Name });
            // Values are written as read from the structure and tagged "m"; no unit conversion
            // happens here.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_height", ValueDouble = structure.Height, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_boundingshape", Value = structure.BoundingShape.ToString() });
            // Only a cylindrical structure reports DiameterOrWidth as inner diameter; any other
            // bounding shape writes the same value as inner width.
            if (structure.BoundingShape == BoundingShapeType.Cylinder)
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_innerdiameter", ValueDouble = structure.DiameterOrWidth, Unit = "m" });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_innerwidth", ValueDouble = structure.DiameterOrWidth, Unit = "m" });
            }
            // If reading InnerLength or WallThickness throws, that property is left out and the
            // rest are still written.
            try
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_innerlength", ValueDouble = structure.InnerLength, Unit = "m" });
            }
            catch
            {
            }
            try
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_wallthickness", ValueDouble = structure.WallThickness, Unit = "m" });
            }
            catch
            {
            }
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_structure_material", Value = structure.Material });
        }

        /// <summary>
        /// Add Different Pipes Propertys to the object
        /// </summary>
        /// <param name="cpiobject"></param>
        /// <param name="network"></param>
        /// <param name="pipe"></param>
        public static void SetPropertiespipe(CpiObject cpiobject, Network network, Pipe pipe)
        {
            // Default
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "default" });

            //pipe
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "pipe" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_name", Value = pipe.Name });
            // As for structures, a null description is skipped.
            if (pipe.Description != null)
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_description", Value = pipe.Description });
            }
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_stylename", Value = pipe.StyleName });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_networkname", Value = network.Name });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_material", Value = pipe.Material });
            // The center-to-center 3D length maps to length_middle_middle and the length to inside
            // edges maps to length_structure_structure.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_length_middle_middle", ValueDouble = pipe.Length3DCenterToCenter, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_length_structure_structure", ValueDouble = pipe.Length3DToInsideEdge, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_crosssectionalshape", Value = pipe.CrossSectionalShape.ToString() });
            // Only a circular section reports inner and outer diameter. Other shapes report inner
            // width and inner height.
            if (pipe.CrossSectionalShape == SweptShapeType.Circular)
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_innerdiameter", ValueDouble = pipe.InnerDiameterOrWidth, Unit = "m" });
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_outerdiameter", ValueDouble = pipe.OuterDiameterOrWidth, Unit = "m" });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_innerwidth", ValueDouble = pipe.InnerDiameterOrWidth, Unit = "m" });
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_innerheight", ValueDouble = pipe.InnerHeight, Unit = "m" });
            }
            // Wall thickness is written whatever the cross-sectional shape.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_pipe_wallthickness", ValueDouble = pipe.WallThickness, Unit = "m" });
        }
    }
}
