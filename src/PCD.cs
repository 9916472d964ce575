using System;
using System.Linq;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Holds one 0x358-byte wonder card: a PGT gift followed by the card. The gift part is a PGT,
    /// so it follows PGT's rules; the card part is edited in place.
    /// </summary>
    public class PCD
    {
        /// <summary>
        /// Layout: the gift at 0 (0x104 bytes), title at 0x104 (36 codes), redistribution editions
        /// at 0x14C, card ID at 0x150, comment at 0x154 (250 codes), shares left at 0x348, the
        /// three icons at 0x34A, 0x34C and 0x34E, and the date received at 0x354.
        /// </summary>
        const int _PCD_Length = 0x358;
        const int _PCD_PGT_Length = 0x104;
        const int _PCD_Title = 0x104;
        const int _PCD_Title_Length = 36;
        const int _PCD_RedistributionGames = 0x14C;
        const int _PCD_WonderCardNumber = 0x150;
        const int _PCD_Comment = 0x154;
        const int _PCD_Comment_Length = 250;
        const int _PCD_RedistributionAmount = 0x348;
        const int _PCD_Icon1 = 0x34A;
        const int _PCD_Icon2 = 0x34C;
        const int _PCD_Icon3 = 0x34E;
        const int _PCD_ReceivedDate = 0x354;
        static readonly DateTime _PCD_BaseDate = new DateTime(2000, 1, 1);

        const uint _PCD_AR_DP_OffsetMem2 = 0x4;
        const uint _PCD_AR_DP_Active_Offset_Start = 0xAA3C + 0x4 * 8;
        const uint _PCD_AR_DP_Active = 0xEDB88320;
        const uint _PCD_AR_DP_Offset_Start = 0xB288;
        const uint _PCD_AR_Pt_Offset_Start = 0xBDF4;
        const uint _PCD_AR_HGSS_Offset_Start = 0xA66C;
        const string _PCD_AR_End = "D2000000 00000000";

        PGT gift = new PGT();
        byte[] rawData = new byte[_PCD_Length];
        public PCD() {}
        public PCD(byte[] rawData, bool active)
        {
            if (rawData.Length != _PCD_Length)
            {
                throw new FileSizeMismatchException("The Wonder Card file doesn't have the correct size.", (long)rawData.Length, (long)_PCD_Length);
            }

            rawData.CopyTo(this.rawData, 0);
            this.gift = new PGT(rawData.Take(_PCD_PGT_Length).ToArray(), active);
        }

        public string FileName { get; set; }
        /// <summary>
        /// The card as it is now, the gift part included.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                gift.RawData.CopyTo(rawData, 0);
                return rawData;
            }
        }
        public bool Active
        {
            get { return gift.Active; }
            set { gift.Active = value; }
        }

        #region Gift
        public Enums.GiftType GiftType
        {
            get { return gift.GiftType; }
            set { gift.GiftType = value; }
        }
        public int Value
        {
            get { return gift.Value; }
            set { gift.Value = value; }
        }
        public PKM Pkm
        {
            get { return gift.Pkm; }
            set { gift.Pkm = value; }
        }
        public string Name
        {
            get { return gift.Name; }
        }
        /// <summary>
        /// Normalises and commits the gift part as PGT.ApplyChanges does.
        /// </summary>
        public void ApplyChanges()
        {
            gift.ApplyChanges();
        }
        #endregion

        #region Card
        public int WonderCardNumber
        {
            get { return GetUInt16(_PCD_WonderCardNumber); }
            set { SetUInt16(_PCD_WonderCardNumber, value); }
        }
        /// <summary>
        /// Text with a character that has no code throws InvalidCharactersException and leaves the
        /// title; longer text is cut to 35 characters.
        /// </summary>
        public string CardTitle
        {
            get { return Characters.GetString(Characters.ReadCodes(rawData, _PCD_Title, _PCD_Title_Length)); }
            set { Characters.WriteCodes(rawData, _PCD_Title, Characters.GetCodes(value, _PCD_Title_Length, 0xFFFF)); }
        }
        /// <summary>
        /// As the title; "\r\n" is stored as a line break. Up to 249 characters.
        /// </summary>
        public string CardComment
        {
            get { return Characters.GetString(Characters.ReadCodes(rawData, _PCD_Comment, _PCD_Comment_Length)); }
            set { Characters.WriteCodes(rawData, _PCD_Comment, Characters.GetCodes(value, _PCD_Comment_Length, 0xFFFF)); }
        }
        public int Icon1
        {
            get { return GetUInt16(_PCD_Icon1); }
            set { SetUInt16(_PCD_Icon1, value); }
        }
        public int Icon2
        {
            get { return GetUInt16(_PCD_Icon2); }
            set { SetUInt16(_PCD_Icon2, value); }
        }
        public int Icon3
        {
            get { return GetUInt16(_PCD_Icon3); }
            set { SetUInt16(_PCD_Icon3, value); }
        }
        /// <summary>
        /// Times the card may still be shared: 0 never, 255 unlimited.
        /// </summary>
        public int RedistributionAmount
        {
            get { return GetUInt16(_PCD_RedistributionAmount); }
            set { SetUInt16(_PCD_RedistributionAmount, value); }
        }
        public Enums.RedistributionGame RedistributionGames
        {
            get { return (Enums.RedistributionGame)GetUInt16(_PCD_RedistributionGames); }
            set { SetUInt16(_PCD_RedistributionGames, (int)value); }
        }
        /// <summary>
        /// Stored as days since 2000-01-01; earlier dates are stored as that day.
        /// </summary>
        public DateTime ReceivedDate
        {
            get { return _PCD_BaseDate.AddDays(BitConverter.ToUInt32(rawData, _PCD_ReceivedDate)); }
            set { BitConverter.GetBytes((uint)Math.Max(0, (value.Date - _PCD_BaseDate).Days)).CopyTo(rawData, _PCD_ReceivedDate); }
        }
        #endregion

        /// <summary>
        /// Builds the cheat code text in the form of PGT.ARCode, for the card slot number and its
        /// 0x358 bytes. On Diamond/Pearl the card's active word follows the eight gifts' words.
        /// </summary>
        public string ARCode(Enums.GameType gameType, uint startOffset, int number, string trigger, bool active)
        {
            string ARCode = "";

            if (trigger.Length > 0)
            {
                ARCode += trigger + "\r\n";
            }

            switch (gameType)
            {
                case Enums.GameType.DiamondPearl:
                    ARCode += (0xB0000000 + startOffset).ToString("X8") + " 00000000\r\n" + (0xB0000000 + _PCD_AR_DP_OffsetMem2).ToString("X8") + " 00000000\r\n";
                    ARCode += (_PCD_AR_DP_Active_Offset_Start + (0x4 * number)).ToString("X8") + " " + (active ? _PCD_AR_DP_Active : 0x00000000).ToString("X8") + "\r\n";
                    ARCode += (0xE0000000 + _PCD_AR_DP_Offset_Start + (_PCD_Length * number)).ToString("X8") + " " + _PCD_Length.ToString("X8") + "\r\n";
                    break;
                case Enums.GameType.Platinum:
                    ARCode += (0xB0000000 + startOffset).ToString("X8") + " 00000000\r\n";
                    ARCode += (0xE0000000 + _PCD_AR_Pt_Offset_Start + (_PCD_Length * number)).ToString("X8") + " " + _PCD_Length.ToString("X8") + "\r\n";
                    break;
                case Enums.GameType.HeartGoldSoulSilver:
                    ARCode += (0xB0000000 + startOffset).ToString("X8") + " 00000000\r\n";
                    ARCode += (0xE0000000 + _PCD_AR_HGSS_Offset_Start + (_PCD_Length * number)).ToString("X8") + " " + _PCD_Length.ToString("X8") + "\r\n";
                    break;
            }

            // Two little-endian words a line; 0x358 bytes fill 107 whole lines.
            byte[] data = RawData;
            for (int i = 0; i < data.Length; i += 8)
            {
                ARCode += BitConverter.ToUInt32(data, i).ToString("X8") + " " + BitConverter.ToUInt32(data, i + 4).ToString("X8") + "\r\n";
            }

            ARCode += _PCD_AR_End;

            return ARCode;
        }

        #region Helpers
        private int GetUInt16(int offset)
        {
            return BitConverter.ToUInt16(rawData, offset);
        }
        private void SetUInt16(int offset, int value)
        {
            BitConverter.GetBytes((ushort)value).CopyTo(rawData, offset);
        }
        #endregion
    }
}
