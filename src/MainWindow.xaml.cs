/*
 * Hosts the borderless main window, chooses the licensing mode, starts the licensing library and
 * routes navigation between pages. The constructor runs its checks in order: the mode from the
 * command line or a dialog, then library initialization, then the virtual machine check. Each
 * failure stores its text in errorString, and the frame then shows the Error page instead of the
 * dashboard. oRalvevex is handed to every page view model, while libraryInitilization records
 * whether a shutdown is due. Settings changes restart the library through HandleEvent, and closing
 * the window shuts it down.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Reflection;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly string LIBRARY_MISSING = "Library Missing, please reinstall the application";

        private static readonly string BAD_IMAGE = "Library/App platform mismatch";

        private static readonly string VALIDATION_FAILED = "Library validation failed - {0}";

        private static readonly string VM_CHECK_FAILED = "VM check failed";

        private static readonly string VM_NOT_SUPPORTED = "License Manager not supported on Virtual Machine {0}";

        private static readonly string INVALID_MODE = "Invalid licensing mode opted";

        private static readonly string HELP_FILE = "LicenseManager.chm";


        /// <summary>
        /// Either RalvevexZbi or RalvevexKit, chosen once from mode in the constructor and shared
        /// with every page view model.
        /// </summary>
        private IRalvevex oRalvevex;

        /// <summary>
        /// Holds the result of the latest oRalvevex call. A negative value is an error.
        /// </summary>
        private int ralvevexError;

        private string errorString = "";

        private string dllName = "";

        /// <summary>
        /// True only between a successful InitializeNalpLibrary and a successful
        /// ShutdownNalpLibrary. It stops shutdown from calling the library when the library is not
        /// running.
        /// </summary>
        private bool libraryInitilization = false;

        /// <summary>
        /// Passed unchanged to oRalvevex.init together with ProductID and the three constants
        /// below.
        /// </summary>
        private readonly int CustomerID = 3467;

        private readonly UInt32 SecurityConstantX = 7;

        private readonly UInt32 SecurityConstantY = 777;

        private readonly UInt32 SecurityConstantZ = 400;

        /// <summary>
        /// Set by SetupLicensingMode to 120 for ZBI or 118 for KIT; it stays 0 when the mode is
        /// invalid.
        /// </summary>
        private int ProductID;

        private DashBoard dashBoardView;

        private string mode = "";

        /// <summary>
        /// Shown on the Info page; GetDllVersion and IsVM replace these defaults when their calls
        /// succeed.
        /// </summary>
        private string nalpDllVersion = "Library Version: N/A";

        private string machineType = "Machine Type: N/A";

        /// <summary>
        /// Machine names accepted even when the VM check reports a virtual machine.
        /// </summary>
        private List<string> allowedVMs = new List<string>() { "HVHost", "HVHVCI" };

        public MainWindow()
        {
            InitializeComponent();
            // Must run first: it sets mode, dllName and ProductID, which the branch below and
            // InitializeNalpLibrary read.
            SetupLicensingMode();
            // Each class imports the dllName of its mode: RalvevexZbi the one of MODE[0].
            if (string.Equals(mode, LicenseHelper.MODE[0]))
            {
                oRalvevex = new RalvevexZbi();
            }
            else
            {
                oRalvevex = new RalvevexKit();
            }
            // Each check sets errorString when it fails, and the Error page shows it.
            if (string.IsNullOrEmpty(errorString) && InitializeNalpLibrary() && !IsVM())
            {
                // Reached only when all three checks pass in order: InitializeNalpLibrary is
                // skipped for an invalid mode, and IsVM runs only once the library is initialized.
                dashBoardView = new DashBoard() { DataContext = new DashBoardViewModel(SnackbarStatus.MessageQueue, oRalvevex, mode) };
                DisaplyFrame.Navigate(dashBoardView);
            }
            else
            {
                // errorString holds the text of the failing check. INVALID_MODE survives because
                // initialization is skipped, and InitializeNalpLibrary resets it before its own
                // checks.
                DisaplyFrame.Navigate(new Error() { DataContext = new ErrorViewModel(errorString) });
            }
        }

        private void GetDllVersion()
        {
            // The version text comes back through the ref argument; a negative return puts the
            // default text back.
            ralvevexError = oRalvevex.NSLGetLibVersion(ref nalpDllVersion);
            if (ralvevexError < 0)
            {
                nalpDllVersion = "Library Version: N/A"; 
            }
        }

        private bool IsVM()
        {
            // Starts true, so a failed query counts as a virtual machine and blocks startup.
            bool isVM = true;

            uint vmStatus = 1;
            string name = "";
            ralvevexError = oRalvevex.NSLGetVMInfo(ref vmStatus, ref name);
            if (ralvevexError < 0)
            {
                string errMsg = LicenseHelper.GetError(ralvevexError);
                SnackbarStatus.MessageQueue.Enqueue("VM Check Error: " + errMsg);
                // The library is shut down on every failing path here, so the Error page appears
                // with no library running.
                ShutdownNalpLibrary();
                errorString = VM_CHECK_FAILED;
            }
            else
            {
                errorString = "";
                // machineType is recorded for the Info page whether or not the machine is
                // accepted.
                machineType = "Machine Type: " + name;
                // For example, status 0 passes with any name and status 1 with name HVHost passes.
                // Status 1 with any other name, or any other status, fails with VM_NOT_SUPPORTED.
                if (vmStatus == 0)
                {
                    isVM = false;
                }
                else if (vmStatus == 1 && allowedVMs.Contains(name))
                {
                    isVM = false;
                }
                else
                {
                    ShutdownNalpLibrary();
                    isVM = true;
                    errorString = string.Format(VM_NOT_SUPPORTED, name);
                }
            }
            return isVM;
        }

        private void SetupLicensingMode()
        {
            string[] cmdLineArgs = Environment.GetCommandLineArgs();

            // Without exactly one argument (the program path is element 0), the user picks the
            // mode in a dialog.
            if (cmdLineArgs.Length != 2)
            {
                var dialog = new ModeSelectorDialog();
                if (dialog.ShowDialog() == true)
                {
                    mode = dialog.Mode;
                    if (string.Equals(mode, LicenseHelper.MODE[0]))
                    {
                        dllName = "RalvevexFilechckZbi.dll";
                        ProductID = 120;

                    }
                    else
                    {
                        // Any dialog result other than MODE[0] is treated as KIT.
                        dllName = "RalvevexFilechckKit.dll";
                        ProductID = 118;
                    }
                }
                else
                {
                    // User pressed cancel or closed the dialog
                    Application.Current.Shutdown();
                }
            }
            else
            {
                // The argument must match ZBI or KIT exactly, case included, because Equals here
                // compares ordinally.
                if (cmdLineArgs[1].Equals(LicenseHelper.MODE[0]) || (cmdLineArgs[1].Equals(LicenseHelper.MODE[1])))
                {
                    mode = cmdLineArgs[1];
                    if (mode.Equals(LicenseHelper.MODE[0]))
                    {
                        dllName = "RalvevexFilechckZbi.dll";
                        ProductID = 120;

                    }
                    else
                    {
                        dllName = "RalvevexFilechckKit.dll";
                        ProductID = 118;
                    }
                }
                else
                {
                    mode = "";
                    // Stays set, so the constructor skips initialization and shows this text on
                    // the Error page.
                    errorString = INVALID_MODE;
                }
            }
        }

        /// <summary>
        /// click event for close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// click event for minimize button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// click event for Help button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
              {
                  ProcessStartInfo psi = new ProcessStartInfo()
                  {
                     FileName = "https://docs.devices.example/us/en/software/zdownloader-ug/c-zdownloader-and-license-manager-user-guide.html",
                      UseShellExecute = true
                  };

                  // Open the URL with the default browser
                  Process.Start(psi);
              }
            catch (Exception ex)
            {
                // A failure to launch the browser is only written to the console; the user sees
                // nothing.
                System.Console.WriteLine("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Mouse down event for Window title bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The title grid serves as the drag area for the borderless window. DragMove throws
            // unless the left button is down, so other buttons do not drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Init NalpLib
        /// </summary>
        private bool InitializeNalpLibrary()
        {
            bool badImage = false;
            errorString = "";
            // The library file must sit next to the executing assembly's file, and its absence is
            // reported before init is attempted.
            string curLoc = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllLoc = Path.GetDirectoryName(curLoc) + "\\" + dllName;
            if (!File.Exists(dllLoc))
            {
                SnackbarStatus.MessageQueue.Enqueue(LIBRARY_MISSING);
                errorString = LIBRARY_MISSING;
                return false;
            }

            // badImage comes back through the ref argument and, when set, is reported with
            // BAD_IMAGE.
            ralvevexError = oRalvevex.init(CustomerID,
                                   ProductID,
                                   SecurityConstantX,
                                   SecurityConstantY,
                                   SecurityConstantZ,
                                   ref badImage);

            // badImage is checked before the return code, so it fails the call even when
            // init returned success.
            if (badImage)
            {
                SnackbarStatus.MessageQueue.Enqueue(BAD_IMAGE);
                errorString = BAD_IMAGE;
                return false;
            }
            else
            {
                if (ralvevexError < 0)
                {
                    // Any negative code fails startup; the library's message is put into
                    // VALIDATION_FAILED for both the snackbar and the Error page.
                    SnackbarStatus.MessageQueue.Enqueue(string.Format(VALIDATION_FAILED, LicenseHelper.GetError(ralvevexError)));
                    errorString = string.Format(VALIDATION_FAILED, LicenseHelper.GetError(ralvevexError));
                    return false;
                }

                // The version is read only after a successful init, and the flag is set last so
                // that ShutdownNalpLibrary knows the library is running.
                GetDllVersion();
                libraryInitilization = true;
            }
            return true;
        }

        /// <summary>
        /// Navigation button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void navigationButton_Click(object sender, RoutedEventArgs e)
        {
            // Dispatch is by the Name of the clicked button; a name not listed here does nothing.
            string senderName = (sender as Button).Name;
            switch (senderName)
            {
                case "dashBoardButton":
                    {
                        // The dashboard page is created once and reused, and later visits only
                        // reload its items. It is still null here when startup failed.
                        if (dashBoardView == null)
                        {
                            dashBoardView = new DashBoard() { DataContext = new DashBoardViewModel(SnackbarStatus.MessageQueue, oRalvevex, mode) };
                        }
                        else
                        {
                            ((DashBoardViewModel)dashBoardView.DataContext).LoadDashBoardItems();
                        }
                        DisaplyFrame.Navigate(dashBoardView);
                        return;
                    }
                case "settingsButton":
                    {
                        // Each visit makes a new view model and subscribes HandleEvent, so
                        // applying settings restarts the library.
                        var setting = new SettingsViewModel(SnackbarStatus.MessageQueue, oRalvevex);
                        setting.SettingsEvent +=
                            new EventHandler<LicenseManagerEventArgs>(HandleEvent);
                        DisaplyFrame.Navigate(new Settings() { DataContext = setting });
                        return;
                    }
                case "activateButton":
                    {
                        DisaplyFrame.Navigate(new Activate() { DataContext = new ActivateViewModel(SnackbarStatus.MessageQueue, oRalvevex, mode) });
                        return;
                    }
                case "deactivateButton":
                    {
                        DisaplyFrame.Navigate(new Deactivate() { DataContext = new DeactivateViewModel(SnackbarStatus.MessageQueue, oRalvevex, mode) });
                        return;
                    }
                case "infoButton":
                    {
                        // Passes the version and machine text gathered by the last init and VM
                        // check.
                        DisaplyFrame.Navigate(new Info() { DataContext = new InfoViewModel(nalpDllVersion, machineType) });
                        return;
                    }

            }

        }

        private void HandleEvent(object sender, LicenseManagerEventArgs e)
        {
            if (e.EventID == LicenseHelper.REFRESH_RALVEVEX_EVENT)
            {
                // The library is initialized again only after a successful shutdown; if the
                // shutdown fails, init is not retried.
                if(ShutdownNalpLibrary())
                {
                    InitializeNalpLibrary();
                }
            }
        }

        /// <summary>
        /// Calls Nalp Shutdown on window closed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            ShutdownNalpLibrary();
        }

        /// <summary>
        /// Call nalp shut down method
        /// </summary>
        private bool ShutdownNalpLibrary()
        {
            bool isShutdown = false;
            // Returns false without calling the library when it was never initialized or is
            // already shut down.
            if (libraryInitilization)
            {
                ralvevexError = oRalvevex.ApplicationEnd("");
                ralvevexError = oRalvevex.ApplicationEndNSL();
                // Success is judged on the ApplicationEndNSL code. Zero or positive, or exactly
                // -1079 or -1080, counts as shut down, and any other negative value leaves the
                // flag set.
                if (ralvevexError < 0 && ralvevexError != -1079 && ralvevexError != -1080)
                {
                    isShutdown = false;
                }
                else
                {
                    libraryInitilization = false;
                    isShutdown = true;
                }
            }
            return isShutdown;
        }

        private void DisaplyFrame_OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            ThicknessAnimation thicknessAnimation = new ThicknessAnimation()
            {
                Duration = TimeSpan.FromSeconds(0.5),
                DecelerationRatio = 0.7,
                To = new Thickness(0, 0, 0, 0)
            };

            // New pages slide in from a 500-unit left margin and Back pages from a 500-unit right
            // margin, both easing to zero over half a second. Other navigation modes have no From,
            // so they animate from the page's current margin.
            if (e.NavigationMode == NavigationMode.New)
            {
                thicknessAnimation.From = new Thickness(500, 0, 0, 0);
            }
            else if (e.NavigationMode == NavigationMode.Back)
            {
                thicknessAnimation.From = new Thickness(0, 0, 500, 0);
            }

            var targetPage = e.Content as Page;

            targetPage.BeginAnimation(FrameworkElement.MarginProperty, thicknessAnimation);
        }
    }
}
