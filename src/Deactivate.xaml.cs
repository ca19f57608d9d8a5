/*
 * Code-behind for a WPF page that loads its markup-defined components and rejects typed text
 * containing anything other than digits.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for Deactivate.xaml
    /// </summary>
    public partial class Deactivate : Page
    {
        public Deactivate()
        {
            InitializeComponent();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {

        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Setting Handled cancels the input, so "4a" is rejected while "42" passes through.
            e.Handled = regex.IsMatch(e.Text); 
        }
    }
}
