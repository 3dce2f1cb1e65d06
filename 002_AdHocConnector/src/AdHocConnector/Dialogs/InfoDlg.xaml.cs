/*
 * Dialog that fills its product and version text boxes from AssemblyInformation when it is built,
 * and closes itself when OK is clicked.
 */
using System.Windows;

using DisplayEditor.Diagnostics;

namespace AdHocConnector.Dialogs
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public partial class InfoDlg : Window
    {
        public InfoDlg()
        {
            InitializeComponent();

            txtProduct.Text = AssemblyInformation.Product;
            // The version gets a "Version " prefix, while the product name is shown as it is.
            txtVersion.Text = "Version " + AssemblyInformation.Version;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
