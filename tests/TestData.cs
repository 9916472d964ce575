using System;
using System.Linq;

namespace Pokemon_Mystery_Gift_Editor.Tests
{
    /// <summary>
    /// Builds the files the tests open, from the layouts in FORMATS.md.
    /// </summary>
    internal static class TestData
    {
        internal static void PutUInt16(byte[] data, int offset, int value)
        {
            BitConverter.GetBytes((ushort)value).CopyTo(data, offset);
        }

        internal static void PutUInt32(byte[] data, int offset, uint value)
        {
            BitConverter.GetBytes(value).CopyTo(data, offset);
        }

        /// <summary>
        /// Generation 4 text: one code per character from the table, then 0xFFFF, then the fill.
        /// </summary>
        internal static void PutText(byte[] data, int offset, int codeCount, string text, int fill)
        {
            for (int i = 0; i < codeCount; i++)
            {
                int code = i < text.Length ? (text[i] == '\n' ? 0xE000 : Characters.CharTable2[text[i]]) : (i == text.Length ? 0xFFFF : fill);
                PutUInt16(data, offset + 2 * i, code);
            }
        }

        /// <summary>
        /// A plain (decrypted) party Pokémon with a valid checksum.
        /// </summary>
        internal static byte[] PlainPokemon(ushort species, uint pid, int exp, string nickname, string otName)
        {
            byte[] data = new byte[236];
            PutUInt32(data, 0x00, pid);
            PutUInt16(data, 0x08, species);
            PutUInt16(data, 0x0C, 12345);
            PutUInt32(data, 0x10, (uint)exp);
            PutUInt16(data, 0x28, 84);
            PutText(data, 0x48, 11, nickname, 0);
            PutText(data, 0x68, 8, otName, 0);
            int checksum = 0;
            for (int i = 0x08; i < 0x88; i += 2)
                checksum += BitConverter.ToUInt16(data, i);
            PutUInt16(data, 0x06, checksum);
            return data;
        }

        // Indexed by GameType: Diamond/Pearl, Platinum, HeartGold/SoulSilver.
        internal static readonly int[] BlockLength = { 0, 0xC100, 0xCF2C, 0xF628 };
        internal static readonly int[] FooterLength = { 0, 0x14, 0x14, 0x10 };
        internal static readonly int[] LanguageOffset = { 0, 0x7D, 0x81, 0x7D };
        internal static readonly int[] MysteryGift = { 0, 0xA6D0, 0xB4C0, 0x9D3C };

        internal static int GiftOffset(Enums.GameType game, int partition, int slot)
        {
            return partition + MysteryGift[(int)game] + 0x100 + (game == Enums.GameType.DiamondPearl ? 11 * 4 : 0) + slot * 0x104;
        }

        internal static int CardOffset(Enums.GameType game, int partition, int slot)
        {
            return GiftOffset(game, partition, 8) + slot * 0x358;
        }

        /// <summary>
        /// A Generation 4 save whose two general blocks have valid footers; the one at newer has
        /// the higher save counter and the given language, the other one Japanese.
        /// </summary>
        internal static byte[] Gen4Save(Enums.GameType game, int newer, byte language, int length)
        {
            byte[] save = new byte[length];
            foreach (int partition in new int[] { 0, 0x40000 })
            {
                int end = partition + BlockLength[(int)game];
                PutUInt32(save, end - 0x14, partition == newer ? 7u : 6u);
                PutUInt32(save, end - 0x0C, (uint)BlockLength[(int)game]);
                PutUInt32(save, end - 0x08, 0x20060623);
                save[partition + LanguageOffset[(int)game]] = partition == newer ? language : (byte)1;
            }
            return save;
        }

        internal static bool Gen4ChecksumValid(byte[] save, Enums.GameType game, int partition)
        {
            int length = BlockLength[(int)game];
            ushort checksum = Functions.GetChecksumSaveFile(save.Skip(partition).Take(length - FooterLength[(int)game]).ToArray());
            return checksum == BitConverter.ToUInt16(save, partition + length - 2);
        }

        /// <summary>
        /// A Black/White save holding the album (in its encrypted form) and a valid checksum table.
        /// </summary>
        internal static byte[] BlackWhiteSave(PGA album, byte language)
        {
            byte[] save = new byte[0x80000];
            album.RawData.CopyTo(save, 0x1C800);
            save[0x1941E] = language;
            PutUInt16(save, 0x23F9A, Functions.GetChecksumSaveFile(save.Skip(0x23F00).Take(0x8C).ToArray()));
            return save;
        }

        /// <summary>
        /// A decrypted album with one used card ID and one card.
        /// </summary>
        internal static byte[] Album(ushort usedId, int slot, string title, uint seed)
        {
            byte[] album = new byte[PGA._PGA_Length];
            album[usedId / 8] |= (byte)(1 << (usedId % 8));
            int card = PGA._PGA_PGF1 + slot * 204;
            album[card + 179] = 1;
            System.Text.Encoding.Unicode.GetBytes(title + "\uFFFF").CopyTo(album, card + 96);
            PutUInt32(album, PGA._PGA_Footer_Seed, seed);
            return album;
        }
    }
}
