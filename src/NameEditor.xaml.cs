/*
 * Lets the user edit a fixed-length name held as an array of 16-bit character codes, either as
 * text or as a low and a high byte for each code. The constructor takes the code array, and the
 * Initialized handler splits each code into its byte boxes and then decodes them into the text
 * box. Each change handler converts its side to the other. Characters.CharTable maps codes to
 * characters, Characters.CharTable2 maps characters to codes, and 0xFFFF ends the name. The shared
 * isUpdating flag stops the two handlers from re-entering each other, and after OK the textBytes
 * and text fields hold the result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaction logic for NameEditor.xaml
    /// </summary>
    public partial class NameEditor : Window
    {
        /// <summary>
        /// Set while one view is being written from the other; each change handler returns at once
        /// while it is set, so writing the text box or the byte boxes does not start a reverse
        /// conversion.
        /// </summary>
        private bool isUpdating;

        /// <summary>
        /// The codes being edited, with 0xFFFF after the last character. Every edit replaces the
        /// field with a new array, so the array passed to the constructor is never written and
        /// results must be read from this field.
        /// </summary>
        public int[] textBytes = new int[11];
        /// <summary>
        /// Text form of the current codes, kept in step with textBytes by both change handlers.
        /// </summary>
        public string text = "";

        public NameEditor(int[] textBytes)
        {
            // Assigned before InitializeComponent because the Initialized event, raised while the
            // XAML loads, runs Window_Initialized, which reads this array.
            this.textBytes = textBytes;

            InitializeComponent();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            isUpdating = true;

            textBoxText.FontFamily = Functions.GetFontFamilyFromResource("Pokemon DPPt");
            textBoxText.FontSize = 16;

            // The last slot is kept for the 0xFFFF terminator, so an 11-entry array allows 10
            // typed characters.
            textBoxText.MaxLength = textBytes.Length - 1;

            // Box a gets the low byte and box b the high byte of each code, e.g. 0x0123 gives a =
            // 0x23 and b = 0x01. An array shorter than 11 throws at the first missing index; the
            // empty catch swallows it and leaves the later boxes unchanged.
            try
            {
                numericTextBox1a.Value = textBytes[0] & 0xFF;
                numericTextBox1b.Value = (textBytes[0] >> 8) & 0xFF;
                numericTextBox2a.Value = textBytes[1] & 0xFF;
                numericTextBox2b.Value = (textBytes[1] >> 8) & 0xFF;
                numericTextBox3a.Value = textBytes[2] & 0xFF;
                numericTextBox3b.Value = (textBytes[2] >> 8) & 0xFF;
                numericTextBox4a.Value = textBytes[3] & 0xFF;
                numericTextBox4b.Value = (textBytes[3] >> 8) & 0xFF;
                numericTextBox5a.Value = textBytes[4] & 0xFF;
                numericTextBox5b.Value = (textBytes[4] >> 8) & 0xFF;
                numericTextBox6a.Value = textBytes[5] & 0xFF;
                numericTextBox6b.Value = (textBytes[5] >> 8) & 0xFF;
                numericTextBox7a.Value = textBytes[6] & 0xFF;
                numericTextBox7b.Value = (textBytes[6] >> 8) & 0xFF;
                numericTextBox8a.Value = textBytes[7] & 0xFF;
                numericTextBox8b.Value = (textBytes[7] >> 8) & 0xFF;
                numericTextBox9a.Value = textBytes[8] & 0xFF;
                numericTextBox9b.Value = (textBytes[8] >> 8) & 0xFF;
                numericTextBox10a.Value = textBytes[9] & 0xFF;
                numericTextBox10b.Value = (textBytes[9] >> 8) & 0xFF;
                numericTextBox11a.Value = textBytes[10] & 0xFF;
                numericTextBox11b.Value = (textBytes[10] >> 8) & 0xFF;
            }
            catch { }

            // Cleared before the call below, which would otherwise return at once; passing nulls
            // runs the byte-to-text conversion so the text box shows the loaded name.
            isUpdating = false;

            numericTextBoxBytes_ValueChanged(null, null);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns true, after which textBytes and text can be read.
            DialogResult = true;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void radioButtonModes_Checked(object sender, RoutedEventArgs e)
        {
            // Skipped until the window has loaded, since Checked can fire while the XAML is still
            // being built and later controls do not exist yet.
            if (IsLoaded)
            {
                textBoxText.IsEnabled = radioButtonText.IsChecked == true;
                buttonTextSymbols.IsEnabled = radioButtonText.IsChecked == true;
                labelTextInfo.IsEnabled = radioButtonText.IsChecked == true;

                // Byte pair n is enabled only in byte mode and only when the array has at least n
                // entries, so pairs past the end of a short array stay disabled.
                numericTextBox1a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 1;
                numericTextBox1b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 1;
                numericTextBox2a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 2;
                numericTextBox2b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 2;
                numericTextBox3a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 3;
                numericTextBox3b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 3;
                numericTextBox4a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 4;
                numericTextBox4b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 4;
                numericTextBox5a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 5;
                numericTextBox5b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 5;
                numericTextBox6a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 6;
                numericTextBox6b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 6;
                numericTextBox7a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 7;
                numericTextBox7b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 7;
                numericTextBox8a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 8;
                numericTextBox8b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 8;
                numericTextBox9a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 9;
                numericTextBox9b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 9;
                numericTextBox10a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 10;
                numericTextBox10b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 10;
                numericTextBox11a.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 11;
                numericTextBox11b.IsEnabled = radioButtonBytes.IsChecked == true && textBytes.Length >= 11;
            }
        }

        private void textBoxText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isUpdating) return;
            isUpdating = true;

            // Slots the loop below does not reach stay 0.
            int[] bytes = new int[textBytes.Length];

            // Writes one code per character and then one 0xFFFF terminator, stopping at the
            // array's length. For example, "AB" in 11 slots fills slots 0 and 1, puts 0xFFFF in
            // slot 2 and leaves slots 3 to 10 at 0. Characters past the array's end are not
            // encoded.
            for (int i = 0; i < textBoxText.Text.Length + 1 && i < bytes.Length; i++)
            {
                int character = 0;
                if (i < textBoxText.Text.Length)
                {
                    char c = textBoxText.Text[i];
                    // A character missing from the table is stored as '?', as codes missing from
                    // it are shown.
                    if (!Characters.CharTable2.ContainsKey(c))
                        c = '?';
                    // The table code's bytes are swapped here and swapped back when split into the
                    // boxes below, so box a still gets the code's low byte: table code 0x0123
                    // becomes 0x2301, giving a = 0x23 and b = 0x01, and the rebuild gives 0x0123
                    // again.
                    character = ((Characters.CharTable2[c] >> 8) & 0xFF) + ((Characters.CharTable2[c] & 0xFF) << 8);
                }
                else
                    character = 0xFFFF;
                bytes[i] = character;
            }

            // An array shorter than 11 throws at the first missing slot; the empty catch leaves
            // the later boxes as they were.
            try
            {
                numericTextBox1a.Value = (bytes[0] >> 8) & 0xFF;
                numericTextBox1b.Value = bytes[0] & 0xFF;
                numericTextBox2a.Value = (bytes[1] >> 8) & 0xFF;
                numericTextBox2b.Value = bytes[1] & 0xFF;
                numericTextBox3a.Value = (bytes[2] >> 8) & 0xFF;
                numericTextBox3b.Value = bytes[2] & 0xFF;
                numericTextBox4a.Value = (bytes[3] >> 8) & 0xFF;
                numericTextBox4b.Value = bytes[3] & 0xFF;
                numericTextBox5a.Value = (bytes[4] >> 8) & 0xFF;
                numericTextBox5b.Value = bytes[4] & 0xFF;
                numericTextBox6a.Value = (bytes[5] >> 8) & 0xFF;
                numericTextBox6b.Value = bytes[5] & 0xFF;
                numericTextBox7a.Value = (bytes[6] >> 8) & 0xFF;
                numericTextBox7b.Value = bytes[6] & 0xFF;
                numericTextBox8a.Value = (bytes[7] >> 8) & 0xFF;
                numericTextBox8b.Value = bytes[7] & 0xFF;
                numericTextBox9a.Value = (bytes[8] >> 8) & 0xFF;
                numericTextBox9b.Value = bytes[8] & 0xFF;
                numericTextBox10a.Value = (bytes[9] >> 8) & 0xFF;
                numericTextBox10b.Value = bytes[9] & 0xFF;
                numericTextBox11a.Value = (bytes[10] >> 8) & 0xFF;
                numericTextBox11b.Value = bytes[10] & 0xFF;
            }
            catch { }

            // Rebuilds each code as (b << 8) + a from the boxes, so textBytes holds exactly what
            // the boxes show.
            try
            {
                bytes[0] = (Convert.ToInt32(numericTextBox1b.Value) << 8) + Convert.ToInt32(numericTextBox1a.Value);
                bytes[1] = (Convert.ToInt32(numericTextBox2b.Value) << 8) + Convert.ToInt32(numericTextBox2a.Value);
                bytes[2] = (Convert.ToInt32(numericTextBox3b.Value) << 8) + Convert.ToInt32(numericTextBox3a.Value);
                bytes[3] = (Convert.ToInt32(numericTextBox4b.Value) << 8) + Convert.ToInt32(numericTextBox4a.Value);
                bytes[4] = (Convert.ToInt32(numericTextBox5b.Value) << 8) + Convert.ToInt32(numericTextBox5a.Value);
                bytes[5] = (Convert.ToInt32(numericTextBox6b.Value) << 8) + Convert.ToInt32(numericTextBox6a.Value);
                bytes[6] = (Convert.ToInt32(numericTextBox7b.Value) << 8) + Convert.ToInt32(numericTextBox7a.Value);
                bytes[7] = (Convert.ToInt32(numericTextBox8b.Value) << 8) + Convert.ToInt32(numericTextBox8a.Value);
                bytes[8] = (Convert.ToInt32(numericTextBox9b.Value) << 8) + Convert.ToInt32(numericTextBox9a.Value);
                bytes[9] = (Convert.ToInt32(numericTextBox10b.Value) << 8) + Convert.ToInt32(numericTextBox10a.Value);
                bytes[10] = (Convert.ToInt32(numericTextBox11b.Value) << 8) + Convert.ToInt32(numericTextBox11a.Value);
            }
            catch { }
            // A new array replaces the field, so the array the dialog was opened with is left as
            // it was.
            textBytes = bytes;

            text = textBoxText.Text;
            isUpdating = false;
        }

        /// <summary>
        /// Also called directly at start-up with null arguments to fill the text box from the
        /// loaded bytes.
        /// </summary>
        private void numericTextBoxBytes_ValueChanged(object sender, EventArgs e)
        {
            if (isUpdating) return;
            isUpdating = true;

            // Sized like the current array; entries the try block does not reach stay 0.
            int[] bytes = new int[textBytes.Length];

            try
            {
                bytes[0] = (Convert.ToInt32(numericTextBox1b.Value) << 8) + Convert.ToInt32(numericTextBox1a.Value);
                bytes[1] = (Convert.ToInt32(numericTextBox2b.Value) << 8) + Convert.ToInt32(numericTextBox2a.Value);
                bytes[2] = (Convert.ToInt32(numericTextBox3b.Value) << 8) + Convert.ToInt32(numericTextBox3a.Value);
                bytes[3] = (Convert.ToInt32(numericTextBox4b.Value) << 8) + Convert.ToInt32(numericTextBox4a.Value);
                bytes[4] = (Convert.ToInt32(numericTextBox5b.Value) << 8) + Convert.ToInt32(numericTextBox5a.Value);
                bytes[5] = (Convert.ToInt32(numericTextBox6b.Value) << 8) + Convert.ToInt32(numericTextBox6a.Value);
                bytes[6] = (Convert.ToInt32(numericTextBox7b.Value) << 8) + Convert.ToInt32(numericTextBox7a.Value);
                bytes[7] = (Convert.ToInt32(numericTextBox8b.Value) << 8) + Convert.ToInt32(numericTextBox8a.Value);
                bytes[8] = (Convert.ToInt32(numericTextBox9b.Value) << 8) + Convert.ToInt32(numericTextBox9a.Value);
                bytes[9] = (Convert.ToInt32(numericTextBox10b.Value) << 8) + Convert.ToInt32(numericTextBox10a.Value);
                bytes[10] = (Convert.ToInt32(numericTextBox11b.Value) << 8) + Convert.ToInt32(numericTextBox11a.Value);
            }
            catch { }

            // This local hides the text field; the field is set from it below.
            string text = "";

            for (int i = 0; i < bytes.Length; i++)
            {
                // Decoding stops at the first code of 0xFFFF or more, so codes after the
                // terminator are ignored; codes missing from CharTable appear as '?'.
                if (bytes[i] >= 0xFFFF) break;

                char c = '?';
                if (Characters.CharTable.ContainsKey(bytes[i]))
                    c = Characters.CharTable[bytes[i]];

                text += c;
            }

            // Setting Text raises TextChanged, but isUpdating makes that handler return, so the
            // codes just read are not re-encoded from the text.
            textBoxText.Text = text;
            textBytes = bytes;
            this.text = text;

            isUpdating = false;
        }

        private void buttonTextSymbols_Click(object sender, RoutedEventArgs e)
        {
            // Offers the characters from CharTable in a dialog owned by this window.
            Symbols symbols = new Symbols(Characters.CharTable);
            symbols.Owner = this;

            if (symbols.ShowDialog() == true)
            {
                // Inserts the chosen symbols at the caret without replacing any selection. Setting
                // Text raises TextChanged, which encodes the new text into the codes and byte
                // boxes. MaxLength does not limit text set in code, so the result can be longer
                // than the array holds.
                textBoxText.Text = textBoxText.Text.Insert(textBoxText.SelectionStart, symbols.SelectedSymbols);
            }
        }
    }
}
