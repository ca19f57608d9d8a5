/*
 * Event data that carries a single integer, EventID, which can be set after construction.
 */
using System;

namespace LicenseManager
{
    internal class LicenseManagerEventArgs : EventArgs
    {
        public int EventID { get; set; }

        public LicenseManagerEventArgs()
        {

        }
    }
}
