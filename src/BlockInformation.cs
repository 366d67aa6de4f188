namespace CPIXML.Model
{
    using System.Collections.Generic;
    using CPIXML.Model.Common;
    using CPIXML.Model.Export;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// Base for the representations of a block reference; GetBlockInformation picks the subclass
    /// from the block's Type.
    /// </summary>
    internal abstract class BlockInformation
    {
        protected ExportableBlock BlockToExport { get; }

        public BlockInformation(ExportableBlock blockToExport)
        {
            BlockToExport = blockToExport;
        }

        public abstract List<List<Point3dCollection>> GetVertices(BlockReference entBlock, CpiObject cpiobject, ExportModel model, Transaction trans, CpiFamily family);

        public abstract void SetCpiProperties(BlockReference entBlock, CpiObject cpiobject, Transaction trans, CpiFamily family);

        /// <summary>
        /// SPHERE and Tree give those solids, None and padrão the block as a point. Explode has no
        /// single-object form (Blockhandling exports the exploded curves), so it gives null.
        /// </summary>
        public static BlockInformation GetBlockInformation(ExportableBlock blockToExport)
        {
            switch (blockToExport.Type)
            {
                case ExportableBlockType.SPHERE:
                    return new BlockAsSphere(blockToExport);
                case ExportableBlockType.Tree:
                    return new BlockAsTree(blockToExport);
                case ExportableBlockType.None:
                case ExportableBlockType.padrão:
                    return new BlockAsPoint(blockToExport);
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// A block reference as one CPI point at its insertion point.
    /// </summary>
    internal class BlockAsPoint : BlockInformation
    {
        public BlockAsPoint(ExportableBlock blockToExport)
            : base(blockToExport)
        {
        }

        /// <summary>
        /// One face list holding the insertion point (a NaN elevation is placed at Z = 0).
        /// </summary>
        public override List<List<Point3dCollection>> GetVertices(BlockReference entBlock, CpiObject cpiobject, ExportModel model, Transaction trans, CpiFamily family)
        {
            Point3d position = entBlock.Position;
            if (double.IsNaN(position.Z))
            {
                position = new Point3d(position.X, position.Y, 0.0);
            }
            cpiobject.objectType = CpiObjectType.BlockCPIPoint;
            return new List<List<Point3dCollection>> { new List<Point3dCollection> { new Point3dCollection { position } } };
        }

        /// <summary>
        /// The properties of the sphere and tree forms, with representation "point" and no
        /// dimension.
        /// </summary>
        public override void SetCpiProperties(BlockReference entBlock, CpiObject cpiobject, Transaction trans, CpiFamily family)
        {
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpiComponentType", Value = "point" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_ComponentType", Value = "block" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_representation", Value = "point" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_name", Value = entBlock.Name });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_layer", Value = entBlock.Layer });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_X", ValueDouble = entBlock.Position.X, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_Y", ValueDouble = entBlock.Position.Y, Unit = "m" });
            cpiobject.Properties.Add(new C3DSolidProperties { Name = "cpixml_c3d_block_Z", ValueDouble = double.IsNaN(entBlock.Position.Z) ? 0 : entBlock.Position.Z, Unit = "m" });

            // Attributes whose text is null are skipped and add no property.
            foreach (ObjectId attId in entBlock.AttributeCollection)
            {
                AttributeReference attRef = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                if (attRef.TextString != null)
                {
                    cpiobject.Properties.Add(new C3DSolidProperties { Name = attRef.Tag, Value = attRef.TextString });
                }
            }
        }
    }
}
