/*
 * Opens Generation 4 and Black/White saves built by TestData, edits gift slots, Wonder Cards or
 * the album, and writes them back with CheckSave, FixChecksum, RawData and ResetChanged in the
 * order the main window uses. Reopening the written bytes checks that the checksums verify, that
 * edits persist, that the older partition and the bytes past 0x80000 stay as they were, and that
 * wrong input raises the matching errors.
 */
using System;
using System.Linq;
using Xunit;

namespace Pokemon_Mystery_Gift_Editor.Tests
{
    public class SaveTests
    {
        [Theory]
        [InlineData(Enums.GameType.DiamondPearl, 0x40000, 0x80000)]
        [InlineData(Enums.GameType.Platinum, 0, 0x80000 + 0x7A)]
        [InlineData(Enums.GameType.HeartGoldSoulSilver, 0x40000, 0x80000)]
        public void Generation4SaveOpensChangesASlotAndSavesWithValidChecksums(Enums.GameType game, int newer, int length)
        {
            // The block at newer gets the higher save counter and language 2, which reads as
            // NAUKAU, and the other block gets language 1, so SAV has to pick the partition at
            // newer.
            byte[] file = TestData.Gen4Save(game, newer, 2, length);
            // Slot 0 becomes an item gift with value 1, named Master Ball.
            TestData.PutUInt16(file, TestData.GiftOffset(game, newer, 0), 3);
            TestData.PutUInt16(file, TestData.GiftOffset(game, newer, 0) + 4, 1);
            TestData.PutText(file, TestData.CardOffset(game, newer, 2) + 0x104, 36, "Old title", 0xFFFF);
            if (game == Enums.GameType.DiamondPearl)
                TestData.PutUInt32(file, newer + TestData.MysteryGift[(int)game] + 0x100, 0xEDB88320);
            // Platinum's file is 0x7A bytes longer, and one byte there is marked so the test can
            // check that saving keeps the tail.
            if (length > 0x80000)
                file[0x80000] = 0x7C;

            // As MainWindow.LoadNewSAV, SAVControl and SaveFile do.
            SAV sav = new SAV(file);
            Assert.Equal(game, sav.GameType);
            Assert.Equal(Enums.GameCountry.NAUKAU, sav.CountryOrigin);
            Assert.Equal("Item: Master Ball", sav.GetPGTs()[0].Name);
            Assert.Equal("Old title", sav.GetPCDs()[2].CardTitle);
            // Active reads true only for Diamond/Pearl, for this slot and also for the slot set
            // active below.
            Assert.Equal(game == Enums.GameType.DiamondPearl, sav.GetPGTs()[0].Active);
            // Generation 4 saves have no album, so GetPGA is null.
            Assert.Null(sav.GetPGA());
            Assert.False(sav.HasChanged);

            sav.GetPGTs()[1].GiftType = Enums.GiftType.Item;
            sav.GetPGTs()[1].Value = 7;
            sav.GetPGTs()[1].Active = true;
            sav.GetPCDs()[2].CardTitle = "New title";
            Assert.True(sav.HasChanged);
            bool reload;
            Assert.True(sav.CheckSave(out reload));
            // FixChecksum runs before RawData is read, and ResetChanged runs afterwards to clear
            // HasChanged.
            sav.FixChecksum();
            byte[] saved = sav.RawData;
            sav.ResetChanged();
            Assert.False(sav.HasChanged);

            Assert.Equal(length, saved.Length);
            // Everything from 0x80000 on is carried through unchanged.
            Assert.Equal(file.Skip(0x80000), saved.Skip(0x80000));
            // The newer block's checksum over its length minus the footer matches the word in its
            // last two bytes.
            Assert.True(TestData.Gen4ChecksumValid(saved, game, newer));
            SAV reopened = new SAV(saved);
            Assert.Equal(7, reopened.GetPGTs()[1].Value);
            Assert.Equal(game == Enums.GameType.DiamondPearl, reopened.GetPGTs()[1].Active);
            Assert.Equal("New title", reopened.GetPCDs()[2].CardTitle);
            // newer ^ 0x40000 is the other partition, which saving leaves unchanged.
            Assert.Equal(saved.Skip(newer ^ 0x40000).Take(0x40000), file.Skip(newer ^ 0x40000).Take(0x40000));
        }

        [Fact]
        public void CheckSaveReportsWhenCommittingNormalisedASlot()
        {
            byte[] file = TestData.Gen4Save(Enums.GameType.Platinum, 0, 2, 0x80000);
            // Slot 4 gets type 8 with value 3, and committing normalises the value to 0.
            TestData.PutUInt16(file, TestData.GiftOffset(Enums.GameType.Platinum, 0, 4), 8);
            TestData.PutUInt16(file, TestData.GiftOffset(Enums.GameType.Platinum, 0, 4) + 4, 3);
            SAV sav = new SAV(file);
            bool reload;
            // The first CheckSave reports reload because committing changed the slot. The second
            // finds nothing left to change.
            Assert.True(sav.CheckSave(out reload));
            Assert.True(reload);
            Assert.Equal(0, sav.GetPGTs()[4].Value);
            Assert.True(sav.CheckSave(out reload));
            Assert.False(reload);
        }

        [Fact]
        public void BlackWhiteSaveOpensReplacesItsAlbumAndSaves()
        {
            // The album has used ID 5 and a card titled Old in slot 0, and language byte 5 reads
            // as DE.
            SAV sav = new SAV(TestData.BlackWhiteSave(new PGA(TestData.Album(5, 0, "Old", 0x1234), false), 5));
            Assert.Equal(Enums.GameType.BlackWhite, sav.GameType);
            Assert.Equal(Enums.GameCountry.DE, sav.CountryOrigin);
            Assert.Equal("Old", sav.GetPGA().GetPGF(0).Name);
            // Black/White saves have no gift or card lists.
            Assert.Null(sav.GetPGTs());
            Assert.Null(sav.GetPCDs());

            // As SAVBWControl's import, then MainWindow.SaveFile.
            sav.SetPGA(new PGA(TestData.Album(9, 2, "Imported", 0x9999), false));
            Assert.True(sav.HasChanged);
            bool reload;
            Assert.True(sav.CheckSave(out reload));
            sav.FixChecksum();
            byte[] saved = sav.RawData;

            // The album checksum over the 0xA94 bytes from 0x1C800 is written at 0x1D296 and again
            // in the table at 0x23F44.
            Assert.Equal(BitConverter.ToUInt16(saved, 0x1D296), BitConverter.ToUInt16(saved, 0x23F44));
            Assert.Equal(Functions.GetChecksumSaveFile(saved.Skip(0x1C800).Take(0xA94).ToArray()), BitConverter.ToUInt16(saved, 0x1D296));
            SAV reopened = new SAV(saved);
            Assert.Equal("Imported", reopened.GetPGA().GetPGF(2).Name);
            // Only ID 9 is used afterwards, so the import replaces the old album instead of
            // merging with it.
            Assert.Equal(new ushort[] { 9 }, reopened.GetPGA().UsedWonderCardIDs);
        }

        [Fact]
        public void WrongSizeAndNoSaveGiveTheirErrors()
        {
            // 0x40000 bytes matches neither accepted size, so both sizes are reported, formatted
            // and joined by "or".
            FileSizeMismatchException sizeError = Assert.Throws<FileSizeMismatchException>(() => new SAV(new byte[0x40000]));
            Assert.Equal(0x40000, sizeError.FileSize);
            Assert.Equal(new long[] { 0x80000, 0x8007A }, sizeError.CorrectFileSize);
            Assert.Equal(Functions.FormatSize(0x80000) + " or " + Functions.FormatSize(0x8007A), sizeError.CorrectFileSize_Formatted);

            // A file of the right size but without recognisable save data gives
            // FileMismatchException instead.
            Assert.Throws<FileMismatchException>(() => new SAV(new byte[0x80000]));
        }
    }
}
