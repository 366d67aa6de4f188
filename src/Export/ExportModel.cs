using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using CPIXML.Model.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace CPIXML.Model.Export
{
    /// <summary>
    /// Model for the Export form
    /// </summary>
    public class ExportModel : INotifyPropertyChanged
    {
        // ----- GIS & Block Handling ---------------------------------------------------------------------

        //  --- Backing Fields  ----

        private string _CpiFilePath;    // Path for exported cpiXml
        private string _drawingName;    // Displayed drawing name (default is CPIXML)

        private ExportablePointType _gisPointType = ExportablePointType.padrão;
        private ExportableBlockType _blockPointType = ExportableBlockType.padrão;

        public Visibility _showPointSize = Visibility.Visible;//sets the visibility of the point size label and the field for the size iput
        public Visibility _showBlocksize = Visibility.Visible;//sets the visibility of the block size label and the field for the size input
        public Visibility _showGISsize = Visibility.Visible;//sets the visibility of the GIS size label and the field for the size input
        public Visibility _show = Visibility.Visible;

        //  --- Properties  ----

        public IEnumerable<ExportableCorridor> Corridors { get; set; }  // List of Civil 3D corridors to be included in the export, with member handles
        public IEnumerable<ExportableNetwork> Networks { get; set; }    // List of Civil 3D networks to be included in the export, with member handles

        public IEnumerable<ExportablePressureNetwork> PressureNetworks { get; set; }    // List of Civil 3D pressure networks to be included in the export, with member handles
        public IEnumerable<ExportableSurface> Surfaces { get; set; }    // List of Civil 3D surfaces to be included in the export, with member handles

        public IEnumerable<ExportablePoint> Points { get; set; }    // List of Civil 3D OR Map 3D points to be included in the export, with member handles 

        public IEnumerable<ExportableLine> Lines { get; set; }          // List of Civil 3D OR Map 3D geometricLines to be included in the export, with member handles
        public IEnumerable<ExportableParcel> Parcels { get; set; }      // List of Civil 3D parcels to be included in the export, with member handles

        public IEnumerable<ExportableHatch> Hatches { get; set; }       // List of AutoCAD hatchs to be included in the export, with member handles

        public IEnumerable<ExportableAlignment> Alignments { get; set; }    // List of Civil 3D horizontal Alignments to be included in the export

        public IEnumerable<ExportableGISData> GisData { get; set; }     // List of GIS layers to be included in the export

        public IEnumerable<ExportableSolid> Solids { get; set; }        // List of AutoCAD 3dSolids to be included in the export

        public IEnumerable<ExportableBlock> Blocks { get; set; }        // List of AutoCAD block references to be included in the export (Not GIS)

        // wpf associated properties, from views - Collections for block - Members etc.

        public ObservableCollection<CpiFamily> Families_Block { get; set; }
        public ICollectionView Families_Block_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Corridor { get; set; }
        public ICollectionView Families_Corridor_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Network { get; set; }
        public ICollectionView Families_Network_view { get; set; }

        public ObservableCollection<CpiFamily> Families_PressureNetwork { get; set; }
        public ICollectionView Families_PressureNetwork_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Surface { get; set; }
        public ICollectionView Families_Surface_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Line { get; set; }
        public ICollectionView Families_Line_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Parcel { get; set; }
        public ICollectionView Families_Parcel_view { get; set; }

        public ObservableCollection<CpiFamily> Families_GIS { get; set; }
        public ICollectionView Families_GIS_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Point { get; set; }
        public ICollectionView Families_Point_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Hatch { get; set; }
        public ICollectionView Families_Hatch_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Alignments { get; set; }
        public ICollectionView Families_Alignments_view { get; set; }

        public ObservableCollection<CpiFamily> Families_Solids { get; set; }
        public ICollectionView Families_Solids_view { get; set; }


        // Gererate Label for pointsize or block size
        //pointsize
        public Visibility ShowPointSize
        {
            get
            {
                // Reading this with no point families writes Collapsed into the stored value, as a
                // side effect and with no change notification. If any family's symbol type is not
                // padrão, the result is Visible. If all families are on padrão, the last stored
                // value is returned, so a value set through the setter, or the Collapsed left by
                // an empty read, persists. Requires Families_Point, which the constructor creates.
                if (Families_Point.Count() == 0)
                {
                    return _showPointSize = Visibility.Collapsed;               //nothing is shown
                }
                else
                {
                    // if the conditions for visibility are somehow not met, the Visibility is always collapsed, the only option to show something is with a condition
                    if (Families_Point.Where(f => f.Selectedvalue != ExportablePointType.padrão).Any())  // when not default 
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return _showPointSize;
                    }
                }
            }
            set
            {
                _showPointSize = value;
                NotifyPropertyChanged();
            }
        }

        // blocksize used blocksize
        public Visibility ShowBlocksize
        {
            get
            {
                // The block size shows only for block types other than padrão and Explode.
                // Families_Block is not created in this constructor, so it must be assigned before
                // this is read. Otherwise the stored value is returned, which the constructor sets
                // to Collapsed.
                if (Families_Block.Count() == 0)
                {
                    return _showBlocksize = Visibility.Collapsed;               //nothing is shown
                }
                else
                {
                    // if the conditions for visibility are somehow not met, the Visibility is always collapsed, the only option to show something is with a condition
                    if (Families_Block.Where(f => f.SelectedvalueBlock != ExportableBlockType.padrão && f.SelectedvalueBlock != ExportableBlockType.Explode).Any())  // when not either default, or explode
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return _showBlocksize;
                    }
                }
            }
            set
            {
                _showBlocksize = value;
                NotifyPropertyChanged();
            }
        }

        //gissize
        public Visibility ShowGISsize
        {
            get
            {
                // Needs a GIS family whose Type is exactly "Point" (ordinal, case-sensitive) and
                // whose block type is not padrão. Families_GIS must be assigned before this is
                // read. Otherwise the last stored value is returned. The constructor never sets
                // it, so it starts as Visible from its initializer.
                if (Families_GIS.Count() == 0)
                {
                    return _showGISsize = Visibility.Collapsed;               //nothing is shown
                }
                else
                {
                    // if the conditions for visibility are somehow not met, the Visibility is always collapsed, the only option to show something is with a condition
                    if (Families_GIS.Where(f => f.SelectedvalueBlock != ExportableBlockType.padrão && f.Type == "Point").Any())  // when not  default 
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return _showGISsize;
                    }
                }
            }
            set
            {
                _showGISsize = value;
                NotifyPropertyChanged();
            }
        }

        //Measurement List controls
        public Visibility Show
        {
            get { return _show; }
            set
            {
                _show = value;
                NotifyPropertyChanged();
            }
        }

        //End of Measurement Listcontrols End

        public string CpiFilePath
        {
            get => _CpiFilePath;
            set
            {
                _CpiFilePath = value;
                NotifyPropertyChanged();
            }
        }

        public string DrawingName
        {
            get => _drawingName;
            set
            {
                _drawingName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The alignment interval starts at 1 m from the constructor. Changes raise PropertyChanged
        /// so bound fields update.
        /// </summary>
        private double _alignmentArcInterval { get; set; }

        public double AlignmentArcInterval
        {
            get => _alignmentArcInterval;
            set
            {
                _alignmentArcInterval = value;
                NotifyPropertyChanged();
            }
        }

        // 1st property: if GIS has been selected, show the other combobox to choose the size type
        public ExportablePointType GisPointType
        {
            get => _gisPointType;
            set
            {
                _gisPointType = value;

                if (GisPointType == ExportablePointType.padrão)
                {
                    GisSizeVisibility = "Hidden";
                }
                else
                {
                    GisSizeVisibility = "Visible";
                }

                // As for blocks, the global GIS point type overwrites every GIS family's own choice.
                foreach (CpiFamily cpiFamily in this.Families_GIS)
                {
                    cpiFamily.SelectedvalueGIS = this.GisPointType;
                }

                // GisSizeVisibility is a plain auto-property that raises nothing, so its change is
                // announced here by name. Without this line the bound size field does not update.
                // The "Hidden" and "Visible" strings rely on WPF converting them to Visibility
                // when bound.
                NotifyPropertyChanged("GisSizeVisibility");
                NotifyPropertyChanged();
            }
        }

        // 2nd property:if block, show the other combobox to choose the size type
        public ExportableBlockType BlockPointType
        {
            get => _blockPointType;
            set
            {
                _blockPointType = value;

                if (BlockPointType == ExportableBlockType.padrão)
                {
                    BlockSizeVisibility = "Hidden";
                }
                else
                {
                    BlockSizeVisibility = "Visible";
                }

              // Setting the global block type overwrites every block family's own choice, so
              // per-family selections made earlier are lost. Families_Block must be non-null here,
              // or the setter throws NullReferenceException.
              foreach(CpiFamily cpiFamily in this.Families_Block)
                {
                    cpiFamily.SelectedvalueBlock = this.BlockPointType;
                }
                

                // BlockSizeVisibility is a plain auto-property, so its change must be raised here
                // by name for the binding to update.
                NotifyPropertyChanged("BlockSizeVisibility");
                NotifyPropertyChanged();
            }
        }

        public string GisSizeVisibility { get; set; }
        private double _gisPointSize { get; set; }

        public double GisPointSize
        {
            get => _gisPointSize;
            set
            {
                _gisPointSize = value;
                // The constructor sets the size before the families exist; later changes reach
                // every GIS family, whose size the exporters read.
                if (this.Families_GIS != null)
                {
                    foreach (CpiFamily cpiFamily in this.Families_GIS)
                    {
                        cpiFamily.TextBoxValueGIS = value;
                    }
                }
                NotifyPropertyChanged();
            }
        }

        public string BlockSizeVisibility { get; set; }
        private double _blockPointSize { get; set; }

        public double BlockPointSize
        {
            get => _blockPointSize;
            set
            {
                _blockPointSize = value;
                // The constructor sets the size before the families exist; later changes reach
                // every block family, whose size the exporters read.
                if (this.Families_Block != null)
                {
                    foreach (CpiFamily cpiFamily in this.Families_Block)
                    {
                        cpiFamily.TextBoxValueBlock = value;
                    }
                }
                NotifyPropertyChanged();
            }
        }

        // 3rd property: filter points by what could be entered in this textbox
        // Many filters are used:
        // 1: only point name
        // 2: only point langtext
        // 3: only point codetype
        // 4: point name AND langtext
        // 5: point name AND codetype
        // 6: point langtext AND codetype
        // 7: point name AND langtext AND codetype
        // default: no filter,i.e. every point is exported

        private string _filterByPointCode;
        public string FilterByPointCode
        {
            get => _filterByPointCode;
            set
            {
                _filterByPointCode = value;
                // The filter setters raise no PropertyChanged. Instead they refresh the view,
                // which reruns its Filter predicate on every item. The matching view must exist
                // before any filter setter runs.
                Families_Point_view.Refresh();
            }
        }

        private string _filterByLangText;
        public string FilterByLangText
        {
            get => _filterByLangText;
            set
            {
                _filterByLangText = value;
                Families_Point_view.Refresh();
            }
        }

        private string _filterByRepresentationObject;

        public string FilterByRepresentationObject
        {
            get => _filterByRepresentationObject;
            set
            {
                _filterByRepresentationObject = value;
                Families_Point_view.Refresh();
            }
        }

        private string _filterByHatchLayer;

        public string FilterByHatchLayer
        {
            get => _filterByHatchLayer;
            set
            {
                _filterByHatchLayer = value;
                Families_Hatch_view.Refresh();
            }
        }

        private string _filterByLineLayer;

        public string FilterByLineLayer
        {
            get => _filterByLineLayer;
            set
            {
                _filterByLineLayer = value;
                Families_Line_view.Refresh();
            }
        }

        private string _filterByBlockName;

        public string FilterByBlockName
        {
            get => _filterByBlockName;
            set
            {
                _filterByBlockName = value;
                Families_Block_view.Refresh();
            }
        }

        private string _filterBySolidLayer;

        public string FilterBySolidLayer
        {
            get => _filterBySolidLayer;
            set
            {
                _filterBySolidLayer = value;
                Families_Solids_view.Refresh();
            }
        }

        private string _filterByGISLayer;

        public string FilterByGISLayer
        {
            get => _filterByGISLayer;
            set
            {
                _filterByGISLayer = value;
                Families_GIS_view.Refresh();
            }
        }

        private string _filterByAlignmentName;
        public string FilterByAlignmentName
        {
            get => _filterByAlignmentName;
            set
            {
                _filterByAlignmentName = value;
                Families_Alignments_view.Refresh();
            }
        }

        private string _filterByAlignmentType;
        public string FilterByAlignmentType
        {
            get => _filterByAlignmentType;
            set
            {
                _filterByAlignmentType = value;
                Families_Alignments_view.Refresh();
            }
        }

        private string _filterBySurfaceName;
        public string FilterBySurfaceName
        {
            get => _filterBySurfaceName;
            set
            {
                _filterBySurfaceName = value;
                Families_Surface_view.Refresh();
            }
        }

        private string _filterBySurfaceDescription;
        public string FilterBySurfaceDescription
        {
            get => _filterBySurfaceDescription;
            set
            {
                _filterBySurfaceDescription = value;
                Families_Surface_view.Refresh();
            }
        }

        private string _filterByNetworkName;
        public string FilterByNetworkName
        {
            get => _filterByNetworkName;
            set
            {
                _filterByNetworkName = value;
                Families_Network_view.Refresh();
            }
        }

        private string _filterByNetworkDescription;
        public string FilterByNetworkDescription
        {
            get => _filterByNetworkDescription;
            set
            {
                _filterByNetworkDescription = value;
                Families_Network_view.Refresh();
            }
        }

        private string _filterByPressureNetworkName;
        public string FilterByPressureNetworkName
        {
            get => _filterByPressureNetworkName;
            set
            {
                _filterByPressureNetworkName = value;
                Families_PressureNetwork_view.Refresh();
            }
        }

        private string _filterByPressureNetworkDescription;
        public string FilterByPressureNetworkDescription
        {
            get => _filterByPressureNetworkDescription;
            set
            {
                _filterByPressureNetworkDescription = value;
                Families_PressureNetwork_view.Refresh();
            }
        }

        private string _filterByParcelSiteName;
        public string FilterByParcelSiteName
        {
            get => _filterByParcelSiteName;
            set
            {
                _filterByParcelSiteName = value;
                Families_Parcel_view.Refresh();
            }
        }

        private string _filterByParcelName;
        public string FilterByParcelName
        {
            get => _filterByParcelName;
            set
            {
                _filterByParcelName = value;
                Families_Parcel_view.Refresh();
            }
        }

        private string _filterByCorridorName;
        public string FilterByCorridorName
        {
            get => _filterByCorridorName;
            set
            {
                _filterByCorridorName = value;
                Families_Corridor_view.Refresh();
            }
        }

        private string _filterByRegionName;
        public string FilterByRegionName
        {
            get => _filterByRegionName;
            set
            {
                _filterByRegionName = value;
                Families_Corridor_view.Refresh();
            }
        }

        private double _dx { get; set; }
        public double dx
        {
            get => _dx;
            set
            {
                _dx = value;
                NotifyPropertyChanged();
            }
        }

        private double _dy { get; set; }
        public double dy
        {
            get => _dy;
            set
            {
                _dy = value;
                NotifyPropertyChanged();
            }
        }

        private double _dz { get; set; }
        public double dz
        {
            get => _dz;
            set
            {
                _dz = value;
                NotifyPropertyChanged();
            }
        }

        private bool _AddNetworkSolids { get; set; }
        public bool AddNetworkSolids
        {
            get => _AddNetworkSolids;
            set
            {
                _AddNetworkSolids = value;
                NotifyPropertyChanged();
            }
        }

        private bool _AddPNetworkSolids { get; set; }
        public bool AddPNetworkSolids
        {
            get => _AddPNetworkSolids;
            set
            {
                _AddPNetworkSolids = value;
                NotifyPropertyChanged();
            }
        }

        private bool _AddSurfaceSolids { get; set; }
        public bool AddSurfaceSolids
        {
            get => _AddSurfaceSolids;
            set
            {
                _AddSurfaceSolids = value;
                // The measurement area follows this option: Visible when surface solids are added,
                // Collapsed otherwise.
                if (AddSurfaceSolids)
                {
                    Show = Visibility.Visible;
                }
                else
                {
                    Show = Visibility.Collapsed;
                }
                NotifyPropertyChanged("Show");
                NotifyPropertyChanged();
            }
        }

        private double _solidDepth { get; set; }
        public double SolidDepth
        {
            get => _solidDepth;
            set
            {
                _solidDepth = value;
                NotifyPropertyChanged();
            }
        }

        // ----- Constructor -------------------------------------------------------------------
        public ExportModel(CivilDocument civilDoc)
        {

            AlignmentArcInterval = 1;               // default = 1 m

            GisSizeVisibility = "Hidden";           // default
            BlockSizeVisibility = "Hidden";         // default

            Show = Visibility.Collapsed;     //show area hidden by default
            // Set through the setter so the block-size fallback starts hidden. The setter touches
            // no collection, so this is safe before the families exist.
            ShowBlocksize = Visibility.Collapsed;
            GisPointSize = 5.0;
            BlockPointSize = 5.0;

            SolidDepth = 0.1;
            // Negating the drawing's lower-left extent gives an offset that moves that corner to
            // the origin. For example, Extmin (2500, -300) gives dx = -2500 and dy = 300, and 2500
            // + dx = 0, -300 + dy = 0. The working database is read once, when the model is built.
            // A later change of extents is not picked up unless dx and dy are set again.
            dx = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.Extmin.X * -1;
            dy = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.Extmin.Y * -1;
            // dz default = 0

  
            //Family Point for wpf
            Families_Point = new ObservableCollection<CpiFamily>();
            // GetDefaultView returns the one default view shared by every binding to
            // Families_Point. The filter set next therefore applies wherever the collection is
            // bound directly.
            Families_Point_view = CollectionViewSource.GetDefaultView(Families_Point);
            Families_Point_view.Filter = FilterPoint;
            // Subscribing right after creation means every family added later gets its
            // PropertyChanged hooked by the handler below.
            Families_Point.CollectionChanged += Families_Point_CollectionChanged;


            // OrderBy is deferred. Every enumeration of these properties, including each Count()
            // in IsEmptyDrawing, sorts again, and runs the source query again if it is lazy. The
            // sort keys fix the order in which items are listed.
            Points = PointHandling.GetPointIds(civilDoc).OrderBy(p => p.CodeName);
            Networks = NetworksHandling.GetNetworkIds(civilDoc).OrderBy(n => n.NetworkName);
            PressureNetworks = PressureNetworkHandling.GetNetworkIds(civilDoc).OrderBy(n => n.NetworkName);
            Surfaces = SurfacesHandling.GetSurfaceIds(civilDoc).OrderBy(s => s.SurfaceName);
            // ThenBy orders regions within a corridor, so each corridor's regions stay adjacent.
            Corridors =
                CorridorsHandling.GetCorridorsolidIds(civilDoc).OrderBy(c => c.CorridorName).ThenBy(r => r.RegionName);


            Lines = LinesHandling.GetLinesIds(civilDoc).OrderBy(l => l.LayerName);


            // Parcels are grouped by site, then ordered by parcel name within each site.
            Parcels = ParcelHandling.GetParcelIds(civilDoc).OrderBy(p => p.SiteName).ThenBy(p => p.Name);
            Hatches = HatchHandling.GetHatchIds(civilDoc).OrderBy(h => h.Layer);
            Alignments = AlignmentHandling.GetAlignmentIds(civilDoc).OrderBy(a => a.Name);
            GisData = GISHandling.GetGisLayer().OrderBy(l => l.LayerName);
            Solids = SolidsHandling.GetSolidIds().OrderBy(t => t.LayerName);
            Blocks = Blockhandling.GetBlockIds().OrderBy(o => o.BlockName);

            // ChangeExtension replaces the last extension of the drawing path, so "Site.dwg"
            // becomes "Site.cpixml". A path without an extension gets ".cpixml" appended.
            CpiFilePath = Path.ChangeExtension(CivilHelper.GetFilePath(), ".cpixml");
            DrawingName = CivilHelper.GetDrawingName();     // Filename without extension
            

        }

        private void Families_Point_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            //Make sure we unsubscribe from any old items, if the collection was passed around
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((CpiFamily)item).PropertyChanged -= Child_PropertyChanged;
                }
            }

            //Subscribe to new items, if any
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((CpiFamily)item).PropertyChanged += Child_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only point families are hooked. A child's change is re-raised under the child's own
        /// property name, so a binding on this model re-reads only if its path equals that name.
        /// </summary>
        private void Child_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // forward the child's property change with the same property name
            NotifyPropertyChanged(e.PropertyName);
        }


        // ----- Point Handling -------------------------------------------------------------------

        // ----- Filter Logic -----

        private bool FilterPoint(object o)
        {
            // Text filters match case-insensitively as substrings after ToLower: "ab" matches
            // "XAbc". Null and "" both count as no filter. FilterByPointCode is tested against
            // Name and FilterByLangText against Description. FilterByRepresentationObject is
            // tested against the description text of Selectedvalue, not its enum name. Every item
            // must be a CpiFamily, or the cast throws InvalidCastException.
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterByPointCode) && string.IsNullOrEmpty(FilterByLangText) && string.IsNullOrEmpty(FilterByRepresentationObject))
            {
                // default
                return true;
            }
            else if ((!string.IsNullOrEmpty(FilterByPointCode)) && string.IsNullOrEmpty(FilterByLangText) && string.IsNullOrEmpty(FilterByRepresentationObject))
            {
                // only name
                return family.Name.ToLower().Contains(FilterByPointCode.ToLower());
            }
            else if (string.IsNullOrEmpty(FilterByPointCode) && (!string.IsNullOrEmpty(FilterByLangText)) && string.IsNullOrEmpty(FilterByRepresentationObject))
            {
                // only description
                return family.Description.ToLower().Contains(FilterByLangText.ToLower());
            }
            else if (string.IsNullOrEmpty(FilterByPointCode) && string.IsNullOrEmpty(FilterByLangText) && (!string.IsNullOrEmpty(FilterByRepresentationObject)))
            {
                // only representation object
                return EnumExtensions.GetDescription(family.Selectedvalue).ToLower().
                     Contains(FilterByRepresentationObject.ToLower());
            }
            else if (string.IsNullOrEmpty(FilterByPointCode) && (!string.IsNullOrEmpty(FilterByLangText)) && (!string.IsNullOrEmpty(FilterByRepresentationObject)))
            {
                //  description&representation object
                return EnumExtensions.GetDescription(family.Selectedvalue).ToLower().
                       Contains(FilterByRepresentationObject.ToLower())
                       && family.Description.ToLower().Contains(FilterByLangText.ToLower());
            }
            else if ((!string.IsNullOrEmpty(FilterByPointCode)) && string.IsNullOrEmpty(FilterByLangText) && (!string.IsNullOrEmpty(FilterByRepresentationObject)))
            {
                // representation object & name
                return EnumExtensions.GetDescription(family.Selectedvalue).ToLower().
                        Contains(FilterByRepresentationObject.ToLower()) &&
                         family.Name.ToLower().Contains(FilterByPointCode.ToLower());
            }
            else if ((!string.IsNullOrEmpty(FilterByPointCode)) && (!string.IsNullOrEmpty(FilterByLangText)) && string.IsNullOrEmpty(FilterByRepresentationObject))
            {
                // description & name
                return family.Description.ToLower().Contains(FilterByLangText.ToLower()) &&
                      family.Name.ToLower().Contains(FilterByPointCode.ToLower());
            }
            else
            {
                // Reached only when all three filter texts are non-empty, because the branches
                // above cover every other combination.
                return family.Name.ToLower().Contains(FilterByPointCode.ToLower()) &&         // everything
                       family.Description.ToLower().Contains(FilterByLangText.ToLower()) &&
                       EnumExtensions.GetDescription(family.Selectedvalue).ToLower().
                       Contains(FilterByRepresentationObject.ToLower());
            }
        }

        // ------ Alignment Handling ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterAlignment(object o)
        {
            // This predicate is public and not wired in this constructor. The code that builds
            // Families_Alignments_view has to assign it as the Filter. Name and Type use the same
            // case-insensitive substring rule as points.
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterByAlignmentName) && string.IsNullOrEmpty(FilterByAlignmentType))
            {
                // default
                return true;
            }
            else if ((!string.IsNullOrEmpty(FilterByAlignmentName)) && string.IsNullOrEmpty(FilterByAlignmentType))
            {
                // only name
                return family.Name.ToLower().Contains(FilterByAlignmentName.ToLower());
            }
            else if ((string.IsNullOrEmpty(FilterByAlignmentName)) && !string.IsNullOrEmpty(FilterByAlignmentType))
            {
                // only type
                return family.Type.ToLower().Contains(FilterByAlignmentType.ToLower());
            }
            else
            {
                // alignmentname & type
                return
                       family.Name.ToLower().Contains(FilterByAlignmentName.ToLower()) &&
                       family.Type.ToLower().Contains(FilterByAlignmentType.ToLower());
            }
        }

        // ------ Hatch Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterHatch(object o)
        {
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterByHatchLayer))
            {
                // default
                return true;
            }
            else
            {
                // The hatch family's Name is what the layer text is matched against.
                return family.Name.ToLower().Contains(FilterByHatchLayer.ToLower());        // layer
            }

        }

        // ------ Line Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterLine(object o)
        {
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterByLineLayer))
            {
                // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterByLineLayer.ToLower());     // layer
            }

        }

        // ------ Block Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterBlock(object o)
        {
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterByBlockName))
            {
                // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterByBlockName.ToLower());    // blockreference name
            }

        }

        // ------ 3dSolid Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterSolid(object o)
        {
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterBySolidLayer))
            {
                // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterBySolidLayer.ToLower());      // layer
            }

        }

        // ------ GIS - Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterGIS(object o)
        {
            var family = (CpiFamily)o;

            if (string.IsNullOrEmpty(FilterByGISLayer))
            {
                // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterByGISLayer.ToLower());    // layer
            }

        }

        //------- Surface Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterSurface(object o)
        {
            var family = (CpiFamily)o;

            // filter by name, description or name+description
            if (string.IsNullOrEmpty(FilterBySurfaceName) && string.IsNullOrEmpty(FilterBySurfaceDescription))
            {
                // default
                return true;
            }
            else if ((!string.IsNullOrEmpty(FilterBySurfaceName)) && string.IsNullOrEmpty(FilterBySurfaceDescription))
            {
                // only name
                return family.Name.ToLower().Contains(FilterBySurfaceName.ToLower());       // surfacename
            }
            else if ((string.IsNullOrEmpty(FilterBySurfaceName)) && !string.IsNullOrEmpty(FilterBySurfaceDescription))
            {
                // only description
                return family.Description.ToLower().Contains(FilterBySurfaceDescription.ToLower());
            }
            else
            {
                return
                       family.Name.ToLower().Contains(FilterBySurfaceName.ToLower()) &&
                       family.Description.ToLower().Contains(FilterBySurfaceDescription.ToLower()); // surface description
            }
        }


        // ------ Network Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterNetwork(object o)
        {
            var family = (CpiFamily)o;

            // filter by name, description or both
            if (string.IsNullOrEmpty(FilterByNetworkName) && string.IsNullOrEmpty(FilterByNetworkDescription))
            {
                // default
                return true;
            }
            else if ((!string.IsNullOrEmpty(FilterByNetworkName)) && string.IsNullOrEmpty(FilterByNetworkDescription))
            {
                // only name
                return family.Name.ToLower().Contains(FilterByNetworkName.ToLower());
            }
            else if ((string.IsNullOrEmpty(FilterByNetworkName)) && !string.IsNullOrEmpty(FilterByNetworkDescription))
            {
                // only description
                return family.Description.ToLower().Contains(FilterByNetworkDescription.ToLower());
            }
            else
            {
                return
                       family.Name.ToLower().Contains(FilterByNetworkName.ToLower()) &&
                       family.Description.ToLower().Contains(FilterByNetworkDescription.ToLower());
            }
        }

        // ------ PressureNetwork Handling  ------------------------------------------------------------------

        // ----- Filter Logic -----

        public bool FilterPressureNetwork(object o)
        {
            var family = (CpiFamily)o;

            // filter by name, description or both
            if (string.IsNullOrEmpty(FilterByPressureNetworkName) && string.IsNullOrEmpty(FilterByPressureNetworkDescription))
            {
                // default
                return true;
            }
            else if ((!string.IsNullOrEmpty(FilterByPressureNetworkName)) && string.IsNullOrEmpty(FilterByPressureNetworkDescription))
            {
                // only name
                return family.Name.ToLower().Contains(FilterByPressureNetworkName.ToLower());
            }
            else if ((string.IsNullOrEmpty(FilterByPressureNetworkName)) && !string.IsNullOrEmpty(FilterByPressureNetworkDescription))
            {
                // only description
                return family.Description.ToLower().Contains(FilterByPressureNetworkDescription.ToLower());
            }
            else
            {
                return
                       family.Name.ToLower().Contains(FilterByPressureNetworkName.ToLower()) &&
                       family.Description.ToLower().Contains(FilterByPressureNetworkDescription.ToLower());
            }
        }

        // ------ Parcel Handling  ------------------------------------------------------------------

        // ----- Filter Logic Parcel Site Name -----

        public bool FilterParcelSiteName(object o)
        {
            // Each time the outer view tests a site, the site's own member view gets
            // FilterParcelName as its filter. Assigning a Filter makes a WPF collection view
            // refresh, so refreshing Families_Parcel_view (which both parcel filter setters do)
            // also reapplies the parcel-name filter to every site's parcel list. A site row is
            // kept or dropped by site name only. A site whose parcels all fail the parcel-name
            // filter still appears, with an empty list. Members_view must be non-null for every
            // family in this view.
            var family = (CpiFamily)o;

            //  Members view for nested filtering
            family.Members_view.Filter = FilterParcelName;

            // filter by name
            if (string.IsNullOrEmpty(FilterByParcelSiteName))
            {
                // default
                return true;
            }
            else
            {
                // Only the site name decides whether a site row is shown. Parcel names are
                // filtered inside the site's member view.
                return family.Name.ToLower().Contains(FilterByParcelSiteName.ToLower());
            }
        }

        // ----- Filter Logic Parcel Name -----

        public bool FilterParcelName(object o)
        {
            // called from site name filter to enable nested filtering
            var family = (CpiFamily)o;

            // Reached only through a site's member view. It reads the parcel-name text current at
            // refresh time, so the result changes only when the outer view is refreshed.
            if (string.IsNullOrEmpty(FilterByParcelName))       // filter by parcel name
            {                                                   // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterByParcelName.ToLower());
            }
        }


        // ------ Corridor Handling  ------------------------------------------------------------------

        // ----- Filter Logic Corridor Name -----

        public bool FilterCorridorName(object o)
        {
            // Same nesting as for parcel sites. Testing a corridor reassigns FilterRegionName to
            // its member view, and that refreshes the view. So typing a region name refreshes
            // Families_Corridor_view, which in turn refilters each corridor's regions. Corridor
            // rows themselves are kept or dropped by corridor name only.
            var family = (CpiFamily)o;

            //  Members view for nested filtering
            family.Members_view.Filter = FilterRegionName;

            // filter by name
            if (string.IsNullOrEmpty(FilterByCorridorName))
            {
                // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterByCorridorName.ToLower());
            }
        }

        // ----- Filter Logic Region Name -----

        public bool FilterRegionName(object o)
        {
            // called from corridor name filter to enable nested filtering
            var family = (CpiFamily)o;

            // filter by region name
            if (string.IsNullOrEmpty(FilterByRegionName))
            {
                // default
                return true;
            }
            else
            {
                return family.Name.ToLower().Contains(FilterByRegionName.ToLower());
            }
        }


        // ------ Check if drawing is empty ---------------------------------------------------

        /// <summary>
        /// Checks whether the opened drawing contains any information that fits into the cpiXml schema
        /// (Geometric objects, corridors etc., a drawing may be empty if its just xref'ed)
        /// </summary>
        /// <returns> True if the drawing is empty </returns>
        public bool IsEmptyDrawing()
        {
            // Each Count() enumerates its whole sequence. The && chain stops at the first
            // non-empty one, so the result is true only when all twelve sequences are empty.
            if (Corridors.Count() == 0 && Networks.Count() == 0 && PressureNetworks.Count() == 0 && Surfaces.Count() == 0 && Points.Count() == 0 &&
                Lines.Count() == 0 && Parcels.Count() == 0 && Hatches.Count() == 0 && Alignments.Count() == 0 && GisData.Count() == 0 && Solids.Count() == 0 &&
                Blocks.Count() == 0)
            {
                return true;
            }

            return false;
        }


        //  --- INotifyPropertyChanged Implementation ---

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given. Raising
        /// a change for any other property needs its name passed explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
