/*
 * Modal choice dialog. Each of the two mode buttons sets DialogResult to true and stores one entry
 * of LicenseHelper.MODE, which callers read back through Mode. The close button sets DialogResult
 * to false and leaves Mode empty. The title grid lets the user drag the window.
 */
using System.Windows;
using System.Windows.Input;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for ModeSelectorDialog.xaml
    /// </summary>
    public partial class ModeSelectorDialog : Window
    {
        private string mode = "";

        public ModeSelectorDialog()
        {
            InitializeComponent();
        }

        private void ButtonZbi_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            mode = LicenseHelper.MODE[0];
        }

        private void ButtonZPoints_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            mode = LicenseHelper.MODE[1];
        }

        public string Mode => mode;

        private void GridTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is pressed, hence the check.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
