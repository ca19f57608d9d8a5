/*
 * Opens a URL with the shell's default handler, such as the browser, and does nothing on systems
 * other than Windows.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LicenseManager
{
    public static class Link
    {
        public static void OpenInBrowser(string url)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true, });
            }
        }
    }
}
