using System;
using System.Collections.Generic;
using System.Linq;
using Pokemon_Mystery_Gift_Editor.Properties;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// The Generation 4 character table (data/gen4-chars.tsv) in both directions.
    /// </summary>
    public static class Characters
    {
        /// <summary>
        /// Code to character.
        /// </summary>
        public static readonly Dictionary<int, char> CharTable = new Dictionary<int, char>();
        /// <summary>
        /// Character to code. ♂ and ♀ have a full-width and a half-width code; the half-width one,
        /// which comes later in the table, is kept. ' and " type the codes of ’ and ”.
        /// </summary>
        public static readonly Dictionary<char, int> CharTable2 = new Dictionary<char, int>();

        static Characters()
        {
            foreach (string[] row in Resources.GetTable("gen4-chars.tsv"))
            {
                int code = Convert.ToInt32(row[0], 16);
                CharTable[code] = row[1][0];
                CharTable2[row[1][0]] = code;
            }
            CharTable2['\''] = CharTable2['’'];
            CharTable2['"'] = CharTable2['”'];
        }

        /// <summary>
        /// Decodes codes up to the 0xFFFF terminator, or up to a 0x0000 (the code of no character,
        /// which fills empty fields). 0xE000 is a line break, and a code missing from the table
        /// shows as '?'.
        /// </summary>
        internal static string GetString(IEnumerable<int> codes)
        {
            string text = "";
            foreach (int code in codes.TakeWhile(code => code != 0xFFFF && code != 0))
            {
                char character;
                text += code == 0xE000 ? "\r\n" : (CharTable.TryGetValue(code, out character) ? character.ToString() : "?");
            }
            return text;
        }

        /// <summary>
        /// Encodes text into a field of the given number of codes: the text, cut so the 0xFFFF
        /// terminator fits, then the terminator and the fill code. A line break ("\r\n") is
        /// 0xE000. Characters without a code throw InvalidCharactersException.
        /// </summary>
        internal static int[] GetCodes(string text, int length, int fill)
        {
            text = text.Replace("\r\n", "\n");
            char[] invalidCharacters = text.Where(character => character != '\n' && !CharTable2.ContainsKey(character)).Distinct().ToArray();
            if (invalidCharacters.Length > 0)
                throw new InvalidCharactersException("The text contains characters that have no code.", invalidCharacters);

            int[] codes = Enumerable.Repeat(fill, length).ToArray();
            int count = Math.Min(text.Length, length - 1);
            for (int i = 0; i < count; i++)
                codes[i] = text[i] == '\n' ? 0xE000 : CharTable2[text[i]];
            codes[count] = 0xFFFF;
            return codes;
        }
    
        /// <summary>
        /// Reads count 16-bit little-endian codes from offset.
        /// </summary>
        internal static int[] ReadCodes(byte[] data, int offset, int count)
        {
            return Enumerable.Range(0, count).Select(i => (int)BitConverter.ToUInt16(data, offset + 2 * i)).ToArray();
        }

        /// <summary>
        /// Writes the codes as 16-bit little-endian words from offset.
        /// </summary>
        internal static void WriteCodes(byte[] data, int offset, IEnumerable<int> codes)
        {
            int i = 0;
            foreach (int code in codes)
            {
                BitConverter.GetBytes((ushort)code).CopyTo(data, offset + 2 * i++);
            }
        }
    }
}
