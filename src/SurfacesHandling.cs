/*
 * Lists the drawing's surfaces for export, then writes the chosen ones into a CPI container file
 * and can also build solids under them. GetSurfaceIds wraps each named surface ID together with
 * its name and description, and ExportSurfaces later reads those wrappers from model.Surfaces.
 * Export runs in two separate transactions. The first builds one container per surface, holding
 * its faces, transformation, properties and layer. The second creates the property set definition
 * and the solids when AddSurfaceSolids is set. Each pass has its own catch, so a failure inside
 * the first pass's body is reported and the second pass still runs.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Civil.ApplicationServices;
namespace CPIXML.Model
{
    public class SurfacesHandling
    {
        public static List<CPIXML.Model.Export.ExportableSurface> GetSurfaceIds(CivilDocument civilDoc)
        {
            List<CPIXML.Model.Export.ExportableSurface> ListOFSurface = new List<CPIXML.Model.Export.ExportableSurface>();
            AutoCAD.Extensions.DatabaseServices.TransactionHelper.Wrap((ta) =>
            {
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in civilDoc.GetSurfaceIds())
                {
                    Export.ExportableSurface exportableSurface = new Export.ExportableSurface((AutoCAD.Extensions.DatabaseServices.ObjectId<Autodesk.Civil.DatabaseServices.TinSurface>)id);

                    exportableSurface.SurfaceName = CPIXML.Model.SurfaceInformation.GetSurfaceExporter(id).GetName();
                    exportableSurface.SurfaceDescription = CPIXML.Model.SurfaceInformation.GetSurfaceExporter(id).GetDescription();
                    // Only an exact empty string is filtered out, because ExportSurfaces needs
                    // each surface's name to find its family entry.
                    if (exportableSurface.SurfaceName != "")
                        ListOFSurface.Add(exportableSurface);
                }
            });
            return ListOFSurface;
        }

        public static void ExportSurfaces(Common.CpiContainerFile cpicontainerfile, Export.ExportModel model)
        {
            // When the model holds no surfaces, nothing runs at all, not even solid creation.
            if (model.Surfaces.Count() > 0)
            {
                AutoCAD.Extensions.DatabaseServices.TransactionHelper.Wrap((ta) =>
                {
                    try
                    {

                        // The top-level container is named "<DrawingName>::Surfaces", for example
                        // "Site::Surfaces", and it receives one subcontainer per exported surface.
                        Common.CpiContainer surfaceContainer = new Common.CpiContainer(Common.CpiId.GetId(),
                                                                                      model.DrawingName + "::" +
                                                                                      Common.CpiObjectType.Surfaces.ToString());

                        surfaceContainer.Name = Common.CpiObjectType.Surfaces.ToString();
                        foreach (Export.ExportableSurface oSurface in model.Surfaces)
                        {
                            // First() throws if no family has this surface's name. The surrounding
                            // catch then ends the whole container pass and reports it, so every
                            // surface in the model needs a matching family entry.
                            if (model.Families_Surface.Where(f => f.Name == oSurface.SurfaceName).First().Export != false)
                            {
                                List<Autodesk.AutoCAD.Geometry.Point3dCollection> faces = SurfaceInformation.GetSurfaceExporter(oSurface.ObjectId.OId).GetFacesWithVertices();
                                // A surface with no faces gets neither a container nor an object.
                                if (faces.Count > 0)
                                {
                                    string strname = SurfaceInformation.GetSurfaceExporter(oSurface.ObjectId.OId).GetName();
                                    Common.CpiContainer container = new Common.CpiContainer(
                                                                                          Common.CpiId.GetId(),
                                                                                          model.DrawingName + "::" + strname);
                                    container.Name = strname;

                                    //------------- CpiObject Creation -----------------
                                    string cpiObjName = model.DrawingName + "::" + strname + "_" + oSurface.ObjectId.OId.Handle.Value.ToString();
                                    Common.CpiObject cpiObj = new Common.CpiObject(Common.CpiId.GetId(),
                                                                                  cpiObjName);
                                    cpiObj.objectType = CPIXML.Model.Common.CpiObjectType.Surfaces;
                                    cpiObj.CpiObjectName = SurfaceInformation.GetSurfaceExporter(oSurface.ObjectId.OId).GetName();
                                    cpiObj.VertixofEachFace = faces;

                                    cpiObj.CpiObjectTransformation(model);
                                    SurfaceInformation.GetSurfaceExporter(oSurface.ObjectId.OId).SetCpiSurfaceProperties(cpiObj, ta);
                                    SurfaceInformation.GetSurfaceExporter(oSurface.ObjectId.OId).SetLayerInfo(cpiObj, ta);
                                    cpiObj.SetDBDBIMKeyProperty(oSurface.ObjectId, cpiObj);
                                    container.Objects.Add(cpiObj);
                                    surfaceContainer.SubContainers.Add(container);
                                }
                            }
                        }
                        // The Surfaces container is added only when at least one surface produced
                        // faces.
                        if (surfaceContainer.SubContainers.Count > 0)
                            cpicontainerfile.Add(surfaceContainer);
                    }
                    catch (System.Exception ex)
                    {
                        Common.CivilHelper.ReportFailure("surfaces not exported", ex);
                    }
                });

                // This try encloses the Wrap call itself, so a failure while opening or ending
                // this transaction is reported as well.
                try
                {
                    AutoCAD.Extensions.DatabaseServices.TransactionHelper.Wrap((ta) =>
                    {
                        if (model.AddSurfaceSolids)
                            SurfaceSolids.AddingPropertysetDefinationSurface(ta);
                        foreach (Export.ExportableSurface oSurface in model.Surfaces)
                        {
                            // This repeats the family lookup from the first pass. A surface with
                            // no family entry throws here, and the catch below reports it, which
                            // ends solid creation for the remaining surfaces.
                            if (model.Families_Surface.Where(f => f.Name == oSurface.SurfaceName).First().Export != false)
                            {
                                List<Autodesk.AutoCAD.DatabaseServices.ObjectId> solidIds = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
                                // Without AddSurfaceSolids, solidIds stays empty and the loop
                                // below does nothing, so this pass only repeats the family
                                // lookups.
                                if (model.AddSurfaceSolids)
                                {
                                    solidIds = SurfaceInformation.GetSurfaceExporter(oSurface.ObjectId).CreateSurfaceSolids(ta, model.SolidDepth);
                                }
                                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in solidIds)
                                {
                                    // Each new solid gets a property set filled from the surface
                                    // it was built from.
                                    CPIXML.Model.SurfaceSolids.ApplyProperties(oSurface.ObjectId, id, ta);
                                }
                            }
                        }
                    }
                    );
                }
                catch (System.Exception ex)
                {
                    Common.CivilHelper.ReportFailure("surface solids not created", ex);
                }
            }
        }
    }
}
