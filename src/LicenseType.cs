namespace LicenseManager
{
    /// <summary>
    /// Types of License that can be set
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// Not a valid Type
        /// </summary>
        Invalid = -1,
        /// <summary>
        /// Standalone Licence during Development
        /// </summary>
        Prototype = 0,
        /// <summary>
        /// Client/Server Network Licence for Deployment
        /// </summary>
        Production = 1
    }
}
