using System.Windows.Controls;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for Error.xaml
    /// </summary>
    public partial class Error : Page
    {
        /// <summary>
        /// Loads the XAML layout; this page holds no other logic.
        /// </summary>
        public Error()
        {
            InitializeComponent();
        }
    }
}
