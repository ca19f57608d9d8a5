using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

/// <para>
/// 	<para>Creates a RalvevexZbi object, encapsulating the Ralvevex library.</para>
/// </para>
///
/// <seealso cref="https://docs.devzone.nalpeiron.com/v3.0.0/Guides/Getting%20Started/Ralvevex#ralvevex-csharp" >"Getting Started with Ralvevex (C#)"</seealso>
///
/// @ingroup Ralvevex
namespace LicenseManager
{
	/// <summary>
	/// Each instance holds its own SecurityOffset and ApplicationTxnID. init, ApplicationStart and
	/// ApplicationEnd must therefore run on the same instance as the calls whose codes they affect.
	/// </summary>
	public class RalvevexZbi : IRalvevex
	{
		#region Fields
		public uint					ApplicationTxnID;					// Holds the application transaction ID that can be passed into NAlpApplicationEnd so that the correct Application Transaction can be ended
		/// <summary>
		/// Zero until init computes it. Each wrapper below that subtracts it turns the library's
		/// return value into the plain code.
		/// </summary>
		private uint				SecurityOffset;							// Holds securityOffset that is used for the decryption of return values from NSL functions
		#endregion

		#region DLL Import Calls
		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NalpLibOpen(byte[] XMLParms);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NalpLibClose();

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NalpGetFilepath(byte[] Extension, out IntPtr Filepath);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetHostName(out IntPtr Hostname);
	
		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetLicenseStatus(out int LicenseStatus);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetLicense(byte[] LicenseCode, ref int LicenseStatus, byte[] RegInfo);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetLicenseCode(out IntPtr licenseCode);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetComputerID(out IntPtr ComputerID);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLTestConnection2(int connTimeOut, int transTimeOut);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetTimeStamp(ref Int64 EpochSecs);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLReturnLicense(byte[] LicenseCode, ref int LicenseStatus);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetUDFValue(byte[] Fieldname, out IntPtr FieldValue);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetVMInfo(ref uint isVM, out IntPtr vmType);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NalpGetErrorMsg(int ErrorNumber, out IntPtr ErrorMessage);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetVersion(out IntPtr Version);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLFree(IntPtr myvar);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetLicenseInfo(out IntPtr licenseType, out IntPtr actType);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int NSLRemoteCallV(byte[] rpcName, out IntPtr ReturnVal, IntPtr rpcVarNames, IntPtr rpcVarVals);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetNumbAvailProc(ref int maxProc, ref int availProc);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLCheckoutTokens(byte[] tokenName, UInt32 tokenAmt, ref int tokenStatus, byte[] licenseNo);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLConsumeTokens(byte[] tokenName, uint tokenAmt, byte[] licenseNo);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLGetTokenInfo(byte[] tokenName, ref uint tokenMax, ref uint tokenAmt, ref int tokenStatus);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSLReturnTokens(byte[] tokenName, uint tokenAmt, byte[] licenseNo);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSAAppStart(byte[] username, byte[] nsaClientData, ref uint TxnID);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSAAppStop(byte[] username, byte[] nsaClientData, ref uint TxnID);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSASendCache(byte[] Username, ref uint TxnID);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSASysInfo(byte[] Username, byte[] AppLanguage, byte[] Version, byte[] Edition, byte[] Build, byte[] LicenseStatus, byte[] nsaClientData, ref uint TxnID);

		[DllImport("RalvevexFilechckZbi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSAValidateLibrary(Int32 CustomerID, Int32 ProductID);
		#endregion

		#region Properties
		public bool InUse { get; set; }
		#endregion

		#region constructor
		public RalvevexZbi()
		{
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Codes 1, 8 and anything above 19 have no case and give an empty string.
		/// </summary>
		public static string GetLicenseType(uint code)
		{
			string licType = "";
			switch (code)
			{
				case 0:
					{
						licType = "Unknown";
						break;
					}
				case 2:
					{
						licType = "Trial";
						break;
					}
				case 3:
					{
						licType = "Permanent (node-locked)";
						break;
					}
				case 4:
					{
						licType = "Permanent (concurrent)";
						break;
					}
				case 5:
					{
						licType = "Subscription (node-locked)";
						break;
					}
				case 6:
					{
						licType = "Subscription (concurrent)";
						break;
					}
				case 7:
					{
						licType = "Network License";
						break;
					}
				case 9:
					{
						licType = "Network License LTCO";
						break;
					}
				case 10:
					{
						licType = "Network License (OEM)";
						break;
					}
				case 11:
					{
						licType = "ABL";
						break;
					}
				case 12:
					{
						licType = "ABL (subscription)";
						break;
					}
				case 13:
					{
						licType = "ABL concurrent";
						break;
					}
				case 14:
					{
						licType = "ABL subscription concurrent";
						break;
					}
				case 15:
					{
						licType = "LTCO";
						break;
					}
				case 16:
					{
						licType = "Concurrent LTCO";
						break;
					}
				case 17:
					{
						licType = "ABL LTCO";
						break;
					}
				case 18:
					{
						licType = "ABL Concurrent LTCO";
						break;
					}
				case 19:
					{
						licType = "Reserved for internal use";
						break;
					}
			}
			return licType;
		}

		/// <summary>
		/// Codes above 4 have no case and give an empty string.
		/// </summary>
		public static string GetActivationType(uint code)
		{
			string activationType = "";
			switch (code)
			{
				case 0:
					{
						activationType = "Unknown";
						break;
					}
				case 1:
					{
						activationType = "Online";
						break;
					}
				case 2:
					{
						activationType = "Offline";
						break;
					}
				case 3:
					{
						activationType = "Daemon";
						break;
					}
				case 4:
					{
						activationType = "Reserved";
						break;
					}
			}
			return activationType;
		}
		#endregion

		#region Initialization and Application Start / Stop Methods
		/// <summary>
		/// <para>This method must be called at the start of any executable in order to setup the initial environment for the library.</para>
		/// </summary>
		public int init(int CustomerID, int ProductID, uint X, uint Y, uint Z, ref bool BadImage)
		{
			int NSLRetCode = 0;

			Random security = new Random();
			// Random.Next excludes its upper bound, so the value lies in 1 to 499. The same draw
			// is sent to the library as SecurityValue and feeds the offset, so both must come from
			// this one value.
			uint securityRandom = (uint)(security.Next(1, 500));

			// A zero Z would make the modulo throw, so the offset is only computed when all three
			// are non-zero. Otherwise SecurityOffset keeps its previous value (0 on a new
			// instance) and return codes pass through unchanged.
			if (X != 0 && Y != 0 && Z != 0)
			{
				SecurityOffset = CalculateSecurityOffSet(securityRandom, X, Y, Z);
			}

			Dictionary<string, string> valuePair = new Dictionary<string, string>();

			string proxyIP = "";
			string proxyPort = "";

			string dir = @"\Example Systems\Firmware Downloader and ZBI Key Manager\Nalpeiron\";
			string workdir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + dir + @"Zbi";


			if (Properties.Settings.Default.ProxyInUse)
			{
				proxyIP = Properties.Settings.Default.ProxyServer;
				proxyPort = Properties.Settings.Default.ProxyPort;
			}

			// The folder must exist before the open call, because it is passed as both LogDir and
			// WorkDir.
			if (!Directory.Exists(workdir))
			{
				Directory.CreateDirectory(workdir);
			}

			//Add variables to the Dictionary.
			valuePair.Add("LogLevel", "4");
			// Dictionary.Add throws on a repeated key, so each setting may appear only once.
			// ProxyIP and ProxyPort are sent empty when the proxy setting is off.
			valuePair.Add("OfflineMode", "0");
			valuePair.Add("LogDir", workdir);
			valuePair.Add("LogQLen", "300");
			valuePair.Add("CacheQLen", "25");
			valuePair.Add("SoapThreadsMin", "10");
			valuePair.Add("SoapThreadsMax", "10");
			valuePair.Add("ProxyIP", proxyIP);
			valuePair.Add("ProxyPort", proxyPort);
			valuePair.Add("ProxyUsername", "");
			valuePair.Add("ProxyPassword", "");
			valuePair.Add("NSAEnabled", "1");
			valuePair.Add("NSLEnabled", "1");
			valuePair.Add("SecurityValue", securityRandom.ToString());
			valuePair.Add("WorkDir", workdir);
			valuePair.Add("NSLConnTO", "0");
			valuePair.Add("NSLTransTO", "0");
			valuePair.Add("NSAConnTO", "0");
			valuePair.Add("NSATransTO", "0");
			valuePair.Add("DaemonIP", "");
			valuePair.Add("DaemonPort", "");
			valuePair.Add("DaemonUser", "");
			valuePair.Add("DaemonPass", "");

			String QQ = ConstructXMLVariableTag(valuePair, "SHAFERXMLParams");
			byte[] tinyBuf = (QQ == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(QQ);

			try
			{
				NSLRetCode = NalpLibOpen(tinyBuf);
				// A negative code from the open is returned as is, without the offset removed, and
				// library validation is skipped.
				if (NSLRetCode < 0)
				{
					return NSLRetCode;
				}
			}
			catch (BadImageFormatException)
			{
				// BadImageFormatException is raised when a native DLL's bitness does not match the
				// process. NSLRetCode is still 0 here, so callers must check BadImage rather than
				// the return value.
				BadImage = true;
				return NSLRetCode;
			}

			// Validate Library
			NSLRetCode = NSAValidateLibrary(CustomerID, ProductID);

			// The validation code is returned without the offset removed.
			return NSLRetCode;
		}

		/// <summary>
		/// <para>Logs an application start event.</para>
		/// <para>Disables collation and sets the correct NSA versions based on the parameters passed.</para>
		/// </summary>
		/// <param name="Username">This is appended to all NSA records, so that you can associate usage data with a specific user of your app. If you do not want to track this information you can simply pass an empty string ("").</param>
		/// <param name="AppLanguage">The human language this application is using, eg, German</param>
		/// <param name="Version">Program Version</param>
		/// <param name="Edition">Program Edition</param>
		/// <param name="Build">Program Build</param>
		/// <param name="LicenseStatus">License Status of 0 = Full Product, 3 = Evaluation, 4 = Eval Expired, and 5 = Other</param>
		/// <returns></returns>
		public int ApplicationStart(string Username, string AppLanguage, string Version, string Edition, string Build, string LicenseStatus)
		{
			int NSLRetCode = 0;
			uint TxnID = 0;
			byte[] NSAClientData = Encoding.UTF8.GetBytes("");

			byte[] username = (Username == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(Username);
			// The start event's transaction ID is kept in ApplicationTxnID because ApplicationEnd
			// passes it to NSAAppStop.
			NSLRetCode = NSAAppStart(username, NSAClientData, ref this.ApplicationTxnID);
			// Start, system info and cache send run in that order. The first non-zero code stops
			// the sequence and is returned without the offset removed.
			if (NSLRetCode != 0)
			{
				return NSLRetCode;
			}
			byte[] AL = (AppLanguage == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(AppLanguage);
			byte[] V = (Version == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(Version);
			byte[] B = (Build == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(Build);
			byte[] E = (Edition == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(Edition);
			byte[] LS = (LicenseStatus == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(LicenseStatus);

			// SysInfo and SendCache share a local TxnID that starts at 0, separate from
			// ApplicationTxnID.
			NSLRetCode = NSASysInfo(username, AL, V, E, B, LS, NSAClientData, ref TxnID);
			if (NSLRetCode != 0)
			{
				return NSLRetCode;
			}

			NSLRetCode = NSASendCache(username, ref TxnID);

			return NSLRetCode;
		}

		/// <summary>
		/// <para>Logs an application stop event.</para>
		/// </summary>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int ApplicationEnd(string Username)
		{
			uint TxnID = 0;
			byte[] NSAClientData = Encoding.UTF8.GetBytes("");
			byte[] username = (Username == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(Username);
			// The cache is sent before the stop event and its result is not checked. Only the stop
			// result is returned, without the offset removed.
			NSASendCache(username, ref TxnID);
			return NSAAppStop(username, NSAClientData, ref this.ApplicationTxnID);
		}

		/// <summary>
		/// <para>Closes all Ralvevex Services.</para>
		/// <para>Any Activated Offline license is not automatically returned to the license server. It should first be returned using NSLReturnLicense function.</para>
		/// </summary>
		/// <returns>RALVEVEX_SUCCESS or an invalid internal state error.</returns>
		public int ApplicationEndNSL()
		{
			// The close result is returned without the offset removed.
			return NalpLibClose();
		}
		#endregion

		#region Activation and License Methods
		/// <summary>
		/// <para>Returns the license type and license activation type for the current license.</para>
		/// </summary>
		/// <param name="LicenseType">A numeric value equal to the current license’s type, as described <a href="#L">above</a>.</param>
		/// <param name="ActivationType">A numeric value equal to the current license’s activation type, as described <a href="#A">above</a></param>
		/// <returns>RALVEVEX_SUCCESS, RALVEVEX_UNLICENSED or a fatal error code if some unexpected event has occurred.</returns>
		public int GetLicenseInfo(ref uint LicenseType, ref uint ActivationType)
		{
			int API_Value;
			IntPtr license;
			// These out values carry the numbers themselves rather than string pointers, so they
			// are converted directly and never passed to NSLFree. The results map through
			// GetLicenseType and GetActivationType.
			license = IntPtr.Zero;
			IntPtr activation;
			activation = IntPtr.Zero;


			API_Value = NSLGetLicenseInfo(out license, out activation);
			// In a 64-bit process ToInt32 throws OverflowException if the value exceeds int range.
			// Convert.ToUInt32 throws on a negative value.
			LicenseType = Convert.ToUInt32(license.ToInt32());
			ActivationType = Convert.ToUInt32(activation.ToInt32());
			API_Value -= (int)SecurityOffset;
			return API_Value;
		}

		/// <summary>
		/// <para>Return the filepath to the directory your app is located.</para>
		/// </summary>
		/// <param name="Extension">File extension you are looking for eg, exe or dll </param>
		/// <param name="Path">This will return the application path</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int GetFilePath(string Extension, ref string Path)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			int ApiValue = NalpGetFilepath(Encoding.UTF8.GetBytes(Extension == null ? "" : Extension), out Buf) - (int)SecurityOffset;
			// PtrToStringAnsi copies the text (null for a zero pointer), so the native buffer can
			// be released with NSLFree right after. The same copy-then-free order holds in the
			// other string getters.
			Path = Marshal.PtrToStringAnsi(Buf);

			NSLFree(Buf);
			return ApiValue;
		}

		/// <summary>
		/// <para>Returns your host name.</para>
		/// </summary>
		/// <param name="HostName">Your Host Name</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int NSLGetHostName(ref string HostName)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			int ApiValue = NSLGetHostName(out Buf) - (int)SecurityOffset;

			HostName = Marshal.PtrToStringAnsi(Buf);

			NSLFree(Buf);

			return ApiValue;
		}

		/// <summary>
		/// <para>Returns a bool to determine if your computer is a virtual machine and what the type of it is.</para>
		/// </summary>
		/// <param name="isVM">0 for false and 1 for true</param>
		/// <param name="vmType">This returns the type of virtual machine that you are in </param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int NSLGetVMInfo(ref uint isVM, ref string vmType)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			int ApiValue = NSLGetVMInfo(ref isVM, out Buf) - (int)SecurityOffset;
			vmType = Marshal.PtrToStringAnsi(Buf);
			NSLFree(Buf);

			return ApiValue;
		}

		/// <summary>
		/// <para>Returns a Computer ID for the computer that you are currently using on Network License.</para>
		/// </summary>
		/// <param name="ComputerID">This is the Computer ID</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int NSLGetComputerID(out string ComputerID)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			int ApiValue = NSLGetComputerID(out Buf) - (int)SecurityOffset;
			ComputerID = Marshal.PtrToStringAnsi(Buf);
			NSLFree(Buf);

			return ApiValue;
		}

		/// <summary>
		/// <para>This method returns information about whether or not a license is in use on the computer.</para>
		/// <para>This method can be called to determine the status of your license (IE, is it installed or not).</para>
		/// \htmlonly
		/// See <a href="../class_ralvevex_useful_methods.html#mem_LicenseStatus_Table">Appendix A</a> for a description of license return codes.
		/// \endhtmlonly
		/// </summary>
		/// <param name="LicenseStatus">License status described above</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int GetLicenseStatus(ref int LicenseStatus)
		{
			return NSLGetLicenseStatus(out LicenseStatus) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Fetch the license code from the license store if installed previously.</para>
		/// </summary>
		/// <param name="licenseCode">The current license code per installation</param>
		/// <returns>RALVEVEX_SUCCESS or RALVEVEX_UNLICENSED if has not been activated</returns>
		public int GetLicenseCode(ref string LicenseCode)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			int ApiValue = NSLGetLicenseCode(out Buf) - (int)SecurityOffset;
			LicenseCode = Marshal.PtrToStringAnsi(Buf);
			NSLFree(Buf);

			return ApiValue;
		}

		/// <summary>
		/// <para>Add a registration code to license and activate it.</para>
		/// </summary>
		/// <param name="LicenseCode">The current license code per installation.</param>
		/// <param name="RegistrationData">UDF values</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int GetLicense(string LicenseCode, string RegistrationData)
		{
			int LicenseStatus = 0;
			byte[] licenseCode = (LicenseCode == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(LicenseCode);
			byte[] registrationData = (RegistrationData == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(RegistrationData);
			// The status the library writes into LicenseStatus is discarded; only the
			// offset-corrected code is returned. Null arguments are sent as empty strings.
			return NSLGetLicense(licenseCode, ref LicenseStatus, registrationData) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Un-activates the connected license code to be reused again.</para>
		/// </summary>
		/// <param name="LicenseCode">The current license code per installation.</param>
		/// <returns>RALVEVEX_SUCCESS if valid; otherwise invalid code </returns>
		public int ReturnLicense(string LicenseCode)
		{
			int LicenseStatus = 0;
			// As in GetLicense, the written status is discarded and a null code is sent as an
			// empty string.
			return NSLReturnLicense(Encoding.UTF8.GetBytes(LicenseCode == null ? "" : LicenseCode), ref LicenseStatus) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Tests the connection to the license server.</para>
		/// </summary>
		/// <returns>A response code representing whether the check was successful or not.</returns>
		///
		public int NSLTestInternetConnection()
		{
			// Both timeouts are 0, the same values init sends as NSLConnTO and NSLTransTO.
			return NSLTestConnection2(0, 0) - (int)SecurityOffset;
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// <para>Returns the description of the error code provided.</para>
		/// </summary>
		/// <param name="ErrorCode">Description of error code</param>
		/// <param name="ErrorMessage">A response representing the description of an error code.</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public static int GetErrorMessage(int ErrorCode, ref string ErrorMessage)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			// The code is returned as the library gives it, with no offset removed.
			int ApiValue = NalpGetErrorMsg(ErrorCode, out Buf);
			ErrorMessage = Marshal.PtrToStringAnsi(Buf);
			NSLFree(Buf);

			return ApiValue;
		}

		/// <summary>
		/// A static method cannot implement an interface member, so this explicit implementation
		/// forwards to the static GetErrorMessage.
		/// </summary>
		int IRalvevex.GetErrorMessage(int ErrorCode, ref string ErrorMessage)
		{
			return GetErrorMessage(ErrorCode, ref ErrorMessage);
		}

		/// <summary>
		/// <para>Sends an RPC to a Ralvevex server.</para>
		/// <para>The content of the request and the procedure that is called must be set up by the Ralvevex administrator.</para>
		/// </summary>
		/// <param name="FunctionName">The name of the procedure that must be called by the Ralvevex administrator</param>
		/// <param name="VarNames">The name of variables that must be called and matched by the Ralvevex administrator procedure</param>
		/// <param name="VarVals">The values for the variables</param>
		/// <param name="RPCReturn">XML string containing the return data from the RPC call.</param>
		/// <returns>RALVEVEX_SUCCESS, RALVEVEX_ERROR, RALVEVEX_UNKOWN_HOST</returns>
		public int NSLRemoteCallV(string FunctionName, string[] VarNames, string[] VarVals, ref string RPCReturn)
		{
			int ApiValue = 0;
			IntPtr Buf;
			Buf = IntPtr.Zero;

			byte[] functionName = (FunctionName == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(FunctionName);

			// Each array has one extra slot, left as a zero pointer, to mark the end of the list
			// for the library.
			IntPtr[] strVarNames = new IntPtr[VarNames.Length + 1];
			for (int i = 0; i < VarNames.Length; i++)
			{
				// Each string is copied to unmanaged memory as null-terminated UTF-8; a null
				// element becomes an empty string. VarNames and VarVals themselves must not be
				// null, as their Length is read unguarded.
				byte[] bNames = Encoding.UTF8.GetBytes(VarNames[i] + "\0");
				IntPtr pName = Marshal.AllocHGlobal(bNames.Length);
				Marshal.Copy(bNames, 0, pName, bNames.Length);
				strVarNames[i] = pName;
			}
			strVarNames[VarNames.Length] = IntPtr.Zero;

			IntPtr[] strVarVals = new IntPtr[VarVals.Length + 1];
			for (int i = 0; i < VarVals.Length; i++)
			{
				byte[] bVals = Encoding.UTF8.GetBytes(VarVals[i] + "\0");
				IntPtr pVal = Marshal.AllocHGlobal(bVals.Length);
				Marshal.Copy(bVals, 0, pVal, bVals.Length);
				strVarVals[i] = pVal;
			}
			strVarVals[VarVals.Length] = IntPtr.Zero;

			// Pinning keeps the GC from moving the pointer arrays while the library reads them
			// through raw addresses.
			GCHandle handleVarNames = GCHandle.Alloc(strVarNames, GCHandleType.Pinned);
			IntPtr ptrVarNames = handleVarNames.AddrOfPinnedObject();

			GCHandle handleVarVals = GCHandle.Alloc(strVarVals, GCHandleType.Pinned);
			IntPtr ptrVarVals = handleVarVals.AddrOfPinnedObject();

			// The pinned arrays and unmanaged strings must stay alive until this call returns, so
			// they are released only afterwards.
			ApiValue = NSLRemoteCallV(functionName, out Buf, ptrVarNames, ptrVarVals) - (int)SecurityOffset;

			RPCReturn = Marshal.PtrToStringAnsi(Buf);
			NSLFree(Buf);

			handleVarNames.Free();
			handleVarVals.Free();

			// Only the filled slots are freed; the zero end markers were never allocated.
			for (int i = 0; i < VarNames.Length; i++)
			{
				Marshal.FreeHGlobal(strVarNames[i]);
			}
			for (int i = 0; i < VarVals.Length; i++)
			{
				Marshal.FreeHGlobal(strVarVals[i]);
			}
			return ApiValue;
		}

		/// <summary>
		/// <para>Check out the specified number of tokens.</para>
		/// \htmlonly
		/// Return a valid response code as described in <a href="../class_ralvevex_useful_methods.html#mem_loc_Table">Appendix A</a>
		/// \endhtmlonly
		/// </summary>
		/// <param name="TokenName">The name of the tokens</param>
		/// <param name="NumToCheckOut">The number of tokens that must be checked out</param>
		/// <param name="status">The token status</param>
		/// <param name="LicenseCode">The license code you want to check the tokens out to</param>
		/// <returns>RALVEVEX_SUCCESS, RALVEVEX_TOKENSFULL </returns>
		public int CheckoutTokens(string TokenName, uint NumToCheckOut, ref int status, string LicenseCode)
		{
			byte[] licenseCode = (LicenseCode == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(LicenseCode);
			// A null token name or license code is sent as an empty string.
			return NSLCheckoutTokens(Encoding.UTF8.GetBytes(TokenName ?? ""), NumToCheckOut, ref status, licenseCode) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Return any checked out tokens permanently.</para>
		/// \htmlonly
		/// Return a valid response code as described in <a href="../class_ralvevex_useful_methods.html#mem_loc_Table">Appendix A</a>
		/// \endhtmlonly
		/// </summary>
		/// <param name="TokenName">The name of the tokens</param>
		/// <param name="NumToCheckOut">The TokenAmt or Number of tokens that must be returned</param>
		/// <param name="status">The token status</param>
		/// <param name="LicenseCode">The license code you want to validate against</param>
		/// <returns>RALVEVEX_SUCCESS, RALVEVEX_ERROR </returns>
		public int ConsumeTokens(string TokenName, uint NumToCheckOut, ref int status, string LicenseCode)
		{
			byte[] licenseCode = (LicenseCode == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(LicenseCode);
			return NSLConsumeTokens(Encoding.UTF8.GetBytes(TokenName ?? ""), NumToCheckOut, licenseCode) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Fetch the tokens status.</para>
		/// \htmlonly
		/// Return a valid response code as described in <a href="../class_ralvevex_useful_methods.html#mem_loc_Table">Appendix A</a>
		/// \endhtmlonly
		/// </summary>
		/// <param name="Tokenname">The name of the tokens</param>
		/// <param name="TokenMax">This is the maximum allowed tokens for this license</param>
		/// <param name="TokenAmt">This is the number of tokens checked out against a license</param>
		/// <param name="TokenStatus">Token status</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int GetTokenInfo(string Tokenname, ref uint TokenMax, ref uint TokenAmt, ref int TokenStatus)
		{
			return NSLGetTokenInfo(Encoding.UTF8.GetBytes(Tokenname ?? ""), ref TokenMax, ref TokenAmt, ref TokenStatus) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Return a specified number of checked out tokens.</para>
		/// \htmlonly
		/// Return a valid response code as described in <a href="../class_ralvevex_useful_methods.html#mem_loc_Table">Appendix A</a>
		/// \endhtmlonly
		/// </summary>
		/// <param name="TokenName">The name of the tokens</param>
		/// <param name="tokenAmount">The number of tokens to be returned</param>
		/// <param name="LicenseCode">The license code you want to return the tokens from</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int ReturnTokens(string TokenName, uint tokenAmount, string LicenseCode)
		{
			byte[] licenseCode = (LicenseCode == null) ? Encoding.UTF8.GetBytes("") : Encoding.UTF8.GetBytes(LicenseCode);
			return NSLReturnTokens(Encoding.UTF8.GetBytes(TokenName == null ? "" : TokenName), tokenAmount, licenseCode) - (int)SecurityOffset;
		}

		/// <summary>
		/// <para>Gets the Ralvevex NSL version.</para>
		/// </summary>
		/// <param name="Version">Ralvevex API version</param>
		/// <returns>RALVEVEX_SUCCESS</returns>
		public int NSLGetLibVersion(ref string Version)
		{
			IntPtr Buf;
			Buf = IntPtr.Zero;

			// The version call's code is returned with no offset removed.
			int ApiValue = NSLGetVersion(out Buf);
			Version = Marshal.PtrToStringAnsi(Buf);
			NSLFree(Buf);
			return ApiValue;
		}

		/// <summary>
		/// Builds
		/// &lt;data&gt;&lt;TagName&gt;&lt;Key&gt;Value&lt;/Key&gt;...&lt;/TagName&gt;&lt;/data&gt;.
		/// For example, {"LogLevel": "4"} with tag "SHAFERXMLParams" gives
		/// &lt;data&gt;&lt;SHAFERXMLParams&gt;&lt;LogLevel&gt;4&lt;/LogLevel&gt;&lt;/SHAFERXMLParams&gt;&lt;/data&gt;.
		/// Keys must be valid XML element names, since CreateElement sits outside the try and
		/// throws for any other name. InnerText escapes characters such as &lt; and &amp;.
		/// </summary>
		public string ConstructXMLVariableTag(Dictionary<string, string> ValuePair, string TagName)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement data = doc.CreateElement("data");
			doc.AppendChild(data);

			XmlElement node = doc.CreateElement(TagName);
			data.AppendChild(node);

			foreach (KeyValuePair<string, string> valuePair in ValuePair)
			{
				XmlElement element = doc.CreateElement(valuePair.Key);
				try
				{
					// A null value throws here, and the exception text is returned in place of the
					// XML, so the caller gets a string either way.
					element.InnerText = valuePair.Value.ToString();
					node.AppendChild(element);
				}
				catch (Exception e)
				{
					return e.ToString();// exceptions will return e.ToString()
				}
			}
			return doc.OuterXml;
		}

		#endregion
		/// <summary>
		/// The % binds before the +, so this is X + ((SecurityRandom * Y) % Z). For example, X =
		/// 10, Y = 7, Z = 100 and SecurityRandom = 42 give 10 + (294 % 100) = 104. Z must not be
		/// zero. The product wraps silently in unchecked uint arithmetic if it passes
		/// uint.MaxValue.
		/// </summary>
		public uint CalculateSecurityOffSet(uint SecurityRandom, uint X, uint Y, uint Z)
		{
			return (X + (SecurityRandom * Y) % Z);
		}
	}
}
