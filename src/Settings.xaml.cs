/*
 * Page code-behind whose only logic is an input filter. It rejects any typed text containing a
 * non-digit, so the bound box takes digits only.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Page
    {
        public Settings()
        {
            InitializeComponent();
        }
        
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
