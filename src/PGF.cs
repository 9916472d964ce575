using System;
using System.Collections.Generic;
using System.Linq;
using Pokemon_Mystery_Gift_Editor.Properties;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Holds one 204-byte Black/White wonder card. PGFControl reads and writes it by offset, so
    /// this class offers numbers and strings at any offset, plus the tables of known values.
    /// </summary>
    public class PGF
    {
        /// <summary>
        /// Layout as far as this class uses it: the title at 96 (74 bytes) and the card type at
        /// 179 (0 for an empty slot).
        /// </summary>
        public const int _PGF_Length = 204;
        const int _PGF_Title = 96;
        const int _PGF_Title_Length = 74;
        const int _PGF_CardType = 179;
        const char _PGF_Male = '\u246D';
        const char _PGF_Female = '\u246E';

        #region Tables of known values
        public static readonly Dictionary<int, string> CardTypes = new Dictionary<int, string>
        {
            { 0, "Empty" }, { 1, "Pokémon" }, { 2, "Item" }, { 3, "Power" }
        };
        public static readonly Dictionary<int, string> Ribbons1 = new Dictionary<int, string>
        {
            { 0, "None" }, { 1, "Country Ribbon" }, { 2, "National Ribbon" }, { 4, "Earth Ribbon" }, { 8, "World Ribbon" },
            { 16, "Classic Ribbon" }, { 32, "Premier Ribbon" }, { 64, "Event Ribbon" }, { 128, "Birthday Ribbon" }
        };
        public static readonly Dictionary<int, string> GiftTypes = new Dictionary<int, string>
        {
            { 0, "None" }, { 1, "Item" }, { 2, "Pokémon" }, { 3, "Power" }
        };
        public static readonly Dictionary<int, string> Species = Enumerable.Range(1, 649).ToDictionary(id => id, id => Functions.GetPokemonName((ushort)id));
        public static readonly Dictionary<int, string> Genders = new Dictionary<int, string>
        {
            { 0, "Male" }, { 1, "Female" }, { 2, "Random" }
        };
        public static readonly Dictionary<int, string> Natures = Enumerable.Range(0, 25).Concat(new int[] { 0xFF })
            .ToDictionary(id => id, id => id == 0xFF ? "Random" : ((Enums.PokemonNature)id).ToString());
        public static readonly Dictionary<int, string> AbilitySelections = new Dictionary<int, string>
        {
            { 0, "First ability" }, { 1, "Second ability" }, { 2, "Hidden ability" }, { 3, "Random (first or second)" }, { 4, "Random (any of the three)" }
        };
        public static readonly Dictionary<int, string> OTGenders = new Dictionary<int, string>
        {
            { 0, "Male" }, { 1, "Female" }
        };
        public static readonly Dictionary<int, string> Locations = Resources.GetTable("gen5-locations.tsv").ToDictionary(row => Convert.ToInt32(row[0]), row => row[1]);
        public static readonly Dictionary<int, string> HomeTowns = new Dictionary<int, string>
        {
            { 0, "The game that receives it" }, { 1, "Sapphire" }, { 2, "Ruby" }, { 3, "Emerald" }, { 4, "FireRed" }, { 5, "LeafGreen" },
            { 7, "HeartGold" }, { 8, "SoulSilver" }, { 10, "Diamond" }, { 11, "Pearl" }, { 12, "Platinum" }, { 15, "Colosseum/XD" },
            { 20, "White" }, { 21, "Black" }
        };
        public static readonly Dictionary<int, string> OriginalLanguages = new Dictionary<int, string>
        {
            { 0, "The game's own" }, { 1, "Japanese" }, { 2, "English" }, { 3, "French" }, { 4, "Italian" }, { 5, "German" },
            { 7, "Spanish" }, { 8, "Korean" }
        };
        #endregion

        byte[] rawData = new byte[_PGF_Length];
        byte[] rawData_bak = new byte[_PGF_Length];
        public PGF() {}
        public PGF(byte[] rawData)
        {
            SetPGF(rawData);
            ResetChanged();
        }

        public string FileName { get; set; }
        public byte[] RawData
        {
            get { return rawData; }
        }
        /// <summary>
        /// Whether the data differs from what it was when loaded or last saved.
        /// </summary>
        public bool HasChanged
        {
            get { return !Functions.ByteEquals(rawData, rawData_bak); }
        }
        public void ResetChanged()
        {
            rawData.CopyTo(rawData_bak, 0);
        }
        /// <summary>
        /// The card title, or "Empty" for an empty slot.
        /// </summary>
        public string Name
        {
            get { return GetRawDataUInt(_PGF_CardType, 1) == 0 ? "Empty" : GetRawDataString(_PGF_Title, _PGF_Title_Length); }
        }

        /// <summary>
        /// Replaces the data; a wrong length throws before anything changes.
        /// </summary>
        public void SetPGF(byte[] rawData)
        {
            if (rawData.Length != _PGF_Length)
            {
                throw new FileSizeMismatchException("The Mystery Gift file for Black/White doesn't have the correct size.", (long)rawData.Length, (long)_PGF_Length);
            }
            rawData.CopyTo(this.rawData, 0);
        }

        #region Numbers and strings by offset
        /// <summary>
        /// A little-endian number of 1, 2 or 4 bytes.
        /// </summary>
        public uint GetRawDataUInt(int offset, int length)
        {
            uint value = 0;
            for (int i = 0; i < length; i++)
            {
                value |= (uint)rawData[offset + i] << (8 * i);
            }
            return value;
        }
        public void SetRawDataUInt(int offset, int length, uint value)
        {
            for (int i = 0; i < length; i++)
            {
                rawData[offset + i] = (byte)(value >> (8 * i));
            }
        }
        public void SetRawDataInt(int offset, int length, int value)
        {
            SetRawDataUInt(offset, length, (uint)value);
        }
        /// <summary>
        /// Generation 5 text: UTF-16LE up to 0xFFFF or 0x0000, with ♂ and ♀ stored as U+246D and
        /// U+246E.
        /// </summary>
        public string GetRawDataString(int offset, int byteLength)
        {
            string text = "";
            for (int i = 0; i < byteLength / 2; i++)
            {
                char character = (char)GetRawDataUInt(offset + 2 * i, 2);
                if (character == '\uFFFF' || character == '\0')
                    break;
                text += character == _PGF_Male ? '♂' : (character == _PGF_Female ? '♀' : character);
            }
            return text;
        }
        /// <summary>
        /// Stores the text cut so the 0xFFFF terminator fits, then fills the field with 0xFFFF.
        /// A character that takes two code units, or a terminator value, cannot be stored: it
        /// throws InvalidCharactersException and the data stays as it was.
        /// </summary>
        public void SetRawDataString(int offset, int byteLength, string text)
        {
            char[] invalidCharacters = text.Where(character => char.IsSurrogate(character) || character == '\uFFFF' || character == '\0').Distinct().ToArray();
            if (invalidCharacters.Length > 0)
            {
                throw new InvalidCharactersException("The text contains characters that cannot be stored.", invalidCharacters);
            }

            int length = byteLength / 2;
            for (int i = 0; i < length; i++)
            {
                char character = i < Math.Min(text.Length, length - 1) ? text[i] : '\uFFFF';
                character = character == '♂' ? _PGF_Male : (character == '♀' ? _PGF_Female : character);
                SetRawDataUInt(offset + 2 * i, 2, character);
            }
        }
        #endregion

        /// <summary>
        /// Checks the card for obvious signs of tamper. An empty slot (card type 0) that still
        /// holds other bytes is cleared; a card type other than 0 to 3 fails and is reported.
        /// </summary>
        /// <param name="contentsChanged">Whether contents that may make the file not work in game were cleaned.</param>
        /// <returns>Whether or not the card passed the tests</returns>
        public bool CheckSave(out bool contentsChanged)
        {
            contentsChanged = false;
            uint cardType = GetRawDataUInt(_PGF_CardType, 1);
            if (cardType > 3)
            {
                System.Windows.Forms.MessageBox.Show("The card type " + cardType + " is not a known card type (1 Pokémon, 2 item, 3 power), so the card would not work in the game. Nothing was saved.",
                    "Invalid Wonder Card", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            if (cardType == 0 && rawData.Any(value => value != 0))
            {
                Array.Clear(rawData, 0, rawData.Length);
                contentsChanged = true;
            }
            return true;
        }
    }
}
