using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// A text box that shows bytes as hex digits, two per byte, eight bytes a line.
    /// </summary>
    public class HexEditor : TextBox
    {
        private byte[] hexData = new byte[0];

        public HexEditor()
        {
            AcceptsReturn = true;
            FontFamily = new System.Windows.Media.FontFamily("Courier New");
        }

        /// <summary>
        /// Reading parses the text back into as many bytes as were last set; a byte whose two
        /// digits are missing or don't parse keeps its previous value.
        /// </summary>
        public byte[] HexData
        {
            get
            {
                string digits = GetDigits();
                byte[] data = (byte[])hexData.Clone();
                for (int i = 0; i < data.Length && 2 * i + 2 <= digits.Length; i++)
                {
                    byte value;
                    if (byte.TryParse(digits.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                        data[i] = value;
                }
                return data;
            }
            set
            {
                hexData = (byte[])value.Clone();
                // Text that already reads as these bytes is left as typed, so typing into it does
                // not move the caret.
                if (GetDigits().Length == 2 * hexData.Length && Functions.ByteEquals(HexData, hexData))
                    return;
                Text = string.Join("\r\n", Enumerable.Range(0, (hexData.Length + 7) / 8)
                    .Select(line => string.Join(" ", hexData.Skip(8 * line).Take(8).Select(data => data.ToString("X2")))));
            }
        }

        /// <summary>
        /// Typing overwrites: a hex digit replaces the digit at the caret (or the next one after
        /// spaces and line breaks), so every other byte keeps its place. Other characters are
        /// not taken.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = true;
            int index = SelectionStart;
            while (index < Text.Length && char.IsWhiteSpace(Text[index]))
                index++;
            if (e.Text.Length != 1 || !Uri.IsHexDigit(e.Text[0]) || index >= Text.Length)
                return;
            Text = Text.Substring(0, index) + char.ToUpperInvariant(e.Text[0]) + Text.Substring(index + 1);
            SelectionStart = index + 1;
        }

        /// <summary>
        /// Deleting a digit would shift every later byte, so Backspace and Delete are not taken.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
                e.Handled = true;
            else
                base.OnPreviewKeyDown(e);
        }

        private string GetDigits()
        {
            return new string(Text.Where(character => !char.IsWhiteSpace(character)).ToArray());
        }
    }
}
