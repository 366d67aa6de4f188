/*
 * A node in a tree of exportable families. Each node holds child families in Members, a
 * three-state export flag derived from its children, display-type choices with size values per
 * kind, and margins that depend on nesting depth. A change on a child is raised again on the
 * parent, so bindings on any ancestor refresh when a descendant changes. Picking a display type
 * also toggles the matching size field's visibility on the shared ExportModel.
 */
using CPIXML.Model.Export;
using CPIXML.Model.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;


namespace CPIXML.Model.Common
{
    public class CpiFamily : DependencyObject, IParent<object>, INotifyPropertyChanged
    {
        private bool _export;

        /// <summary>
        /// The parent node, null at the top level; the margin properties read it.
        /// </summary>
        public CpiFamily _parentObject;
        /// <summary>
        /// At the top level the margin is (-19,1,0,1). Below that, the parent's margin is combined
        /// through Utilities.Add with another (-19,1,0,1), so the result depends on the whole chain
        /// of ancestors.
        /// </summary>
        public Thickness ItemMargin
        {
            get
            {
                if (_parentObject == null)
                {
                    return new Thickness(-19, 1, 0, 1);
                }
                return Utilities.Utilities.Add(_parentObject.ItemMargin, new Thickness(-19, 1, 0, 1));
            }
        }
        public Thickness LabelMargin
        {
            get
            {
                if (_parentObject == null)
                {
                    return new Thickness(19, 1, 0, 1);
                }
                return Utilities.Utilities.Add(_parentObject.LabelMargin, new Thickness(19, 1, 0, 1));
            }
        }

        /// <summary>
        /// A leaf returns its stored flag. A node with members returns true when every member is
        /// true, false when every member is false, and null when they differ; members true and
        /// false give null.
        /// </summary>
        public bool? Export
        {
            get
            {
                if (Members == null || Members.Count == 0)
                {
                    return _export;
                }
                if (Members.All((f) => f.Export == true))
                {
                    return true;
                }
                if (Members.All((f) => f.Export == false))
                {
                    return false;
                }
                
                else return null;
            }
            // A null value is treated as false. A leaf stores it, while a node with members pushes
            // it to every member, cascading down to the leaves, and the getter then reflects the
            // result.
            set
            {
                if (value == null)
                {
                    value = false;
                }
                if (Members.Count == 0)
                {
                    _export = value.Value;
                }
                else
                {
                    foreach (CpiFamily f in Members)
                    {
                        f.Export = value;
                    }
                }
                NotifyPropertyChanged();

            }
        }

        public string Name { get; set; }
        public string ToolTip { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        private ExportablePointType _selectedvalue { get; set; }
        /// <summary>
        /// Dot hides the size input, through both this node's Visibility string and the model's
        /// ShowPointSize; any other type shows it. Visibility raises no change notice of its own,
        /// so it is raised here explicitly.
        /// </summary>
        public ExportablePointType Selectedvalue
        {
            get { return _selectedvalue; }
            set
            {
                _selectedvalue = value;
               
                if (Selectedvalue == ExportablePointType.Dot)
                {
                    Visibility = "Hidden";
                    Model.ShowPointSize = System.Windows.Visibility.Hidden;
                }
                else
                {
                    Model.ShowPointSize = System.Windows.Visibility.Visible;
                    Visibility = "Visible";
                }
                NotifyPropertyChanged(nameof(Visibility));
                NotifyPropertyChanged();
            }
        }

        private ExportableBlockType _selectedvalueBlock { get; set; }
        /// <summary>
        /// None and Explode hide the block size input, and any other type shows it. This selector
        /// shares one Visibility string with the point and GIS selectors, so the last one set
        /// decides it.
        /// </summary>
        public ExportableBlockType SelectedvalueBlock
        {
            get { return _selectedvalueBlock; }
            set
            {
                _selectedvalueBlock = value;

                if (SelectedvalueBlock == ExportableBlockType.None || SelectedvalueBlock == ExportableBlockType.Explode)
                {
                    Visibility = "Hidden";
                    Model.ShowBlocksize = System.Windows.Visibility.Hidden;

                }
                else
                {
                    Model.ShowBlocksize = System.Windows.Visibility.Visible;
                    Visibility = "Visible";
                }
                NotifyPropertyChanged(nameof(Visibility));
                NotifyPropertyChanged();
            }
        }

        private ExportablePointType _selectedvalueGIS { get; set; }
        /// <summary>
        /// Same pattern for GIS points: Dot hides the input, and the choice drives the model's
        /// ShowGISsize.
        /// </summary>
        public ExportablePointType SelectedvalueGIS
        {
            get { return _selectedvalueGIS; }
            set
            {
                _selectedvalueGIS = value;

                if (SelectedvalueGIS == ExportablePointType.Dot)
                {
                    Visibility = "Hidden";
                    Model.ShowGISsize = System.Windows.Visibility.Hidden;

                }
                else
                {
                    Model.ShowGISsize = System.Windows.Visibility.Visible;
                    Visibility = "Visible";
                }
                NotifyPropertyChanged(nameof(Visibility));
                NotifyPropertyChanged();
            }
        }

        public List<String> ListOfValues { get; set; }

        private double _textBoxValue { get; set; }
        public double TextBoxValue
        {
            get { return _textBoxValue; }
            set { _textBoxValue = value; NotifyPropertyChanged(); }
        }

        private double _textBoxValueBlock { get; set; }
        public double TextBoxValueBlock
        {
            get { return _textBoxValueBlock; }
            set { _textBoxValueBlock = value; NotifyPropertyChanged(); }
        }
        private double _textBoxValueGIS { get; set; }
        public double TextBoxValueGIS
        {
            get { return _textBoxValueGIS; }
            set { _textBoxValueGIS = value; NotifyPropertyChanged(); }
        }

        public string Icon { get; set; }
        public string Visibility { get; set; }
        public string VisibilityGISCombo { get; set; }

        public ObservableCollection<CpiFamily> Members { get; set; }
        public ICollectionView Members_view { get; set; }
        public string ParcelWidth { get; set; }
        private ExportModel Model { get; set; }
        /// <summary>
        /// The change handler is attached before any member is added, so every child added later is
        /// subscribed. The default view wraps the same Members collection.
        /// </summary>
        public CpiFamily(ExportModel model)
        {
            Model = model;
            Members = new ObservableCollection<CpiFamily>();
            Members.CollectionChanged += Members_CollectionChanged;
            ListOfValues = new List<string>();
            Members_view = CollectionViewSource.GetDefaultView(Members);
        }
        public CpiFamily(ExportModel model, CpiFamily Parent)
        {
            Model = model;
            Members = new ObservableCollection<CpiFamily>();
            Members.CollectionChanged += Members_CollectionChanged;
            ListOfValues = new List<string>();
            Members_view = CollectionViewSource.GetDefaultView(Members);
            _parentObject = Parent;
        }
        /// <summary>
        /// Subscribes to added children and unsubscribes removed ones, so only current members send
        /// notices upward.
        /// </summary>
        private void Members_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (CpiFamily item in e.OldItems)
                {
                    item.PropertyChanged -= Child_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CpiFamily item in e.NewItems)
                {
                    item.PropertyChanged += Child_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Raises the child's change again on this node under the same name. Every level does this,
        /// so a leaf change climbs to the top and lets each ancestor's Export binding re-evaluate.
        /// </summary>
        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        public IEnumerable<object> GetChildren()
        {
            return Members;
        }
        public override string ToString()
        {
            return Name;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
