/*
 * Code-behind for the dashboard page: it only builds its XAML components, and its load handler
 * does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for DashBoard.xaml
    /// </summary>
    public partial class DashBoard : Page
    {
        public DashBoard()
        {
            InitializeComponent();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
