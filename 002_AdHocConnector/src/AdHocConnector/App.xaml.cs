using System;
using System.Linq;
using System.Windows;

namespace AdHocConnector
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
 
            // The UI culture is taken from the regional culture, so the localized resources follow
            // the user's format settings.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Add the event handler for handling UI thread exceptions to the event.
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(HandleApplicationException);
            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(HandleAppDomainException);
        }

        /// <summary>
        /// Handle exception from ui thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleApplicationException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            DisplayEditor.Diagnostics.ErrorWindow errorWindow = new DisplayEditor.Diagnostics.ErrorWindow(e.Exception);
            errorWindow.AppName = "AdHocConnector";
            try
            {
                // Setting the owner can throw, for example when the main window was never shown,
                // so the dialog and the shutdown sit in finally and run anyway.
                errorWindow.Owner = Application.Current.MainWindow;
            }
            finally
            {
                errorWindow.ShowDialog();
                // The exception is marked handled so that WPF does not crash the process before
                // the orderly Shutdown.
                e.Handled = true;
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Handle exception from non ui thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleAppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event can be raised on any thread. The error window needs the UI thread, so the
            // handler runs itself on the dispatcher and waits for it, because the runtime ends the
            // process as soon as this handler returns.
            if (Dispatcher.CheckAccess() == false)
            {
                Dispatcher.Invoke(new Action<object, UnhandledExceptionEventArgs>(HandleAppDomainException), sender, e);
            }
            else
            {
                Exception exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    DisplayEditor.Diagnostics.ErrorWindow errorWindow = new DisplayEditor.Diagnostics.ErrorWindow(exception);
                    errorWindow.AppName = "AdHocConnector";
                    try
                    {
                        errorWindow.Owner = Application.Current.MainWindow;
                    }
                    finally
                    {
                        errorWindow.ShowDialog();
                        Application.Current.Shutdown();
                    }
                }
            }
        }
    }
}
