using MaterialDesignThemes.Wpf;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace LicenseManager
{
    /// <summary>
    /// Backs the Settings page. It loads the proxy settings from the registry when constructed.
    /// ApplySettingsCommand writes them back, hands them to the library's settings and raises
    /// SettingsEvent, unless an activation or deactivation holds the library.
    /// </summary>
    class SettingsViewModel : INotifyPropertyChanged
    {
        private readonly ISnackbarMessageQueue _snackbarMessageQueue;

        /// <summary>
        /// MainWindow subscribes to this event. An event whose ID is REFRESH_RALVEVEX_EVENT makes it
        /// restart the library.
        /// </summary>
        public event EventHandler<LicenseManagerEventArgs> SettingsEvent;

        private string _proxyServer;

        private string _proxyPort;

        private bool _proxyCheckBox;

        private readonly IRalvevex oRalvevex;

        public SettingsViewModel(ISnackbarMessageQueue snackbarMessageQueue, IRalvevex oRalvevex)
        {
            this.oRalvevex = oRalvevex;
            // The queue is required because ApplySettings always enqueues a message. oRalvevex is
            // not checked here, but ApplySettings reads its InUse.
            _snackbarMessageQueue = snackbarMessageQueue ?? throw new ArgumentNullException(nameof(snackbarMessageQueue));
            ApplySettingsCommand = new CommandImpl(ApplySettings);
            LoadSettings();
        }

        private static readonly string SETTINGS_APPLIED = "Settings applied";
        private static readonly string ACT_DEACT_IN_PROGRESS = "Activation/Deactivation in progress, please try again later";

        public bool ProxyCheckBox
        {
            get { return _proxyCheckBox; }
            set { _proxyCheckBox = value; OnPropertyChanged(); }
        }

        public string ProxyServer
        {
            get { return _proxyServer; }
            set { _proxyServer = value; OnPropertyChanged(); }
        }

        public string ProxyPort
        {
            get { return _proxyPort; }
            set { _proxyPort = value; OnPropertyChanged(); }
        }

        public ICommand ApplySettingsCommand
        {
            get;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Load Setting
        /// </summary>
        private void LoadSettings()
        {
            string server = string.Empty, port = string.Empty;
            bool inUse = false;
            LicenseHelper.ReadProxySettings(ref server, ref port, ref inUse);
            // A null from the registry (a missing value) becomes an empty string, so the bound
            // fields never hold null.
            ProxyServer = server != null ? server : string.Empty;
            ProxyPort = port != null ? port : string.Empty;
            ProxyCheckBox = inUse;

        }

        /// <summary>
        /// Applies setting
        /// </summary>
        /// <param name="obj"></param>
        private void ApplySettings(object obj)
        {
            // Nothing changes while an activation or deactivation runs on the library.
            if (oRalvevex.InUse)
            {
                _snackbarMessageQueue.Enqueue(ACT_DEACT_IN_PROGRESS);
                return;
            }
            // The port is stored as the entered text, not as a number.
            LicenseHelper.WriteProxySettings(ProxyServer, ProxyPort, ProxyCheckBox);
            // The library's init reads the proxy from these settings when MainWindow restarts it.
            Properties.Settings.Default.ProxyServer = ProxyServer;
            Properties.Settings.Default.ProxyPort = ProxyPort;
            Properties.Settings.Default.ProxyInUse = ProxyCheckBox;
            Properties.Settings.Default.Save();
            SettingsEvent?.Invoke(this, new LicenseManagerEventArgs() { EventID = LicenseHelper.REFRESH_RALVEVEX_EVENT });
            // The confirmation is queued only after the write returns. A registry exception skips
            // it.
            _snackbarMessageQueue.Enqueue(SETTINGS_APPLIED);
        }
    }
}
