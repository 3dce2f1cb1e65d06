/*
 * Runs connecting and disconnecting an ad hoc wireless network on the adapter the user selected,
 * and shows progress and status through bindable properties and commands. Connect starts
 * AdHocNet.Connect through a delegate's BeginInvoke, so NetConnectDone, EnableDHCPDone and
 * DisconnectDone run on worker threads. They send each message box to the UI dispatcher and wait
 * for it to close. When the adapter has DHCP disabled and the user agrees, the adapter's static
 * settings are captured and DhcpEnabler runs as a second background step. Disconnect later
 * restores those settings. The flags _connected and _connectInProgress are shared between the UI
 * and worker threads and decide which commands are enabled. Command state is re-queried by posting
 * InvalidateRequerySuggested to the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using DispManager.ViewModel;
using AdHocConnector.Components;
using AdHocConnector.Components.Data;
using AdHocConnector.Dialogs;
using System.Threading;
using System.Resources;
using AdHocConnector.Properties;
using System.Runtime.Remoting.Messaging;

namespace AdHocConnector.ViewModel
{
    internal class MainWndVM : ViewModelBase
    {
        //===================================================
        //private members
        private NetAdapterScanner scanner = new NetAdapterScanner();
        // Commands
        private ICommand _connectCmd;
        private ICommand _disconnectCmd;
        private ICommand _infoCmd;
        // AdHoc
        private AdHocNet _adHocNet;
        private NetAdapterInfo _curAdapter;
        private NetAdapterStaticInfo _adapterStaticInfo;
        /// <summary>
        /// Starts as an empty array rather than null, so bindings and CurrentWlanAdapterInfo have a
        /// collection before Init runs.
        /// </summary>
        private NetAdapterInfo[] _wlanAdapterInfo = new NetAdapterInfo[0];
        /// <summary>
        /// Set from the result of AdHocNet.Connect in NetConnectDone and cleared in DisconnectDone.
        /// ConnectCmd and DisconnectCmd enable themselves from it.
        /// </summary>
        private bool _connected = false;
        private bool _progressIndeterminate = false;
        /// <summary>
        /// Blocks both connect and disconnect while a connect or a disconnect is running. Set on the
        /// UI thread in Connect and Disconnect and cleared in CompleteConnect and DisconnectDone on
        /// a worker thread.
        /// </summary>
        private bool _connectInProgress = false;
        private string _statusText = null;

        #region construction
        /// <summary>
        /// Reads _res here, which works because the static field initializer runs before the first
        /// instance is constructed.
        /// </summary>
        public MainWndVM()
        {
            InitAdHocNet();
            StatusTxt = _res.GetString("statusTxtNotConnected");
        }
        #endregion construction

        #region public
        /// <summary>
        /// Init viewmodel
        /// </summary>
        public void Init()
        {
            // Called from MainWindow.Window_Loaded. DisconnectDone calls the same scan again, so
            // the list is refreshed after each disconnect.
            WlanAdapterInfo = scanner.GetPhysicalWirelessAdapter();
        }
        #endregion public

        #region private
        /// <summary>
        /// Init adhoc object with settings
        /// </summary>
        private void InitAdHocNet()
        {
            // Copies settings into the AdHocNet object once. Adapter-specific values (connection
            // ID and GUID) are filled in later, on each Connect.
            _adHocNet = new AdHocNet();
            _adHocNet.CheckConnectionCount = Settings.Default.CheckConnectionCount;
            _adHocNet.CheckIntervalSec = Settings.Default.CheckConnectIntervalSec;
            _adHocNet.ProfileFile = Settings.Default.ProfileFile;
            _adHocNet.ProfileName = Settings.Default.ProfileName;
            _adHocNet.SSID = Settings.Default.SSID;
        }
        #endregion private

        #region binded properties
        /// <summary>
        /// Netword adapters scan result (WMI class Win32_NetworkAdapter)
        /// </summary>
        public NetAdapterInfo[] WlanAdapterInfo
        {
            get { return _wlanAdapterInfo; }
            set
            {
                // The comparison is by reference, so a new scan result always raises the change,
                // even when it lists the same adapters.
                if (value != _wlanAdapterInfo)
                {
                    _wlanAdapterInfo = value;
                    RaisePropertyChanged("WlanAdapterInfo");
                }
            }
        }
        /// <summary>
        /// Progress visible / indeterminate
        /// </summary>
        public bool ProgressIndeterminate
        {
            get { return _progressIndeterminate; }
            set
            {
                if (value != _progressIndeterminate)
                {
                    _progressIndeterminate = value;
                    RaisePropertyChanged("ProgressIndeterminate");
                }
            }
        }
        /// <summary>
        /// Connection status
        /// </summary>
        public string StatusTxt
        {
            get { return _statusText; }
            set
            {
                if (value != _statusText)
                {
                    _statusText = value;
                    RaisePropertyChanged("StatusTxt");
                }
            }
        }
        #endregion binded properties

        #region command
        /// <summary>
        /// Command connect
        /// </summary>
        public ICommand ConnectCmd
        {
            get
            {
                if (_connectCmd == null)
                {
                    // Enabled only while not connected and while no connect or disconnect is
                    // running. For example, after a failed connect CompleteConnect clears
                    // _connectInProgress and _connected stays false, so Connect becomes available
                    // again once commands are re-queried.
                    _connectCmd = new RelayCommand(() => Connect(), () => !_connected && !_connectInProgress);
                }
                return _connectCmd;
            }
        }
        /// <summary>
        /// Command disconnect
        /// </summary>
        public ICommand DisconnectCmd
        {
            get
            {
                if (_disconnectCmd == null)
                {
                    // Disconnect is disabled during a connect so that it cannot start before the
                    // DHCP step has finished, and during a disconnect so that it cannot run twice.
                    _disconnectCmd = new RelayCommand(() => Disconnect(), () => _connected && !_connectInProgress);
                }
                return _disconnectCmd;
            }
        }
        /// <summary>
        /// Command show info dialog
        /// </summary>
        public ICommand InfoCmd
        {
            get
            {
                if (_infoCmd == null)
                {
                    _infoCmd = new RelayCommand(() =>
                    {
                        InfoDlg dlg = new InfoDlg();
                        dlg.Owner = Application.Current.MainWindow;
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dlg.ShowDialog();

                    }, () => true);
                }
                return _infoCmd;
            }
        }
        #endregion command
        /// <summary>
        /// Current network adapter
        /// </summary>
        public NetAdapterInfo CurrentWlanAdapterInfo
        {
            get 
            {
                // Uses the default collection view of the current array. Because DisconnectDone
                // replaces the array, a new view with its own current item is used after each
                // rescan. CurrentItem is null when the view has no current position, and Connect
                // checks for that.
                ICollectionView view = CollectionViewSource.GetDefaultView(WlanAdapterInfo);
                return (NetAdapterInfo)view.CurrentItem;
            }
        }
        #region private
        /// <summary>
        /// Connect handler
        /// </summary>
        private void Connect()
        {
            // Stores the adapter in a field because the later callbacks, CompleteConnect and
            // Disconnect, all read this same adapter after the selection may have changed.
            _curAdapter = CurrentWlanAdapterInfo;
            if (_curAdapter == null)
            {
                ShowError(_res.GetString("errNoWlanSelected"));
                return;
            }

            // Set before the background call starts, so both commands are disabled until
            // CompleteConnect clears the flag.
            _connectInProgress = true;
            ProgressIndeterminate = true;
            _adHocNet.NetConnectionID = _curAdapter.NetConnectionID;
            _adHocNet.AdapterGuid = _curAdapter.Guid;

            // Start the connect task
            Func<bool> connect = new Func<bool>(_adHocNet.Connect);
            // Runs AdHocNet.Connect on a thread-pool thread. NetConnectDone receives the result as
            // the completion callback, so this method returns at once and the UI stays responsive.
            connect.BeginInvoke(NetConnectDone, null);
        }
        /// <summary>
        /// Callback called on connect done
        /// </summary>
        /// <param name="ar"></param>
        private void NetConnectDone(IAsyncResult ar)
        {
            // The delegate is recovered from the AsyncResult because EndInvoke must be called on
            // the same delegate instance that started the call.
            AsyncResult result = (AsyncResult)ar;
            Func<bool> caller = (Func<bool>)result.AsyncDelegate;

            // Get the result from method connect
            _connected = caller.EndInvoke(ar);

            if (!_connected)
            {
                // Connect failed
                Action<string> showError = new Action<string>(ShowError);
                // ShowError shows a message box, so it runs on the UI thread. Wait blocks this
                // worker until the box is closed, so cleanup happens only after the user has seen
                // the error.
                DispatcherOperation op = Application.Current.Dispatcher.BeginInvoke(showError, _adHocNet.Error);
                op.Wait();

                // cleanup
                _adHocNet.Disconnect();

                // Update status
                CompleteConnect();
            }
            else
            {
                // Cleared on every successful connect, so DisconnectDone only restores static
                // settings that were captured during this connection.
                _adapterStaticInfo = null;
                // Check for dhcp to start
                Func<bool> check = new Func<bool>(CheckEnableDHCP);
                // CheckEnableDHCP asks the user through a message box, so it runs on the
                // dispatcher. Its bool comes back through op.Result after Wait returns.
                DispatcherOperation op = Application.Current.Dispatcher.BeginInvoke(check);
                op.Wait();
                bool enableDhcp = (bool)op.Result;

                // Start enable dhcp in background
                if (enableDhcp)
                {
                    try
                    {
                        // Captures the adapter's current settings before DHCP is switched on. If
                        // capturing fails, the field stays null and DisconnectDone skips the
                        // restore, while DHCP is still enabled.
                        _adapterStaticInfo = new NetAdapterStaticInfo(_curAdapter.Guid);
                    }
                    catch (Exception)
                    {
                        _adapterStaticInfo = null;
                    }

                    DhcpEnabler enabler = new DhcpEnabler();
                    enabler.AdapterGuid = _curAdapter.Guid;
                    enabler.DhcpEnablerPath = Settings.Default.DhcpEnablerPath;
                    enabler.CheckNewIpCount = Settings.Default.CheckNewIpCount;

                    Func<bool> startEnabler = new Func<bool>(enabler.StartEx);
                    // The enabler is passed as the async state so EnableDHCPDone can read its
                    // Error text. CompleteConnect is left to that callback, so progress stays
                    // active until the DHCP step ends.
                    startEnabler.BeginInvoke(EnableDHCPDone, enabler);
                }
                else
                {
                    CompleteConnect();
                }
            }
        }
        /// <summary>
        /// Callback called on end of Enable DHCP workflow
        /// </summary>
        /// <param name="ar"></param>
        private void EnableDHCPDone(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            Func<bool> caller = (Func<bool>)result.AsyncDelegate;

            // Get the result from the enable dhcp method
            bool enabled = caller.EndInvoke(ar);
            DhcpEnabler dhcpEnabler = ar.AsyncState as DhcpEnabler;

            // A failed DHCP step only produces a message. _connected stays true, so the connection
            // is still completed and the URL is opened.
            if (!enabled)
            {
                string error = String.Format(_res.GetString("errEnableDhcp"), dhcpEnabler.Error);
                Action<string> showError = new Action<string>(ShowError);
                DispatcherOperation op = Application.Current.Dispatcher.BeginInvoke(showError, error);
                op.Wait();
            }

            CompleteConnect();
        }
        /// <summary>
        /// Show error message
        /// </summary>
        /// <param name="error"></param>
        private void ShowError(string error)
        {
            if (error == null)
                throw new ArgumentNullException("error");
            MessageBox.Show(error, Properties.Resources.appName, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Check if dhcp is enabled => ask to enable dhcp
        /// </summary>
        /// <returns></returns>
        private bool CheckEnableDHCP()
        {
            bool enable = false;
            // Only adapters reporting DHCP as disabled trigger the question. For any other
            // adapter, or if the user answers No, the method returns false and no DHCP step runs.
            if (_curAdapter.DHCPEnabled == false)
            {
                string txt = String.Format(_res.GetString("questEnableDhcp"), _curAdapter.NetConnectionID);
                MessageBoxResult answer = MessageBox.Show(txt, Properties.Resources.appName, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                enable = (answer == MessageBoxResult.Yes);
            }
            return enable;
        }
        /// <summary>
        /// Set details and open start page (displayadmin)
        /// </summary>
        private void CompleteConnect()
        {
            // open System
            if (_connected)
            {
                // With the default settings, an adapter without DHCP waits 2 s (2000 ms) and one
                // with DHCP waits 5 s before the browser opens. The sleep runs on the worker
                // thread that called this method.
                int waitSec = _curAdapter.DHCPEnabled == false ? Settings.Default.WaitOpenBrowserNoDhcpSec : Settings.Default.WaitOpenBrowserDhcpSec;
                Thread.Sleep(waitSec * 1000);

                _adHocNet.OpenUrl(Settings.Default.DisplayUrl);
                StatusTxt = _res.GetString("statusTxtConnected");
            }
            else
            {
                StatusTxt = _res.GetString("statusTxtNotConnected");
            }

            ProgressIndeterminate = false;
            // Cleared last, after the status text is set. The re-query is posted to the dispatcher
            // because CommandManager only refreshes CanExecute on the UI thread.
            _connectInProgress = false;
            Action evnt = new Action(CommandManager.InvalidateRequerySuggested);
            Application.Current.Dispatcher.BeginInvoke(evnt);
        }
        /// <summary>
        /// Disconnect action
        /// </summary>
        private void Disconnect()
        {
            // _curAdapter is only assigned in Connect, so this error appears if no connect attempt
            // has set it.
            if (_curAdapter == null)
            {
                ShowError(_res.GetString("errNoWlanSelected"));
                return;
            }
            _connectInProgress = true;
            ProgressIndeterminate = true;

            Func<bool> disconnect = new Func<bool>(_adHocNet.Disconnect);
            disconnect.BeginInvoke(DisconnectDone, null);
        }
        /// <summary>
        /// Callback called on disconnect done
        /// </summary>
        /// <param name="ar"></param>
        private void DisconnectDone(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            Func<bool> caller = (Func<bool>)result.AsyncDelegate;

            // Get the result from method disconnect
            caller.EndInvoke(ar);

            //Set static ip if needed
            if (_adapterStaticInfo != null)
                SetAdapterIp();

            ProgressIndeterminate = false;
            _connected = false;
            _connectInProgress = false;
            StatusTxt = _res.GetString("statusTxtNotConnected");

            // Replaces the adapter array, which also resets the selection view, so
            // CurrentWlanAdapterInfo reflects the new scan.
            WlanAdapterInfo = scanner.GetPhysicalWirelessAdapter();

            Action evnt = new Action(CommandManager.InvalidateRequerySuggested);
            Application.Current.Dispatcher.BeginInvoke(evnt);
        }
        /// <summary>
        /// Set details
        /// </summary>
        private void SetAdapterIp()
        {
            if (_adapterStaticInfo == null)
                return;

            StaticIpEnabler enabler = new StaticIpEnabler(_adapterStaticInfo);
            enabler.DhcpEnablerPath = Settings.Default.DhcpEnablerPath;
            // On failure the error is shown on the UI thread and this worker waits for the box to
            // close. _adapterStaticInfo is not cleared here either way.
            if (!enabler.Start())
            {
                string error = String.Format(_res.GetString("errSetIp"), enabler.Error);
                Action<string> showError = new Action<string>(ShowError);
                DispatcherOperation op = Application.Current.Dispatcher.BeginInvoke(showError, error);
                op.Wait();
            }
        }
        #endregion private
        //===================================================
        #region static members
        /// <summary>
        /// Resurce access
        /// </summary>
        private static ResourceManager _res = new ResourceManager("AdHocConnector.Resources.LanguageResources.Local.MainWndVMRes", typeof(App).Assembly);
        #endregion static members

    }
}
