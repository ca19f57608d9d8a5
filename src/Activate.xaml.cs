/*
 * Page code-behind that turns typed input into a lowercase license code in UUID form. Preview
 * handlers filter keystrokes. TextChanged re-formats the whole text through FormatUUID and puts
 * the caret back. PreviewKeyDown moves the caret off a hyphen before Backspace or Delete acts. A
 * flag keeps the TextChanged handler from re-entering itself when it writes the formatted text
 * back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for Activate.xaml
    /// </summary>
    public partial class Activate : Page
    {
        /// <summary>
        /// True while textLicenseCode_TextChanged writes the formatted text back. Assigning Text
        /// raises TextChanged again, and this flag makes that nested call return at once.
        /// </summary>
        private bool _isUpdating;

        public Activate()
        {
            InitializeComponent();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Setting Handled to true cancels the input, so typed text that contains any non-digit
            // is rejected.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void textLicenseCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isUpdating)
                return;
            if (sender is TextBox textBox)
            {
                _isUpdating = true;
                
                var originalSelectionStart = textBox.SelectionStart;
                var originalText = textBox.Text;
                var formattedText = FormatUUID(originalText);
                
                // Calculate cursor position adjustment
                var lengthDifference = formattedText.Length - originalText.Length;
                
                textBox.Text = formattedText;
                
                // Adjust cursor position based on how many hyphens were added
                var newSelectionStart = originalSelectionStart + (lengthDifference > 0 ? 1 : 0);
                // The caret moves one place right only when formatting made the text longer, and
                // it is clamped to the new length. Example: typing the eighth digit leaves the
                // caret at 8 in "12345678", which becomes "12345678-", so the caret goes to 9,
                // past the hyphen.
                textBox.SelectionStart = Math.Min(newSelectionStart, textBox.Text.Length);
                
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Keeps only hex digits, lowercases them, cuts them to 32 and inserts hyphens in the
        /// 8-4-4-4-12 pattern, so a full code is 36 characters. A hyphen is added as soon as a
        /// group fills. Example: the 12 digits "1234567890ab" become "12345678-90ab-", so the next
        /// digit starts the third group.
        /// </summary>
        private string FormatUUID(string input)
        {
            // Remove any non-hex characters
            var hexOnly = Regex.Replace(input, @"[^a-fA-F0-9]", "").ToLower();
            
            // Limit to 32 characters
            if (hexOnly.Length > 32)
                hexOnly = hexOnly.Substring(0, 32);
            
            // Apply UUID formatting (8-4-4-4-12)
            if (hexOnly.Length > 23)
                return hexOnly.Substring(0, 8) + "-" + 
                       hexOnly.Substring(8, 4) + "-" + 
                       hexOnly.Substring(12, 4) + "-" + 
                       hexOnly.Substring(16, 4) + "-" + 
                       hexOnly.Substring(20);
            if (hexOnly.Length > 19)
                return hexOnly.Substring(0, 8) + "-" + 
                       hexOnly.Substring(8, 4) + "-" + 
                       hexOnly.Substring(12, 4) + "-" + 
                       hexOnly.Substring(16, 4) + "-" + 
                       hexOnly.Substring(20);
            if (hexOnly.Length > 15)
                return hexOnly.Substring(0, 8) + "-" + 
                       hexOnly.Substring(8, 4) + "-" + 
                       hexOnly.Substring(12, 4) + "-" + 
                       hexOnly.Substring(16);
            if (hexOnly.Length > 11)
                return hexOnly.Substring(0, 8) + "-" + 
                       hexOnly.Substring(8, 4) + "-" + 
                       hexOnly.Substring(12);
            if (hexOnly.Length > 7)
                return hexOnly.Substring(0, 8) + "-" + 
                       hexOnly.Substring(8);
            
            return hexOnly;
        }

        /// <summary>
        /// The match is not anchored, so input passes if it holds at least one hex digit. Any other
        /// characters that get through are removed by FormatUUID when the text changes.
        /// </summary>
        private void textLicenseCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allow hex characters only
            e.Handled = !Regex.IsMatch(e.Text, @"[a-fA-F0-9]");
        }

        private void textLicenseCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Handle backspace and delete keys properly with hyphens
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    var caretIndex = textBox.SelectionStart;
                    // If the character left of the caret is a hyphen, the caret steps left before
                    // the key takes effect. Example: with the caret at 9 in "12345678-", it moves
                    // to 8, so Backspace removes the "8" instead of the hyphen that formatting
                    // would add back. The caretIndex > 0 test keeps the index in range.
                    if (caretIndex > 0 && textBox.Text[caretIndex - 1] == '-')
                    {
                        textBox.SelectionStart = Math.Max(0, caretIndex - 1);
                    }
                }
            }
        }
    }
}
