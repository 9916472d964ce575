/*
 * Holds one fixed-size 0x104-byte gift record as two byte buffers and two active flags: a
 * committed pair and a working pair. Every property setter edits only the working buffer, storing
 * 16-bit fields little-endian and the Pokémon as a 0xEC-byte block. HasChanged compares the two
 * pairs. ApplyChanges first normalizes the working data by gift type and then copies it into the
 * committed pair, while RevertChanges copies the committed pair back. ARCode turns the working
 * buffer into lines of hex words behind a game-specific header. Until SetPGT runs, directly or
 * through the constructor, both buffers are all zero.
 */
using System;
using System.Collections.Generic;

namespace Pokemon_Mystery_Gift_Editor
{
    public class PGT
    {
        /// <summary>
        /// Total record size. SetPGT rejects any other length, and ARCode writes this value as the
        /// copy length.
        /// </summary>
        const int _PGT_Length = 0x104;
        const int _PGT_Type = 0;
        const int _PGT_WonderCardNumber = 0x2;
        const int _PGT_Value = 0x4;
        /// <summary>
        /// The Pokémon block covers 0x8 up to 0xF4, so the last 0x10 bytes are not reached by any
        /// property here.
        /// </summary>
        const int _PGT_PKM = 0x8;
        const int _PGT_PKM_Length = 0xEC;

        /// <summary>
        /// These values are used only by ARCode to build the header lines and the closing line.
        /// </summary>
        const uint _PGT_AR_DP_OffsetMem2 = 0x4;
        const uint _PGT_AR_DP_Active_Offset_Start = 0xAA3C;
        const uint _PGT_AR_DP_Active = 0xEDB88320;
        const uint _PGT_AR_DP_Offset_Start = 0xAA68;
        const uint _PGT_AR_Pt_Offset_Start = 0xB5D4;
        const uint _PGT_AR_HGSS_Offset_Start = 0x9E4C;
        const string _PGT_AR_End = "D2000000 00000000";

        /// <summary>
        /// active is the committed flag and active_new the pending one, mirroring the two byte
        /// buffers.
        /// </summary>
        bool active = false;
        bool active_new = false;

        /// <summary>
        /// rawData is the committed copy and rawData_new the working copy. SetPGT copies into these
        /// arrays and does not keep the caller's array.
        /// </summary>
        byte[] rawData = new byte[_PGT_Length];
        byte[] rawData_new = new byte[_PGT_Length];
        public PGT() {}
        public PGT(byte[] rawData, bool wonderCardActive) { SetPGT(rawData, wonderCardActive); }

        public string FileName { get; set; }
        public bool HasChanged
        {
            get
            {
                // True when any byte or the flag differs between the working and committed state.
                return !Functions.ByteEquals(rawData, rawData_new) || active != active_new;
            }
        }
        public byte[] RawData
        {
            get
            {
                // Returns the working array itself, so a caller writing into it changes the
                // pending state directly.
                return rawData_new;
            }
        }
        public byte[] RawData_Old
        {
            get
            {
                return rawData;
            }
        }
        public bool Active
        {
            get
            {
                return active_new;
            }
            set
            {
                active_new = value;
            }
        }

        public Enums.GiftType GiftType
        {
            get
            {
                byte[] data = GetRawData(_PGT_Type, 2, true);
                // Little-endian decoding: bytes 0x07 0x00 give 7.
                int giftType = data[0] + (data[1] << 8);

                return (Enums.GiftType)giftType;
            }
            set
            {
                int giftType = (int)value;

                byte[] data = new byte[2];
                // Only the low 16 bits are kept. For example, 0x12345 is stored as 0x45 0x23 and
                // reads back as 0x2345.
                data[0] = (byte)(giftType & 0xFF);
                data[1] = (byte)((giftType >> 8) & 0xFF);

                SetRawData(_PGT_Type, data);
            }
        }
        public int WonderCardNumber
        {
            get
            {
                byte[] data = GetRawData(_PGT_WonderCardNumber, 2, true);

                return data[0] + (data[1] << 8);
            }
            set
            {
                byte[] data = new byte[2];
                data[0] = (byte)(value & 0xFF);
                data[1] = (byte)((value >> 8) & 0xFF);

                SetRawData(_PGT_WonderCardNumber, data);
            }
        }
        public int Value
        {
            get
            {
                byte[] data = GetRawData(_PGT_Value, 2, true);

                return data[0] + (data[1] << 8);
            }
            set
            {
                byte[] data = new byte[2];
                data[0] = (byte)(value & 0xFF);
                data[1] = (byte)((value >> 8) & 0xFF);

                SetRawData(_PGT_Value, data);
            }
        }
        public PKM Pkm
        {
            get
            {
                // Built from a fresh copy of the working bytes, so editing the returned object
                // changes nothing here until it is assigned back.
                byte[] data = GetRawData(_PGT_PKM, _PGT_PKM_Length, true);

                return new PKM(data);
            }
            set
            {
                byte[] data = value.RawData;

                // The size is checked before any byte is written, so a wrong size leaves the
                // record untouched.
                if (data.Length != _PGT_PKM_Length)
                {
                    throw new Exception("The Pokémon file doesn't have the correct size. It has to be exact " + _PGT_PKM_Length.ToString("#,##0") + " bytes.");
                }

                SetRawData(_PGT_PKM, data);
            }
        }

        public string Name
        {
            get
            {
                // Types 0, 7–10 and SecretKey show only the type name. Types 1–2 add the species
                // from the Pokémon block, and Item adds the item name looked up from Value. BP and
                // types 15 and up show the plain name, and every other type adds Value as a
                // number.
                if ((int)GiftType == 0 || ((int)GiftType >= 7 && (int)GiftType <= 10) || GiftType == Enums.GiftType.SecretKey)
                {
                    return Functions.GetProperNameOfGiftType(this.GiftType);
                }
                else if ((int)GiftType >= 1 && (int)GiftType <= 2)
                {
                    return Functions.GetProperNameOfGiftType(this.GiftType) + ": " + this.Pkm.NameSpecies;
                }
                else if (GiftType == Enums.GiftType.Item)
                {
                    return Functions.GetProperNameOfGiftType(this.GiftType) + ": " + Functions.GetItemName((ushort)this.Value);
                }
                else if (GiftType == Enums.GiftType.BP || (int)GiftType >= 15)
                {
                    return Functions.GetProperNameOfGiftType(this.GiftType);
                }
                else
                {
                    return Functions.GetProperNameOfGiftType(this.GiftType) + " " + this.Value;
                }
            }
        }

        public void SetPGT(byte[] rawData, bool wonderCardActive)
        {
            // The length is checked before copying, so a rejected array leaves the earlier state
            // in place.
            if (rawData.Length != _PGT_Length)
            {
                throw new FileSizeMismatchException("The Gift file doesn't have the correct size.", rawData.Length, _PGT_Length);
            }

            // Loading fills both buffers and both flags, so HasChanged is false right afterwards.
            rawData.CopyTo(this.rawData, 0);
            rawData.CopyTo(this.rawData_new, 0);

            this.active = wonderCardActive;
            this.active_new = wonderCardActive;
        }
        public void ZeroOutPKM()
        {
            byte[] data = new byte[_PGT_PKM_Length];

            SetRawData(_PGT_PKM, data);
        }

        /// <summary>
        /// newData picks the working buffer (true) or the committed one (false). Any range past
        /// 0x104 bytes throws IndexOutOfRangeException.
        /// </summary>
        public byte[] GetRawData(int startIndex, int length, bool newData)
        {
            byte[] data = new byte[length];

            for (int i = 0; i < length; i++)
            {
                if (newData)
                {
                    data[i] = this.rawData_new[startIndex + i];
                }
                else
                {
                    data[i] = this.rawData[startIndex + i];
                }
            }

            return data;
        }
        public void SetRawData(int startIndex, byte[] data) //only sets the NEW file/data
        {
            for (int i = 0; i < data.Length; i++)
            {
                rawData_new[startIndex + i] = data[i];
            }
        }
        
        /// <summary>
        /// The trigger line comes first if one is given. number picks the slot. For Platinum with
        /// number 2, the copy line is 0xE0000000 + 0xB5D4 + 0x104 * 2, written as "E000B7DC
        /// 00000104". Only DiamondPearl adds the second B line and the active-flag line, and that
        /// flag comes from wonderCardActive, not from Active. Other game types get no header.
        /// </summary>
        public string ARCode(Enums.GameType gameType, uint startOffset, int number, string trigger, bool wonderCardActive)
        {
            string ARCode = "";

            if (trigger.Length > 0)
            {
                ARCode += trigger + "\r\n";
            }

            switch (gameType)
            {
                case Enums.GameType.DiamondPearl:
                    ARCode += (0xB0000000 + startOffset).ToString("X").PadLeft(8, '0') + " 00000000\r\n" + (_PGT_AR_DP_OffsetMem2 + 0xB0000000).ToString("X").PadLeft(8, '0') + " 00000000\r\n";

                    ARCode += ((_PGT_AR_DP_Active_Offset_Start) + (0x4 * number)).ToString("X").PadLeft(8, '0') + " " + (wonderCardActive ? _PGT_AR_DP_Active : 0x00000000).ToString("X").PadLeft(8, '0') + "\r\n";
                    ARCode += (0xE0000000 + (_PGT_AR_DP_Offset_Start) + (_PGT_Length * number)).ToString("X").PadLeft(8, '0') + " " + (_PGT_Length).ToString("X").PadLeft(8, '0') + "\r\n";
                    break;
                case Enums.GameType.Platinum:
                    ARCode += (0xB0000000 + startOffset).ToString("X").PadLeft(8, '0') + " 00000000\r\n";

                    ARCode += (0xE0000000 + (_PGT_AR_Pt_Offset_Start) + (_PGT_Length * number)).ToString("X").PadLeft(8, '0') + " " + (_PGT_Length).ToString("X").PadLeft(8, '0') + "\r\n";
                    break;
                case Enums.GameType.HeartGoldSoulSilver:
                    ARCode += (0xB0000000 + startOffset).ToString("X").PadLeft(8, '0') + " 00000000\r\n";

                    ARCode += (0xE0000000 + (_PGT_AR_HGSS_Offset_Start) + (_PGT_Length * number)).ToString("X").PadLeft(8, '0') + " " + (_PGT_Length).ToString("X").PadLeft(8, '0') + "\r\n";
                    break;
            }

            // Each 4 bytes become one little-endian word. For example, bytes 01 02 03 04 give
            // "04030201". Words alternate between a trailing space and a line break, giving two
            // words per line.
            for (int i = 0; i < RawData.Length; i += 4)
            {
                uint tempValue = 0;
                // These checks matter only for a length that is not a multiple of 4. The record is
                // always 260 bytes, so every group is complete.
                if (i + 3 < RawData.Length)
                {
                    tempValue += (((uint)RawData[i + 3]) << 24);
                }
                if (i + 2 < RawData.Length)
                {
                    tempValue += (((uint)RawData[i + 2]) << 16);
                }
                if (i + 1 < RawData.Length)
                {
                    tempValue += (((uint)RawData[i + 1]) << 8);
                }
                tempValue += RawData[i];

                ARCode += tempValue.ToString("X").PadLeft(8, '0');

                if (i % 8 == 0)
                {
                    ARCode += " ";
                }
                else if (i % 8 == 4)
                {
                    ARCode += "\r\n";
                }
            }

            // 260 bytes make 65 words, so the last word sits alone on its line. Here it gets a
            // zero word to complete the line.
            if (RawData.Length % 8 >= 4)
            {
                ARCode += "00000000\r\n";
            }

            // The closing line has no trailing line break.
            ARCode += _PGT_AR_End;

            return ARCode;
        }

        public void ApplyChanges()
        {
            // The Pokémon block is cleared for every type except 1–2.
            if ((int)GiftType < 1 || (int)GiftType > 2)
            {
                ZeroOutPKM();
            }

            if ((int)GiftType == 0 || ((int)GiftType >= 7 && (int)GiftType <= 10) || GiftType == Enums.GiftType.SecretKey)
            {
                Value = 0;
            }
            else if ((int)GiftType >= 1 && (int)GiftType <= 2)
            {
                // For types 1–2, Value becomes a 0/1 flag, so 5 turns into 1. Types not named in
                // either branch keep their Value.
                Value = Value == 0 ? 0 : 1;
            }

            // The commit runs after the normalization so that the committed copy includes it.
            rawData_new.CopyTo(rawData, 0);
            active = active_new;
        }
        public void RevertChanges()
        {
            // Discards pending edits by copying the committed buffer and flag back over the
            // working ones.
            rawData.CopyTo(rawData_new, 0);
            active_new = active;
        }
    }
}
