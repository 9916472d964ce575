/*
 * Builds a picker with one button for each distinct character in the table that is neither a
 * letter nor a digit. Each click appends that character to the text box, and SelectedSymbols
 * returns the text box contents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for Symbols.xaml: offers the characters of a table that are neither
    /// letters nor digits; each click appends one to the selection.
    /// </summary>
    public partial class Symbols : Window
    {
        public Symbols(Dictionary<int, char> charTable)
        {
            InitializeComponent();

            // Distinct gives one button per character even when several codes map to the same
            // character.
            foreach (char symbol in charTable.Values.Where(character => !char.IsLetterOrDigit(character)).Distinct())
            {
                Button button = new Button();
                button.Content = symbol.ToString();
                button.MinWidth = 24;
                button.Margin = new Thickness(1);
                button.Click += (sender, e) => textBoxSelectedSymbols.Text += (string)((Button)sender).Content;
                wrapPanelSymbols.Children.Add(button);
            }
        }

        public string SelectedSymbols
        {
            get { return textBoxSelectedSymbols.Text; }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns true, which tells the caller to use SelectedSymbols; Cancel
            // makes it return false.
            DialogResult = true;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
