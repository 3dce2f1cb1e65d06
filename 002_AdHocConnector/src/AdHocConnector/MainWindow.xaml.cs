/*
 * Creates one view model for the window and sets it as the data context, so every binding in the
 * window resolves against it. The adapter scan in the view model's Init waits until the window has
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;

using AdHocConnector.ViewModel;

namespace AdHocConnector
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //===================================================
        //private members
        private MainWndVM _mainWndVM;

        public MainWindow()
        {
            InitializeComponent();

            // Init vm
            _mainWndVM = new MainWndVM();

            // Set datacontext
            DataContext = _mainWndVM;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mainWndVM.Init();
        }
    }
}
