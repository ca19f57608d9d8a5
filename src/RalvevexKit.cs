/*
 * Wraps a native licensing and usage-reporting DLL through P/Invoke and exposes it as the
 * IRalvevex interface. Managed strings are turned into UTF-8 byte arrays for the native calls, and
 * returned native string pointers are turned back into managed strings. init must run first: it
 * builds an XML parameter block, opens and validates the library, and fixes the SecurityOffset
 * that most later wrappers subtract from native return codes. ApplicationStart stores a
 * transaction ID in ApplicationTxnID, ApplicationEnd later passes that ID to the stop call, and
 * ApplicationEndNSL closes the library. Static helpers map numeric license and activation codes to
 * display text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Marshal = System.Runtime.InteropServices.Marshal;
using GCHandle = System.Runtime.InteropServices.GCHandle;
using GCHandleType = System.Runtime.InteropServices.GCHandleType;
using IntPtr = System.IntPtr;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using System.Windows;

namespace LicenseManager
{
    /**
    * \brief Wrapper class for exposing the RalvevexFileChkKit DLL
    */
    public class RalvevexKit : IRalvevex
    {
        /// <summary>
        /// Filled in by NSAAppStart during ApplicationStart and handed back to NSAAppStop in
        /// ApplicationEnd, so the two calls share one transaction.
        /// </summary>
        public uint ApplicationTxnID;
        /// <summary>
        /// Set only by init, and only when X, Y and Z are all non-zero; otherwise it stays at 0 and
        /// wrappers that subtract it return the raw native code.
        /// </summary>
        private uint SecurityOffset;

        /// <summary>
        /// Every native entry point below uses the cdecl convention. String inputs arrive as UTF-8
        /// byte arrays built by the wrappers, and out IntPtr strings are copied by the wrappers and
        /// then passed to NSLFree.
        /// </summary>
        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NalpLibOpen", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NalpLibOpen(byte[] XMLParms);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NalpLibClose", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NalpLibClose();

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NalpGetFilepath", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NalpGetFilepath(byte[] Extension, out IntPtr Filepath);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetHostName", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetHostName(out IntPtr Hostname);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetLicenseStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetLicenseStatus(out int LicenseStatus);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetLicense", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetLicense(byte[] LicenseCode, ref int LicenseStatus, byte[] RegInfo);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetLicenseCode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetLicenseCode(out IntPtr licenseCode);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetComputerID", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetComputerID(out IntPtr ComputerID);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLTestConnection2", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLTestConnection2(int connTimeOut, int transTimeOut);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetTimeStamp", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetTimeStamp(ref long EpochSecs);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLReturnLicense", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLReturnLicense(byte[] LicenseCode, ref int LicenseStatus);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetUDFValue", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetUDFValue(byte[] Fieldname, out IntPtr FieldValue);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetVMInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetVMInfo(ref uint isVM, out IntPtr vmType);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NalpGetErrorMsg", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NalpGetErrorMsg(int ErrorNumber, out IntPtr ErrorMessage);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetVersion(out IntPtr Version);

        /// <summary>
        /// Releases a buffer returned by the library; the wrappers call it only after copying the
        /// string, so the pointer must not be read afterwards.
        /// </summary>
        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLFree", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLFree(IntPtr myvar);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetLicenseInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetLicenseInfo(out IntPtr licenseType, out IntPtr actType);

        /// <summary>
        /// rpcVarNames and rpcVarVals are addresses of pinned arrays of string pointers, each
        /// ending in a zero pointer, as built by the instance NSLRemoteCallV.
        /// </summary>
        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLRemoteCallV", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLRemoteCallV(byte[] rpcName, out IntPtr ReturnVal, IntPtr rpcVarNames, IntPtr rpcVarVals);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetNumbAvailProc", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetNumbAvailProc(ref int maxProc, ref int availProc);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLCheckoutTokens", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLCheckoutTokens(byte[] tokenName, uint tokenAmt, ref int tokenStatus, byte[] licenseNo);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLConsumeTokens", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLConsumeTokens(byte[] tokenName, uint tokenAmt, byte[] licenseNo);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLGetTokenInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLGetTokenInfo(byte[] tokenName, ref uint tokenMax, ref uint tokenAmt, ref int tokenStatus);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSLReturnTokens", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSLReturnTokens(byte[] tokenName, uint tokenAmt, byte[] licenseNo);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSAAppStart", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSAAppStart(byte[] username, byte[] nsaClientData, ref uint TxnID);
        /// <summary>
        /// This function is used to record the time the application stops (exits). NSALogStop(), plus NSALogStart(), also closes any open transactions.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="nsaClientData"></param>
        /// <param name="TxnID"></param>
        /// <returns></returns>

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSAAppStop", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSAAppStop(byte[] username, byte[] nsaClientData, ref uint TxnID);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSASendCache", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSASendCache(byte[] Username, ref uint TxnID);

        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSASysInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSASysInfo(byte[] Username, byte[] AppLanguage, byte[] Version, byte[] Edition, byte[] Build, byte[] LicenseStatus, byte[] nsaClientData, ref uint TxnID);

        /// <summary>
        /// Called by init right after a successful NalpLibOpen; its result becomes init's return
        /// value with no offset subtracted.
        /// </summary>
        [DllImport("RalvevexFilechckKit.dll", EntryPoint = "NSAValidateLibrary", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSAValidateLibrary(int CustomerID, int ProductID);

        public bool InUse
        {
            get;
            set;
        }

        /// <summary>
        /// Maps a license type code to display text. "Unknown" is reserved for 0, and unlisted
        /// codes such as 1, 8 or anything above 19 fall to the default case and return an empty
        /// string.
        /// </summary>
        public static string GetLicenseType(uint code)
        {
            string strType = "";
            switch (code)
            {
                case 0:
                    strType = "Unknown";
                    break;
                case 2:
                    strType = "Trial";
                    break;
                case 3:
                    strType = "Permanent (node-locked)";
                    break;
                case 4:
                    strType = "Permanent (concurrent)";
                    break;
                case 5:
                    strType = "Subscription (node-locked)";
                    break;
                case 6:
                    strType = "Subscription (concurrent)";
                    break;
                case 7:
                    strType = "Network License";
                    break;
                case 9:
                    strType = "Network License LTCO";
                    break;
                case 10:
                    strType = "Network License (OEM)";
                    break;
                case 11:
                    strType = "ABL";
                    break;
                case 12:
                    strType = "ABL (subscription)";
                    break;
                case 13:
                    strType = "ABL concurrent";
                    break;
                case 14:
                    strType = "ABL subscription concurrent";
                    break;
                case 15:
                    strType = "LTCO";
                    break;
                case 16:
                    strType = "Concurrent LTCO";
                    break;
                case 17:
                    strType = "ABL LTCO";
                    break;
                case 18:
                    strType = "ABL Concurrent LTCO";
                    break;
                case 19:
                    strType = "Reserved for internal use";
                    break;
                default:
                    break;
            }

            return strType;
        }

        /// <summary>
        /// Same pattern for activation codes: 0 through 4 have text, and any other value yields an
        /// empty string.
        /// </summary>
        public static string GetActivationType(uint code)
        {
            string strAct = "";
            switch (code)
            {
                case 0:
                    strAct = "Unknown";
                    break;
                case 1:
                    strAct = "Online";
                    break;
                case 2:
                    strAct = "Offline";
                    break;
                case 3:
                    strAct = "Daemon";
                    break;
                case 4:
                    strAct = "Reserved";
                    break;
                default:
                    break;
            }
            return strAct;
        }

        /// <summary>
        /// Initializes the RalvevexFilechckKit.dll
        /// </summary>
        /// <param name="CustomerID">Customer ID (CU_ID) value identifying the customer. </param>
        /// <param name="ProductID">Product ID (PV_ID) value identifying the product. </param>
        /// <param name="X">First random number for validating computations</param>
        /// <param name="Y">Second random number for validating computations</param>
        /// <param name="Z">Third random number for validating computations</param>
        /// <param name="BadImage">Specifies if the functions are returning without being executed (ie bin folder does not contain files or manager versions do not match</param>
        /// <returns></returns>
        public int init(int CustomerID, int ProductID, uint X, uint Y, uint Z, ref bool BadImage)
        {
            int returncode = 0;

            // Calculate SecurityRandom offset number for A64101-01R003

            Random rnd = new Random();
            // The upper bound of Next is exclusive, so the value is 1 to 499; it is sent to the
            // library as SecurityValue and also feeds the offset calculation.
            uint SecurityRandom = (uint)rnd.Next(1, 500);

            // Z is a divisor in CalculateSecurityOffSet, so requiring all three to be non-zero
            // also avoids a division by zero; if any is zero the offset keeps its previous value.
            if ((X != 0) && (Y != 0) && (Z != 0))
            {
                SecurityOffset = CalculateSecurityOffSet(SecurityRandom, X, Y, Z);
            }

            Dictionary<string, string> xmlParams = new Dictionary<string, string>();
            // Obtain path to application data
            string proxyServer = "";
            string proxyPort = "";
            string workingDir = @"\Northwind Devices\Firmware Downloader and ZBI Key Manager\Nalpeiron\";
            // A fixed subfolder ending in Kit under the user's local application data; the same
            // path is sent as both LogDir and WorkDir.
            String windowsPrivateDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + workingDir + "Kit";

            // Proxy host and port are read from application settings only when ProxyInUse is set;
            // otherwise both go to the library as empty elements.
            if (LicenseManager.Properties.Settings.Default.ProxyInUse)
            {
                proxyServer = LicenseManager.Properties.Settings.Default.ProxyServer;
                proxyPort = LicenseManager.Properties.Settings.Default.ProxyPort;
            }

            // Failsafe to make sure the directory exists
            if (!Directory.Exists(windowsPrivateDataFolder))
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(windowsPrivateDataFolder);
            }

            // Set Params for init call
            short logLevel = 4;
            xmlParams.Add("LogLevel", logLevel.ToString());
            xmlParams.Add("OfflineMode", "0");
            xmlParams.Add("LogDir", windowsPrivateDataFolder);
            xmlParams.Add("LogQLen", "300");
            xmlParams.Add("CacheQLen", "25");
            xmlParams.Add("SoapThreadsMin", "10");
            xmlParams.Add("SoapThreadsMax", "10");
            xmlParams.Add("ProxyIP", proxyServer);
            xmlParams.Add("ProxyPort", proxyPort);

            xmlParams.Add("ProxyUsername", "");
            xmlParams.Add("ProxyPassword", "");

            
            xmlParams.Add("NSAEnabled", "1");
            xmlParams.Add("NSLEnabled", "1");
            xmlParams.Add("SecurityValue", SecurityRandom.ToString());
            xmlParams.Add("WorkDir", windowsPrivateDataFolder);
           
            // Zero is passed as the connection and transaction timeout for both services;
            // NSLTestInternetConnection uses the same zeros.
            xmlParams.Add("NSLConnTO", "0");
            xmlParams.Add("NSLTransTO", "0");
            xmlParams.Add("NSAConnTO", "0");
            xmlParams.Add("NSATransTO", "0");   

            xmlParams.Add("DaemonIP", "");
            xmlParams.Add("DaemonPort", "");
            xmlParams.Add("DaemonUser", "");
            xmlParams.Add("DaemonPass", "");
            // If building the XML fails, ConstructXMLVariableTag returns exception text instead,
            // and that text is what gets encoded and sent to NalpLibOpen.
            string strXMLEscaped = ConstructXMLVariableTag(xmlParams, "SHAFERXMLParams");
            byte[] xmlparams = System.Text.Encoding.UTF8.GetBytes(strXMLEscaped != null ? strXMLEscaped : "");

            try
            {
                // Loading a DLL built for the other processor architecture raises
                // BadImageFormatException, which is caught below; a negative code returns before
                // validation runs.
                returncode = (int)RalvevexKit.NalpLibOpen(xmlparams);
                if (returncode < 0)
                {
                    return returncode;
                }
            }
            catch (BadImageFormatException)
            {
                // returncode is still 0 at this point, so callers must check BadImage rather than
                // the return value to detect this case.
                BadImage = true;
                return returncode;
            }
            // Validate library before try to use it
            returncode = RalvevexKit.NSAValidateLibrary(CustomerID, ProductID);
            // No SecurityOffset is subtracted from this result.
            return returncode;
        }

        public int ApplicationStart(string Username, string AppLanguage, string Version, string Edition, string Build, string LicenseStatus)
        {
            int returncode = 0;

            uint TxnID = 0; // TxnID value for subsequent use for Event Logger log for CRM tracking
            byte[] nsaClientData = System.Text.Encoding.UTF8.GetBytes("");
            byte[] username = System.Text.Encoding.UTF8.GetBytes(Username != null ? Username : "");

            // String Build and Licensing info using existing calls to RALVEVEXFileCheck.dll
            returncode = RalvevexKit.NSAAppStart(username, nsaClientData, ref ApplicationTxnID);
            // NSAAppStart writes into the ApplicationTxnID field, not the local TxnID; a non-zero
            // result returns before any system info is sent.
            if (returncode != 0)
            {
                return returncode;
            }

            byte[] applanguage = System.Text.Encoding.UTF8.GetBytes(AppLanguage != null ? AppLanguage : "");
            // Populate system info
            byte[] version = System.Text.Encoding.UTF8.GetBytes(Version != null ? Version : "");
            byte[] build = System.Text.Encoding.UTF8.GetBytes(Build != null ? Build : "");
            byte[] edition = System.Text.Encoding.UTF8.GetBytes(Edition != null ? Edition : "");
            byte[] licensestatus = System.Text.Encoding.UTF8.GetBytes(LicenseStatus != null ? LicenseStatus : "");
            // NSASysInfo and NSASendCache share the local TxnID, which starts at 0 and is separate
            // from the ID kept for ApplicationEnd.
            returncode = RalvevexKit.NSASysInfo(username, applanguage, version, edition, build, licensestatus, nsaClientData, ref TxnID);
            if (returncode != 0)
            {
                return returncode;
            }

            // Send information to Nalpeiron
            returncode = RalvevexKit.NSASendCache(username, ref TxnID);
            return returncode;
        }

        /// <summary>
        /// The result of NSASendCache is ignored; only NSAAppStop's result is returned. It uses the
        /// ApplicationTxnID that ApplicationStart stored.
        /// </summary>
        public int ApplicationEnd(string Username)
        {
            uint txnID = 0;
            
            byte[] nsaClientData = System.Text.Encoding.UTF8.GetBytes("");
            byte[] username = System.Text.Encoding.UTF8.GetBytes(Username != null ? Username : "");
            
            // Sends any cached log entries 
            RalvevexKit.NSASendCache(username, ref txnID);

            // Record application stop
            return RalvevexKit.NSAAppStop(username, nsaClientData, ref ApplicationTxnID);
        }

        /// <summary>
        /// Shuts down the RalvevexFileCheck kit
        /// </summary>
        /// <returns></returns>
        public int ApplicationEndNSL()
        {
            // Closes the library opened by init; the result is returned without the offset.
            return RalvevexKit.NalpLibClose();
        }

        /// <summary>
        /// Gets the current license type and activation type
        /// </summary>
        /// <param name="LicenseType"></param>
        /// <param name="ActivationType"></param>
        /// <returns></returns>
        public int GetLicenseInfo(ref uint LicenseType, ref uint ActivationType)
        {
            IntPtr licType = new IntPtr();
            IntPtr actType = new IntPtr();

            int retval = RalvevexKit.NSLGetLicenseInfo(out licType, out actType);
            // Both out values are read as integers from the pointer values themselves and are not
            // passed to NSLFree; Convert.ToUInt32 throws OverflowException if either value is
            // negative.
            LicenseType = Convert.ToUInt32(licType.ToInt32());
            ActivationType = Convert.ToUInt32(actType.ToInt32());

            // Only the status code has the offset removed; for example, a native result of 12 with
            // an offset of 12 gives 0.
            return retval - (int)SecurityOffset;
        }

        /// <summary>
        /// Gets the file path of the plugin path
        /// </summary>
        /// <param name="Extension"></param>
        /// <param name="Path"></param>
        /// <returns></returns>
        public int GetFilePath(string Extension, ref string Path)
        {
            IntPtr pathbuffer = new IntPtr();
            byte[] Extbytes = System.Text.Encoding.UTF8.GetBytes(Extension != null ? Extension : "");
            // The offset is subtracted from the status first; then the path is copied and the
            // native buffer is released.
            int retval = RalvevexKit.NalpGetFilepath(Extbytes, out pathbuffer) - (int)SecurityOffset;
            Path = Marshal.PtrToStringAnsi(pathbuffer);
            RalvevexKit.NSLFree(pathbuffer);
            return retval;
        }

        /// <summary>
        /// Shares its name with the extern it wraps; inside, the RalvevexKit prefix and the out
        /// IntPtr parameter select the native method.
        /// </summary>
        public int NSLGetHostName(ref string HostName)
        {
            IntPtr hostname = new IntPtr();
            int retval = RalvevexKit.NSLGetHostName(out hostname) - (int)SecurityOffset;
            HostName = Marshal.PtrToStringAnsi(hostname);
            RalvevexKit.NSLFree(hostname);
            return retval;
        }

        public int NSLGetVMInfo(ref uint isVM, ref string vmType)
        {
            IntPtr vm = new IntPtr();
            // isVM is written straight through by the native call; vmType is copied from the
            // returned buffer, which is then freed.
            int retval = RalvevexKit.NSLGetVMInfo(ref isVM, out vm) - (int)SecurityOffset;
            vmType = Marshal.PtrToStringAnsi(vm);
            RalvevexKit.NSLFree(vm);
            return retval;
        }

        public int NSLGetComputerID(out string ComputerID)
        {
            IntPtr computerIDBuffer = new IntPtr();

            // ComputerID is always assigned, and PtrToStringAnsi gives null when the returned
            // pointer is zero.
            int retval = RalvevexKit.NSLGetComputerID(out computerIDBuffer) - (int)SecurityOffset;
            ComputerID = Marshal.PtrToStringAnsi(computerIDBuffer);
            NSLFree(computerIDBuffer);
            return retval;
        }

        /// <summary>
        /// Gets the license status
        /// </summary>
        /// <param name="LicenseStatus"></param>
        /// <returns></returns>
        public int GetLicenseStatus(ref int LicenseStatus)
        {            
            // LicenseStatus is written by the native call; only the returned status code has the
            // offset removed.
            return RalvevexKit.NSLGetLicenseStatus(out LicenseStatus) - (int)SecurityOffset;
        }

        /// <summary>
        /// Calls the nalpeiron license server to get a license
        /// </summary>
        /// <param name="LicenseCode"></param>
        /// <param name="RegistrationData"></param>
        /// <returns></returns>
        public int GetLicense(string LicenseCode, string RegistrationData)
        {
            // status is a local that the native call may update, but it is discarded; only the
            // adjusted return code reaches the caller.
            int status = 0;
            byte[] licCode = System.Text.Encoding.UTF8.GetBytes(LicenseCode != null ? LicenseCode : "");
            byte[] regData = System.Text.Encoding.UTF8.GetBytes(RegistrationData != null ? RegistrationData : "");
            return RalvevexKit.NSLGetLicense(licCode, ref status, regData) - (int)SecurityOffset;
        }

        /// <summary>
        /// Calls the nalpeiron license server to return a license
        /// </summary>
        /// <param name="LicenseCode"></param>
        /// <returns></returns>
        public int ReturnLicense(string LicenseCode)
        {
            // As in GetLicense, the ref status is local and dropped, and the return code has the
            // offset removed.
            int status = 0;
            byte[] licCode = System.Text.Encoding.UTF8.GetBytes(LicenseCode != null ? LicenseCode : "");
            return RalvevexKit.NSLReturnLicense(licCode, ref status) - (int)SecurityOffset;
        }

        /// <summary>
        /// Gets the license code stored on the machine
        /// </summary>
        /// <param name="LicenseCode"></param>
        /// <returns></returns>
        public int GetLicenseCode(ref string LicenseCode)
        {
            IntPtr licenseCode = new IntPtr();
            // The stored code is copied into LicenseCode before the native buffer is freed.
            int status = RalvevexKit.NSLGetLicenseCode(out licenseCode) - (int)SecurityOffset;
            LicenseCode = Marshal.PtrToStringAnsi(licenseCode);
            NSLFree(licenseCode);
            return status;
        }

        /// <summary>
        /// Function gets the RalvevexFilechckKit error message given the error number. NOTE: NOT in the context of NalpLibUtil
        /// </summary>
        /// <param name="ErrorCode"></param>
        /// <param name="ErrorMessage"></param>
        /// <returns></returns>
        public static int GetErrorMessage(int ErrorCode, ref string ErrorMessage)
        {
            // No offset is subtracted here, and as a static method it does not read
            // SecurityOffset.
            IntPtr errormessage = new IntPtr();
            int retval = RalvevexKit.NalpGetErrorMsg(ErrorCode, out errormessage);
            ErrorMessage = Marshal.PtrToStringAnsi(errormessage);
            NSLFree(errormessage);
            return retval;


        }
        /// <summary>
        /// Explicit interface implementation that forwards to the static method, because a static
        /// method cannot implement the interface member directly.
        /// </summary>
        int IRalvevex.GetErrorMessage(int ErrorCode, ref string ErrorMessage)
        {
            return GetErrorMessage(ErrorCode, ref ErrorMessage);
        }

        
        public int NSLTestInternetConnection()
        {
            // Both timeouts are 0, matching the NSLConnTO and NSLTransTO values sent in init.
            return RalvevexKit.NSLTestConnection2(0, 0) - (int)SecurityOffset;
        }

        /// <summary>
        /// Builds two native arrays of pointers to null-terminated UTF-8 strings, pins them for the
        /// call, and frees every buffer after the return string is copied. For VarNames {"a","b"}
        /// the name array has three slots: pointers to the 2-byte buffers "a\0" and "b\0", then
        /// IntPtr.Zero. A null VarNames or VarVals throws before the native call.
        /// </summary>
        public int NSLRemoteCallV(string FunctionName, string[] VarNames, string[] VarVals, ref string RPCReturn)
        {
            int ret = 0;
            byte[] rpcName = System.Text.Encoding.UTF8.GetBytes(FunctionName != null ? FunctionName : "");
            IntPtr returnstring = new IntPtr();


            // Allocate for the list of varnames
            IntPtr[] ptrNameArray = new IntPtr[VarNames.Length + 1];                              //buffer of value + arraysize (1)
            for (int i = 0; i < VarNames.Length; i++)
            {
                byte[] VarNameBytes = System.Text.Encoding.UTF8.GetBytes(VarNames[i] + "\0");              //null character
                // AllocHGlobal memory is unmanaged and is released by the FreeHGlobal loops at the
                // end of the method.
                IntPtr ptr = Marshal.AllocHGlobal(VarNameBytes.Length);
                Marshal.Copy(VarNameBytes, 0, ptr, VarNameBytes.Length);
                ptrNameArray[i] = ptr;
            }
            ptrNameArray[VarNames.Length] = System.IntPtr.Zero;

            // Allocate for the list of varvals
            IntPtr[] ptrVarValArray = new IntPtr[VarVals.Length + 1];
            for (int i = 0; i < VarVals.Length; i++)
            {
                byte[] VarValBytes = System.Text.Encoding.UTF8.GetBytes(VarVals[i] + "\0");
                IntPtr ptr = Marshal.AllocHGlobal(VarValBytes.Length);
                Marshal.Copy(VarValBytes, 0, ptr, VarValBytes.Length);
                ptrVarValArray[i] = ptr;
            }
            ptrVarValArray[VarVals.Length] = System.IntPtr.Zero;
            // Convert the master array into a pointer array
            GCHandle handleVarNames = GCHandle.Alloc(ptrNameArray, GCHandleType.Pinned);
            IntPtr variables = handleVarNames.AddrOfPinnedObject();
            GCHandle handleVarVals = GCHandle.Alloc(ptrVarValArray, GCHandleType.Pinned);
            IntPtr values = handleVarVals.AddrOfPinnedObject();

            ret = RalvevexKit.NSLRemoteCallV(rpcName, out returnstring, variables, values);

            // The offset is removed before the returned string is copied and freed.
            ret -= (int)SecurityOffset;

            RPCReturn = Marshal.PtrToStringAnsi(returnstring);
            RalvevexKit.NSLFree(returnstring);
            handleVarNames.Free();
            handleVarVals.Free();

            // Only the string buffers are freed; the terminating zero slot was never allocated.
            for (int i = 0; i < VarNames.Length; i++)
            {
                Marshal.FreeHGlobal(ptrNameArray[i]);
            }

            for (int i = 0; i < VarVals.Length; i++)
            {
                Marshal.FreeHGlobal(ptrVarValArray[i]);
            }

            return ret;
        }

        /// <summary>
        /// status is passed by ref, so the caller sees the token status the native call writes.
        /// </summary>
        public int CheckoutTokens(string Tokenname, uint NumToCheckOut, ref int status, string LicenseCode)
        {
            byte[] licCode = System.Text.Encoding.UTF8.GetBytes(LicenseCode != null ? LicenseCode : "");
            return RalvevexKit.NSLCheckoutTokens(System.Text.Encoding.UTF8.GetBytes(Tokenname != null ? Tokenname : ""), NumToCheckOut, ref status, licCode) - (int)SecurityOffset;
        }

        public int ConsumeTokens(string TokenName, uint NumToCheckOut, ref int status, string LicenseCode)
        {
            byte[] licCode = System.Text.Encoding.UTF8.GetBytes(LicenseCode != null ? LicenseCode : "");
            // Unlike CheckoutTokens, the native consume call takes no status argument; the offset
            // is subtracted from its result.
            return NSLConsumeTokens(System.Text.Encoding.UTF8.GetBytes(TokenName != null ? TokenName : ""), NumToCheckOut, licCode) - (int)SecurityOffset;
        }

        public int GetTokenInfo(string TokenName, ref uint TokenMax, ref uint TokenAmt, ref int TokenStatus)
        {
            // TokenMax, TokenAmt and TokenStatus are written through by the native call; a null
            // token name is sent as an empty string.
            return NSLGetTokenInfo(System.Text.Encoding.UTF8.GetBytes(TokenName != null ? TokenName : ""), ref TokenMax, ref TokenAmt, ref TokenStatus) - (int)SecurityOffset;
        }

        public int ReturnTokens(string TokenName, uint tokenAmount, string LicenseCode)
        {
            byte[] licCode = System.Text.Encoding.UTF8.GetBytes(LicenseCode != null ? LicenseCode : "");
            // The token name and license code are UTF-8 encoded with null treated as empty, and
            // the offset is removed from the result.
            return NSLReturnTokens(System.Text.Encoding.UTF8.GetBytes(TokenName != null ? TokenName : ""), tokenAmount, licCode) - (int)SecurityOffset;
        }

        public int NSLGetLibVersion(ref string Version)
        {
            IntPtr versionBuffer = new IntPtr();
            // The version call's result is returned as-is, without SecurityOffset.
            int retval = RalvevexKit.NSLGetVersion(out versionBuffer);
            Version = Marshal.PtrToStringAnsi(versionBuffer);
            RalvevexKit.NSLFree(versionBuffer);
            return retval;

        }

        /// <summary>
        /// Returns the Description attribute text of the enum member whose name matches the value,
        /// or else the plain name. A combined flags value formats as "A, B", matches no member, and
        /// so falls back to that text.
        /// </summary>
        public static string ToStringEnums(Enum en)
        {
            Type type = en.GetType();

            System.Reflection.MemberInfo[] memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return en.ToString();
        }

        /// <summary>
        /// Constructs a variable tag using a dictionary
        /// </summary>
        /// <param name="ValuePair"></param>
        /// <param name="TagName"></param>
        /// <returns></returns>
        public string ConstructXMLVariableTag(Dictionary<string, string> ValuePair, string TagName)
        {
            // Create an XmlDocument object.
            XmlDocument xmlDoc = new XmlDocument();

            // Create the root element
            XmlElement root = xmlDoc.CreateElement("data");
            // The root element is always named data, and the caller-supplied TagName element sits
            // under it.
            xmlDoc.AppendChild(root);

            // Create the first child element.
            XmlElement tagElement = xmlDoc.CreateElement(TagName);
            root.AppendChild(tagElement);

            // Loop through each name value and add to children of the variable tag
            foreach (var paramPair in ValuePair)
            {
                // Keys become element names, so a key that is not a valid XML name makes
                // CreateElement throw outside the try, and that exception reaches the caller.
                XmlElement paramElement = xmlDoc.CreateElement(paramPair.Key);

                try
                {
                    // InnerText escapes characters such as < and &. A null Value throws here, and
                    // the method then returns the exception text instead of XML.
                    paramElement.InnerText = paramPair.Value.ToString();
                    tagElement.AppendChild(paramElement);
                }
                catch (Exception e)
                {
                    return e.ToString();
                }
            }

            // For {LogLevel: 4} and tag P, the result is
            // <data><P><LogLevel>4</LogLevel></P></data>, with no XML declaration.
            return xmlDoc.OuterXml;
        }

        public uint CalculateSecurityOffSet(uint SecurityRandom, uint X, uint Y, uint Z)
        {
            // Modulus binds tighter than addition, so this is X + ((SecurityRandom * Y) % Z); with
            // SecurityRandom 4, X 10, Y 3 and Z 5, that is 10 + 12 % 5 = 12.
            return X + (SecurityRandom * Y) % Z;
        }
    }
}
