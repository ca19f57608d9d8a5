using System;
using System.ComponentModel;
using System.Linq;

namespace LicenseManager
{
    /// <summary>
    /// License Interface
    /// </summary>
    internal interface IRalvevex
    {
        /// <summary>
        /// Whether the License is occupied or not
        /// </summary>
        bool InUse { get; set; }

        /// <summary>
        /// Sets up the environment for the L&SApp to be run from the currently running Drive and path
        /// Sets the company specific values of customerID and productID in order to retrieve the corresponding license file stored in VNS
        /// </summary>
        /// <param name="CustomerID">Assigned ID corresponding to an organisation</param>
        /// <param name="ProductID">Assigned ID corresponding to an organisation's product</param>
        /// <param name="X">LSApp Hex Value</param>
        /// <param name="Y">LSApp Hex Value</param>
        /// <param name="Z">LSApp Hex Value</param>
        /// <param name="BadImage">Acceptance Test Result</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int init(int CustomerID, int ProductID, uint X, uint Y, uint Z, ref bool BadImage);
        /// <summary>
        /// To be called by non-network L&Ses when the application is starting and needs to log usage information.
        /// </summary>
        /// <param name="Username">Supplies the username to the License Daemon for recording usage information</param>
        /// <param name="AppLanguage">Supplies the language of the application for recording usage information</param>
        /// <param name="Version">Supplies the application version for recording usage information</param>
        /// <param name="Edition">Supplies the application edition for recording usage information</param>
        /// <param name="Build">Supplies the application build# for recording usage information</param>
        /// <param name="LicenseStatus">Supplies the information as to whether the workstation licence is in trial or authorized</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int ApplicationStart(string Username, string AppLanguage, string Version, string Edition, string Build, string LicenseStatus);
        /// <summary>
        /// To be called by non-network L&Ses when the application is closing and needs to log usage information.
        /// </summary>
        /// <param name="Username">Supplies the username to the License Daemon for recording usage information</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int ApplicationEnd(string Username);
        /// <summary>
        /// To be called by network L&Ses when the application is closing and needs to log usage information.
        /// </summary>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int ApplicationEndNSL();
        /// <summary>
        /// To be called by non-network L&Ses to determine the type of licence in use (e.g, single-seat or network)
        /// </summary>
        /// <param name="LicenseType">LNSAPI_LF_TYPE_WORKSTATION or LNSAPI_LF_TYPE_NETWORK</param>
        /// <param name="ActivationType">LNSAPI_LICENSE_LC_IA or LNSAPI_LICENSE_LC_NORMAL</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetLicenseInfo(ref uint LicenseType, ref uint ActivationType);
        /// <summary>
        /// To be called by L&Ses to get the programs company directory depending on the extension passed in
        /// </summary>
        /// <param name="Extension">File extension of the desired file</param>
        /// <param name="Path">The retrieved path to the desired file</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetFilePath(string Extension, ref string Path);
        /// <summary>
        /// To be called by network L&Ses to retrieve the server’s HostName
        /// </summary>
        /// <param name="HostName">Server's machine name</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int NSLGetHostName(ref string HostName);
        /// <summary>
        /// To be called by network L&Ses to return client’s VM Information if application is running on a virtual machine
        /// </summary>
        /// <param name="isVM">Zero if physical machine, non-zero if virtual machine</param>
        /// <param name="vmType">Supported Virtual machine name</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int NSLGetVMInfo(ref uint isVM, ref string vmType);
        /// <summary>
        /// To be called by network L&Ses to retrieve the client’s ComputerID
        /// </summary>
        /// <param name="ComputerID">Unique identifier retrieved from the client's machine</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int NSLGetComputerID(out string ComputerID);
        /// <summary>
        /// To be called by network L&Ses to return the LicenseStatus. 
        /// </summary>
        /// <param name="LicenseStatus"> LicenseStatus is only valid if init() returns 0 or -114</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetLicenseStatus(ref int LicenseStatus);
        /// <summary>
        /// To be called by L&Ses to set environment variables
        /// </summary>
        /// <param name="LicenseCode">License code</param>
        /// <param name="RegistrationData">Registration data</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetLicense(string LicenseCode, string RegistrationData);
        /// <summary>
        /// To be called by network L&Ses to return a license back to the server
        /// </summary>
        /// <param name="LicenseCode">Licence Code corresponding to a license to be returned</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int ReturnLicense(string LicenseCode);
        /// <summary>
        /// To be called by network L&Ses to check if there is an active internet connection.This updates the license codes that are allowed.
        /// </summary>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int NSLTestInternetConnection();
        /// <summary>
        /// To be called by L&Ses to get the license code.If a license code is not valid, the license server will return a corresponding return code and a license code of length zero. 
        /// </summary>
        /// <param name="LicenseCode">Licence Code corresponding to a license to be returned</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetLicenseCode(ref string LicenseCode);
        /// <summary>
        /// To be called by network L&Ses to retrieve the meaning of an init() or GetLicenseStatus() return code.
        /// </summary>
        /// <param name="ErrorCode">Error associated with status</param>
        /// <param name="ErrorMessage">Informational message detailing error</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetErrorMessage(int ErrorCode, ref string ErrorMessage);
        /// <summary>
        /// To be called by network L&Ses to make a remote procedure call to the server.
        /// </summary>
        /// <param name="FunctionName">The name of the function to call. This does not include a file path as the library will define the path already. Please note that function names are case-sensitive.</param>
        /// <param name="VarNames"> An array of strings. These are the field names that are the argument names of FunctionName in the appropriate VisionNS file.</param>
        /// <param name="VarVals">An array of strings. These values are read by the required function as its input parameters.</param>
        /// <param name="RPCReturn">RPC return structure</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int NSLRemoteCallV(string FunctionName, string[] VarNames, string[] VarVals, ref string RPCReturn);
        /// <summary>
        /// To be called by L&Ses to checkout token(s) from a virtual package feature.
        /// </summary>
        /// <param name="TokenName">Name of the token package feature (NOT the token package feature ID).</param>
        /// <param name="NumToCheckOut">Number of tokens to check out from the feature.</param>
        /// <param name="status">Internally used. This value is required for calling the ConsumeTokens function.</param>
        /// <param name="LicenseCode">License code to determine which server/license file the function will call.</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int CheckoutTokens(string TokenName, uint NumToCheckOut, ref int status, string LicenseCode);
        /// <summary>
        /// To be called by L&Ses to consume token(s) from a virtual package feature.
        /// </summary>
        /// <param name="TokenName">Name of the token package feature (NOT the token package feature ID).</param>
        /// <param name="NumToCheckOut">Number of tokens to consume from the feature.</param>
        /// <param name="status">Reference to the integer status used after checking out tokens. After consuming tokens, the status integer is reset to zero.</param>
        /// <param name="LicenseCode">License code to determine which server/license file the function is calling.</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int ConsumeTokens(string TokenName, uint NumToCheckOut, ref int status, string LicenseCode);
        /// <summary>
        /// To be called to return the previously checkedout set of tokens.
        /// </summary>
        /// <param name="TokenName">Name of the token package feature (NOT the token package feature ID).</param>
        /// <param name="tokenAmount">Tokens checked out with the CheckoutTokens call. </param>
        /// <param name="LicenseCode">License code to inicate which server/license file</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int ReturnTokens(string TokenName, uint tokenAmount, string LicenseCode);
        /// <summary>
        /// To be called to get the name, amount and status of the token package.
        /// </summary>
        /// <param name="Tokenname">Name of the token package feature.</param>
        /// <param name="TokenMax">Maximum amount of tokens in the package.</param>
        /// <param name="TokenAmt">Amount of token available for checkout.</param>
        /// <param name="TokenStatus">Status of the tokens.</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int GetTokenInfo(string Tokenname, ref uint TokenMax, ref uint TokenAmt, ref int TokenStatus);
        /// <summary>
        /// To be called by network L&Ses to retrieve the library version string. 
        /// </summary>
        /// <param name="Version">Version string</param>
        /// <returns>0 if successful, otherwise expect an included exception code</returns>
        int NSLGetLibVersion(ref string Version);
        /// <summary>
        /// Status of the license
        /// </summary>
        public enum FEATSTATUS
        {
            /// <summary>
            /// Every failure state is negative, UNSET is zero and AUTH is the only positive value,
            /// so a sign test tells them apart. The values -5 to -1 also appear in LicenseStatus
            /// with other meanings, so a raw status int must be cast to the enum it came from.
            /// </summary>
            FEATSTATUS_EXPIRED = -5,
            FEATSTATUS_UNAUTH = -4,
            FEATSTATUS_DENIED = -3,
            FEATSTATUS_UNKNOWN = -2,
            FEATSTATUS_ERROR = -1,
            /// <summary>
            /// Zero is the default for any enum field, so a FEATSTATUS that was never assigned
            /// reads as UNSET rather than as an error or an authorisation.
            /// </summary>
            FEATSTATUS_UNSET = 0,
            /// <summary>
            /// Only AUTH counts as authorised here. A larger value coming from native code still
            /// casts without error but matches no member.
            /// </summary>
            FEATSTATUS_AUTH = 1
        }
        /// <summary>
        /// License Status gives more information
        /// </summary>
        public enum LicenseStatus
        {
            /// <summary>
            /// ABL concurrent LTCO
            /// </summary>
            [Description("ABL concurrent LTC")]
            PROD_LTCO_ACCOUNT_CONCURRENT = 55,
            /// <summary>
            /// Account based license LTCO
            /// </summary>
            [Description("Account based license LTCO")]
            PROD_LTCO_ACCOUNT = 54,
            /// <summary>
            /// Members run from highest to lowest but are not contiguous. Values such as 52, 5 to
            /// 13 and 17 to 50 have no member, so casting one gives an unnamed value:
            /// Enum.IsDefined returns false for it and no Description can be read. Positive values
            /// are licence modes, zero is undetermined and every failure is negative, in the groups
            /// -1 to -8, -50 to -52, -110 to -117 and -200 to -201. This member has a Description
            /// but no summary, so any text shown for it comes from the attribute alone.
            /// </summary>
            [Description("Online concurrency LTCO")]
            PROD_LTCO_CONCURRENT = 53,
            /// <summary>
            /// Normal LTCO
            /// </summary>
            [Description("Normal LTCO")]
            PROD_LTCO_AUTHORIZED = 51,
            /// <summary>
            /// NetworkMaster
            /// </summary>
            [Description("NetworkMaster")]
            PROD_NETWORK_MASTER = 16,
            /// <summary>
            /// ActivatedNetworkLTCO
            /// </summary>
            [Description("ActivatedNetworkLTCO")]
            PROD_NETWORK_LTCO = 15,
            /// <summary>
            /// ActivatedNetwork
            /// </summary>
            [Description("ActivatedNetwork")]
            PROD_NETWORK = 14,
            /// <summary>
            /// ActivatedAccount
            /// </summary>
            [Description("ActivatedAccount")]
            PROD_ACCOUNT = 4,
            /// <summary>
            /// ActivatedConcurrent
            /// </summary>
            [Description("ActivatedConcurrent")]
            PROD_CONCURRENT = 3,
            /// <summary>
            /// InTrial
            /// </summary>
            [Description("InTrial")]
            PROD_INTRIAL = 2,
            /// <summary>
            /// Authorized	
            /// </summary>
            [Description("Authorized")]
            PROD_AUTHORIZED = 1,
            /// <summary>
            /// Undetermined	
            /// </summary>
            [Description("Undetermined")]
            PROD_UNDETERMINED = 0,
            /// <summary>
            /// Lease has Expired	
            /// </summary>
            [Description("Lease has expired")]
            PROD_LEASE_EXPIRED = -1,
            /// <summary>
            /// Backtime Counter Tripped	
            /// </summary>
            [Description("Backtime Counter Tripped")]
            PROD_BTCOUNTER = -2,
            /// <summary>
            /// Feature not Authorised	
            /// </summary>
            [Description("Feature not Authorised")]
            PROD_FAETURESWICHEDOFF = -3,
            /// <summary>
            /// Feature/Product Not Found 
            /// </summary>
            [Description("Feature/Product not Found")]
            PROD_PRODFEATNOTFOUND = -4,
            /// <summary>
            /// License Doesn’t Verify 
            /// </summary>
            [Description("License doesn't verify")]
            PROD_LICENSE_DOESNT_VERIFY = -5,
            /// <summary>
            /// Returned license to server 
            /// </summary>
            [Description("Returned license to server")]
            PROD_RETURNED_LICENSE = -6,
            /// <summary>
            /// Date set back too far	
            /// </summary>
            [Description("Date set back too far")]
            PROD_DATE_SET_BACK_TOO_FAR = -7,
            /// <summary>
            /// Product in Invalid State	
            /// </summary>
            [Description("Product in Invalid State")]
            PROD_INVALID_STATE = -8,
            /// <summary>
            /// No available network licenses
            /// </summary>
            [Description("No Available Licenses")]
            PROD_NO_LICENSES = -50,
            /// <summary>
            ///  Daemon failed to verify 
            /// </summary>
            [Description("Daemon Failed to Verify")]
            PROD_DAEMON_VERIFY_FAILURE = -51,
            /// <summary>
            /// Daemon system ID failure 
            /// </summary>
            [Description("Daemon System ID Failure")]
            PROD_DAEMON_SYSTEMID_FAILURE = -52,
            /// <summary>
            /// Product is InActive	
            /// </summary>
            [Description("Product is InActive")]
            PROD_PRODINACTIVE = -110,
            /// <summary>
            /// Invalid Trial Period	
            /// </summary>
            [Description("Invalid Trial Period")]
            PROD_INVALIDTRIAL = -111,
            /// <summary>
            /// ComputerID has already been Activated	
            /// </summary>	
            [Description("ComputerID has already been activated")]
            PROD_COMPUTERIDALREADYACTIVE = -112,
            /// <summary>
            /// Trial Has Expired	
            /// </summary>
            [Description("Trial Expired")]
            PROD_TRIAL_EXPIRED = -113,
            /// <summary>
            /// LicenseCode is InActive	
            /// </summary>
            [Description("LicenseCode is inactive")]
            PROD_LCINACTIVE = -114,
            /// <summary>
            /// Number of Allowed Activations Exceeded	
            /// </summary>
            [Description("Number of Allowed Activations Exceeded")]
            PROD_NOT_AUTHORIZED = -115,
            /// <summary>
            /// Application subscription not valid/expired 
            /// </summary>
            [Description("Subscription Expired")]
            PROD_SUBSCRIPTION_EXPIRED = -116,
            /// <summary>
            /// Product activation Device already active 
            /// </summary>
            [Description("Duplicate Device ID")]
            PROD_DUPLICATE_DEVICE = -117,
            /// <summary>
            /// Too many heartbeats missed (network)
            /// </summary>
            [Description("Too Many Heartbeats Missed (Network)")]
            PROD_MISSED_HEARTBEATS = -200,
            /// <summary>
            /// Seat revoked by daemon	
            /// </summary>
            [Description("Seat Revoked By Daemon")]
            PROD_SEAT_REVOKED = -201
        };
        /// <summary>
        /// Various Logging Levels
        /// </summary>
        public enum LogLevel : short
        {
            /// <summary>
            /// No Logging
            /// </summary>
            OFF = 0,

            /// <summary>
            /// Errors only
            /// </summary>
            ERRORS_ONLY = 1,

            /// <summary>
            /// Errors & Warnings
            /// </summary>
            ERRORS_WARNING = 2,

            /// <summary>
            /// Errors, Warnings, and Information
            /// </summary>
            ERRORS_WARNING_INFO = 3,

            /// <summary>
            /// Everything
            /// </summary>
            ERRORS_WARNING_INFO_DEBUG = 4
        };
    }
}
