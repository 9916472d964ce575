using System;
using System.Linq;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// A 236-byte Generation 4 party Pokémon. The data is kept decrypted; RawData encrypts it as
    /// gifts and .bin files store it, RawDataDecrypted is the plain form of a .pkm file.
    /// </summary>
    public class PKM
    {
        /// <summary>
        /// Layout of the plain data. Bytes 0x08-0x87 are the four 32-byte blocks A to D that the
        /// encryption shuffles, 0x88-0xEB the party data.
        /// </summary>
        const int _PKM_Length = 236;
        const int _PKM_PID = 0x0;
        const int _PKM_Checksum = 0x6;
        const int _PKM_Blocks = 0x8;
        const int _PKM_BlockLength = 0x20;
        const int _PKM_PartyData = 0x88;
        const int _PKM_Species = 0x8;
        const int _PKM_HeldItem = 0xA;
        const int _PKM_OTID = 0xC;
        const int _PKM_OTSID = 0xE;
        const int _PKM_Exp = 0x10;
        const int _PKM_Friendship = 0x14;
        const int _PKM_Moves = 0x28;
        const int _PKM_PP = 0x30;
        const int _PKM_PPUp = 0x34;
        const int _PKM_IVs = 0x38;
        const int _PKM_Gender = 0x40;
        const int _PKM_Nickname = 0x48;
        const int _PKM_Nickname_Length = 11;
        const int _PKM_OTName = 0x68;
        const int _PKM_OTName_Length = 8;
        const int _PKM_OTGender = 0x84;

        /// <summary>
        /// Row ((PID >> 13) & 31) % 24 names the block that stands in each stored position.
        /// </summary>
        static readonly string[] _PKM_BlockOrders = new string[] {
            "ABCD", "ABDC", "ACBD", "ACDB", "ADBC", "ADCB", "BACD", "BADC", "BCAD", "BCDA", "BDAC", "BDCA",
            "CABD", "CADB", "CBAD", "CBDA", "CDAB", "CDBA", "DABC", "DACB", "DBAC", "DBCA", "DCAB", "DCBA"
        };

        byte[] data = new byte[_PKM_Length];

        /// <summary>
        /// An empty Pokémon: all zero.
        /// </summary>
        public PKM() {}
        /// <summary>
        /// Takes encrypted data, as stored in a gift or a .bin file.
        /// </summary>
        public PKM(byte[] data) : this(data, true) {}
        public PKM(byte[] data, bool encrypted)
        {
            if (data.Length != _PKM_Length)
            {
                throw new FileSizeMismatchException("The Pokémon file doesn't have the correct size.", (long)data.Length, (long)_PKM_Length);
            }

            data.CopyTo(this.data, 0);
            if (encrypted && !IsEmpty(this.data))
            {
                // The XOR comes first, while PID and checksum are still readable; then the blocks
                // are put back in order.
                XorWords(this.data, _PKM_Blocks, _PKM_PartyData, GetUInt16(_PKM_Checksum));
                XorWords(this.data, _PKM_PartyData, _PKM_Length, PID);
                this.data = ShuffleBlocks(this.data, false);
            }
        }

        #region Raw data
        /// <summary>
        /// The encrypted 236 bytes with a fresh checksum. An empty Pokémon stays all zero.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                byte[] plainData = RawDataDecrypted;
                if (IsEmpty(plainData))
                {
                    return plainData;
                }

                byte[] encryptedData = ShuffleBlocks(plainData, true);
                XorWords(encryptedData, _PKM_Blocks, _PKM_PartyData, BitConverter.ToUInt16(plainData, _PKM_Checksum));
                XorWords(encryptedData, _PKM_PartyData, _PKM_Length, BitConverter.ToUInt32(plainData, _PKM_PID));
                return encryptedData;
            }
        }
        /// <summary>
        /// The plain 236 bytes with a fresh checksum.
        /// </summary>
        public byte[] RawDataDecrypted
        {
            get
            {
                byte[] plainData = (byte[])this.data.Clone();
                BitConverter.GetBytes(Checksum).CopyTo(plainData, _PKM_Checksum);
                return plainData;
            }
        }
        /// <summary>
        /// A species from 1 to 493 and a stored checksum that matches the data.
        /// </summary>
        public bool ContainsValidPokemon
        {
            get
            {
                return ID >= 1 && ID <= 493 && GetUInt16(_PKM_Checksum) == Checksum;
            }
        }
        /// <summary>
        /// The sum of the 16-bit words of the four blocks, truncated to 16 bits.
        /// </summary>
        private ushort Checksum
        {
            get
            {
                int checksum = 0;
                for (int i = _PKM_Blocks; i < _PKM_PartyData; i += 2)
                {
                    checksum += GetUInt16(i);
                }
                return (ushort)checksum;
            }
        }
        #endregion

        #region Properties
        public ushort ID
        {
            get { return GetUInt16(_PKM_Species); }
            set { SetUInt16(_PKM_Species, value); }
        }
        public string NameSpecies
        {
            get { return Functions.GetPokemonName(ID); }
        }
        public string Nickname
        {
            get { return Characters.GetString(NicknameBytes); }
        }
        /// <summary>
        /// The 11 name codes as the name editor shows them.
        /// </summary>
        public int[] NicknameBytes
        {
            get { return Characters.ReadCodes(this.data, _PKM_Nickname, _PKM_Nickname_Length); }
            set { Characters.WriteCodes(this.data, _PKM_Nickname, value.Take(_PKM_Nickname_Length)); }
        }
        public string OTName
        {
            get { return Characters.GetString(OTNameBytes); }
        }
        public int[] OTNameBytes
        {
            get { return Characters.ReadCodes(this.data, _PKM_OTName, _PKM_OTName_Length); }
            set { Characters.WriteCodes(this.data, _PKM_OTName, value.Take(_PKM_OTName_Length)); }
        }
        /// <summary>
        /// Bit 31 of the IV word.
        /// </summary>
        public bool IsNicknamed
        {
            get { return (this.data[_PKM_IVs + 3] & 0x80) != 0; }
            set { this.data[_PKM_IVs + 3] = (byte)(value ? (this.data[_PKM_IVs + 3] | 0x80) : (this.data[_PKM_IVs + 3] & 0x7F)); }
        }
        public uint PID
        {
            get { return BitConverter.ToUInt32(this.data, _PKM_PID); }
            set { BitConverter.GetBytes(value).CopyTo(this.data, _PKM_PID); }
        }
        public Enums.PokemonNature Nature
        {
            get { return (Enums.PokemonNature)(PID % 25); }
        }
        /// <summary>
        /// Bits 1-2 at 0x40: 0 male, 1 female, 2 genderless.
        /// </summary>
        public Enums.Gender Gender
        {
            get
            {
                switch ((this.data[_PKM_Gender] >> 1) & 0x3)
                {
                    case 0: return Enums.Gender.Male;
                    case 1: return Enums.Gender.Female;
                    default: return Enums.Gender.Genderless;
                }
            }
            set { this.data[_PKM_Gender] = (byte)((this.data[_PKM_Gender] & 0xF9) | ((value == Enums.Gender.Female ? 1 : (value == Enums.Gender.Genderless ? 2 : 0)) << 1)); }
        }
        /// <summary>
        /// Bit 7 at 0x84: 0 male, 1 female.
        /// </summary>
        public Enums.Gender OTGender
        {
            get { return (this.data[_PKM_OTGender] & 0x80) != 0 ? Enums.Gender.Female : Enums.Gender.Male; }
            set { this.data[_PKM_OTGender] = (byte)(value == Enums.Gender.Female ? (this.data[_PKM_OTGender] | 0x80) : (this.data[_PKM_OTGender] & 0x7F)); }
        }
        public UInt16 OTID
        {
            get { return GetUInt16(_PKM_OTID); }
            set { SetUInt16(_PKM_OTID, value); }
        }
        public UInt16 OTSID
        {
            get { return GetUInt16(_PKM_OTSID); }
            set { SetUInt16(_PKM_OTSID, value); }
        }
        public int Exp
        {
            get { return BitConverter.ToInt32(this.data, _PKM_Exp); }
            set { BitConverter.GetBytes(value).CopyTo(this.data, _PKM_Exp); }
        }
        public int Level
        {
            get { return Functions.GetLevelFromExp(ExpType, Exp); }
        }
        public Enums.ExpType ExpType
        {
            get { return Functions.GetExpTypeOfPokemon(ID); }
        }
        public byte Friendship
        {
            get { return this.data[_PKM_Friendship]; }
            set { this.data[_PKM_Friendship] = value; }
        }
        public ushort HeldItem
        {
            get { return GetUInt16(_PKM_HeldItem); }
            set { SetUInt16(_PKM_HeldItem, value); }
        }
        public ushort Move1 { get { return GetUInt16(_PKM_Moves); } set { SetUInt16(_PKM_Moves, value); } }
        public ushort Move2 { get { return GetUInt16(_PKM_Moves + 2); } set { SetUInt16(_PKM_Moves + 2, value); } }
        public ushort Move3 { get { return GetUInt16(_PKM_Moves + 4); } set { SetUInt16(_PKM_Moves + 4, value); } }
        public ushort Move4 { get { return GetUInt16(_PKM_Moves + 6); } set { SetUInt16(_PKM_Moves + 6, value); } }
        public byte Move1PP { get { return this.data[_PKM_PP]; } set { this.data[_PKM_PP] = value; } }
        public byte Move2PP { get { return this.data[_PKM_PP + 1]; } set { this.data[_PKM_PP + 1] = value; } }
        public byte Move3PP { get { return this.data[_PKM_PP + 2]; } set { this.data[_PKM_PP + 2] = value; } }
        public byte Move4PP { get { return this.data[_PKM_PP + 3]; } set { this.data[_PKM_PP + 3] = value; } }
        public byte Move1PPUp { get { return this.data[_PKM_PPUp]; } set { this.data[_PKM_PPUp] = value; } }
        public byte Move2PPUp { get { return this.data[_PKM_PPUp + 1]; } set { this.data[_PKM_PPUp + 1] = value; } }
        public byte Move3PPUp { get { return this.data[_PKM_PPUp + 2]; } set { this.data[_PKM_PPUp + 2] = value; } }
        public byte Move4PPUp { get { return this.data[_PKM_PPUp + 3]; } set { this.data[_PKM_PPUp + 3] = value; } }
        #endregion

        #region Helpers
        private ushort GetUInt16(int offset)
        {
            return BitConverter.ToUInt16(this.data, offset);
        }
        private void SetUInt16(int offset, ushort value)
        {
            BitConverter.GetBytes(value).CopyTo(this.data, offset);
        }
        private static bool IsEmpty(byte[] data)
        {
            return data.All(value => value == 0);
        }
        /// <summary>
        /// XORs each 16-bit word from start to end with the upper half of the next PRNG value.
        /// </summary>
        private static void XorWords(byte[] data, int start, int end, uint seed)
        {
            PRNG prng = new PRNG(seed);
            for (int i = start; i < end; i += 2)
            {
                ushort word = (ushort)(BitConverter.ToUInt16(data, i) ^ (prng.NextNum() >> 16));
                data[i] = (byte)word;
                data[i + 1] = (byte)(word >> 8);
            }
        }
        /// <summary>
        /// Puts the blocks into their stored order (encrypt) or back into A, B, C, D order.
        /// </summary>
        private static byte[] ShuffleBlocks(byte[] data, bool encrypt)
        {
            string order = _PKM_BlockOrders[((BitConverter.ToUInt32(data, _PKM_PID) >> 13) & 31) % 24];
            byte[] result = (byte[])data.Clone();
            for (int position = 0; position < 4; position++)
            {
                int plainOffset = _PKM_Blocks + (order[position] - 'A') * _PKM_BlockLength;
                int storedOffset = _PKM_Blocks + position * _PKM_BlockLength;
                if (encrypt)
                    Array.Copy(data, plainOffset, result, storedOffset, _PKM_BlockLength);
                else
                    Array.Copy(data, storedOffset, result, plainOffset, _PKM_BlockLength);
            }
            return result;
        }
        #endregion
    }
}
