using System.Windows;

namespace CPIXML.Model.Export
{
    /// <summary>
    /// The export dialog ("Export form"), bound to its ExportModel.
    /// </summary>
    public partial class ExportDialog : Window
    {
        public ExportDialog(ExportModel model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
