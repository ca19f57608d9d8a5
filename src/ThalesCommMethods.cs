/*
 * Declares the native entry points of ThalesCommLib.dll, all with the cdecl calling convention.
 * Initialize yields an opaque handle that every other method takes as its first argument, so it
 * must be called first, and UnInitialize receives that handle at the end. Strings go in as ANSI
 * pointers, text comes back through caller-supplied StringBuilder buffers, and most calls return
 * an Int32 status.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LicenseManager
{
    /// <summary>
    /// Wrapper class for all the unmanaged dlls
    /// </summary>
    public static class ThalesCommMethods
    {
        #region Thales Comm Methods
        /// <summary>
        /// isProdServer is marshalled as a 4-byte Win32 BOOL, the P/Invoke default for bool.
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Initialize(bool isProdServer);

        /// <summary>
        /// Takes the handle returned by Initialize, closing the pair of calls.
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnInitialize(IntPtr t);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SearchPKIDWrapper(IntPtr t, [MarshalAs(UnmanagedType.LPStr)] string pkID, [Out] StringBuilder response, ref Int32 length);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SearchActivationWrapper(IntPtr t, [MarshalAs(UnmanagedType.LPStr)] string pkID, [MarshalAs(UnmanagedType.LPStr)] string deviceID, [MarshalAs(UnmanagedType.LPStr)] string deviceName);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetQuantityDetailsWrapper(IntPtr t, ref Int32 total, ref Int32 available);

        /// <summary>
        /// The pointer and size filled here are the values FreeFeatureListWrapper takes, so the
        /// list must be read before those two are passed to it.
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetFeatureListWrapper(IntPtr t, out IntPtr arrFeatures, ref Int32 size);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FreeFeatureListWrapper(IntPtr t, IntPtr arrFeatures, Int32 size);

        /// <summary>
        /// An [Out] StringBuilder is passed as a buffer of its current capacity, so the caller sets
        /// the capacity before the call, for example new StringBuilder(100).
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CheckNValidateFeatureWrapper(IntPtr t, [Out] StringBuilder featureName);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ActivateLicenceWrapper(IntPtr t, [MarshalAs(UnmanagedType.LPStr)] string pkID, [MarshalAs(UnmanagedType.LPStr)] string actComments, [MarshalAs(UnmanagedType.LPStr)] string cusDevName, [MarshalAs(UnmanagedType.LPStr)] string cusDevID);

        /// <summary>
        /// The native int result is read as LicenseType: -1 Invalid, 0 Prototype, 1 Production. Any
        /// other value still casts without error.
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern LicenseType GetLicenseTypeWrapper(IntPtr t, [Out] StringBuilder featureName);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetExpiryWrapper(IntPtr t, [Out] StringBuilder value);

        /// <summary>
        /// licQueryType is passed as its underlying int, 1 for Configure or 2 for Activate.
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CheckLicenseStatusWrapper(IntPtr t, LicStatusQueryType licQueryType);

        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetErrorDetailsWrapper(IntPtr t, [Out] StringBuilder value);

        /// <summary>
        /// errType is passed as its int value, from 0 for Status through 3 for LicenseValidation.
        /// </summary>
        [DllImport("ThalesCommLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSpecificErrorDetailsWrapper(IntPtr t, ErrorType errType, [Out] StringBuilder value);
        #endregion 
    }
}
