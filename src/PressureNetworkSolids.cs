/*
 * Turns Civil 3D pressure network parts (pipes, fittings and appurtenances) into 3D solids in
 * model space and attaches a property set to each solid holding values read from the part. Each
 * part kind has its own list of property names and types, a method that creates a property set
 * definition from that list in the active drawing if one is missing, and a method that fills that
 * set on a solid. The AddXxxSolidsInDrawing methods run the steps in order: copy the solid into
 * model space, attach the definition found by name, then fill the values. The definition must
 * exist before a solid is added, or the lookup by name yields a null ObjectId. All reads and
 * writes go through the caller's transaction, and values that come from part catalog data are
 * routed through SetPartProperties.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Linq;
using Autodesk.Civil.DatabaseServices;

using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using static Autodesk.Civil.ApplicationServices.CivilDocument;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Aec.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec.PropertyData;
using Autodesk.AutoCAD.EditorInput;
using System.Collections.Concurrent;
using System.Security.RightsManagement;


namespace CPIXML.Model
{

    /// <summary>
    /// A stateless set of static helpers; the only shared data are the three definition-name
    /// constants, which tie definition creation, lookup and filling together.
    /// </summary>
    public class PressureNetworkSolids
    {

        #region Pressure Pipe

        /// <summary>
        /// This exact string is the dictionary key used when the definition is created, found and
        /// matched against a solid's sets. Changing it makes drawings that already hold the old
        /// definition get a second one, and the old sets are no longer filled.
        /// </summary>
        private const string PressurePipePropertyName = "PressurePipeProperties";

        /// <summary>
        /// Each pair is a property name and a type string. Addproperty maps "Real" to a real number
        /// and any other string to text. Each name must match a case label in
        /// AddPropertiesToPipesolid exactly, or the property is created but never written. A new
        /// array is built on every call.
        /// </summary>
        private static Tuple<string, string>[] PressurePipeProperties()
        {
            return new Tuple<string, string>[]
                {
                    new Tuple<string,string>("Name" , "Text"),
                    new Tuple<string,string>("Description" , "Text"),
                    new Tuple<string,string>("StyleName" , "Text"),
                    new Tuple<string,string>("NetworkName" , "Text"),
                    new Tuple<string,string>("Material" , "Text"),
                    new Tuple<string,string>("ReferenceAlignmentName" , "Text"),
                    new Tuple<string,string>("ReferenceSurfaceName" , "Text"),
                    new Tuple<string,string>("StartEasting" , "Real"),
                    new Tuple<string,string>("StartNorthing" , "Real"),
                    new Tuple<string,string>("StartElevation" , "Real"),
                    new Tuple<string,string>("EndEasting" , "Real"),
                    new Tuple<string,string>("EndNorthing" , "Real"),
                    new Tuple<string,string>("EndElevation" , "Real"),
                    new Tuple<string,string>("WallThickness" , "Real"),
                    new Tuple<string,string>("Slope" , "Real"),
                    new Tuple<string,string>("NominalDiameter" , "Real"),
                    new Tuple<string,string>("OuterDiameter" , "Real"),
                    new Tuple<string,string>("InnerDiameter" , "Real"),
                    new Tuple<string,string>("Length3DCenterToCenter" , "Real"),
                    new Tuple<string,string>("Length2DCenterToCenter" , "Real"),
                    new Tuple<string,string>("StartStation" , "Real"),
                    new Tuple<string,string>("EndStation" , "Real"),
                    new Tuple<string,string>("PartFamilyName" , "Text"),
                    new Tuple<string,string>("DiameterNominal" , "Text"),
                    new Tuple<string,string>("ConnectionPointCount","Real"),
                    new Tuple<string,string>("MaxCover","Real"),
                    new Tuple<string,string>("MinCover","Real"),
                    new Tuple<string,string>("ModelName","Text"),

                };
        }

        /// <summary>
        /// Creates the pipe property set definition in the active document only if it is missing,
        /// so calling it again is harmless. An existing definition is never updated, which means
        /// changes to PressurePipeProperties do not reach drawings that already have it. The
        /// caller's transaction must be writable and must be committed for the definition to
        /// persist.
        /// </summary>
        public static void AddingPropertysetDefinationPipe(Transaction ta)
        {
            // The definition goes into the active document's database, so the transaction passed
            // in should belong to that database.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            var editor = doc.Editor;

            // A wrapper over the drawing's dictionary of property set definitions; it is used both
            // for the existence check and to add the new record.
            DictionaryPropertySetDefinitions DefDictionary = new DictionaryPropertySetDefinitions(database);

            // Check if it already exist
            if (DefDictionary.Has(PressurePipePropertyName, ta))
            {
                return;
            }

            PropertySetDefinition PressurepipeProp = new PropertySetDefinition();
            // The new definition is given the database's standard settings and defaults before
            // properties are added to it.
            PressurepipeProp.SetToStandard(database);
            PressurepipeProp.SubSetDatabaseDefaults(database);
            PressurepipeProp.Description = "Property Set For Pressure Pipe Solids";

            foreach (Tuple<string, string> property in PressurePipeProperties())
            {
                // Properties are added in list order, which sets their order inside the
                // definition.
                Addproperty(PressurepipeProp, property.Item1, database, property.Item2);
            }

            // The definition is put into the dictionary under the constant name, which makes it
            // database-resident. Registering it with the transaction afterwards lets it be
            // committed or rolled back with the transaction.
            DefDictionary.AddNewRecord(PressurePipePropertyName, PressurepipeProp);
            ta.AddNewlyCreatedDBObject(PressurepipeProp, true);
        }

        /// <summary>
        /// Writes pipe values into the pipe property set already attached to the solid. If no set
        /// with that definition name is attached, nothing is written. Each write is wrapped in an
        /// empty catch, so one failing property is left as it was and the remaining properties are
        /// still filled.
        /// </summary>
        public static void AddPropertiesToPipesolid(PressurePipe pipe, PressurePipeNetwork network, Solid3d PipeSolidBody, Transaction ta)
        {
            // Returns the ids of every property set on the solid, which can include sets from
            // other definitions; those are skipped by the name check below.
            ObjectIdCollection ids = PropertyDataServices.GetPropertySets(PipeSolidBody);
            // The end points are read once here, and only their X and Y are used below.
            Point3d Start = pipe.StartPoint;
            Point3d End = pipe.EndPoint;

            foreach (ObjectId id in ids)
            {
                // The set is opened for write because SetAt changes it, so the transaction must
                // allow writes.
                PropertySet PropertySolid = ta.GetObject(id, OpenMode.ForWrite) as PropertySet;
                PropertySetDefinition definition = ta.GetObject(PropertySolid.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;

                // An exact, case-sensitive comparison with the name used when the definition was
                // created.
                if (definition.Name == PressurePipePropertyName)
                {
                    // The loop runs over the definitions stored in the drawing, not over
                    // PressurePipeProperties. A property added to that list after the definition
                    // was first created will therefore never be filled in existing drawings,
                    // because the definition is not rebuilt.
                    foreach (PropertyDefinition propdef in definition.Definitions)
                    {
                        // The property's id within this set; SetAt addresses values by id, not by
                        // name.
                        int FieldID = PropertySolid.PropertyNameToId(propdef.Name);

                        // Set Value

                        switch (propdef.Name)
                        {
                            case "Name":
                                try { PropertySolid.SetAt(FieldID, pipe.Name); } catch { }
                                break;
                            case "Description":
                                try { PropertySolid.SetAt(FieldID, pipe.Description); } catch { }
                                break;
                            case "StyleName":
                                try { PropertySolid.SetAt(FieldID, pipe.StyleName); } catch { }
                                break;
                            case "NetworkName":
                                try { PropertySolid.SetAt(FieldID, pipe.NetworkName); } catch { }
                                break;
                            case "Material":
                                // Material is not a direct pipe property; it is read from the
                                // part's catalog data by the key ID_MATERIAL.
                                try { SetPartProperties("Material", pipe, PropertySolid, FieldID); } catch { }
                                break;
                            case "ReferenceAlignmentName":
                                try { PropertySolid.SetAt(FieldID, pipe.ReferenceAlignmentName); } catch { }
                                break;
                            case "ReferenceSurfaceName":
                                try { PropertySolid.SetAt(FieldID, pipe.ReferenceSurfaceName); } catch { }
                                break;
                            case "StartEasting":
                                // Easting and Northing are the X and Y of the start point. The
                                // elevation below is taken from StartElevation rather than from
                                // the point's Z.
                                try { PropertySolid.SetAt(FieldID, Start.X); } catch { }
                                break;
                            case "StartNorthing":
                                try { PropertySolid.SetAt(FieldID, Start.Y); } catch { }
                                break;
                            case "StartElevation":
                                // The elevation comes from the pipe's own StartElevation property;
                                // EndElevation below works the same way.
                                try { PropertySolid.SetAt(FieldID, pipe.StartElevation); } catch { }
                                break;
                            case "EndEasting":
                                try { PropertySolid.SetAt(FieldID, End.X); } catch { }
                                break;
                            case "EndNorthing":
                                try { PropertySolid.SetAt(FieldID, End.Y); } catch { }
                                break;
                            case "EndElevation":
                                try { PropertySolid.SetAt(FieldID, pipe.EndElevation); } catch { }
                                break;
                            case "WallThickness":
                                try { PropertySolid.SetAt(FieldID, pipe.WallThickness); } catch { }
                                break;
                            case "Slope":
                                // Slope is written as the pipe reports it, with no unit
                                // conversion.
                                try { PropertySolid.SetAt(FieldID, pipe.Slope); } catch { }
                                break;
                            case "NominalDiameter":
                                try { PropertySolid.SetAt(FieldID, pipe.NominalDiameter); } catch { }
                                break;
                            case "OuterDiameter":
                                try { PropertySolid.SetAt(FieldID, pipe.OuterDiameter); } catch { }
                                break;
                            case "InnerDiameter":
                                try { PropertySolid.SetAt(FieldID, pipe.InnerDiameter); } catch { }
                                break;
                            case "Length3DCenterToCenter":
                                try { PropertySolid.SetAt(FieldID, pipe.Length3DCenterToCenter); } catch { }
                                break;
                            case "Length2DCenterToCenter":
                                try { PropertySolid.SetAt(FieldID, pipe.Length2DCenterToCenter); } catch { }
                                break;
                            case "StartStation":
                                try { PropertySolid.SetAt(FieldID, pipe.StartStation); } catch { }
                                break;
                            case "EndStation":
                                try { PropertySolid.SetAt(FieldID, pipe.EndStation); } catch { }
                                break;
                            case "PartFamilyName":
                                // Part family name, the nominal diameter text and the connection
                                // count all come from catalog data keys through SetPartProperties.
                                try { SetPartProperties("PartFamilyName", pipe, PropertySolid, FieldID); } catch { }
                                break;
                            case "DiameterNominal":
                                try { SetPartProperties("DiameterNominal", pipe, PropertySolid, FieldID); } catch { }
                                break;
                            case "ConnectionPointCount":
                                // The definition types this property as Real, so SetPartProperties
                                // converts the catalog value to a double before writing it.
                                try { SetPartProperties("ConnectionPointCount", pipe, PropertySolid, FieldID); } catch { }
                                break;
                            case "MaxCover":
                                // The property name MaxCover is filled from MaximumCover, and
                                // MinCover below from MinimumCover.
                                try { PropertySolid.SetAt(FieldID, pipe.MaximumCover); } catch { }
                                break;
                            case "MinCover":
                                try { PropertySolid.SetAt(FieldID, pipe.MinimumCover); } catch { }
                                break;
                            case "ModelName":
                                // ModelName is read from the MODEL_NAME catalog key as it stands.
                                try { SetPartProperties("ModelName", pipe, PropertySolid, FieldID); } catch { }
                                break;
                        }
                    }
                }
            }
        }

        #endregion Pressure Pipe

        #region Presure Fitting

        /// <summary>
        /// The key for the fitting definition, used the same way as the pipe key for creating,
        /// looking up and matching the definition.
        /// </summary>
        private const string FittingPropertyName = "PressureFittingProperties";
        /// <summary>
        /// Compared with the pipe list, this one has a single insertion point with its station and
        /// offset instead of start and end values, and adds Angle. Every name here has a matching
        /// case in AddPropertiesTofittingsolid.
        /// </summary>
        private static Tuple<string, string>[] PressureFittingProperties()
        {
            return new Tuple<string, string>[]
                {
                    new Tuple<string,string>("Name" , "Text"),
                    new Tuple<string,string>("Description" , "Text"),
                    new Tuple<string,string>("StyleName" , "Text"),
                    new Tuple<string,string>("NetworkName" , "Text"),
                    new Tuple<string,string>("Material" , "Text"),
                    new Tuple<string,string>("ReferenceAlignmentName" , "Text"),
                    new Tuple<string,string>("ReferenceSurfaceName" , "Text"),
                    new Tuple<string,string>("InsertionEasting" , "Real"),
                    new Tuple<string,string>("InsertionNorthing" , "Real"),
                    new Tuple<string,string>("InsertionElevation" , "Real"),
                    new Tuple<string,string>("InsertionPointStation" , "Real"),
                    new Tuple<string,string>("InsertionPointOffset" , "Real"),
                    new Tuple<string,string>("PartFamilyName" , "Text"),
                    new Tuple<string,string>("DiameterNominal" , "Text"),
                    new Tuple<string,string>("ConnectionPointCount","Real"),
                    new Tuple<string,string>("Angle","Real"),
                    new Tuple<string,string>("ModelName","Text"),
                };
        }

        /// <summary>
        /// Follows the same steps as the pipe version with the fitting list and key. It returns
        /// early when the definition exists, so an existing definition keeps its old properties
        /// even if the list changes.
        /// </summary>
        public static void AddingPropertysetDefinationFitting(Transaction ta)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            var editor = doc.Editor;

            // Created per call from the active document's database, so repeated calls see
            // definitions added earlier in the same transaction.
            DictionaryPropertySetDefinitions DefDictionary = new DictionaryPropertySetDefinitions(database);

            // Check if it already exist
            if (DefDictionary.Has(FittingPropertyName, ta))
            {
                return;
            }

            PropertySetDefinition fittingDefinition = new PropertySetDefinition();
            fittingDefinition.SetToStandard(database);
            fittingDefinition.SubSetDatabaseDefaults(database);
            fittingDefinition.Description = "Property Set For Pressure Pipe Fittings";

            foreach (Tuple<string, string> property in PressureFittingProperties())
            {
                Addproperty(fittingDefinition, property.Item1, database, property.Item2);
            }

            // The definition is added to the dictionary before it is registered with the
            // transaction, as in the pipe version.
            DefDictionary.AddNewRecord(FittingPropertyName, fittingDefinition);
            ta.AddNewlyCreatedDBObject(fittingDefinition, true);
        }

        /// <summary>
        /// Fills the fitting property set on the solid using the same loop and error handling as
        /// the pipe version. It walks the properties stored in the drawing's definition, so names
        /// without a case label are skipped.
        /// </summary>
        public static void AddPropertiesTofittingsolid(PressureFitting fitting, PressurePipeNetwork network, Solid3d solidBody, Transaction ta)
        {
            ObjectIdCollection ids = PropertyDataServices.GetPropertySets(solidBody);
            // The fitting's location supplies all three insertion coordinates, including its
            // elevation from Z.
            Point3d location = fitting.Location;

            foreach (ObjectId id in ids)
            {
                PropertySet PropertySolid = ta.GetObject(id, OpenMode.ForWrite) as PropertySet;
                PropertySetDefinition definition = ta.GetObject(PropertySolid.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;

                if (definition.Name == FittingPropertyName)
                {
                    foreach (PropertyDefinition propdef in definition.Definitions)
                    {
                        // Looked up by name on every property; the id belongs to this particular
                        // set.
                        int FieldID = PropertySolid.PropertyNameToId(propdef.Name);

                        // Set Value

                        switch (propdef.Name)
                        {
                            case "Name":
                                try { PropertySolid.SetAt(FieldID, fitting.Name); } catch { }
                                break;
                            case "Description":
                                try { PropertySolid.SetAt(FieldID, fitting.Description); } catch { }
                                break;
                            case "StyleName":
                                try { PropertySolid.SetAt(FieldID, fitting.StyleName); } catch { }
                                break;
                            case "NetworkName":
                                try { PropertySolid.SetAt(FieldID, fitting.NetworkName); } catch { }
                                break;
                            case "Material":
                                // As with pipes, a missing catalog key makes the lookup throw; the
                                // empty catch leaves the field at its default.
                                try { SetPartProperties("Material", fitting, PropertySolid, FieldID); } catch { }
                                break;
                            case "ReferenceAlignmentName":
                                try { PropertySolid.SetAt(FieldID, fitting.ReferenceAlignmentName); } catch { }
                                break;
                            case "ReferenceSurfaceName":
                                try { PropertySolid.SetAt(FieldID, fitting.ReferenceSurfaceName); } catch { }
                                break;
                            case "InsertionEasting":
                                // Easting is X, Northing is Y and, for fittings, elevation is the
                                // location's Z.
                                try { PropertySolid.SetAt(FieldID, location.X); } catch { }
                                break;
                            case "InsertionNorthing":
                                try { PropertySolid.SetAt(FieldID, location.Y); } catch { }
                                break;
                            case "InsertionElevation":
                                try { PropertySolid.SetAt(FieldID, location.Z); } catch { }
                                break;
                            case "InsertionPointStation":
                                // Station and offset come straight from the fitting and are not
                                // computed here.
                                try { PropertySolid.SetAt(FieldID, fitting.InsertionPointStation); } catch { }
                                break;
                            case "InsertionPointOffset":
                                try { PropertySolid.SetAt(FieldID, fitting.InsertionPointOffset); } catch { }
                                break;
                            case "PartFamilyName":
                                try { SetPartProperties("PartFamilyName", fitting, PropertySolid, FieldID); } catch { }
                                break;
                            case "DiameterNominal":
                                try { SetPartProperties("DiameterNominal", fitting, PropertySolid, FieldID); } catch { }
                                break;
                            case "ConnectionPointCount":
                                try { SetPartProperties("ConnectionPointCount", fitting, PropertySolid, FieldID); } catch { }
                                break;
                            case "Angle":
                                // Angle exists only in the fitting list. It is read from the ANGLE
                                // catalog key and converted to a double to match its Real type.
                                try { SetPartProperties("Angle", fitting, PropertySolid, FieldID); } catch { }
                                break;
                            case "ModelName":
                                try { SetPartProperties("ModelName", fitting, PropertySolid, FieldID); } catch { }
                                break;
                        }
                    }
                }
            }
        }

        #endregion Presure Fitting

        #region Pressure Appurtenance

        /// <summary>
        /// The key for the appurtenance definition; the same matching rules apply as for the other
        /// two keys.
        /// </summary>
        private const string AppurtenancePropertyName = "PressureAppurtenanceProperties";
        /// <summary>
        /// The same properties as the fitting list except Angle, which is not defined for
        /// appurtenances.
        /// </summary>
        private static Tuple<string, string>[] PressureAppurtenanceProperties()
        {
            return new Tuple<string, string>[]
                {
                    new Tuple<string,string>("Name" , "Text"),
                    new Tuple<string,string>("Description" , "Text"),
                    new Tuple<string,string>("StyleName" , "Text"),
                    new Tuple<string,string>("NetworkName" , "Text"),
                    new Tuple<string,string>("Material" , "Text"),
                    new Tuple<string,string>("ReferenceAlignmentName" , "Text"),
                    new Tuple<string,string>("ReferenceSurfaceName" , "Text"),
                    new Tuple<string,string>("InsertionEasting" , "Real"),
                    new Tuple<string,string>("InsertionNorthing" , "Real"),
                    new Tuple<string,string>("InsertionElevation" , "Real"),
                    new Tuple<string,string>("InsertionPointStation" , "Real"),
                    new Tuple<string,string>("InsertionPointOffset" , "Real"),
                    new Tuple<string,string>("PartFamilyName" , "Text"),
                    new Tuple<string,string>("DiameterNominal" , "Text"),
                    new Tuple<string,string>("ConnectionPointCount","Real"),
                    new Tuple<string,string>("ModelName","Text"),
                };
        }

        /// <summary>
        /// Creates the appurtenance definition only when the key is absent, following the same
        /// steps and transaction rules as the pipe and fitting versions.
        /// </summary>
        public static void AddingPropertysetDefinationAppurtenance(Transaction ta)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            var editor = doc.Editor;

            DictionaryPropertySetDefinitions DefDictionary = new DictionaryPropertySetDefinitions(database);

            // Check if it already exist
            if (DefDictionary.Has(AppurtenancePropertyName, ta))
            {
                return;
            }

            // The definition is set up with the database's standard settings and defaults before
            // any property is added.
            PropertySetDefinition AppProp = new PropertySetDefinition();
            AppProp.SetToStandard(database);
            AppProp.SubSetDatabaseDefaults(database);
            AppProp.Description = "Property Set For Pressure Appurtenance";

            foreach (Tuple<string, string> property in PressureAppurtenanceProperties())
            {
                Addproperty(AppProp, property.Item1, database, property.Item2);
            }

            // Dictionary insertion comes before transaction registration, as in the other two
            // creators.
            DefDictionary.AddNewRecord(AppurtenancePropertyName, AppProp);
            ta.AddNewlyCreatedDBObject(AppProp, true);
         
        }

        /// <summary>
        /// Fills the appurtenance set using the same name-matched loop as the fitting version,
        /// reading location and catalog data from the appurtenance.
        /// </summary>
        public static void AddPropertiesToAppurtenancesolid(PressureAppurtenance Appurtenance, PressurePipeNetwork network, Solid3d solidBody, Transaction ta)
        {
            ObjectIdCollection ids = PropertyDataServices.GetPropertySets(solidBody);
            // The location gives easting, northing and elevation as X, Y and Z.
            Point3d location = Appurtenance.Location;

            foreach (ObjectId id in ids)
            {
                PropertySet PropertySolid = ta.GetObject(id, OpenMode.ForWrite) as PropertySet;
                PropertySetDefinition definition = ta.GetObject(PropertySolid.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;

                if (definition.Name == AppurtenancePropertyName)
                {
                    foreach (PropertyDefinition propdef in definition.Definitions)
                    {
                        int FieldID = PropertySolid.PropertyNameToId(propdef.Name);

                        // Set Value

                        switch (propdef.Name)
                        {
                            case "Name":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.Name); } catch { }
                                break;
                            case "Description":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.Description); } catch { }
                                break;
                            case "StyleName":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.StyleName); } catch { }
                                break;
                            case "NetworkName":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.NetworkName); } catch { }
                                break;
                            case "Material":
                                // Catalog-backed values go through SetPartProperties; any
                                // exception there is caught so the remaining properties are still
                                // written.
                                try { SetPartProperties("Material", Appurtenance, PropertySolid, FieldID); } catch { }
                                break;
                            case "ReferenceAlignmentName":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.ReferenceAlignmentName); } catch { }
                                break;
                            case "ReferenceSurfaceName":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.ReferenceSurfaceName); } catch { }
                                break;
                            case "InsertionEasting":
                                try { PropertySolid.SetAt(FieldID, location.X); } catch { }
                                break;
                            case "InsertionNorthing":
                                try { PropertySolid.SetAt(FieldID, location.Y); } catch { }
                                break;
                            case "InsertionElevation":
                                try { PropertySolid.SetAt(FieldID, location.Z); } catch { }
                                break;
                            case "InsertionPointStation":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.InsertionPointStation); } catch { }
                                break;
                            case "InsertionPointOffset":
                                try { PropertySolid.SetAt(FieldID, Appurtenance.InsertionPointOffset); } catch { }
                                break;
                            case "PartFamilyName":
                                try { SetPartProperties("PartFamilyName", Appurtenance, PropertySolid, FieldID); } catch { }
                                break;
                            case "DiameterNominal":
                                try { SetPartProperties("DiameterNominal", Appurtenance, PropertySolid, FieldID); } catch { }
                                break;
                            case "ConnectionPointCount":
                                try { SetPartProperties("ConnectionPointCount", Appurtenance, PropertySolid, FieldID); } catch { }
                                break;
                            case "ModelName":
                                try { SetPartProperties("ModelName", Appurtenance, PropertySolid, FieldID); } catch { }
                                break;
                        }
                    }
                }
            }
        }

        #endregion Pressure Appurtenance

        /// <summary>
        /// Each adds a copy of the part's solid to model space with the part's property set
        /// filled from the part.
        /// </summary>
        public static void AddAppurtenanceSolidsInDrawing(PressureAppurtenance Appurtenance, PressurePipeNetwork network, Solid3d SolidBody, Transaction ta)
        {
            // The solid must be in model space before a property set can be attached, and the set
            // must be attached before filling, because the filler only finds sets already on the
            // solid. Later steps use the returned solid, not SolidBody.
            Solid3d solid = NetworkSolids.AddSolidToModelSpace(SolidBody, ta);
            ApplyPropertySetDefination(solid, AppurtenancePropertyName, ta);
            AddPropertiesToAppurtenancesolid(Appurtenance, network, solid, ta);
        }

        /// <summary>
        /// The same three steps as the appurtenance version, using the fitting key and filler.
        /// </summary>
        public static void AddFittingSolidsInDrawing(PressureFitting fitting, PressurePipeNetwork network, Solid3d SolidBody, Transaction ta)
        {
            Solid3d solid = NetworkSolids.AddSolidToModelSpace(SolidBody, ta);
            ApplyPropertySetDefination(solid, FittingPropertyName, ta);
            AddPropertiesTofittingsolid(fitting, network, solid, ta);
        }

        /// <summary>
        /// The same three steps, using the pipe key and filler.
        /// </summary>
        public static void AddPipeSolidsInDrawing(PressurePipe pipe, PressurePipeNetwork network, Solid3d SolidBody, Transaction ta)
        {
            Solid3d solid = NetworkSolids.AddSolidToModelSpace(SolidBody, ta);
            ApplyPropertySetDefination(solid, PressurePipePropertyName, ta);
            AddPropertiesToPipesolid(pipe, network, solid, ta);
        }

        // ------------- USE FULL UTIL FUNCTIONS BELOW ------------ //

        /// <summary>
        /// Will apply the property set to single Object
        /// </summary>
        /// <param name="obj">The variable that holds the Civil Object</param>
        /// <param name="PropertyName">The Name Of the Property Defination to apply</param>
        /// <param name="ta">The transaction in which it needs to be run</param>
        public static void ApplyPropertySetDefination(Autodesk.AutoCAD.DatabaseServices.DBObject obj, string PropertyName, Transaction ta)
        {
            // When no definition with this name exists, the id is the null ObjectId and that is
            // what gets passed to AddPropertySet.
            ObjectId PropertyID = GetPropertySetDefinationID(PropertyName, ta);
            PropertyDataServices.AddPropertySet(obj, PropertyID);
        }

        // ------------- UTIL FUNCTIONS BELOW ------------ //

        private static void Addproperty(PropertySetDefinition propertyset, string Name, Database db, string datatype)
        {
            // Builds one property and appends it to the definition. The type string only selects
            // between real and text: "Real" gives a real number, and any other value, for example
            // "Integer", gives text.
            PropertyDefinition property = new PropertyDefinition();
            property.SetToStandard(db);
            property.SubSetDatabaseDefaults(db);

            property.Name = Name;

            if (datatype == "Real")
            {
                property.DataType = Autodesk.Aec.PropertyData.DataType.Real;
            }
            else
            {
                property.DataType = Autodesk.Aec.PropertyData.DataType.Text;
            }
            // The default value is an empty string whether the property is real or text.
            property.DefaultData = "";

            // Adding the property to the definition's collection is enough; the definition is
            // added to the database afterwards by the caller.
            propertyset.Definitions.Add(property);
        }

        /// <summary>
        /// Scans every record in the active drawing's definition dictionary, opening each for read,
        /// and returns the first one whose name matches exactly. It returns the null ObjectId when
        /// nothing matches.
        /// </summary>
        public static ObjectId GetPropertySetDefinationID(string name, Transaction ta)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            DictionaryPropertySetDefinitions dictionaryPropertySetDefinitions = new DictionaryPropertySetDefinitions(database);

            // A default ObjectId is the null id, which is the result when no record matches.
            ObjectId ID = new ObjectId();
            foreach (ObjectId id in dictionaryPropertySetDefinitions.Records)
            {
               
                // A record that cannot be opened or is not a property set definition throws here;
                // the exception is caught so the scan goes on to the next record.
                try
                {
                    var definition = ta.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as PropertySetDefinition;
                    if (definition.Name == name)
                    {
                        ID = id;
                        break;
                    }
                }
                catch
                {
                   
                }
            }
            return ID;
        }

        private static void SetPartProperties(string PropertyName, PressurePart part, PropertySet pset, int propertyId)
        {
           
            if (PropertyName == "Material")
            {
                // Keys are matched exactly against the data field names; when several match, the
                // first is used.
                var value = part.PartData.Where(p => (p.Name == "ID_MATERIAL")).FirstOrDefault().Value;
                pset.SetAt(propertyId, value);

            }
            else if (PropertyName == "PartFamilyName")
            {
                var value = part.PartData.Where(p => (p.Name == "PART_FAMILY_NAME")).FirstOrDefault().Value;
                pset.SetAt(propertyId, value);

            }
            else if (PropertyName == "DiameterNominal")
            {
                var value = part.PartData.Where(p => (p.Name == "DIAMETER_NOMINAL")).FirstOrDefault().Value;
                pset.SetAt(propertyId, value);

            }
            else if (PropertyName == "ConnectionPointCount")
            {
                var value = part.PartData.Where(p => (p.Name == "CONNECTION_POINT_COUNT")).FirstOrDefault().Value;
                // Converted because the connection count property is typed Real in every
                // definition.
                pset.SetAt(propertyId, Convert.ToDouble(value));

            }
            else if (PropertyName == "Angle")
            {
                var value = part.PartData.Where(p => (p.Name == "ANGLE")).FirstOrDefault().Value;
                // Angle is converted to a double for the same reason; only the fitting filler
                // calls this branch.
                pset.SetAt(propertyId, Convert.ToDouble(value));

            }
            else if (PropertyName == "ModelName")
            {
                var value = part.PartData.Where(p => (p.Name == "MODEL_NAME")).FirstOrDefault().Value;
                // The model name is written without conversion, as with the other text-typed keys.
                pset.SetAt(propertyId, value);

            }
        }
    }
}
