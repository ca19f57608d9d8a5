/*
 * Lets only one copy of the application keep running: at startup it counts the processes that have
 * this process's name and shuts down when there is more than one.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void AppOnStartup(object sender, StartupEventArgs e)
        {

            Process proc = Process.GetCurrentProcess();
            int count = Process.GetProcesses().Where(p =>
                    p.ProcessName == proc.ProcessName).Count();

            // The count includes this process itself, so a second instance sees 2 and exits.
            if (count > 1)
            {
                Application.Current.Shutdown();
            }
        }
    }


}
