/*
 * View model for the activation page. It keeps the typed license code and the code last stored
 * through LicenseHelper, and compares the two to decide whether Configure or Clear is available.
 * LicenseActivation configures synchronously through ThalesCommMethods: it opens a session,
 * searches for the code, checks the license type, saves the code, and confirms the status on a new
 * session. Results and errors go to the snackbar queue. A separate path through IRalvevex runs on
 * a worker thread via ActivationAsync, GetLicenseFromServer, ProcessLicense and CheckoutTokens.
 * Along that path ralvevexError holds the result of the latest call.
 */
using System;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Text;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace LicenseManager
{
    class ActivateViewModel : INotifyPropertyChanged
    {
        private readonly ISnackbarMessageQueue _snackbarMessageQueue;
        private int _progressBar = 100;

        private string _licenseCode;
        private bool _isConfigureEnabled = true;
        private bool _isClearEnabled = true;
        /// <summary>
        /// Holds the stored code. It is compared with LicenseCode to decide which of the two
        /// commands is available.
        /// </summary>
        private string CurrentLicense;
        private readonly string mode;
        private readonly string V7_CODE_IDENTIFER = "733000";

        private static readonly string LICENSECODE_MISSING = "License code missing";
        private static readonly string LICENSECODE_AUTHORIZED = "License code is already authorized";
        private static readonly string INTERNET_ERROR = "Internet connection unavailable";
        /// <summary>
        /// {0} is the license code and {1} is the error text from LicenseHelper.GetError.
        /// </summary>
        private static readonly string ACTIVATION_SUCCESS = "License code '{0}' activated successfully";
        private static readonly string ACTIVATION_FAILURE = "License code '{0}' activation failed - '{1}'";
        private static readonly string PERFORM_DEACTIVATION = "Current license code '{0}' must be deactivated before activating a new license code '{1}'";
        private static readonly string NO_TOKENS_AVAILABLE = "No tokens available for license code '{0}'";
        private static readonly string V7_LICENSECODE_NOT_SUPPORTED = "License numbers beginning with 733000 cannot be activated using this version of license manager";
        private static readonly string CONFIGURATION_SUCCESS = "License code '{0}' configured successfully";

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly IRalvevex oRalvevex;
        private int ralvevexError;
        private int licenseStatus;
        /// <summary>
        /// 36 is 32 hex digits plus four hyphens, the length FormatUUID produces for a complete
        /// code.
        /// </summary>
        public int MaxLength => 36;

        public bool IsConfigureEnabled
        {
            // Configure is available only for a complete 36-character code that differs from the
            // stored one. Clear needs the code to match the stored one. So a full-length code
            // enables exactly one of the two, unless its backing flag is false.
            get => _isConfigureEnabled && LicenseCode.Length >= MaxLength && LicenseCode != CurrentLicense;
            set
            {
                _isConfigureEnabled = value;
                OnPropertyChanged("IsConfigureEnabled");
            }
        }

        public bool IsClearEnabled
        {
            get => _isClearEnabled && LicenseCode.Length >= MaxLength && LicenseCode == CurrentLicense;
            set
            {
                _isClearEnabled = value;
                OnPropertyChanged("IsClearEnabled");
            }
        }

        public int ProgressBar
        {
            get => _progressBar;
            set
            {
                _progressBar = value;
                OnPropertyChanged("ProgressBar");
            }
        }

        public string LicenseCode
        {
            get => _licenseCode;
            set
            {
                _licenseCode = value;
                
                // Both command flags are computed from LicenseCode, so they are announced again
                // here for bindings to re-read.
                OnPropertyChanged("LicenseCode");
                OnPropertyChanged("IsConfigureEnabled");
                OnPropertyChanged("IsClearEnabled");
            }
        }

        public ActivateViewModel(ISnackbarMessageQueue snackbarMessageQueue, IRalvevex oRalvevex, string mode)
        {
            this.oRalvevex = oRalvevex;
            this.mode = mode;
            // The typed code starts out equal to the stored one, so when the stored code is
            // complete, Clear is available on open and Configure is not.
            CurrentLicense = _licenseCode = LicenseHelper.GetLicenseCode();
            
            // A null queue throws ArgumentNullException; oRalvevex is stored without a check.
            _snackbarMessageQueue = snackbarMessageQueue ?? throw new ArgumentNullException(nameof(snackbarMessageQueue));

            LicenseActivationCommand = new CommandImpl(LicenseActivation);
            LicenseClearCommand = new CommandImpl(LicenseClear);
        }

        public ICommand LicenseActivationCommand { get; }
        public ICommand LicenseClearCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private Task ActivationAsync()
        {
            return Task.Run(() =>
            {
                // InUse is set to true around the server exchange and back to false when
                // GetLicenseFromServer returns.
                oRalvevex.InUse = true;
                GetLicenseFromServer();
                oRalvevex.InUse = false;
            });
        }

        private void LicenseActivation(object obj)
        {
            // Both buttons are turned off while the work runs. Setting the flags back to true at
            // the end raises both notifications again, so the getters re-check against
            // CurrentLicense, which may have changed.
            IsConfigureEnabled = IsClearEnabled = false;
            // Initialize receives true unless a development server is configured. A zero handle
            // skips every step and queues no message; only the buttons are turned back on.
            var thalesComm = ThalesCommMethods.Initialize(!LicenseHelper.IsDevServer());
            if (thalesComm != IntPtr.Zero)
            {
                int quantity = -1;
                // quantity starts at -1 and is filled by the search. Only a positive count goes
                // on; otherwise the session's error details are queued.
                ThalesCommMethods.SearchPKIDWrapper(thalesComm, _licenseCode, null, ref quantity);
                if (quantity > 0)
                {
                    var licenseType = new StringBuilder(100);
                    if (ThalesCommMethods.GetLicenseTypeWrapper(thalesComm, licenseType) != LicenseType.Invalid)
                    {
                        // If saving returns false, no message is queued.
                        if (LicenseHelper.SaveLicenseCode(_licenseCode))
                        {
                            // The first session is closed and a new one is opened after the save,
                            // so the Configure status check runs on a session started after the
                            // code was stored.
                            ThalesCommMethods.UnInitialize(thalesComm);
                            var thalesComm2 = ThalesCommMethods.Initialize(!LicenseHelper.IsDevServer());
                            if (ThalesCommMethods.CheckLicenseStatusWrapper(thalesComm2, LicStatusQueryType.Configure) <= 0)
                            {
                                var errorMessage = new StringBuilder(260);
                                ThalesCommMethods.GetErrorDetailsWrapper(thalesComm2, errorMessage);

                                _snackbarMessageQueue.Enqueue(errorMessage.ToString());
                            }
                            else
                            {
                                _snackbarMessageQueue.Enqueue(string.Format(CONFIGURATION_SUCCESS, _licenseCode));
                                // Recording the code as current makes IsConfigureEnabled false and
                                // IsClearEnabled true once the flags are turned back on at the end
                                // of the method.
                                CurrentLicense = _licenseCode;
                            }
                        }

                    }
                    else
                    {
                        _snackbarMessageQueue.Enqueue("Invalid License Key");
                    }
                }
                else
                {
                    var errorMessage = new StringBuilder(260);
                    ThalesCommMethods.GetErrorDetailsWrapper(thalesComm, errorMessage);
                    _snackbarMessageQueue.Enqueue(errorMessage);
                }
            }

            IsConfigureEnabled = IsClearEnabled = true;
        }

        /// <summary>
        /// Empties both the typed and the stored code and saves the empty string. A zero-length
        /// code fails the 36-character test, so both commands become unavailable.
        /// </summary>
        private void LicenseClear(object obj)
        {
            CurrentLicense = LicenseCode = "";
            LicenseHelper.SaveLicenseCode(LicenseCode);
        }

        /// <summary>
        /// Makes three calls in order: internet test, license request, status read. Each returns a
        /// negative value on failure. A failure of either of the first two queues a message and
        /// stops. A failed status read only queues its text and goes on with licenseStatus at 0,
        /// unless the call set it. reqIP is passed as an empty string.
        /// </summary>
        private void GetLicenseFromServer()
        {
            string reqIP = "";
            
            // This local hides the licenseStatus field, which this method leaves unchanged.
            int licenseStatus = 0;

            // Checking internet connection availability
            ralvevexError = oRalvevex.NSLTestInternetConnection();
            if (ralvevexError < 0)
            {
                _snackbarMessageQueue.Enqueue(INTERNET_ERROR);
                return;
            }
            
            // Getting license from server
            ralvevexError = oRalvevex.GetLicense(_licenseCode, reqIP);
            if (ralvevexError < 0)
            {
                _snackbarMessageQueue.Enqueue(string.Format(ACTIVATION_FAILURE, _licenseCode, LicenseHelper.GetError(ralvevexError)));
                return;
            }

            // Getting license status
            ralvevexError = oRalvevex.GetLicenseStatus(ref licenseStatus);
            if (ralvevexError < 0)
            {
                _snackbarMessageQueue.Enqueue(LicenseHelper.GetError(ralvevexError));
            }

            // If license is valid in server
            if (licenseStatus > 0)
            {
                // Only a positive status counts as valid. In that case the code is saved together
                // with the mode chosen for this view model.
                _snackbarMessageQueue.Enqueue(string.Format(ACTIVATION_SUCCESS, _licenseCode));
                // Saving license code in local file
                LicenseHelper.SaveLicenseCode(_licenseCode,mode);
            }
            // Runs for every status, including zero and negative values, so those are still
            // reported.
            ProcessLicense(licenseStatus);
        }

        // Processing license based on its status
        private void ProcessLicense(int licenseStatus)
        {
            // For a not-authorized status, the status text is shown and the license is handed back
            // through ReturnLicense. For a concurrent or authorized status, the
            // LicenseHelper.TOKEN token is checked out. Any other value only shows its status
            // text.
            switch ((IRalvevex.LicenseStatus)licenseStatus)
            {
                case IRalvevex.LicenseStatus.PROD_NOT_AUTHORIZED:
                    _snackbarMessageQueue.Enqueue(LicenseHelper.GetLicenseStatusString(licenseStatus));
                    ralvevexError = oRalvevex.ReturnLicense(_licenseCode);
                    break;
                case IRalvevex.LicenseStatus.PROD_CONCURRENT:
                case IRalvevex.LicenseStatus.PROD_AUTHORIZED:

                    // Checking out tokens from server
                    CheckoutTokens(LicenseHelper.TOKEN);

                    break;
                default:
                    _snackbarMessageQueue.Enqueue(LicenseHelper.GetLicenseStatusString(licenseStatus));
                    break;
            }
        }

        // Checking out tokens from server
        private void CheckoutTokens(string tokenName)
        {
            uint entitlementID = 0, totalQuantity = 0;
            int tokenStatus = 0;
            // The ref arguments are filled by GetTokenInfo. A nonzero result, or a status other
            // than FEATSTATUS_AUTH, sends control to the error branch.
            ralvevexError = oRalvevex.GetTokenInfo(tokenName, ref entitlementID, ref totalQuantity, ref tokenStatus);
            if (ralvevexError != 0 || tokenStatus != (int)IRalvevex.FEATSTATUS.FEATSTATUS_AUTH)
            {
                var error = LicenseHelper.GetError(ralvevexError);
                // An error text of exactly "NSL entitlement not found" queues nothing. Since the
                // checkout path sits in the else branch, the method then ends.
                if (!string.Equals(error, "NSL entitlement not found"))
                {
                    _snackbarMessageQueue.Enqueue("Feature Validation - Error: " + error + ". Token status: " + ((IRalvevex.FEATSTATUS)tokenStatus).ToString());
                    return;
                }
            }
            else
            {
                string nScriptRetString = "";
                string[] rpcVarValue = new string[1];
                rpcVarValue[0] = tokenName;
                // Calls the remote function named by LicenseHelper.RPC_FUNCTION_NAME with the
                // token name as the only value of LicenseHelper.RPC_VAR_NAME. The reply text comes
                // back in nScriptRetString.
                ralvevexError = oRalvevex.NSLRemoteCallV(LicenseHelper.RPC_FUNCTION_NAME, LicenseHelper.RPC_VAR_NAME, rpcVarValue, ref nScriptRetString);
                
                if(ralvevexError != (int)OutputReturnValue.SUCCESS)
                {
                    string errorMessage = "";
                    // The message is read into a local that is never queued, so this failure ends
                    // the checkout with no snackbar entry.
                    oRalvevex.GetErrorMessage(ralvevexError, ref errorMessage);
                    return;
                }

                // Int32.Parse throws FormatException on non-numeric text. There is no catch here,
                // so the exception reaches the caller.
                int nScriptReturnValue = Int32.Parse(nScriptRetString); 
                
                // CheckOUT tokens of specified quantity
                if (nScriptReturnValue > 0)
                {
                    // The number returned by the script is the token quantity to check out against
                    // this license code. A zero or negative value queues NO_TOKENS_AVAILABLE
                    // instead.
                    ralvevexError = oRalvevex.CheckoutTokens(tokenName, (uint)nScriptReturnValue, ref tokenStatus, _licenseCode);
                    // Either a negative return or a negative token status counts as a failed
                    // checkout.
                    if (ralvevexError < 0 || tokenStatus < 0)
                    {
                        _snackbarMessageQueue.Enqueue(
                            "Feature checkout - Error: " + LicenseHelper.GetError(ralvevexError) + ". Token status: " + ((IRalvevex.FEATSTATUS)tokenStatus).ToString());
                        return;
                    }
                }
                else
                {
                    _snackbarMessageQueue.Enqueue(string.Format(NO_TOKENS_AVAILABLE, _licenseCode));
                }
            }
        }
    }
}
