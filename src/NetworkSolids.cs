/*
 * Creates two Civil 3D property set definitions, one for pipe solids and one for structure solids,
 * and fills them on copies of network part solids placed in model space.
 * AddingPropertysetDefinationPipe and AddingPropertysetDefinationStructure must run first in the
 * caller's transaction; each builds its definition from a name-and-type table and does nothing
 * when a definition of that name already exists. AddPipeSolidsInDrawing and
 * AddStructureSolidsInDrawing then clone a part's solid into model space, attach the named set by
 * looking up its definition id, and copy the part's values into the matching property slots. All
 * database access goes through the transaction the caller passes in.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using DataType = Autodesk.Aec.PropertyData.DataType;
using AutoCAD.Extensions.DatabaseServices;
using CivilObject = Autodesk.Civil.DatabaseServices.Entity;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Point3dCollection = Autodesk.AutoCAD.Geometry.Point3dCollection;
using Autodesk.Civil.DatabaseServices;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
namespace CPIXML.Model
{
    public class NetworkSolids
    {
        /// <summary>
        /// Dictionary names of the two property set definitions; the create, lookup and fill steps
        /// all match on these exact strings, so a rename must keep every use in step.
        /// </summary>
        private const string PipePropertyName = "PipeProperties";
        private const string StructurePropertyName = "StructureProperties";

        //Pipe Properties and DataType
        private static Tuple<string, string>[] PipeProperties()
        {
            // Each pair is a property name and a type tag read by Addproperty. The names must
            // match the case labels in AddPropertiesToPipesolid, or a property is created but
            // never filled.
            return new[]
            {
            Tuple.Create("Name", "Text"),
            Tuple.Create("Description", "Text"),
            Tuple.Create("StyleName", "Text"),
            Tuple.Create("NetworkName", "Text"),
            Tuple.Create("Material", "Text"),
            Tuple.Create("Length3DCenterToCenter", "Real"),
            Tuple.Create("Length3DToInsideEdge", "Real"),
            Tuple.Create("CrossSectionalShape", "Text"),
            Tuple.Create("InnerDiameterOrWidth", "Real"),
            Tuple.Create("OuterDiameterOrWidth", "Real"),
            Tuple.Create("WallThickness", "Real"),
            };
        }

        /// <summary>
        /// Mehtod To Add Pipe Custom Properties To Pipe Solids
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="network"></param>
        /// <param name="PipeSolidBody"></param>
        /// <param name="ta"></param>
        public static void AddPropertiesToPipesolid(Pipe pipe, Network network, Solid3d PipeSolidBody, Transaction ta)
        {
            // Reads every property set already attached to the solid; only the one whose
            // definition is named PipeProperties is filled, and any other set is left untouched.
            ObjectIdCollection propertySetIds = PropertyDataServices.GetPropertySets(PipeSolidBody);
            foreach (ObjectId item in propertySetIds)
            {
                // The set is opened for write because SetAt changes it; the definition is only
                // read to get its name and property list.
                var propertySet = ta.GetObject(item, OpenMode.ForWrite, false, false) as PropertySet;
                var propertyDefs = ta.GetObject(propertySet.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;
                if (propertyDefs.Name != PipePropertyName)
                {
                    continue;
                }

                //pipe
                foreach (PropertyDefinition property in propertyDefs.Definitions)
                {
                    // Each slot is found by the name the definition holds, so the loop writes
                    // whatever properties the definition has; a name with no case below falls to
                    // default and keeps its current value.
                    var propertyIndex = propertySet.PropertyNameToId(property.Name);
                    var propertyValue = propertySet.GetAt(propertyIndex);

                    switch (property.Name)
                    {
                        case "Name":
                            propertySet.SetAt(propertyIndex, pipe.Name);
                            break;
                        case "Description":
                            propertySet.SetAt(propertyIndex, pipe.Description);
                            break;
                        case "StyleName":
                            propertySet.SetAt(propertyIndex, pipe.StyleName);
                            break;
                        case "NetworkName":
                            propertySet.SetAt(propertyIndex, network.Name);
                            break;
                        case "Material":
                            propertySet.SetAt(propertyIndex, pipe.Material);
                            break;
                        case "Length3DCenterToCenter":
                            propertySet.SetAt(propertyIndex, pipe.Length3DCenterToCenter);
                            break;
                        case "Length3DToInsideEdge":
                            propertySet.SetAt(propertyIndex, pipe.Length3DToInsideEdge);
                            break;
                        case "CrossSectionalShape":
                            // The property is text-typed in PipeProperties, so the enum shape is
                            // stored by its name.
                            propertySet.SetAt(propertyIndex, pipe.CrossSectionalShape.ToString());
                            break;
                        case "InnerDiameterOrWidth":
                            propertySet.SetAt(propertyIndex, pipe.InnerDiameterOrWidth);
                            break;
                        case "OuterDiameterOrWidth":
                            propertySet.SetAt(propertyIndex, pipe.OuterDiameterOrWidth);
                            break;
                        case "WallThickness":
                            propertySet.SetAt(propertyIndex, pipe.WallThickness);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Method To Adding Pipe Property Set Defination.
        /// </summary>
        /// <param name="ta"></param>
        public static void AddingPropertysetDefinationPipe(Transaction ta)
        {
            // Works on the active document's database rather than one passed in, so the caller's
            // transaction has to belong to that same document.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            var dictionary = new DictionaryPropertySetDefinitions(db);
            // Returns early when a definition with this name exists, so calling it once per
            // exported network adds the definition at most once per drawing and never replaces one
            // already there.
            if (dictionary.Has(PipePropertyName, ta))
            {
                return;
            }

            PropertySetDefinition newPropertySetDefinition = new PropertySetDefinition();
            // Standard settings and database defaults are applied before any property is added, so
            // the new definition takes its defaults from this drawing.
            newPropertySetDefinition.SetToStandard(db);
            newPropertySetDefinition.SubSetDatabaseDefaults(db);
            newPropertySetDefinition.Description = "Property Set For Pipe Solids";

            //pipe
            foreach (var item in PipeProperties())
            {
                Addproperty(newPropertySetDefinition, item.Item1, db, item.Item2);
            }

            // Stored under PipePropertyName, the name GetPropertySetDefinationID later matches;
            // the record goes into the dictionary and is then registered with the transaction.
            dictionary.AddNewRecord(PipePropertyName, newPropertySetDefinition);
            ta.AddNewlyCreatedDBObject(newPropertySetDefinition, true);
        }

        //Structure Properties and DataType
        private static Tuple<string, string>[] StructureProperties()
        {
            // Same scheme as PipeProperties; these names must match the case labels in
            // AddPropertiesToStructuresolid.
            return new[]
            {
            Tuple.Create("Name", "Text"),
            Tuple.Create("Description", "Text"),
            Tuple.Create("StyleName", "Text"),
            Tuple.Create("NetworkName", "Text"),
            Tuple.Create("Material", "Text"),
            Tuple.Create("Height", "Real"),
            Tuple.Create("BoundingShape", "Text"),
            Tuple.Create("DiameterOrWidth", "Real"),
            Tuple.Create("InnerLength", "Real"),
            Tuple.Create("WallThickness", "Real"),
            };
        }

        /// <summary>
        /// Mehtod To Add Structure Custom Properties To Structure Solids
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="network"></param>
        /// <param name="StructureSolidBody"></param>
        /// <param name="ta"></param>
        private static void AddPropertiesToStructuresolid(Structure structure,Network network, Solid3d StructureSolidBody, Transaction ta)
        {
            // Same path as AddPropertiesToPipesolid, but only the set named StructureProperties is
            // filled.
            ObjectIdCollection propertySetIds = PropertyDataServices.GetPropertySets(StructureSolidBody);
            foreach (ObjectId item in propertySetIds)
            {
                var propertySet = ta.GetObject(item, OpenMode.ForWrite, false, false) as PropertySet;
                var propertyDefs = ta.GetObject(propertySet.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;
                if (propertyDefs.Name != StructurePropertyName)
                {
                    continue;
                }
                //structures
                foreach (PropertyDefinition property in propertyDefs.Definitions)
                {
                    var propertyIndex = propertySet.PropertyNameToId(property.Name);
                    var propertyValue = propertySet.GetAt(propertyIndex);

                    switch (property.Name)
                    {
                        case "Name":
                            propertySet.SetAt(propertyIndex, structure.Name);
                            break;
                        case "Description":
                            // Reading Description, DiameterOrWidth or InnerLength may throw for
                            // some structures; the catch leaves that property at its prior value
                            // and leaves the switch, so one missing value does not stop the
                            // remaining properties.
                            try
                            {
                                propertySet.SetAt(propertyIndex, structure.Description);
                            }
                            catch
                            {
                                break;
                            }
                            break;
                        case "StyleName":
                            propertySet.SetAt(propertyIndex, structure.StyleName);
                            break;
                        case "NetworkName":
                            propertySet.SetAt(propertyIndex, network.Name);
                            break;
                        case "Material":
                            propertySet.SetAt(propertyIndex, structure.Material);
                            break;
                        case "Height":
                            propertySet.SetAt(propertyIndex, structure.Height);
                            break;
                        case "BoundingShape":
                            // Stored as the enum's name, matching the text type given in
                            // StructureProperties.
                            propertySet.SetAt(propertyIndex, structure.BoundingShape.ToString());
                            break;
                        case "DiameterOrWidth":
                            try
                            {
                                propertySet.SetAt(propertyIndex, structure.DiameterOrWidth);
                            }
                            catch
                            {
                                break;
                            }
                            break;
                        case "InnerLength":
                            try
                            {
                                propertySet.SetAt(propertyIndex, structure.InnerLength);
                            }
                            catch
                            {
                                break;
                            }
                            break;
                        case "WallThickness":
                            propertySet.SetAt(propertyIndex, structure.WallThickness);
                            break;
                        default:
                            break;
                    }
                }
              
            }
        }

        /// <summary>
        /// Method To Adding Structure Property Set Defination.
        /// </summary>
        /// <param name="ta"></param>
        public static void AddingPropertysetDefinationStructure(Transaction ta)
        {
            // Mirrors AddingPropertysetDefinationPipe with the structure name and table; the same
            // existence check keeps repeat calls from adding a second definition.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            var dictionary = new DictionaryPropertySetDefinitions(db);
            if (dictionary.Has(StructurePropertyName, ta))
            {
                return;
            }

            PropertySetDefinition newPropertySetDefinition = new PropertySetDefinition();
            newPropertySetDefinition.SetToStandard(db);
            newPropertySetDefinition.SubSetDatabaseDefaults(db);
            newPropertySetDefinition.Description = "Property Set For Structure Solids";

            foreach (var item in StructureProperties())
            {
                Addproperty(newPropertySetDefinition, item.Item1, db, item.Item2);
            }

            dictionary.AddNewRecord(StructurePropertyName, newPropertySetDefinition);
            ta.AddNewlyCreatedDBObject(newPropertySetDefinition, true);

        }

        /// <summary>
        /// Adds a copy of the structure's solid to model space with the "StructureProperties" set
        /// filled from the structure.
        /// </summary>
        public static void AddStructureSolidsInDrawing(Structure structure, Network network, Solid3d StructureSolidBody, Transaction ta)
        {
            // Order matters: the solid is cloned into model space, then the set is attached, then
            // it is filled, because AddPropertiesToStructuresolid writes only to sets already on
            // the solid.
            Solid3d solid = AddSolidToModelSpace(StructureSolidBody, ta);
            ApplyPropertySetDefination(solid, StructurePropertyName, ta);
            AddPropertiesToStructuresolid(structure, network, solid, ta);
        }

        /// <summary>
        /// Adds a copy of the pipe's solid to model space with the "PipeProperties" set filled
        /// from the pipe.
        /// </summary>
        public static void AddPipeSolidsInDrawing(Pipe pipe, Network network, Solid3d PipeSolidBody, Transaction ta)
        {
            // Same three steps as for structures, using the pipe set name and the pipe fill.
            Solid3d solid = AddSolidToModelSpace(PipeSolidBody, ta);
            ApplyPropertySetDefination(solid, PipePropertyName, ta);
            AddPropertiesToPipesolid(pipe, network, solid, ta);
        }

        /// <summary>
        /// Appends a copy of the solid to the model space of the working drawing and returns it.
        /// </summary>
        internal static Solid3d AddSolidToModelSpace(Solid3d SolidBody, Transaction ta)
        {
            // Model space comes from the working database and is opened for write so the clone can
            // be appended.
            var blockTable = (BlockTable)ta.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead);
            var modelSpace = (BlockTableRecord)ta.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            // The part's body is cloned, so the caller may dispose its own body afterwards without
            // affecting the entity left in the drawing; the clone is appended and then registered
            // so the transaction takes it over.
            var solid = (Solid3d)SolidBody.Clone();
            modelSpace.AppendEntity(solid);
            ta.AddNewlyCreatedDBObject(solid, true);
            return solid;
        }

        /// <summary>
        /// Mehtod To Apply Pipe Property Set Defination .
        /// </summary>
        /// <param name="ta"></param>
        public static void ApplyPropertySetDefination(Solid3d solidBody, string PropertyName, Transaction ta)
        {
            // Attaches a new set of the named definition to the solid. When no definition has that
            // name the lookup gives ObjectId.Null, so the matching Adding method must have run
            // before this.
            var propertySetDefinitionId = GetPropertySetDefinationID(PropertyName, ta);
            PropertyDataServices.AddPropertySet(solidBody, propertySetDefinitionId);
        }

        /// <summary>
        /// Mehtod To Retrieve Pipe Property Set Defination ID
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ta"></param>
        /// <returns></returns>
        public static ObjectId GetPropertySetDefinationID(string name, Transaction ta)
        {
            // Walks the definition records in order and returns the first whose Name matches
            // exactly; later records with the same name are never reached.
            var dictionary = new DictionaryPropertySetDefinitions(Application.DocumentManager.MdiActiveDocument.Database);
            // Stays ObjectId.Null when no record matches.
            ObjectId propertyidentity = new ObjectId();
            foreach (ObjectId propertyid in dictionary.Records)
            {
                try
                {
                    // A record that is not a property set definition casts to null and reading its
                    // Name then throws; the catch skips such records along with any that fail to
                    // open.
                    PropertySetDefinition propertydef = ta.GetObject(propertyid, OpenMode.ForRead) as PropertySetDefinition;
                    if (propertydef.Name == name)
                    {
                        propertyidentity = propertyid;
                        break;
                    }
                }
                catch
                {
                    continue;
                }
            }
            return propertyidentity;
        }

        /// <summary>
        /// Helper Method To Adding Propertys To Property Set Defination
        /// </summary>
        /// <param name="propertyset"></param>
        /// <param name="Name"></param>
        /// <param name="db"></param>
        /// <param name="datatype"></param>
        private static void Addproperty(PropertySetDefinition propertyset, String Name, Database db, string datatype)
        {
            // Each property is set up from the drawing's standard and defaults before its name and
            // type are assigned.
            PropertyDefinition newPropertyDefinition = new PropertyDefinition();
            newPropertyDefinition.SetToStandard(db);
            newPropertyDefinition.SubSetDatabaseDefaults(db);
            newPropertyDefinition.Name = Name;
            // Only the exact tag "Real" yields a real property: ("Height", "Real") becomes Real,
            // while ("Material", "Text") or any other tag becomes Text.
            if (datatype == "Real")
            {
                newPropertyDefinition.DataType = DataType.Real;
            }
            else
            {
                newPropertyDefinition.DataType = DataType.Text;
            }
            newPropertyDefinition.DefaultData = "";
            propertyset.Definitions.Add(newPropertyDefinition);
        }
    }
}
