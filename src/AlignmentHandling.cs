/*
 * Lists the drawing's alignments that have at least one entity, and writes chosen alignments into
 * a CPI container file. ExportAlignments walks model.Alignments and skips any whose family of the
 * same name has Export set to false. For each remaining alignment it builds a composite container
 * keyed by drawing name, alignment name and handle, and fills its properties through
 * SetPropertiesAlignment. It then adds one object holding the points that AlignmentHelper samples.
 * All these per-alignment containers go under a single Alignments container, which reaches the
 * file only if it holds at least one of them.
 */
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using AutoCAD.Extensions.DatabaseServices;
using AutoCAD.Extensions.Geometry;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using System.Collections.Generic;
using System.Linq;

namespace CPIXML.Model
{
    public class AlignmentHandling
    {
        /// <summary>
        /// Reads each alignment id of the civil document with the same ta inside one
        /// TransactionHelper.Wrap call. Each alignment's name, layer, type, description, color and
        /// block id are copied onto a new ExportableAlignment. A drawing with no alignments yields
        /// an empty list.
        /// </summary>
        public static List<ExportableAlignment> GetAlignmentIds(CivilDocument civilDoc)
        {
            List<ExportableAlignment> ListOfAlignments = new List<ExportableAlignment>();

            TransactionHelper.Wrap(ta => {
                var ids =
                    civilDoc.GetAlignmentIds();

                foreach (var id in ids)
                {
                    var alignment = 
                        new ExportableAlignment(id);
                    var al =
                        ta.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;

                    alignment.Name = al.Name;
                    alignment.Layer = al.Layer;
                    alignment.LayerId = al.LayerId;
                    alignment.Type = al.AlignmentType.ToString();
                    alignment.Description = al.Description;
                    alignment.Color = al.Color;
                    alignment.BlockId = al.BlockId;
                    
                    var entities = 
                        al.Entities;

                    // Alignments with an empty Entities collection are dropped here, after their
                    // fields were already filled, so they never reach the returned list.
                    if (entities.Count == 0) continue;

                    ListOfAlignments.Add(alignment);
                }

            }, false);
            return ListOfAlignments;
        }

        public static void ExportAlignments(CpiContainerFile cpicontainerfile, ExportModel model)
        {

            if (model.Alignments.Count() < 0)
                return;

            // Every GetObject call below uses the single ta supplied by this wrapper.
            TransactionHelper.Wrap(ta =>
            {
                // The top-level key joins the drawing name and the category name, e.g.
                // "Road.dwg::Alignments".
                var cpiAlignContainer =
                    new CpiContainer(CpiId.GetId(),
                    (model.DrawingName + "::" + CpiObjectType.Alignments.ToString()))
                    ;
                cpiAlignContainer.Name =
                    CpiObjectType.Alignments.ToString();

                var listofAlignments =
                    new List<CpiContainer>();

                foreach (var alignment in model.Alignments)
                {
                    // The export flag comes from the first family whose Name equals the alignment
                    // name. First throws when no family matches, so every alignment in
                    // model.Alignments needs a family entry of the same name.
                    var exportable =
                         model.Families_Alignments.Where(f => f.Name == alignment.Name).First().Export;

                    if (exportable == false) continue;
                    {

                        var al = 
                            ta.GetObject(alignment.ObjectId.OId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                        // The handle keeps the key distinct when two alignments share a name, e.g.
                        // drawing "Road.dwg", name "A1" and handle 12345 give
                        // "Road.dwg::A1_12345".
                        var externalId =
                            model.DrawingName + "::" + al.Name + "_" + al.ObjectId.Handle.Value.ToString();

                        var AlignmentNameContainer =
                            new CpiContainer(CpiId.GetId(),externalId);
                        AlignmentNameContainer.Name =
                            alignment.Name;

                        AlignmentNameContainer.IsComposite =
                            true;
                        //Aligment Properties

                        SetPropertiesAlignment(AlignmentNameContainer, al);


                        // The whole alignment is sampled once and written as one entity object.
                        Autodesk.AutoCAD.Geometry.Point3dCollection pts = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                        // A failure while sampling is reported and leaves the empty collection in
                        // place, and the empty check below then skips the object.
                        try
                        {
                            // model.AlignmentArcInterval sets the sampling step for non-line
                            // curves, while lines contribute only their two end points.
                            pts =
                                new AlignmentHelper(alignment.ObjectId, model.AlignmentArcInterval).Vertices;
                        }
                        catch (System.Exception ex)
                        {
                            CivilHelper.ReportFailure("alignment " + al.Name + " not sampled", ex);
                        }

                        if (pts != null && pts.Count > 0)
                        {
                            // The object name extends the container key, e.g.
                            // "Road.dwg::A1_12345_entity_1".
                            string name = externalId + "_entity_1";
                            var cpiObj = new CpiObject(CpiId.GetId(), name);
                            cpiObj.objectType = CpiObjectType.Alignments;
                            cpiObj.IsClosed = false;
                            cpiObj.CpiObjectName = "entity." + cpiObj.CpiObjectID.ToString();
                            cpiObj.VertixofEachFace.Add(pts);

                            cpiObj.CpiObjectTransformation(model);

                            cpiObj.SetLayerInfo(al.LayerId, al.BlockId, ta, al.Color);

                            AlignmentNameContainer.Objects.Add(cpiObj);
                        }
                        // The alignment container is kept even when sampling produced no points,
                        // so its properties are still exported.
                        listofAlignments.Add(AlignmentNameContainer);

                    }
                }

                cpiAlignContainer.SubContainers = listofAlignments;

                // The Alignments container is added to the file only when at least one alignment
                // passed the export filter.
                if (cpiAlignContainer.SubContainers.Count > 0)
                {
                    cpicontainerfile.Add(cpiAlignContainer);
                }

            }, false);
        }

        /// <summary>
        /// Adds two fixed type markers, then the alignment's name, description, type, style, layer,
        /// linetype and length in metres, each as a named property. The order of the Add calls is
        /// the order of the properties in the list.
        /// </summary>
        public static void SetPropertiesAlignment(CpiContainer AlignmentNameContainer, Alignment alignment)
        {
            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpiComponentType",
                Value = "line"
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_ComponentType",
                Value = "alignment"
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_name",
                Value = alignment.Name
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_description",
                Value = alignment.Description
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_type",
                Value = alignment.AlignmentType.ToString()
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_style",
                Value = alignment.StyleName
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_layer",
                Value = alignment.Layer
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_linetype",
                Value = alignment.Linetype
            });

            AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
            {
                Name = "cpixml_c3d_alignment_length_3D",
                ValueDouble = alignment.Length,
                Unit = "m"
            });

            // The DBDBIMKey property is added only when the lookup returns a non-empty string.
            var info = CivilHelper.GetDBDBimKey(alignment.ObjectId);
            if (!string.IsNullOrEmpty(info))
            {
                AlignmentNameContainer.Properties.Add(new C3DSolidProperties()
                {
                    Name = "cpixml_c3d_DBDBIMKey",
                    Value = info
                });
            }

        }



    }
}
