/*
 * Collects top-level containers and writes them, with all nested containers and objects, into one
 * CPI XML document. ToCpiXmlFile runs fixed steps in order: header attributes, the content list,
 * the ID mapping (which also gathers the flat object list and the material section), the object
 * tree with properties, then geometry built in parallel, and last the indented XML. The RootID,
 * Filename and materials fields carry state from one step to the next, so the steps depend on that
 * order.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using CPIXML.Model.Export;
using CPIXML.Schema;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CPIXML.Model.Common
{
    public class CpiContainerFile
    {
        /// <summary>
        /// A HashSet, so adding the same container instance twice keeps one entry. Its enumeration
        /// order, which sets the output order, is not a documented guarantee.
        /// </summary>
        public ISet<CpiContainer> Containers { get; }
        private string Filename { get; set; }

        private int RootID { get; set; }
        private materialSection materials { get; set; }
        public CpiContainerFile()
        {
            Containers = new HashSet<CpiContainer>();
        }
        public void Add(CpiContainer c)
        {
            Containers.Add(c);
        }

        public void ToCpiXmlFile(FileInfo filePath, string Version, ExportModel Model)
        {
            
            objects document = new objects();
            List<CpiObject> CpiObjects;

            // The root takes the next value from the shared CpiId counter. Filename must be set
            // before the attribute and ID mapping steps, because both read it.
            RootID = CpiId.GetId();
            Filename = Model.DrawingName;
            CreateObjectsAttributes(document, Version);
            CreateContent(document);
            // Must run before CreateObjectSection, since it fills the materials field that the
            // section reads.
            CpiObjects = CreateIDMapping(document);
            CreateObjectSection(document, CpiObjects, Model);
            CreateObjectDataSection(document, CpiObjects);
            XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
            namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            XmlSerializer ser = new XmlSerializer(typeof(objects));

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.NewLineOnAttributes = false;
                settings.IndentChars = "\t";
                // Writes with tab indentation and attributes on one line. Any serialization or I/O
                // error goes on to the caller.
                using (XmlWriter writer = XmlWriter.Create(filePath.FullName, settings))
                {
                    ser.Serialize(writer, document, namespaces);
                }
            }
            catch (Exception)
            {
                // The error reaches the command, which then reports no written file.
                throw;
            }
        }

        private void CreateObjectsAttributes(objects document, string CpiVersionNumber)
        {
            // Keeps only the main window title before the first '-', also dropping the character
            // just before it, so "Title - file" becomes "Title". A title with no dash, or one
            // starting with a dash, is kept whole.
            Version version = Application.Version;

            String AcadAppText = Application.MainWindow.Text;
            int pos = AcadAppText.IndexOf('-');
            if (pos > 0)
            {
                AcadAppText = AcadAppText.Substring(0, pos - 1);
            }

            document.projectID = Filename;
            document.createdBy = "[CPIXML-Civil3D-PlugIn]" + "[" + CpiVersionNumber + ", CPI V1.6]";
            document.sourceApp = "[" + AcadAppText + "]" + "[" + version.ToString() + "]";
            document.sourceAppKey = "c3d";
            document.sourceFormat = "dwg";
            document.created = System.DateTime.Now;
            document.cpiversion = "1.6";
            document.SchemaLocation = "CPI-Objects.xsd";
        }
        private void CreateContent(objects document)
        {
            content cpicontent = new content();

            //Create 3rd component: content.
            cpicontent.section = new List<section>() { new section() { name = sectionType.object3D, }, new section() { name = sectionType.property, } }.ToArray();
            document.content = cpicontent;
        }
        /// <summary>
        /// Builds the flat ID list, starting with the root mapped to the drawing name. For a
        /// top-level container it adds the objects, then the whole subtree, then the container's
        /// own entry; nested containers add their own entry first. The objects met along the way
        /// form the returned list in the same order, and that list feeds the materials, the
        /// properties and the geometry.
        /// </summary>
        private List<CpiObject> CreateIDMapping(objects document)
        {
            List<IDMappingID> IDlist = new List<IDMappingID>();
            IDlist.Add(new IDMappingID() { k = (ulong)RootID, v = Filename });
            List<CpiObject> cpiobjectlist = new List<CpiObject>();

            foreach (CpiContainer cp in Containers)
            {
                if (cp.HasObjects)
                {
                    AddObjectsID(cp, IDlist, cpiobjectlist);
                }
                if (cp.HasSubContainers)
                {
                    ReadContainer(cp.SubContainers, IDlist, cpiobjectlist);
                }
                if (cp.HasIdToAdd)
                {
                    IDlist.Add(new IDMappingID() { k = (ulong)cp.Id, v = cp.CivilId });
                }
            }
            // Called before IDlist becomes an array, so anything it appends to the list still
            // reaches the document.
            materials = CpiObject.GetMaterialSection(cpiobjectlist, IDlist);
            document.IDMapping = new IDMapping() { ID = IDlist.ToArray() };
            return cpiobjectlist;

        }
        /// <summary>
        /// Maps each object's CPI ID to its drawing object id and adds the object to the flat list.
        /// Both lists are accumulators shared across the whole walk.
        /// </summary>
        private void AddObjectsID(CpiContainer container, List<IDMappingID> IDlist, List<CpiObject> Cpiobjects)
        {
            foreach (CpiObject cpiobj in container.Objects)
            {              
                IDlist.Add(new IDMappingID() { k = (ulong)cpiobj.CpiObjectID, v = cpiobj.Civil3DObjectID });
                Cpiobjects.Add(cpiobj);
            }
           
        }
        /// <summary>
        /// A nested container contributes its objects, then those of its subcontainers.
        /// </summary>
        private void ReadContainer(List<CpiContainer> containers, List<IDMappingID> IDlist, List<CpiObject> Cpiobjects)
        {
            foreach (CpiContainer cp in containers)
            {
                if (cp.HasIdToAdd)
                {
                    IDlist.Add(new IDMappingID() { k = (ulong)cp.Id, v = cp.CivilId });
                }
                if (cp.HasObjects)
                {
                    AddObjectsID(cp, IDlist, Cpiobjects);
                }
                if (cp.HasSubContainers)
                {
                    ReadContainer(cp.SubContainers, IDlist, Cpiobjects);
                }
            }
        }
        private void CreateObjectSection(objects document, List<CpiObject> Cpiobjects, ExportModel Model)
        {
            objectSection cpiObjectSection = new objectSection();
            cpiObjectSection.unit = "m";
            cpiObjectSection.materialSection = materials;
            // The root translation is the negated model offset, written with invariant culture and
            // single spaces, so dx 100, dy 200, dz 5 give "-100 -200 -5".
            string rootTrans = (Model.dx*-1).ToString(CultureInfo.InvariantCulture) +" "
                + (Model.dy * -1).ToString(CultureInfo.InvariantCulture) + " "
                + (Model.dz * -1).ToString(CultureInfo.InvariantCulture);

            rootContainer rootcontainer = new rootContainer() { ID = RootID.ToString(), name = "Root", vTrans = rootTrans };
            rootcontainer.container = CreateSubContainers(Containers);
            cpiObjectSection.rootContainer = new rootContainer[] { rootcontainer };

            propertySection cpipropertySection = new propertySection();
            // Object properties come first, and container properties are appended to the same list
            // after them.
            List<property> properties = CpiObject.GetCpiProperties(Cpiobjects);
            AddContainersProperties(properties);
            cpipropertySection.property = properties.ToArray();

            cpiObjectSection.propertySection = cpipropertySection;
            document.objectSection = cpiObjectSection;
        }

        /// <summary>
        /// Turns each object into an object3D with its ID, name and material ID. An object without
        /// a name is given "Item.&lt;id&gt;", and that name is written back onto the object. The
        /// array is set only when there is at least one object; otherwise the element stays absent.
        /// </summary>
        private void AddObjectsToContainer(container cpicontainer, List<CpiObject> Cpiobjects)
        {
            List<object3D> cpiobject3Dlist = new List<object3D>();
            foreach (CpiObject cpiobj in Cpiobjects)
            {
                if (cpiobj.CpiObjectName ==  null)
                {
                    cpiobj.CpiObjectName = "Item." + cpiobj.CpiObjectID.ToString();
                }
                object3D item = new object3D() { ID = cpiobj.CpiObjectID.ToString(), name = cpiobj.CpiObjectName, matID = cpiobj.CPIMaterialID};
                if (item != null)
                {
                    cpiobject3Dlist.Add(item);
                }
            }
            if (cpiobject3Dlist.Count > 0)
            {
                cpicontainer.object3D = cpiobject3Dlist.ToArray();
            }
        }
        /// <summary>
        /// Mirrors the container tree recursively. A container with neither objects nor
        /// subcontainers is left out of the hierarchy, though its ID mapping entry and properties
        /// may still be written by the other walks.
        /// </summary>
        private container[] CreateSubContainers(IEnumerable<CpiContainer> containerList)
        {
            List<container> cpicontainerlist = new List<container>();
            foreach (CpiContainer cp in containerList)
            {
                container cpicontainer = new container() { ID = cp.Id.ToString(), name = cp.Name, composite = cp.IsComposite };
                if (cp.HasObjects || cp.HasSubContainers)
                {
                 if (cp.HasObjects)
                    {
                        AddObjectsToContainer(cpicontainer, cp.Objects);
                    }
                 if (cp.HasSubContainers)
                    {
                        cpicontainer.container1 = CreateSubContainers(cp.SubContainers);
                    }
                    cpicontainerlist.Add(cpicontainer);
                }
            }
            return cpicontainerlist.ToArray();
        }
        private void CreateObjectDataSection(objects document, List<CpiObject> CpiObjects)
        {

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            objectDataSection cpiObjectDataSection = new objectDataSection();
            ConcurrentBag<objectDataSectionData3D> data3dlist = new ConcurrentBag<objectDataSectionData3D>();
            try
            {
                // Points are built on worker threads into a ConcurrentBag, so the order of data3D
                // does not follow the object list. If any object throws, the loop stops and the
                // error is passed on, so no file is written without that object's geometry.
                Parallel.ForEach(CpiObjects, (obj) =>
                {
                    // GetPoints runs before this object's point array and items are read. Each
                    // object is handled by a single worker, so these calls keep their order for
                    // that object.
                    obj.GetPoints();
                    data3dlist.Add(new objectDataSectionData3D() { refID = obj.CpiObjectID.ToString(), p = obj.GetCpiPointsArray(), Items = obj.GetItems() });
                });
            }
            catch
            {
                //out of mem exception may occur
                throw;
            }
            finally
            {
                cancellationTokenSource.Dispose();
            }

            cpiObjectDataSection.data3D = data3dlist.ToArray();
            document.objectDataSection = cpiObjectDataSection;
        }

        /// <summary>
        /// Adds properties for each top-level container that has any, and walks its subcontainers
        /// whether or not it has properties.
        /// </summary>
        public void AddContainersProperties(List<property> ContainerPlusObjectProperties)
        {
            foreach (CpiContainer cp in Containers)
            {
                if (cp.HasProperties)
                {
                    AddProperties(ContainerPlusObjectProperties, cp);
                }
                if (cp.HasSubContainers)
                {
                    ReadSubContainer(cp.SubContainers, ContainerPlusObjectProperties);                
                }
            }
        }
        /// <summary>
        /// First adds a cpiExtID string property with the container's external id, then one
        /// property per stored value. The type depends on which fields are set: a non-empty Value
        /// with ValueDouble still NaN gives String; a set ValueDouble with ValueLong 0 gives
        /// Decimal with the unit; a non-zero ValueLong gives Integer. For example, ValueDouble 2.5
        /// gives Decimal text "2.5". An entry that meets none of these rules is not written.
        /// </summary>
        public void AddProperties(List<property> properties, CpiContainer container)
        {
            if (!String.IsNullOrEmpty(container.CivilId))
            {
                List<string> values = new List<string>();
                values.Add(container.CivilId);
                properties.Add(new property { name = "cpiExtID", datatype = xsType.String, Text = values.ToArray(), refID = container.Id.ToString() });
            }

            foreach (var pr in container.Properties)
            {
                property prop = new property();
                if (!string.IsNullOrEmpty(pr.Name))
                {
                    prop.name = pr.Name;
                }
                if (!string.IsNullOrEmpty(pr.Value) && Double.IsNaN(pr.ValueDouble))
                {
                    List<string> values = new List<string>();
                    values.Add(pr.Value);
                    prop.datatype = xsType.String;
                    prop.Text = values.ToArray();
                    prop.refID = container.Id.ToString();
                    properties.Add(prop);
                }
                else if (!Double.IsNaN(pr.ValueDouble) && pr.ValueLong == 0)
                {
                    List<string> values = new List<string>();
                    values.Add(pr.ValueDouble.ToString(CultureInfo.InvariantCulture));
                    prop.Text = values.ToArray();
                    prop.unit = pr.Unit;
                    prop.datatype = xsType.Decimal;
                    prop.refID = container.Id.ToString();
                    properties.Add(prop);
                }
                else if (pr.ValueLong != 0)
                {
                    List<string> values = new List<string>();
                    values.Add(pr.ValueLong.ToString(CultureInfo.InvariantCulture));
                    prop.Text = values.ToArray();
                    prop.datatype = xsType.Integer;
                    prop.refID = container.Id.ToString();
                    properties.Add(prop);
                }
            }
        }
        private void ReadSubContainer(List<CpiContainer> containers, List<property> properties)
        {
            foreach (CpiContainer cpc in containers)
            {
                 if (cpc.HasProperties)
                 {
                        AddProperties(properties, cpc);                  
                 }
                 else if (cpc.HasSubContainers)
                 {
                        ReadSubContainer(cpc.SubContainers, properties);                    
                 }
            }
        }
    }
}
