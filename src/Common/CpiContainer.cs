/*
 * One node of the export tree, holding an internal numeric Id, an external id, its objects, nested
 * containers and properties. CpiContainerFile walks these nodes to build the ID mapping, the
 * container hierarchy and the property section.
 */
using CPIXML.Schema;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CPIXML.Model.Common
{
    public class CpiContainer
    {
        public int Id { get; }
        public string CivilId { get; set; }
       
        public List<CpiObject> Objects { get; set; }
        public List<CpiContainer> SubContainers { get; set; }
        public List<C3DSolidProperties> Properties { get; set; }
        public string Name { get; set; }
        public bool IsComposite { get; set; }

        public bool HasObjects
        {
            get => Objects.Any();
        }

        public bool HasProperties
        {
            get => Properties.Any(); 
        }

        public bool HasSubContainers
        {
            get => SubContainers.Any();
        }

        public bool HasIdToAdd { get; set; }

        /// <summary>
        /// Spaces in the external id become underscores. HasIdToAdd is set only for a non-empty id,
        /// and it decides whether the container gets its own ID mapping entry.
        /// </summary>
        public CpiContainer(int internalId, string externalId)
        {
            Id = internalId;
            CivilId = externalId.Replace(" ","_");
            SubContainers = new List<CpiContainer>();
            Objects = new List<CpiObject>();
            Properties = new List<C3DSolidProperties>();
            IsComposite = false;
            if (!string.IsNullOrEmpty(externalId))
            {
                HasIdToAdd = true;
            }
        }
       

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Adds a "cpixml_c3d_DBDBIMKey" string property to the container passed in, which need not
        /// be this one, but only when the entity has a non-empty key. A null entity id is ignored.
        /// </summary>
        public void SetDBDBIMKeyProperty(Autodesk.AutoCAD.DatabaseServices.ObjectId EntityID, CpiContainer cpicontainer)
        {
            if (EntityID.IsNull)
            {
                return;
            }

            string DBDBIMKey = CivilHelper.GetDBDBimKey(EntityID);

            if (!String.IsNullOrEmpty(DBDBIMKey))
            {
                cpicontainer.Properties.Add(new C3DSolidProperties() { Name = "cpixml_c3d_DBDBIMKey", Value = DBDBIMKey });
            }
        }
    }
}
