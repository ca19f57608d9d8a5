/*
 * Backs a license deactivation screen: it holds the stored license code, exposes bindable progress
 * and enabled state, and deactivates through an IRalvevex instance when the command fires. The
 * command handler checks for a code, disables the UI, and awaits a background task that returns
 * tokens (only if any are held) and then the license. It then restores the UI. Results and errors
 * are reported as snackbar messages. The ralvevexError field is written by both the deactivation
 * and token lookup steps.
 */
using LicenseManager;
using MaterialDesignThemes.Wpf;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LicenseManager
{
    class DeactivateViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
            
        private readonly ISnackbarMessageQueue _snackbarMessageQueue;
        private readonly static string LICENSECODE_MISSING = "License code missing";
        private readonly static string DEACTIVATION_FAILURE = "License code '{0}' deactivation failed - '{1}'";
        private readonly static string DEACTIVATION_SUCCESS = "License code '{0}' deactivated successfully";

        private readonly IRalvevex oRalvevex;
        /// <summary>
        /// Status from the most recent IRalvevex call, overwritten by each call in turn.
        /// </summary>
        private int ralvevexError;

        private int _progressBar = 100;
        private bool _isEnabled = true;
        private string _licenseCode;
        private readonly string mode;

        public DeactivateViewModel(ISnackbarMessageQueue snackbarMessageQueue, IRalvevex oRalvevex, string mode)
        {
            this.oRalvevex = oRalvevex;
            this.mode = mode;
            // Starts from the code saved for this mode, so the bound field initially shows that
            // code.
            _licenseCode = LicenseHelper.GetLicenseCode(mode);
            this._snackbarMessageQueue = snackbarMessageQueue ?? throw new InvalidEnumArgumentException(nameof(snackbarMessageQueue));

            LicenseDeactivationCommand = new CommandImpl(LicenseDeactivation);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set { _isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
        }

        public int ProgressBar
        {
            get => _progressBar;
            set { _progressBar = value; OnPropertyChanged(nameof(ProgressBar)); }
        }

        public string LicenseCode
        {
            get { return _licenseCode; }
            set { _licenseCode = value; OnPropertyChanged(nameof(LicenseCode)); }
        }

        public ICommand LicenseDeactivationCommand { get; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        Task DeactivationAsync()
        {
            return Task.Run(() =>
            {
                // InUse stays true across the whole background run, covering both token and
                // license return.
                oRalvevex.InUse = true;
                PerfromDeactivation();
                oRalvevex.InUse = false;
            });
        }

        private async void LicenseDeactivation(object obj)
        {
            // Checks the bound value, which may differ from the saved one, before any work starts.
            if (string.IsNullOrEmpty(_licenseCode))
            {
                _snackbarMessageQueue.Enqueue(LICENSECODE_MISSING);
                return;
            }

            // IsEnabled is false while the task runs and true again afterwards, whatever message
            // the task reported.
            UpdateUi(true);
            await DeactivationAsync();
            UpdateUi(false);
        }

        private void UpdateUi(bool inProgress)
        {
            if (inProgress)
            {
                // 35 is the progress value shown while busy; 100 is shown when idle.
                ProgressBar = 35;
                IsEnabled = false;
            }
            else
            {
                ProgressBar = 100;
                IsEnabled = true;
            }
        }

        private void PerfromDeactivation()
        {
            // The saved code is reread so it can be compared with the bound code; the saved code
            // is cleared only when the two match.
            string licenseCode = LicenseHelper.GetLicenseCode(mode);
            uint num_tokens = 0;

            num_tokens = GetTokenDetails(LicenseHelper.TOKEN);

            // Tokens are returned first; if that call fails, the method stops before returning the
            // license.
            if (num_tokens > 0)
            {
                ralvevexError = oRalvevex.ReturnTokens(LicenseHelper.TOKEN, num_tokens, _licenseCode);
                if (ralvevexError < 0)
                {
                    _snackbarMessageQueue.Enqueue("Feature return - Error: " + LicenseHelper.GetError(ralvevexError));
                    return;
                }
            }

            ralvevexError = oRalvevex.ReturnLicense(_licenseCode);
            // -1079 and -1080 count as success along with non-negative results, so -1079 still
            // produces the success message and may clear the code.
            if (ralvevexError < 0 && ralvevexError != -1079 && ralvevexError != -1080)
            {
                _snackbarMessageQueue.Enqueue(String.Format(DEACTIVATION_FAILURE, _licenseCode, LicenseHelper.GetError(ralvevexError)));
            }
            else
            {
                _snackbarMessageQueue.Enqueue(String.Format(DEACTIVATION_SUCCESS, _licenseCode));
                // object.Equals compares string values and accepts null, so a null saved code
                // matches only a null bound code.
                if (object.Equals(_licenseCode, licenseCode))
                {
                    // Clearing both the saved value and the property keeps storage and the
                    // displayed field in step.
                    LicenseHelper.SaveLicenseCode("", mode);
                    LicenseCode = "";
                }
            }
        }
        /// <summary>
        /// Looks up the named token and returns its count, which stays 0 if the call leaves it
        /// unchanged. When the lookup succeeds but the status is not 1, the status is shown as an
        /// IRalvevex.FEATSTATUS value. The count is returned either way.
        /// </summary>
        uint GetTokenDetails(string tokenName)
        {
            uint maxToken = 0, token = 0;
            int status = 0;

            ralvevexError = oRalvevex.GetTokenInfo(tokenName, ref maxToken, ref token, ref status);
            if (ralvevexError == 0 && status != 1)
            {
                _snackbarMessageQueue.Enqueue("Token status - " + (IRalvevex.FEATSTATUS)status);
                return token;
            }
            return token;
        }
    }
}
