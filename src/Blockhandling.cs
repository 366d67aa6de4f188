using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCAD.Extensions.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;

namespace CPIXML.Model
{
    /// <summary>
    /// Lists the block references of the drawing and writes them into the export, grouped by
    /// block name.
    /// </summary>
    public class Blockhandling
    {
        /// <summary>
        /// Every block reference in the working drawing's model space, starting as a point
        /// (Type None).
        /// </summary>
        public static List<ExportableBlock> GetBlockIds()
        {
            var blocks = new List<ExportableBlock>();
            TransactionHelper.Wrap(ta =>
            {
                foreach (ObjectId<BlockReference> id in HostApplicationServices.WorkingDatabase.GetAllObjectIdsOfType<BlockReference>())
                {
                    var reference = (BlockReference)ta.GetObject(id.OId, OpenMode.ForRead, false);
                    blocks.Add(new ExportableBlock(id.OId)
                    {
                        LayerName = reference.Layer,
                        BlockName = reference.Name,
                        LayerID = reference.LayerId,
                        BlockID = reference.BlockId,
                        Color = reference.Color,
                        Type = ExportableBlockType.None,
                    });
                }
            }, false, false, false);
            return blocks;
        }

        /// <summary>
        /// One "Blocks" container with a subcontainer per block name whose family exports; each
        /// reference becomes an object in its family's representation (a tree a composite
        /// container, Explode its curves as lines). The root is added only when it holds something.
        /// </summary>
        public static void ExportBlocks(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            if (model.Blocks == null || !model.Blocks.Any())
            {
                return;
            }

            TransactionHelper.Wrap(ta =>
            {
                string containername = model.DrawingName + "::" + CpiObjectType.Blocks.ToString();
                CpiContainer rootcontainer = new CpiContainer(CpiId.GetId(), containername);
                rootcontainer.Name = CpiObjectType.Blocks.ToString();

                foreach (var blockGroup in model.Blocks.GroupBy(b => b.BlockName))
                {
                    // A block without a family, or whose family is switched off, is not exported.
                    CpiFamily family = model.Families_Block.FirstOrDefault(f => f.Name == blockGroup.Key);
                    if (family == null || family.Export == false)
                    {
                        continue;
                    }
                    CpiContainer blockContainer = new CpiContainer(CpiId.GetId(), containername + "_" + blockGroup.Key);
                    blockContainer.Name = blockGroup.Key;

                    foreach (ExportableBlock block in blockGroup)
                    {
                        // A reference that fails is left out; the others are still exported.
                        try
                        {
                            block.Type = family.SelectedvalueBlock;
                            var entBlock = (BlockReference)ta.GetObject(block.ObjectId, OpenMode.ForRead);
                            string id = blockContainer.CivilId + "_" + entBlock.Handle.Value.ToString();

                            if (block.Type == ExportableBlockType.Explode)
                            {
                                AddExplodedLines(id, entBlock, blockContainer, ta, model);
                                continue;
                            }

                            BlockInformation information = BlockInformation.GetBlockInformation(block);
                            CpiObject c3dobject = new CpiObject(CpiId.GetId(), id);
                            c3dobject.CpiObjectName = entBlock.Name;
                            var groups = information.GetVertices(entBlock, c3dobject, model, ta, family);

                            // A tree has crown and trunk and becomes a composite container.
                            if (groups.Count > 1)
                            {
                                AddTreeContainer(id, groups, blockContainer, entBlock, information, ta, model, family);
                                continue;
                            }

                            c3dobject.VertixofEachFace = groups.First();
                            c3dobject.CpiObjectTransformation(model);
                            information.SetCpiProperties(entBlock, c3dobject, ta, family);
                            c3dobject.SetLayerInfo(block.LayerID, block.BlockID, ta, block.Color);
                            CivilHelper.SetExtendedDataProperties(entBlock, c3dobject.Properties, ta);
                            c3dobject.SetDBDBIMKeyProperty(entBlock.ObjectId, c3dobject);
                            blockContainer.Objects.Add(c3dobject);
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    if (blockContainer.Objects.Count > 0 || blockContainer.SubContainers.Count > 0)
                    {
                        rootcontainer.SubContainers.Add(blockContainer);
                    }
                }

                if (rootcontainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(rootcontainer);
                }
            }, false, false, false);
        }

        /// <summary>
        /// The reference as a composite container holding its properties, with the crown ("top")
        /// and trunk ("base") as solids, as PointHandling writes trees.
        /// </summary>
        private static void AddTreeContainer(string externalId, List<List<Point3dCollection>> vertices, CpiContainer blockContainer, BlockReference entBlock, BlockInformation information, Transaction ta, ExportModel model, CpiFamily family)
        {
            CpiContainer treecontainer = new CpiContainer(CpiId.GetId(), externalId + "_tree");
            treecontainer.Name = entBlock.Name;
            treecontainer.IsComposite = true;

            // The properties are gathered on a throwaway object and moved onto the container.
            var dummy = new CpiObject(1, "");
            information.SetCpiProperties(entBlock, dummy, ta, family);
            CivilHelper.SetExtendedDataProperties(entBlock, dummy.Properties, ta);
            treecontainer.Properties = dummy.Properties;
            treecontainer.SetDBDBIMKeyProperty(entBlock.ObjectId, treecontainer);

            CpiObject treecrown = new CpiObject(CpiId.GetId(), externalId + "_treetop");
            treecrown.CpiObjectName = "top";
            treecrown.objectType = CpiObjectType.Solids;
            treecrown.VertixofEachFace = vertices[0];
            treecrown.CpiObjectTransformation(model);
            treecrown.C3DLayerInfo = new C3DLayerInfo("treetop", "31", "127", "0");
            treecrown.SetTreeTopProperties(family.TextBoxValueBlock);
            treecontainer.Objects.Add(treecrown);

            CpiObject treebase = new CpiObject(CpiId.GetId(), externalId + "_treebase");
            treebase.CpiObjectName = "base";
            treebase.objectType = CpiObjectType.Solids;
            treebase.VertixofEachFace = vertices[1];
            treebase.CpiObjectTransformation(model);
            treebase.C3DLayerInfo = new C3DLayerInfo("treebase", "127", "95", "0");
            treebase.SetTreeBaseProperties(family.TextBoxValueBlock);
            treecontainer.Objects.Add(treebase);

            blockContainer.SubContainers.Add(treecontainer);
        }

        /// <summary>
        /// The curves the reference explodes into, each as a line object as LinesHandling writes
        /// them, carrying the reference's extended data and DBDBIM key. A piece coloured ByBlock
        /// takes the reference's colour; pieces that are not curves, or give no vertices, are
        /// left out.
        /// </summary>
        private static void AddExplodedLines(string externalId, BlockReference entBlock, CpiContainer blockContainer, Transaction ta, ExportModel model)
        {
            var pieces = new DBObjectCollection();
            entBlock.Explode(pieces);

            int index = 0;
            foreach (DBObject piece in pieces)
            {
                index++;
                if (!(piece is Curve curve))
                {
                    continue;
                }
                try
                {
                    CpiBaseLineObject exporter = CpiBaseLineObject.GetLineExporter(curve);
                    Point3dCollection vertices = exporter.GetVertices(ta, model);
                    if (vertices.Count == 0)
                    {
                        continue;
                    }

                    CpiObject lineObject = new CpiObject(CpiId.GetId(), externalId + "_" + index.ToString());
                    lineObject.IsClosed = exporter.GetIsClosed();
                    lineObject.CpiObjectName = curve.GetType().Name;
                    lineObject.objectType = CpiObjectType.Lines;
                    lineObject.VertixofEachFace.Add(vertices);
                    lineObject.CpiObjectTransformation(model);
                    if (curve.Color.IsByBlock)
                    {
                        lineObject.SetLayerInfo(entBlock.LayerId, entBlock.BlockId, ta, entBlock.Color);
                    }
                    else
                    {
                        lineObject.SetLayerInfo(curve.LayerId, curve.BlockId, ta, curve.Color);
                    }
                    // Replaces Properties, so it comes before the extended data.
                    lineObject.Properties = exporter.GetProperties(vertices.Count);
                    CivilHelper.SetExtendedDataProperties(entBlock, lineObject.Properties, ta);
                    lineObject.SetDBDBIMKeyProperty(entBlock.ObjectId, lineObject);
                    blockContainer.Objects.Add(lineObject);
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
