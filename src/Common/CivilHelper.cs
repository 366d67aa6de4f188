/*
 * Static helpers that work on the active drawing. They copy an object's property set values into
 * C3DSolidProperties entries, read a key from an extension dictionary, write failures to the
 * command line, and resolve the drawing's path and name. Each helper catches lookup errors and
 * returns nothing or a fallback, so a bad object does not stop the caller.
 */
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using AutoCAD.Extensions.DatabaseServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CPIXML.Model.Common
{
    public class CivilHelper
    {

        /// <summary>
        /// Walks every property set attached to the object and appends one entry per property
        /// definition, named "setName_propertyName". The runtime type of the value picks the slot:
        /// double goes to ValueDouble, int to ValueLong, anything else to text. A property that
        /// throws while being read is skipped, so it costs only its own entry. Entries are appended
        /// to the caller's list, never replaced.
        /// </summary>
        public static void SetExtendedDataProperties(DBObject Civil3dObject, List<C3DSolidProperties> Properties, Transaction ta)
        {
            foreach (ObjectId propertySetId in PropertyDataServices.GetPropertySets(Civil3dObject))
            {
                PropertySet propertySet = ta.GetObject(propertySetId, OpenMode.ForRead, false, false) as PropertySet;
                PropertySetDefinition curPropSetDef = ta.GetObject(propertySet.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;
                foreach (PropertyDefinition curPropDef in curPropSetDef.Definitions)
                {
                    //sometime get property throws exception due to update on new acad release and property removed from objects

                    try
                    {
                        int propertyId = propertySet.PropertyNameToId(curPropDef.Name);
                        object value = propertySet.GetAt(propertyId);
                        //Properties should strongly typed
                        if (value is double)
                        {
                            // For example, set "Dims" with property "Width" holding 2.5 gives Name
                            // "Dims_Width" and ValueDouble 2.5, while Value stays empty.
                            Properties.Add(new C3DSolidProperties() { Name = curPropSetDef.Name + "_" + curPropDef.Name, ValueDouble = Convert.ToDouble(value) });
                        }
                        else if (value is int)
                        {
                            Properties.Add(new C3DSolidProperties() { Name = curPropSetDef.Name + "_" + curPropDef.Name, ValueLong = Convert.ToInt64(value) });
                        }
                        else
                        {
                            // Null or empty text becomes "--", so the entry still meets the
                            // export's string rule, which needs a non-empty Value.
                            C3DSolidProperties prop = new C3DSolidProperties() { Name = curPropSetDef.Name + "_" + curPropDef.Name, Value = value?.ToString() ?? "--" };
                            if (string.IsNullOrEmpty(prop.Value))

                            {
                                prop.Value = "--";
                            }
                            Properties.Add(prop);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Writes on the command line that a part of the export failed, e.g. "CPIXML: lines not
        /// exported: " and the error's message.
        /// </summary>
        public static void ReportFailure(string what, Exception error)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nCPIXML: " + what + ": " + error.Message + "\n");
        }
        /// <summary>
        /// Returns the "BimKey" string from the object's "DBDBIM" extension dictionary. If the
        /// dictionary or the entry cannot be read it returns an empty string, which callers take as
        /// no key.
        /// </summary>
        public static string GetDBDBimKey(ObjectId objectId)
        {
            string bimKey = string.Empty;
            try
            {
                var exDict = ExtensionDictionary.Get(objectId, "DBDBIM", OpenMode.ForRead);
                bimKey = exDict.Get<string>("BimKey");
                return bimKey;
            }
            catch (Exception)
            {
                return bimKey;
            }
        }
        /// <summary>
        /// Resolves the drawing's full path through the host's file search. If that throws, it
        /// falls back to the user's Documents folder joined with the document name.
        /// </summary>
        public static string GetFilePath()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            HostApplicationServices hostApp = HostApplicationServices.Current;
            try
            {
                return hostApp.FindFile(doc.Name, doc.Database, FindFileHint.Default);
            }
            catch (Exception)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\" + doc.Name;
            }
        }
        /// <summary>
        /// Gives the file name without folder or extension, with spaces turned into underscores, so
        /// "My Road.dwg" becomes "My_Road".
        /// </summary>
        public static string GetDrawingName()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            return Path.GetFileNameWithoutExtension(doc.Name).Replace(" ", "_");
        }
    }
}
