/*
 * Collects the line-like entities of the working drawing database and exports them, grouped by
 * layer, into CPI containers. GetLinesIds reads lines, 3D, 2D and lightweight polylines, arcs,
 * circles, feature lines and ellipses within one transaction. For each one it records an
 * ExportableLine holding the object id, layer, block, colour, a LineType tag and a name.
 * ExportLines takes the model's Lines list and groups it by layer name, leaving out layers whose
 * line family is switched off. It asks a per-entity line exporter for vertices, closure and
 * properties, and builds one sub-container per layer under a single root container that is added
 * to the file only when it holds sub-containers.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CPIXML.Model.Common;
using CPIXML.Model.Export;
using AutoCAD.Extensions.DatabaseServices;
using static AutoCAD.Extensions.DatabaseServices.DatabaseExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using HostApplicationServices = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices;

namespace CPIXML.Model
{
    /// <summary>
    /// Holds only static methods, so it keeps no state between a collecting call and an export
    /// call.
    /// </summary>
    public class LinesHandling
    {
        /// <summary>
        /// Queries the entity classes one after another in a fixed order, so the result lists all
        /// Lines first, then 3D polylines, and so on, ending with ellipses. It returns an empty
        /// list when the drawing has none of these entities.
        /// </summary>
        public static List<ExportableLine> GetLinesIds(Autodesk.Civil.ApplicationServices.CivilDocument civilDoc)
        {
            // The list is captured by the transaction lambda and filled inside it, and is returned
            // only after Wrap has run the lambda.
            var ListofExportableLines = new List<ExportableLine>();
            TransactionHelper.Wrap(ta =>
            {
                // Entities come from HostApplicationServices.WorkingDatabase, not from the
                // civilDoc argument.
                Database database = HostApplicationServices.WorkingDatabase;

                //Lines
                List<ObjectId<Line>> Lineobjectlist = database.GetAllObjectIdsOfType<Line>();
                foreach (var item in Lineobjectlist)
                {
                    // Every record is keyed by the entity's object id, which ExportLines later
                    // uses to reopen the entity.
                    ExportableLine part = new ExportableLine(item.OId);
                    // Opened read-only, and with openErased false, so erased objects are not
                    // opened.
                    var entity = (Line)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    // The LineType tag and the fixed name below are the only fields that differ
                    // between the entity loops, apart from feature lines.
                    part.Type = LineType.Line;
                    part.Color = entity.Color;
                    part.Name = "Line";
                    ListofExportableLines.Add(part);

                }


                //Polyline3D
                List<ObjectId<Polyline3d>> Polyline3dobjectlist = database.GetAllObjectIdsOfType<Polyline3d>();
                foreach (var item in Polyline3dobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (Polyline3d)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.Polyline3d;
                    part.Color = entity.Color;
                    part.Name = "Polyline3d";
                    ListofExportableLines.Add(part);
                }

                //Polyline2D
                List<ObjectId<Polyline2d>> Polyline2dobjectlist = database.GetAllObjectIdsOfType<Polyline2d>();
                foreach (var item in Polyline2dobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (Polyline2d)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.Polyline2d;
                    part.Color = entity.Color;
                    part.Name = "Polyline2d";
                    ListofExportableLines.Add(part);

                }

                //Polyline
                List<ObjectId<Polyline>> Polylineobjectlist = database.GetAllObjectIdsOfType<Polyline>();
                // Lightweight Polyline is a class separate from Polyline2d and Polyline3d, so it
                // needs a query of its own.
                foreach (var item in Polylineobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (Polyline)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.Polyline;
                    part.Color = entity.Color;
                    part.Name = "Polyline";
                    ListofExportableLines.Add(part);
                }

                //Arc
                List<ObjectId<Arc>> Arcobjectlist = database.GetAllObjectIdsOfType<Arc>();
                foreach (var item in Arcobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (Arc)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.Arc;
                    part.Color = entity.Color;
                    part.Name = "Arc";
                    ListofExportableLines.Add(part);
                }

                //Circle
                List<ObjectId<Circle>> Circleobjectlist = database.GetAllObjectIdsOfType<Circle>();
                foreach (var item in Circleobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (Circle)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.Circle;
                    part.Color = entity.Color;
                    part.Name = "Circle";
                    ListofExportableLines.Add(part);
                }

                // Features line
                List<ObjectId<FeatureLine>> FeatureLineobjectlist = database.GetAllObjectIdsOfType<FeatureLine>();
                foreach (var item in FeatureLineobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (FeatureLine)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.FeatureLine;
                    part.Color = entity.Color;
                    // Feature lines carry their own Civil name, while every other type gets a
                    // fixed type name.
                    part.Name = entity.Name;
                    ListofExportableLines.Add(part);
                }
                // Ellipse
                List<ObjectId<Ellipse>> Ellipseobjectlist = database.GetAllObjectIdsOfType<Ellipse>();
                foreach (var item in Ellipseobjectlist)
                {
                    ExportableLine part = new ExportableLine(item.OId);
                    var entity = (Ellipse)ta.GetObject(item.OId, OpenMode.ForRead, false);
                    part.LayerName = entity.Layer;
                    part.LayerId = entity.LayerId;
                    part.BlockId = entity.BlockId;
                    part.Type = LineType.Ellipse;
                    part.Color = entity.Color;
                    part.Name = "Ellipse";
                    ListofExportableLines.Add(part);
                }

            });

            return ListofExportableLines;
        }
        /// <summary>
        /// Reads every entity again inside a new transaction, so the object ids in model.Lines must
        /// still be valid in the working database.
        /// </summary>
        public static void ExportLines(CpiContainerFile cpicontainerfile, ExportModel model)
        {
            if (model.Lines.Count() < 0)
            {
                return;
            }

            // All groups and objects are read within one transaction, and any error outside the
            // inner loops ends the line export without adding the root, and is reported.
            TransactionHelper.Wrap(ta =>
            {
                try
                {
                    // The root's second id joins the drawing name and the Lines type, e.g.
                    // DrawingName "Site" gives "Site::Lines".
                    CpiContainer root = new CpiContainer(CpiId.GetId(), model.DrawingName + "::" + CpiObjectType.Lines.ToString());
                    root.Name = CpiObjectType.Lines.ToString();

                    List<CpiContainer> layerContainers = new List<CpiContainer>();
                    // Groups by LayerName, so each distinct layer yields one group holding all its
                    // lines, whatever their entity type.
                    var lineGroups = (from l in model.Lines
                                     group l by l.LayerName into exportableline
                                     select new
                                     {
                                         key = exportableline.Key,
                                         line = exportableline.ToList()
                                     }).ToList();
                    foreach (var lineGroup in lineGroups)
                    {
                        try
                        {
                            //check if family export is off
                            if (model.Families_Line.Where(f => f.Name == lineGroup.key).First().Export == false)
                            {
                                continue;
                            }

                            // The layer container's second id joins the root's CivilId, an
                            // underscore and the layer name.
                            CpiContainer container = new CpiContainer(CpiId.GetId(), root.CivilId + "_" + lineGroup.key);
                            container.Name = lineGroup.key;

                            // The container joins the list before its lines are read, so a layer
                            // whose lines all fail or have no vertices still adds an empty
                            // container.
                            layerContainers.Add(container);
                            //now go through all lines
                            foreach (var lineinfo in lineGroup.line)
                            {
                                try
                                {
                                    var line = ta.GetObject(lineinfo.ObjectId, OpenMode.ForRead, false);
                                    //now go through all verticies
                                    Autodesk.AutoCAD.Geometry.Point3dCollection vertices = CpiBaseLineObject.GetLineExporter(line).GetVertices(ta, model);
                                    //now export to container
                                    if (vertices.Count == 0)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // The handle value is written in decimal. For example,
                                        // handle 2A1 hex in drawing "Site" gives
                                        // "Site::_Line_673", which ties the exported object to its
                                        // entity.
                                        var externalId = model.DrawingName + "::_Line_" + line.ObjectId.Handle.Value.ToString();
                                        CpiObject lineObject = new CpiObject(CpiId.GetId(), externalId);
                                        // GetLineExporter is called anew for the closure flag and
                                        // again for the properties, each time for the same entity.
                                        lineObject.IsClosed = CpiBaseLineObject.GetLineExporter(line).GetIsClosed();
                                        lineObject.CpiObjectName = lineinfo.Name;
                                        lineObject.objectType = CpiObjectType.Lines;
                                        //alist is kind of silly because it is only one pointcollection
                                        lineObject.VertixofEachFace.Add(vertices);
                                        // Called after the vertices are added and before layer
                                        // info and properties are set.
                                        lineObject.CpiObjectTransformation(model);
                                        lineObject.SetLayerInfo(lineinfo.LayerId, lineinfo.BlockId, ta, lineinfo.Color);
                                        // Properties are built from the vertex count. Extended
                                        // data from the entity is then added to the same
                                        // properties collection on the next line.
                                        lineObject.Properties = CpiBaseLineObject.GetLineExporter(line).GetProperties(vertices.Count);
                                        Common.CivilHelper.SetExtendedDataProperties(ta.GetObject(lineinfo.ObjectId.OId, OpenMode.ForRead, false), lineObject.Properties, ta);
                                        lineObject.SetDBDBIMKeyProperty(lineinfo.ObjectId, lineObject);
                                        container.Objects.Add(lineObject);

                                    }


                                }
                                catch(Exception ex) { }
                            }
                        }
                        catch (Exception ex ) { }
                    }


                    // SubContainers is assigned only when at least one layer was not filtered out
                    // or skipped.
                    if (layerContainers.Count() > 0)
                    {
                        root.SubContainers = layerContainers;
                    }

                    // The root reaches the file only when it holds sub-containers, so no empty
                    // Lines root is written.
                    if (root.SubContainers.Count > 0)
                    {
                        cpicontainerfile.Add(root);

                    }
                }
                catch(Exception ex) { CivilHelper.ReportFailure("lines not exported", ex); }
            });
        }
    }
}
