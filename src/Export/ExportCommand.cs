/*
 * Reads the active Civil 3D document into an ExportModel and stops with a command-line message
 * when it holds nothing to export. Otherwise it builds a family list for each kind of content,
 * grouped on a name, and gives each list a filtered default view. The export dialog is then shown
 * on the model. Only when the dialog returns true do the handlers run, one after another, each
 * adding its containers to a single CpiContainerFile. That file is written to the model's
 * CpiFilePath, stamped with this assembly's version.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using CPIXML.Model.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CPIXML.Model.Export
{
    /// <summary>
    /// The CPIXMLEXPORT command: lists the drawing's content, lets the user choose in the export
    /// dialog and writes the chosen content into one cpixml file.
    /// </summary>
    public class ExportCommand
    {
        [CommandMethod("CPIXMLEXPORT")]
        public void Export()
        {
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            var model = new ExportModel(CivilApplication.ActiveDocument);
            // Checked before the families are built, so an empty drawing never opens the dialog.
            if (model.IsEmptyDrawing())
            {
                editor.WriteMessage("\nCPIXML: the drawing holds nothing to export.\n");
                return;
            }
            // Families must exist before the dialog and the handlers run.
            // Blockhandling.ExportBlocks, for example, skips any block name that has no family.
            AddFamilies(model);
            // ShowDialog returns a nullable bool, so both false and null end the command and
            // nothing is written.
            if (new ExportDialog(model).ShowDialog() != true)
            {
                return;
            }

            // Constructed before any handler takes ids through CpiId.GetId.
            new CpiId();
            var file = new CpiContainerFile();
            // The order of these calls is the order in which their containers reach the file. A
            // handler may add nothing, as ExportBlocks does when its root container stays empty.
            PointHandling.ExportPoints(file, model);
            LinesHandling.ExportLines(file, model);
            HatchHandling.ExportHatches(file, model);
            ParcelHandling.ExportParcels(file, model);
            AlignmentHandling.ExportAlignments(file, model);
            SurfacesHandling.ExportSurfaces(file, model);
            CorridorsHandling.ExportCorridors(file, model);
            NetworksHandling.ExportPipe(file, model);
            PressureNetworkHandling.ExportPressureNetwork(file, model);
            SolidsHandling.ExportSolids(file, model);
            Blockhandling.ExportBlocks(file, model);
            GISHandling.ExportGISData(file, model);
            file.ToCpiXmlFile(new FileInfo(model.CpiFilePath), GetType().Assembly.GetName().Version.ToString(), model);
            editor.WriteMessage("\nCPIXML written to " + model.CpiFilePath + "\n");
        }

        /// <summary>
        /// Builds the family trees the dialog shows and the handlers look up by name: one family
        /// for each name in a list, every family exported to begin with.
        /// </summary>
        private static void AddFamilies(ExportModel model)
        {
            // One point family per code, with description, type and size taken from the first
            // point of that code. The example drawing's three COGO points give two families: TREE,
            // from the point at (100, 200), and MANHOLE.
            foreach (var code in model.Points.GroupBy(p => p.CodeName))
            {
                var point = code.First();
                model.Families_Point.Add(new CpiFamily(model)
                {
                    Name = code.Key, Description = point.FullDescription, Selectedvalue = point.Type, TextBoxValue = point.Size, Export = true
                });
            }

            model.Families_Line = Families(model, model.Lines, l => l.LayerName);
            model.Families_Line_view = View(model.Families_Line, model.FilterLine);
            model.Families_Solids = Families(model, model.Solids, s => s.LayerName);
            model.Families_Solids_view = View(model.Families_Solids, model.FilterSolid);
            model.Families_Hatch = Families(model, model.Hatches, h => h.Layer);
            model.Families_Hatch_view = View(model.Families_Hatch, model.FilterHatch);
            // A block family starts from the type of its first reference. GetBlockIds sets that
            // type to None, so every block begins in point form with the model's BlockPointSize.
            model.Families_Block = Families(model, model.Blocks, b => b.BlockName, (f, b) =>
            {
                f.SelectedvalueBlock = b.Type;
                f.TextBoxValueBlock = model.BlockPointSize;
            });
            model.Families_Block_view = View(model.Families_Block, model.FilterBlock);
            // Only point layers show the GIS type combo, and every GIS family starts as CPIPOINT
            // with the model's GisPointSize.
            model.Families_GIS = Families(model, model.GisData, g => g.LayerName, (f, g) =>
            {
                f.Type = g.type.ToString();
                f.VisibilityGISCombo = g.type == GisType.Point ? "Visible" : "Hidden";
                f.SelectedvalueGIS = ExportablePointType.CPIPOINT;
                f.TextBoxValueGIS = model.GisPointSize;
            });
            model.Families_GIS_view = View(model.Families_GIS, model.FilterGIS);
            model.Families_Alignments = Families(model, model.Alignments, a => a.Name, (f, a) =>
            {
                f.Type = a.Type;
                f.Description = a.Description;
            });
            model.Families_Alignments_view = View(model.Families_Alignments, model.FilterAlignment);
            model.Families_Surface = Families(model, model.Surfaces, s => s.SurfaceName, (f, s) => f.Description = s.SurfaceDescription);
            model.Families_Surface_view = View(model.Families_Surface, model.FilterSurface);
            model.Families_Network = Families(model, model.Networks, n => n.NetworkName, (f, n) => f.Description = n.NetworkDescription);
            model.Families_Network_view = View(model.Families_Network, model.FilterNetwork);
            model.Families_PressureNetwork = Families(model, model.PressureNetworks, n => n.NetworkName, (f, n) => f.Description = n.NetworkDescription);
            model.Families_PressureNetwork_view = View(model.Families_PressureNetwork, model.FilterPressureNetwork);

            // Each site becomes a family with one member per distinct parcel name, so two parcels
            // named "Lot 1" on the same site give a single member.
            model.Families_Parcel = Families(model, model.Parcels, p => p.SiteName, (site, parcels) =>
            {
                foreach (var name in parcels.Select(p => p.Name).Distinct())
                {
                    site.Members.Add(new CpiFamily(model, site) { Name = name, Export = true });
                }
            });
            model.Families_Parcel_view = View(model.Families_Parcel, model.FilterParcelSiteName);
            // Each corridor becomes a family with one member per distinct region name; each
            // member's tooltip is the corridor's name.
            model.Families_Corridor = Families(model, model.Corridors, c => c.CorridorName, (corridor, solids) =>
            {
                foreach (var region in solids.Select(c => c.RegionName).Distinct())
                {
                    corridor.Members.Add(new CpiFamily(model, corridor) { Name = region, ToolTip = corridor.Name, Export = true });
                }
            });
            model.Families_Corridor_view = View(model.Families_Corridor, model.FilterCorridorName);
        }

        /// <summary>
        /// Turns a per-item fill into a per-group fill by passing only the group's first item. A
        /// null fill sets nothing beyond Name and Export.
        /// </summary>
        private static ObservableCollection<CpiFamily> Families<T>(ExportModel model, IEnumerable<T> items, Func<T, string> name, Action<CpiFamily, T> fill = null)
        {
            return Families(model, items, name, (family, group) => fill?.Invoke(family, group.First()));
        }

        /// <summary>
        /// GroupBy keeps the order in which each key first appears, so families are listed in
        /// drawing order.
        /// </summary>
        private static ObservableCollection<CpiFamily> Families<T>(ExportModel model, IEnumerable<T> items, Func<T, string> name, Action<CpiFamily, IEnumerable<T>> fill)
        {
            var families = new ObservableCollection<CpiFamily>();
            foreach (var group in items.GroupBy(name))
            {
                var family = new CpiFamily(model) { Name = group.Key };
                fill(family, group);
                // Set after fill runs, so every family starts exported whatever fill did.
                family.Export = true;
                families.Add(family);
            }
            return families;
        }

        private static ICollectionView View(ObservableCollection<CpiFamily> families, Predicate<object> filter)
        {
            // This is the collection's shared default view, so the filter applies to every control
            // bound directly to the collection.
            var view = CollectionViewSource.GetDefaultView(families);
            view.Filter = filter;
            return view;
        }
    }
}
