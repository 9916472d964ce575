using System;
using System.Linq;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// The Mystery Gift part of a save file: on Diamond/Pearl, Platinum and HeartGold/SoulSilver
    /// the 8 gifts and 3 cards of the newer general block, on Black/White the album. The gifts,
    /// cards and album are objects of their own until FixChecksum writes them into the data.
    /// </summary>
    public class SAV
    {
        public const int _SAV_Length = 0x80000;
        public const int _SAV_DeSmuME_Footer_Length = 0x7A;

        /// <summary>
        /// Generation 4: two partitions, each starting with a general block whose footer holds the
        /// save counters, the block size, the magic and the CRC. The tables below are indexed by
        /// GameType (Diamond/Pearl, Platinum, HeartGold/SoulSilver).
        /// </summary>
        const int _SAV_Partition2 = 0x40000;
        static readonly int[] _SAV_GeneralBlock_Length = { 0, 0xC100, 0xCF2C, 0xF628 };
        static readonly int[] _SAV_GeneralBlock_FooterLength = { 0, 0x14, 0x14, 0x10 };
        static readonly int[] _SAV_MysteryGift = { 0, 0xA6D0, 0xB4C0, 0x9D3C };
        static readonly int[] _SAV_Language = { 0, 0x7D, 0x81, 0x7D };
        const int _SAV_Footer_MajorCounter = -0x14;
        const int _SAV_Footer_MinorCounter = -0x10;
        const int _SAV_Footer_BlockSize = -0x0C;
        const int _SAV_Footer_Magic = -0x08;
        const int _SAV_Footer_Checksum = -0x02;
        const uint _SAV_Magic = 0x20060623;
        const uint _SAV_Magic_Korean = 0x20070903;
        // The Mystery Gift data: received-card flags, on Diamond/Pearl 11 sentinels, 8 PGT, 3 PCD.
        const int _SAV_MysteryGift_Flags_Length = 0x100;
        const int _SAV_DP_Sentinels_Length = 11 * 4;
        const uint _SAV_DP_Active = 0xEDB88320;
        const int _SAV_PGT_Count = 8;
        const int _SAV_PGT_Length = 0x104;
        const int _SAV_PCD_Count = 3;
        const int _SAV_PCD_Length = 0x358;

        /// <summary>
        /// Black/White: the encrypted album with its CRC, mirrored in the checksum table.
        /// </summary>
        const int _SAV_BW_ChecksumTable = 0x23F00;
        const int _SAV_BW_ChecksumTable_Length = 0x8C;
        const int _SAV_BW_ChecksumTable_Checksum = 0x23F9A;
        const int _SAV_BW_MysteryGift = 0x1C800;
        const int _SAV_BW_MysteryGift_Checksum = 0x1D296;
        const int _SAV_BW_MysteryGift_ChecksumMirror = 0x23F44;
        const int _SAV_BW_Language = 0x1941E;

        byte[] rawData = new byte[0];
        byte[] rawData_bak = new byte[0];
        int generalBlock;
        PGT[] pgts;
        PCD[] pcds;
        PGA pga;

        public SAV()
        {
            GameType = Enums.GameType.Unknown;
        }
        /// <summary>
        /// Reads a save of 0x80000 bytes, or of 0x80000 bytes and a DeSmuME footer, which is kept
        /// as it is.
        /// </summary>
        public SAV(byte[] rawData)
        {
            if (rawData.Length != _SAV_Length && rawData.Length != _SAV_Length + _SAV_DeSmuME_Footer_Length)
            {
                throw new FileSizeMismatchException("The save file doesn't have the correct size.", (long)rawData.Length, new long[] { _SAV_Length, _SAV_Length + _SAV_DeSmuME_Footer_Length });
            }
            this.rawData = (byte[])rawData.Clone();
            this.rawData_bak = (byte[])rawData.Clone();

            foreach (Enums.GameType gameType in new Enums.GameType[] { Enums.GameType.DiamondPearl, Enums.GameType.Platinum, Enums.GameType.HeartGoldSoulSilver })
            {
                // The newer partition has the higher major, then minor counter; an unwritten
                // counter (0xFFFFFFFF) counts as the lowest.
                int[] partitions = new int[] { 0, _SAV_Partition2 }.Where(partition => IsGeneralBlock(gameType, partition))
                    .OrderByDescending(partition => GetSaveCounter(gameType, partition, _SAV_Footer_MajorCounter))
                    .ThenByDescending(partition => GetSaveCounter(gameType, partition, _SAV_Footer_MinorCounter)).ToArray();
                if (partitions.Length > 0)
                {
                    GameType = gameType;
                    generalBlock = partitions[0];
                    CountryOrigin = GetCountry(this.rawData[generalBlock + _SAV_Language[(int)gameType]]);
                    ReadGifts();
                    return;
                }
            }

            if (Functions.GetChecksumSaveFile(GetRawData(_SAV_BW_ChecksumTable, _SAV_BW_ChecksumTable_Length)) == BitConverter.ToUInt16(this.rawData, _SAV_BW_ChecksumTable_Checksum))
            {
                GameType = Enums.GameType.BlackWhite;
                CountryOrigin = GetCountry(this.rawData[_SAV_BW_Language]);
                pga = new PGA(GetRawData(_SAV_BW_MysteryGift, PGA._PGA_Length), true);
                return;
            }

            throw new FileMismatchException("The file is no Diamond/Pearl, Platinum, HeartGold/SoulSilver or Black/White save file.");
        }

        public string FileName { get; set; }
        public Enums.GameType GameType { get; private set; }
        public Enums.GameCountry CountryOrigin { get; private set; }
        /// <summary>
        /// The whole file as it is now, written by FixChecksum.
        /// </summary>
        public byte[] RawData
        {
            get { return rawData; }
        }
        /// <summary>
        /// Whether the gifts, cards or album, written into the data, differ from the data as it
        /// was loaded or last saved.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                byte[] currentData = (byte[])rawData.Clone();
                WriteMysteryGift(currentData);
                return !Functions.ByteEquals(currentData, rawData_bak);
            }
        }
        public void ResetChanged()
        {
            rawData_bak = (byte[])rawData.Clone();
        }

        /// <summary>
        /// The 8 gifts of a Generation 4 save, the same objects every call; null on Black/White.
        /// </summary>
        public PGT[] GetPGTs()
        {
            return pgts;
        }
        /// <summary>
        /// The 3 cards of a Generation 4 save, the same objects every call; null on Black/White.
        /// </summary>
        public PCD[] GetPCDs()
        {
            return pcds;
        }
        /// <summary>
        /// The album of a Black/White save; null on Generation 4.
        /// </summary>
        public PGA GetPGA()
        {
            return pga;
        }
        public void SetPGA(PGA pga)
        {
            this.pga = pga;
        }

        /// <summary>
        /// Generation 4 commits each gift and card (PGT.ApplyChanges normalises them); Black/White
        /// runs the album's check.
        /// </summary>
        /// <param name="contentsChanged">Whether that changed any contents.</param>
        /// <returns>False when a card failed its check.</returns>
        public bool CheckSave(out bool contentsChanged)
        {
            contentsChanged = false;
            if (GameType == Enums.GameType.BlackWhite)
            {
                return pga.CheckSave(out contentsChanged);
            }
            if (pgts != null)
            {
                foreach (PGT pgt in pgts)
                {
                    byte[] before = (byte[])pgt.RawData.Clone();
                    pgt.ApplyChanges();
                    contentsChanged |= !Functions.ByteEquals(before, pgt.RawData);
                }
                foreach (PCD pcd in pcds)
                {
                    byte[] before = (byte[])pcd.RawData.Clone();
                    pcd.ApplyChanges();
                    contentsChanged |= !Functions.ByteEquals(before, pcd.RawData);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the gifts and cards, or the album, into the data and recomputes the checksums the
        /// game checks.
        /// </summary>
        public void FixChecksum()
        {
            WriteMysteryGift(rawData);
            if (GameType == Enums.GameType.BlackWhite)
            {
                Array.Copy(rawData, _SAV_BW_MysteryGift_Checksum, rawData, _SAV_BW_MysteryGift_ChecksumMirror, 2);
                BitConverter.GetBytes(Functions.GetChecksumSaveFile(GetRawData(_SAV_BW_ChecksumTable, _SAV_BW_ChecksumTable_Length))).CopyTo(rawData, _SAV_BW_ChecksumTable_Checksum);
            }
            else if (pgts != null)
            {
                int blockLength = _SAV_GeneralBlock_Length[(int)GameType];
                ushort checksum = Functions.GetChecksumSaveFile(GetRawData(generalBlock, blockLength - _SAV_GeneralBlock_FooterLength[(int)GameType]));
                BitConverter.GetBytes(checksum).CopyTo(rawData, generalBlock + blockLength + _SAV_Footer_Checksum);
            }
        }

        #region Helpers
        private byte[] GetRawData(int startIndex, int length)
        {
            return rawData.Skip(startIndex).Take(length).ToArray();
        }
        private bool IsGeneralBlock(Enums.GameType gameType, int partition)
        {
            int footer = partition + _SAV_GeneralBlock_Length[(int)gameType];
            uint magic = BitConverter.ToUInt32(rawData, footer + _SAV_Footer_Magic);
            return BitConverter.ToUInt32(rawData, footer + _SAV_Footer_BlockSize) == _SAV_GeneralBlock_Length[(int)gameType] && (magic == _SAV_Magic || magic == _SAV_Magic_Korean);
        }
        private long GetSaveCounter(Enums.GameType gameType, int partition, int footerOffset)
        {
            uint counter = BitConverter.ToUInt32(rawData, partition + _SAV_GeneralBlock_Length[(int)gameType] + footerOffset);
            return counter == 0xFFFFFFFF ? -1 : counter;
        }
        private static Enums.GameCountry GetCountry(byte language)
        {
            switch (language)
            {
                case 1: return Enums.GameCountry.JP;
                case 2: return Enums.GameCountry.NAUKAU;
                case 3: return Enums.GameCountry.FR;
                case 4: return Enums.GameCountry.IT;
                case 5: return Enums.GameCountry.DE;
                case 7: return Enums.GameCountry.ES;
                case 8: return Enums.GameCountry.KO;
                default: return Enums.GameCountry.Unknown;
            }
        }
        /// <summary>
        /// Offset of the Diamond/Pearl sentinel of slot i (gifts 0-7, then cards 8-10).
        /// </summary>
        private int GetSentinelOffset(int i)
        {
            return generalBlock + _SAV_MysteryGift[(int)GameType] + _SAV_MysteryGift_Flags_Length + 4 * i;
        }
        private int GetPGTOffset(int i)
        {
            return generalBlock + _SAV_MysteryGift[(int)GameType] + _SAV_MysteryGift_Flags_Length
                + (GameType == Enums.GameType.DiamondPearl ? _SAV_DP_Sentinels_Length : 0) + i * _SAV_PGT_Length;
        }
        private int GetPCDOffset(int i)
        {
            return GetPGTOffset(_SAV_PGT_Count) + i * _SAV_PCD_Length;
        }
        private bool IsActive(int i)
        {
            return GameType == Enums.GameType.DiamondPearl && BitConverter.ToUInt32(rawData, GetSentinelOffset(i)) == _SAV_DP_Active;
        }
        private void ReadGifts()
        {
            pgts = Enumerable.Range(0, _SAV_PGT_Count).Select(i => new PGT(GetRawData(GetPGTOffset(i), _SAV_PGT_Length), IsActive(i))).ToArray();
            pcds = Enumerable.Range(0, _SAV_PCD_Count).Select(i => new PCD(GetRawData(GetPCDOffset(i), _SAV_PCD_Length), IsActive(_SAV_PGT_Count + i))).ToArray();
        }
        /// <summary>
        /// Writes the gifts and cards (and on Diamond/Pearl the sentinels from Active), or the
        /// encrypted album, into the given copy of the data.
        /// </summary>
        private void WriteMysteryGift(byte[] data)
        {
            if (GameType == Enums.GameType.BlackWhite)
            {
                pga.RawData.CopyTo(data, _SAV_BW_MysteryGift);
                return;
            }
            if (pgts == null)
            {
                return;
            }
            for (int i = 0; i < _SAV_PGT_Count; i++)
            {
                pgts[i].RawData.CopyTo(data, GetPGTOffset(i));
            }
            for (int i = 0; i < _SAV_PCD_Count; i++)
            {
                pcds[i].RawData.CopyTo(data, GetPCDOffset(i));
            }
            for (int i = 0; GameType == Enums.GameType.DiamondPearl && i < _SAV_PGT_Count + _SAV_PCD_Count; i++)
            {
                bool active = i < _SAV_PGT_Count ? pgts[i].Active : pcds[i - _SAV_PGT_Count].Active;
                BitConverter.GetBytes(active ? _SAV_DP_Active : 0).CopyTo(data, GetSentinelOffset(i));
            }
        }
        #endregion
    }
}
