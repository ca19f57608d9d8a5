namespace LicenseManager
{
    /// <summary>
    /// Different Check Licence Types
    /// </summary>
    public enum LicStatusQueryType
    {
        /// <summary>
        /// Check License
        /// </summary>
        Configure=1,

        /// <summary>
        /// Activate License
        /// </summary>
        Activate=2,
    }
}
