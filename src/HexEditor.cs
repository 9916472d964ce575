using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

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

        private string GetDigits()
        {
            return new string(Text.Where(character => !char.IsWhiteSpace(character)).ToArray());
        }
    }
}
