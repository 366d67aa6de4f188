/*
 * Records a TIN surface's attributes on solids built from it, using an AEC property set definition
 * named SurfaceProperties. AddingPropertysetDefinationSurface creates that definition once per
 * drawing with seven fields. Later, for each solid, ApplyProperties attaches a property set based
 * on the definition and then copies the surface's name, description, 2D and 3D areas, layer, style
 * and material into the matching fields. The definition is looked up by name through
 * GetPropertySetDefinationID, so it must exist before ApplyProperties runs.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace CPIXML.Model
{
    public class SurfaceSolids
    {
        /// <summary>
        /// Used both to create the definition and to look it up. A definition saved under any other
        /// name would no longer be found.
        /// </summary>
        private const string SurfacePropertyName = "SurfaceProperties";
        public static void ApplyProperties(ObjectId Surfaceid, ObjectId SolidID, Transaction ta)
        {
            Autodesk.Civil.DatabaseServices.TinSurface Surface = null;
            DBObject surfaceObject = ta.GetObject(Surfaceid, OpenMode.ForWrite);
            // This is an exact type comparison, so only an object whose run-time type is
            // TinSurface itself passes, not a subclass. Anything else leaves Surface null, and the
            // method returns without touching the solid.
            if (surfaceObject.GetType() == typeof(Autodesk.Civil.DatabaseServices.TinSurface))
            {
                Surface = (Autodesk.Civil.DatabaseServices.TinSurface)surfaceObject;
            }
            if (Surface == null)
            {
                return;
            }
            // The set must be attached first, because AddPropertiesToSurfacesolid only fills
            // property sets that are already on the solid.
            ApplyPropertySetDefination(SolidID, ta);
            AddPropertiesToSurfacesolid(Surface, SolidID, ta);
        }
        public static void AddPropertiesToSurfacesolid(Autodesk.Civil.DatabaseServices.TinSurface Surface, ObjectId SolidID, Transaction ta)
        {
            // Walks every property set on the solid, not only the SurfaceProperties one, so a
            // field in another set whose name matches a case below is overwritten too.
            foreach (ObjectId psId in Autodesk.Aec.PropertyData.DatabaseServices.PropertyDataServices.GetPropertySets(ta.GetObject(SolidID, OpenMode.ForWrite)))
            {
                Autodesk.Aec.PropertyData.DatabaseServices.PropertySet ps = ta.GetObject(psId, OpenMode.ForWrite, false, false) as Autodesk.Aec.PropertyData.DatabaseServices.PropertySet;
                Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition pdef = ta.GetObject(ps.PropertySetDefinition, OpenMode.ForWrite) as Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition;
                foreach (Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition def in pdef.Definitions)
                {
                    // Fields are matched by name only; a definition whose name has no case below
                    // keeps its current value.
                    int index = ps.PropertyNameToId(def.Name);
                    object value = ps.GetAt(index);
                    switch (def.Name)
                    {
                        case "Name":
                            ps.SetAt(index, Surface.Name);
                            break;
                        case "Description":
                            ps.SetAt(index, Surface.Description);
                            break;
                        case "Area2D":
                            ps.SetAt(index, Surface.GetTerrainProperties().SurfaceArea2D);
                            break;
                        case "Area3D":
                            ps.SetAt(index, Surface.GetTerrainProperties().SurfaceArea3D);
                            break;
                        case "Layer":
                            ps.SetAt(index, Surface.Layer);
                            break;
                        case "Style":
                            ps.SetAt(index, Surface.StyleName);
                            break;
                        case "Material":
                            // ByLayer and ByBlock are not material names, so in both cases the
                            // surface's layer name is stored instead; any other material value is
                            // stored as it is.
                            if (Surface.Material == "ByLayer")
                                ps.SetAt(index, Surface.Layer);
                            else if (Surface.Material == "ByBlock")
                                ps.SetAt(index, Surface.Layer);
                            else
                                ps.SetAt(index, Surface.Material);
                            break;
                    }
                }
            }
        }

        public static void ApplyPropertySetDefination(ObjectId Civil3dObjectID, Transaction ta)
        {
            // Relies on AddingPropertysetDefinationSurface having created the definition earlier,
            // which ExportSurfaces does before it creates any solid.
            ObjectId oDefID = GetPropertySetDefinationID(SurfacePropertyName, ta);
            Autodesk.Aec.PropertyData.DatabaseServices.PropertyDataServices.AddPropertySet(ta.GetObject(Civil3dObjectID, OpenMode.ForWrite), oDefID);
        }
        public static void AddingPropertysetDefinationSurface(Transaction ta)
        {
            // Works on the active document's database, as GetPropertySetDefinationID does, so both
            // methods see the same definition dictionary.
            Autodesk.AutoCAD.ApplicationServices.Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = document.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = document.Editor;

            Autodesk.Aec.PropertyData.DatabaseServices.DictionaryPropertySetDefinitions setDefDictionary = new Autodesk.Aec.PropertyData.DatabaseServices.DictionaryPropertySetDefinitions(db);
            // Returns early when the definition already exists, so repeated export runs add at
            // most one such definition per drawing.
            if (setDefDictionary.Has(SurfacePropertyName, ta))
                return;
            Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition setDefinition = new Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition();
            setDefinition.SetToStandard(db);
            setDefinition.SubSetDatabaseDefaults(db);
            setDefinition.Description = "Property Set For Surface Solids";
            foreach (Tuple<string, string> prop in SurfaceProperties())
            {
                Addproperty(setDefinition, prop.Item1, db, prop.Item2);
            }
            setDefDictionary.AddNewRecord(SurfacePropertyName, setDefinition);
            // The object is handed to ta after it is added to the dictionary, so it is committed
            // or discarded together with the transaction.
            ta.AddNewlyCreatedDBObject(setDefinition, true);
        }
        /// <summary>
        /// Scans every definition record in turn and returns the default ObjectId when no name
        /// matches. A record that is not a PropertySetDefinition gives null from the as-cast, so
        /// the Name access throws; the empty catch skips that record, as it does any record that
        /// fails to open.
        /// </summary>
        public static ObjectId GetPropertySetDefinationID(string name, Transaction ta)
        {
            Autodesk.Aec.PropertyData.DatabaseServices.DictionaryPropertySetDefinitions setDefDictionary = new Autodesk.Aec.PropertyData.DatabaseServices.DictionaryPropertySetDefinitions(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
            ObjectId definitionId = new ObjectId();
            foreach (ObjectId propertyid in setDefDictionary.Records)
            {
                try
                {
                    Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition definition
                                    = ta.GetObject(propertyid, OpenMode.ForRead) as Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition;
                    if (definition.Name == name)
                    {
                        definitionId = propertyid;
                        break;
                    }
                }
                catch
                {
                }
            }
            return definitionId;
        }
        private static void Addproperty(Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition propertyset, string Name, Autodesk.AutoCAD.DatabaseServices.Database db, string datatype)
        {
            Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition property = new Autodesk.Aec.PropertyData.DatabaseServices.PropertyDefinition();
            property.SetToStandard(db);
            property.SubSetDatabaseDefaults(db);
            property.Name = Name;
            // Only the exact string "Real" produces a Real field; any other type string, including
            // a misspelling, produces Text.
            if (datatype == "Real")
                property.DataType = Autodesk.Aec.PropertyData.DataType.Real;
            else
                property.DataType = Autodesk.Aec.PropertyData.DataType.Text;
            // Every field, Real ones included, starts empty until AddPropertiesToSurfacesolid
            // writes a value into it.
            property.DefaultData = "";
            propertyset.Definitions.Add(property);
        }
        /// <summary>
        /// This order is the order in which fields are added to the definition. Each name must
        /// equal a case in AddPropertiesToSurfacesolid, or that field is never filled.
        /// </summary>
        private static Tuple<string, string>[] SurfaceProperties()
        {
            return new Tuple<string, string>[]
                        {  new Tuple<string, string>("Name","Text"),
                           new Tuple<string, string>("Description","Text"),
                           new Tuple<string, string>("Area2D","Real"),
                           new Tuple<string, string>("Area3D","Real"),
                           new Tuple<string, string>("Layer","Text"),
                           new Tuple<string, string>("Style","Text"),
                           new Tuple<string, string>("Material","Text"),
                        };
        }
    }
}
