/*
 * Static helpers shared by MainWindow and the view models: license codes stored in the registry or
 * in files, proxy settings in the current user's registry, error and status text from the
 * licensing library, and a command-line check for a development server. The licensing mode is
 * passed as one of the MODE strings, and anything other than MODE[1] is handled as MODE[0] when a
 * license file is chosen. Failures while writing the license file are shown to the user in a
 * message box instead of being thrown.
 */
using System;
using System.Windows;
using System.IO;
using Microsoft.Win32;

namespace LicenseManager
{
    public static class LicenseHelper
    {
        /// <summary>
        /// RPC Function Name to get entitlment value
        /// </summary>
        public static readonly string RPC_FUNCTION_NAME = "FEATAVAIL";
        /// <summary>
        /// RPC variable name
        /// </summary>
        public static readonly string[] RPC_VAR_NAME = { "featCode" };
        /// <summary>
        /// Token value
        /// </summary>
        public static readonly string TOKEN = "TOKE1";
        /// <summary>
        /// Licence usage mode
        /// </summary>
        public static readonly string[] MODE = { "ZBI", "KIT" };
        /// <summary>
        /// License File Name
        /// </summary>
        public static readonly string ZBI_LIC_FILE = "\\LicenseZbi.txt";
        /// <summary>
        /// Kit License File Name
        /// </summary>
        public static readonly string KIT_LIC_FILE = "\\LicenseKit.txt";

        /// <summary>
        /// Registry subkey under the current user that WriteProxySettings and ReadProxySettings
        /// share; the three value names below are stored in it.
        /// </summary>
        public static readonly string settingsKey = @"Software\Zebra Technologies Corporation\ZDownloader\Settings";

        public static readonly string serverValueName = "Server";

        public static readonly string portValueName = "Port";

        public static readonly string enableValueName = "InUse";
        
        /// <summary>
        /// Event ID that SettingsViewModel raises after applying settings; MainWindow.HandleEvent
        /// restarts the library when it sees this value.
        /// </summary>
        public static readonly int REFRESH_RALVEVEX_EVENT = 1;

        /// <summary>
        /// Returns error string
        /// </summary>
        /// <param name="ralvevexError"></param>
        /// <returns></returns>
        public static string GetError(int ralvevexError)
        {
            string error = "";
            // The message comes back through the ref argument; if the call leaves it untouched,
            // the caller gets an empty string.
            RalvevexZbi.GetErrorMessage(ralvevexError, ref error);
            return error;
        }

        /// <summary>
        /// Returns license code from registry
        /// </summary>
        /// <returns></returns>
        public static string GetLicenseCode()
        {
            const string subkey = @"Software\Zebra Technologies Corporation\ZDownloader";
            const string key = "LicenseKey";
            // OpenSubKey returns null when the subkey does not exist, so a missing key and a
            // missing value both end in an empty string.
            using (var rkey = Registry.CurrentUser.OpenSubKey(subkey))
            {
                if (rkey != null)
                {
                    string value = (string)rkey.GetValue(key);

                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns license code from file system
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static string GetLicenseCode(string mode)
        {
            // This must stay the same file that SaveLicenseCode(string, string) writes for the mode.
            string licenseFile = "\\Zebra Technologies\\Firmware Downloader and ZBI Key Manager\\Nalpeiron\\";
            // For example, mode "KIT" selects LicenseKit.txt, while "ZBI", an empty string or null
            // all select LicenseZbi.txt under the same local application data folder.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + licenseFile + (string.Equals(mode, MODE[1]) ? KIT_LIC_FILE : ZBI_LIC_FILE);
            // A missing file gives an empty string, never null.
            return File.Exists(fileName) ? File.ReadAllText(fileName) : string.Empty;
        }

        /// <summary>
        /// Saves license code to file system
        /// </summary>
        /// <param name="LicenseCode"></param>
        /// <returns></returns>
        public static void SaveLicenseCode(string LicenseCode, string mode)
        {
            string licenseFile = "\\Zebra Technologies\\Firmware Downloader and ZBI Key Manager\\Nalpeiron\\";
            // Starts from the ZBI file and switches to the kit file only for MODE[1], the same
            // choice GetLicenseCode(string) makes.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + licenseFile + ZBI_LIC_FILE;

            try
            {
                if (string.Equals(mode, MODE[1]))
                {
                    fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + licenseFile + KIT_LIC_FILE;
                }
                File.WriteAllText(fileName, LicenseCode);
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and swallowed, so the caller cannot tell
                // whether the write succeeded; a denied access gets its own message.
                if (ex is UnauthorizedAccessException)
                {
                    MessageBox.Show(
                        "License Manager does not have required permission to create license file.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(
                       "Exception occurred while creating license file.",
                       "Error",
                       MessageBoxButton.OK,
                       MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Saves license code to registry
        /// </summary>
        /// <param name="LicenseCode"></param>
        /// <returns></returns>
        public static bool SaveLicenseCode(string LicenseCode)
        {
            const string subkey = @"Software\Zebra Technologies Corporation\ZDownloader";
            const string key = "LicenseKey";
            // CreateSubKey opens the key or creates it when it is absent, so false is returned
            // only when it yields null.
            using (var createdKey = Registry.CurrentUser.CreateSubKey(subkey))
            {
                if (createdKey != null)
                {
                    createdKey.SetValue(key, LicenseCode);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns license status string
        /// </summary>
        /// <param name="licenseStatus"></param>
        public static string GetLicenseStatusString(int licenseStatus)
        {
            // The integer is cast straight to IRalvevex.LicenseStatus, so its values must match
            // that enum's numbering.
            return RalvevexKit.ToStringEnums((IRalvevex.LicenseStatus)licenseStatus);
        }

        /// <summary>
        /// true if command line argument is /Dev or -Dev
        /// </summary>
        /// <returns></returns>
        public static bool IsDevServer()
        {
            string[] cmdLineArgs = Environment.GetCommandLineArgs();
            bool isDevServer = false;

            // GetCommandLineArgs puts the program path first, so a length of 2 means exactly one
            // argument. No argument, several arguments or any other text gives false, and the
            // comparison ignores case, so "/dev" and "-DEV" also match.
            if (cmdLineArgs.Length == 2)
            {
                isDevServer = string.Compare(cmdLineArgs[1], "/Dev", true) == 0
                    || string.Compare(cmdLineArgs[1], "-Dev", true) == 0;
            }
            return isDevServer;
        }

        /// <summary>
        /// Writes all three values together, each with an explicit registry type.
        /// </summary>
        public static void WriteProxySettings(string serverValue, string portValue, bool inUse)
        {
            using (var createdKey = Registry.CurrentUser.CreateSubKey(settingsKey))
            {
                if (createdKey != null)
                {
                    createdKey.SetValue(serverValueName, serverValue, RegistryValueKind.String);
                    createdKey.SetValue(portValueName, portValue, RegistryValueKind.String);
                    // Stored as a DWORD of 1 or 0, which ReadProxySettings turns back into a bool.
                    createdKey.SetValue(enableValueName, inUse ? 1 : 0, RegistryValueKind.DWord);
                }
            }

        }


         public static void ReadProxySettings(ref string serverValue, ref string portValue, ref bool inUse)
        {
            // CreateSubKey makes the subkey if it is absent, so on a first run the values are
            // missing and the server and port come back as null.
            using (var createdKey = Registry.CurrentUser.CreateSubKey(settingsKey))
            {
                if (createdKey != null)
                {
                    serverValue = createdKey.GetValue(serverValueName) as string ;
                    portValue = createdKey.GetValue(portValueName) as string ;
                    var inUseValue = createdKey.GetValue(enableValueName);
                    // Only a DWORD equal to 1 means in use; a missing value, another type or any
                    // other number gives false.
                    if (inUseValue is int)
                    {
                        inUse = (int)inUseValue == 1;
                    }
                    else
                    {
                        inUse = false;
                    }
                }
            }

        }


    }
}
