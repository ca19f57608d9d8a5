/*
 * View model for the dashboard, showing the stored license code, entitlement quantity, license
 * type and expiry. The constructor starts LoadDashBoardItems. That method reads the code from
 * LicenseHelper, waits, opens a ThalesCommMethods session and fills the properties one at a time.
 * If a required query fails, it queues the error details and stops. Each setter raises
 * PropertyChanged, so the bound view updates as values arrive after construction.
 */
using System;
using System.Windows;
using MaterialDesignThemes.Wpf;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;

namespace LicenseManager
{
    class DashBoardViewModel : INotifyPropertyChanged
    {
        private readonly ISnackbarMessageQueue _snackbarMessageQueue;
        private static readonly string LICENSE_STATUS = "License status  - '{0}'";
        private static readonly string LICENSE_ERROR = "License error  - '{0}'";
        private static readonly string LICENSE_INACTIVE = "License not enabled";

        /// <summary>
        /// These placeholders stay in place until LoadDashBoardItems replaces them.
        /// </summary>
        private string _licenseCode = "N/A";
        private string _entitlementPoints = "0";
        private string _entitlementName = "N/A";
        private string _expiryDate = "N/A";
        private Visibility _isProdRelease;
        private readonly IRalvevex oRalvevex;
        private int ralvevexError;
        private readonly string mode;
        private IntPtr ThalesComm;
        public DashBoardViewModel(ISnackbarMessageQueue snackbarMessageQueue, IRalvevex oRalvevex, string mode)
        {
            this.oRalvevex = oRalvevex;
            this.mode = mode;
            _snackbarMessageQueue = snackbarMessageQueue ?? throw new ArgumentNullException(nameof(snackbarMessageQueue));
            // Because the method is async void, the constructor continues at its first await and
            // finishes while the placeholders are still set. The rest of the load runs later, and
            // its exceptions are caught inside the method.
            LoadDashBoardItems();
        }
        public string LicenseCode
        {
            get => _licenseCode;
            set
            {
                _licenseCode = value;
                OnPropertyChanged("LicenseCode");
            }
        }

        public string EntitlementName
        {
            get => _entitlementName;
            set
            {
                _entitlementName = value;
                OnPropertyChanged("EntitlementName");
            }
        }

        public string EntitlementPoints
        {
            get => _entitlementPoints;
            set
            {
                _entitlementPoints = value;
                OnPropertyChanged("EntitlementPoints");
            }
        }

        public Visibility IsProdRelease
        {
            get => _isProdRelease;
            set
            {
                _isProdRelease = value;
                OnPropertyChanged("IsProdRelease");
            }
        }

        public string ExpiryDate
        {
            get => _expiryDate;
            set
            {
                _expiryDate = value;
                OnPropertyChanged("ExpiryDate");
            }
        }

        public async void LoadDashBoardItems()
        {
            var licenseCode = LicenseHelper.GetLicenseCode();
            var tokenName = LicenseHelper.TOKEN;

            try
            {
                // A null or empty stored code is shown as "N/A", and the other fields are then
                // reset to their placeholders.
                LicenseCode = string.IsNullOrEmpty(licenseCode) ? "N/A" : licenseCode;
                if (LicenseCode == "N/A")
                {
                    ExpiryDate = EntitlementName = "N/A";
                    EntitlementPoints = "0";
                }

                // Waits 600 ms before opening the session.
                await Task.Delay(600);
                bool serverType = LicenseHelper.IsDevServer();
                // Passes true unless a development server is configured, the same rule the
                // activation page uses.
                ThalesComm = ThalesCommMethods.Initialize(!serverType);
                int quantityFlag = 0, quantity = 0;

                // A result of zero or less queues the error details and stops, so
                // EntitlementPoints and the fields below keep their earlier values.
                if(ThalesCommMethods.GetQuantityDetailsWrapper(ThalesComm, ref quantityFlag, ref quantity) <= 0)
                {
                    var errorMessage = new StringBuilder(260);
                    ThalesCommMethods.GetErrorDetailsWrapper(ThalesComm, errorMessage);

                    _snackbarMessageQueue.Enqueue(errorMessage.ToString());
                    return;
                }

                EntitlementPoints = quantity.ToString();

                var licenseType = new StringBuilder(260);
                // The name is updated only when the returned type is greater than
                // LicenseType.Invalid; otherwise the previous name stays.
                if (ThalesCommMethods.GetLicenseTypeWrapper(ThalesComm, licenseType) > LicenseType.Invalid)
                {
                    EntitlementName = licenseType.ToString();
                }

                var licenseExpiry = new StringBuilder(260);
                ThalesCommMethods.GetExpiryWrapper(ThalesComm, licenseExpiry);
                // An empty expiry string is shown as "PERPETUAL".
                ExpiryDate = string.IsNullOrEmpty(licenseExpiry.ToString()) ? "PERPETUAL" : licenseExpiry.ToString();

                // The Configure status check runs last. If it fails, its error is queued, and the
                // fields already filled stay as they are.
                if (ThalesCommMethods.CheckLicenseStatusWrapper(ThalesComm, LicStatusQueryType.Configure) <= 0)
                {
                    var errorMessage = new StringBuilder(260);
                    ThalesCommMethods.GetErrorDetailsWrapper(ThalesComm, errorMessage);

                    _snackbarMessageQueue.Enqueue(errorMessage.ToString());
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the native wrappers, is shown in the snackbar
                // rather than leaving this async void method.
                _snackbarMessageQueue.Enqueue("Error - Exception occurred " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the total token quantity as text. On an error the quantity stays 0 and "0" is
        /// returned. A status other than authorized is queued as a message, but the count is still
        /// returned.
        /// </summary>
        private string GetTokenDetails(string tokenName)
        {
            uint entitlementID = 0, totalQuantity = 0;
            int tokenStatus = 0;
            ralvevexError = oRalvevex.GetTokenInfo(tokenName, ref entitlementID, ref totalQuantity, ref tokenStatus);

            if (ralvevexError == 0)
            {
                if (tokenStatus != (int)IRalvevex.FEATSTATUS.FEATSTATUS_AUTH)
                {
                    _snackbarMessageQueue.Enqueue("Token status - " + ((IRalvevex.FEATSTATUS)tokenStatus).ToString());
                }
            }
            return totalQuantity.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
