using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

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
            // Export is the default button, so Enter closes the dialog while a text box still
            // has focus: its text reaches the model here, not on the focus loss that never comes.
            (Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            DialogResult = true;
        }
    }
}
