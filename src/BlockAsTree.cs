/*
 * Turns a block reference into a tree for export. GetVertices takes the tree's nested face lists
 * from a helper, sized by the family's block dimension and placed at the block's insertion point,
 * and marks the object as a tree. SetCpiProperties adds the fixed identifying properties, the
 * position and the attribute texts, using the same steps as the sphere variant but with the value
 * "tree".
 */
namespace CPIXML.Model
{
    using System.Collections.Generic;
    using CPIXML.Model.Common;
    using CPIXML.Model.Export;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// Tree block
    /// </summary>
    internal class BlockAsTree : BlockInformation
    {
        public BlockAsTree(ExportableBlock blockToExport)
            : base(blockToExport)
        {
        }

        /// <summary>
        /// The helper already returns a list of face lists, so it is passed through unchanged
        /// instead of being wrapped as the sphere's single list is.
        /// </summary>
        public override List<List<Point3dCollection>> GetVertices(BlockReference entBlock, CpiObject cpiobject, ExportModel model, Transaction trans, CpiFamily family)
        {
            List<List<Point3dCollection>> faceList = SolidHelper.GetTreeFaces(family.TextBoxValueBlock, entBlock.Position);
            cpiobject.objectType = CpiObjectType.Tree;
            return faceList;
        }

        public override void SetCpiProperties(BlockReference entBlock, CpiObject cpiobject, Transaction trans, CpiFamily family)
        {
            // sets native properties for later use on REST api.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "default" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "block" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_representation", Value = "tree" });
            // The dimension reported here is the same family value that sized the tree geometry in
            // GetVertices.
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_representationdimension", ValueDouble = family.TextBoxValueBlock, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_name", Value = entBlock.Name });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_layer", Value = entBlock.Layer });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_X", ValueDouble = entBlock.Position.X, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_Y", ValueDouble = entBlock.Position.Y, Unit = "m" });
            // When Z is NaN it is reported as 0, so every exported tree has a numeric elevation.
            if (!double.IsNaN(entBlock.Position.Z))
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_Z", ValueDouble = entBlock.Position.Z, Unit = "m" });
            }
            else
            {
                cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_Z", ValueDouble = 0, Unit = "m" });
            }

            // sets properties of block for later use on REST api.
            foreach (ObjectId attId in entBlock.AttributeCollection)
            {
                // Opening each attribute needs the caller's transaction, which must stay open
                // until the loop finishes.
                AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);

                // Only attributes with a non-null text become properties, and each one is named by
                // its tag.
                if (attRef.TextString != null)
                {
                    cpiobject.Properties.Add(new C3DSolidProperties { Name = attRef.Tag, Value = attRef.TextString });
                }
            }
        }
    }
}
