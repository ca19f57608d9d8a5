using LicenseManager;
using Microsoft.Win32;
using System;
using System.Security.Cryptography;

namespace LicenseManager
{
    #region Enumerations
    /// <summary>
    /// Buffer sizes required by the character buffers for respective variables
    /// </summary>
    public enum BUFFERSIZES
    {
        /// <summary>
        /// Max size for a feature name
        /// </summary>
        FeatureName = 100,
        /// <summary>
        /// Max Default Buff for all other character buffers
        /// </summary>
        MaxBuffDefault = 260
    }
    /// <summary>
    /// Error Types
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// These values are passed as plain integers to GetSpecificErrorDetailsWrapper, so
        /// renumbering them changes what the native library receives.
        /// </summary>
        Status = 0,
        Connection = 1,
        License = 2,
        LicenseValidation = 3
    };
    /// <summary>
    /// Return values of the IRalvevex calls
    /// </summary>
    public enum OutputReturnValue
    {
        /// <summary>
        /// Every IRalvevex call returns 0 on success
        /// </summary>
        SUCCESS = 0
    };
    #endregion
}
