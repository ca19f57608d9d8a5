using System.Windows.Controls;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for Info.xaml
    /// </summary>
    public partial class Info : Page
    {
        public Info()
        {
            // The three named text blocks are not filled by this class.
            InitializeComponent();
        }
    }
}
