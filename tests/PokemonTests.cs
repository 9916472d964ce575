/*
 * Checks PKM: its two constructor forms for stored (encrypted) and plain data, editing through
 * name-code arrays, growth-rate and gender lookups, and the validity rule. Plain data comes from
 * TestData.PlainPokemon, which writes a correct checksum at 0x06. The encryption test rebuilds the
 * block shuffle and both XOR streams itself, so the stored layout is pinned byte by byte.
 */
using System;
using System.Linq;
using Xunit;

namespace Pokemon_Mystery_Gift_Editor.Tests
{
    public class PokemonTests
    {
        [Fact]
        public void PokemonIsEditedImportedAndExportedInBothForms()
        {
            // Species 25, PID 0x12345678 and 1000 experience. PlainPokemon also sets OT ID 12345
            // and first move 84, which the asserts check after the round trip.
            byte[] plain = TestData.PlainPokemon(25, 0x12345678, 1000, "PIKA", "ASH");

            // The .pkm import of PGTControl, then PokemonEditor's edits through the name codes.
            PKM pkm = new PKM(plain, false);
            Assert.True(pkm.ContainsValidPokemon);
            Assert.Equal("PIKA", pkm.Nickname);
            Assert.Equal("Pikachu", pkm.NameSpecies);
            // The name arrays are 11 and 8 codes long, and the 0xFFFF after the letters ends each
            // name, so ZAP reads back as three characters.
            pkm.NicknameBytes = new int[] { Characters.CharTable2['Z'], Characters.CharTable2['A'], Characters.CharTable2['P'], 0xFFFF, 0, 0, 0, 0, 0, 0, 0 };
            pkm.IsNicknamed = true;
            pkm.OTNameBytes = new int[] { Characters.CharTable2['R'], Characters.CharTable2['E'], Characters.CharTable2['D'], 0xFFFF, 0, 0, 0, 0 };
            pkm.OTGender = Enums.Gender.Female;
            // Experience set to the level 30 threshold of this species' growth rate makes Level
            // read exactly 30.
            pkm.Exp = Functions.GetExpFromLevel(pkm.ExpType, 30);

            // Into a gift and out again as the gift stores it (encrypted).
            PGT pgt = new PGT(new byte[0x104], false);
            // The Pkm setter gets the stored form, so the encrypted RawData is wrapped with the
            // one-argument constructor.
            pgt.Pkm = new PKM(pkm.RawData);
            PKM fromGift = pgt.Pkm;
            Assert.True(fromGift.ContainsValidPokemon);
            Assert.Equal("ZAP", fromGift.Nickname);
            Assert.True(fromGift.IsNicknamed);
            Assert.Equal("RED", fromGift.OTName);
            Assert.Equal(Enums.Gender.Female, fromGift.OTGender);
            Assert.Equal(30, fromGift.Level);
            Assert.Equal(12345, fromGift.OTID);
            Assert.Equal(84, fromGift.Move1);

            // The .bin export is the encrypted form, the .pkm export the plain one.
            Assert.NotEqual(fromGift.RawDataDecrypted, fromGift.RawData);
            // Decrypting the stored form and encrypting the plain form each reproduce the other,
            // so the two exports are inverse.
            Assert.Equal(fromGift.RawDataDecrypted, new PKM(fromGift.RawData).RawDataDecrypted);
            Assert.Equal(fromGift.RawData, new PKM(fromGift.RawDataDecrypted, false).RawData);

            // 236 bytes is the only accepted length for either form, so 136 fails in both
            // constructors.
            FileSizeMismatchException error = Assert.Throws<FileSizeMismatchException>(() => new PKM(new byte[136], false));
            Assert.Equal(136, error.FileSize);
            Assert.Equal(new long[] { 236 }, error.CorrectFileSize);
            Assert.Throws<FileSizeMismatchException>(() => new PKM(new byte[136]));
        }

        [Fact]
        public void EncryptionShufflesTheBlocksByPidAndXorsWithTheChecksumStream()
        {
            // (PID >> 13) & 31 = 1 gives order ABDC: stored position 2 holds block D.
            byte[] plain = new byte[236];
            TestData.PutUInt32(plain, 0, 1u << 13);
            // Each 32-byte block from 0x08 gets a tag at its offset 4, A0 for A through A3 for D,
            // so the stored order can be read from the tags.
            for (int block = 0; block < 4; block++)
                plain[0x08 + block * 32 + 4] = (byte)(0xA0 + block);
            // A byte in the party area past 0x88, outside the shuffled blocks.
            plain[0x90] = 0x33;
            // The checksum is the sum of the 16-bit words from 0x08 to 0x87, kept to its low 16
            // bits.
            int checksum = 0;
            for (int i = 0x08; i < 0x88; i += 2)
                checksum += BitConverter.ToUInt16(plain, i);
            PKM pkm = new PKM(plain, false);
            byte[] stored = pkm.RawData;

            // Encryption leaves the checksum unencrypted at 0x06.
            Assert.Equal((ushort)checksum, BitConverter.ToUInt16(stored, 6));
            // The block stream starts at the checksum, steps as seed * 0x41C64E6D + 0x6073 before
            // each word, and XORs that word with the upper 16 bits.
            uint seed = (ushort)checksum;
            byte[] unxored = (byte[])stored.Clone();
            for (int i = 0x08; i < 0x88; i += 2)
            {
                seed = unchecked(seed * 0x41C64E6D + 0x6073);
                TestData.PutUInt16(unxored, i, BitConverter.ToUInt16(stored, i) ^ (int)(seed >> 16));
            }
            // The tags at stored positions 0 to 3 read A0, A1, A3, A2.
            Assert.Equal(new byte[] { 0xA0, 0xA1, 0xA3, 0xA2 }, Enumerable.Range(0, 4).Select(position => unxored[0x08 + position * 32 + 4]));
            // The party data is XORed with the stream seeded by the PID; 0x90 takes its fifth value.
            seed = 1u << 13;
            // Byte 0x90 is the low byte of its word, so only the low 8 bits of seed >> 16 are
            // XORed into it.
            for (int i = 0x88; i <= 0x90; i += 2)
                seed = unchecked(seed * 0x41C64E6D + 0x6073);
            Assert.Equal(0x33 ^ (int)((seed >> 16) & 0xFF), stored[0x90]);
        }

        [Fact]
        public void ChecksumAndSpeciesDecideWhetherAPokemonIsValid()
        {
            // A default PKM is 236 zero bytes and does not count as valid.
            Assert.False(new PKM().ContainsValidPokemon);
            Assert.Equal(new byte[236], new PKM().RawData);

            byte[] encrypted = new PKM(TestData.PlainPokemon(150, 7, 0, "A", "B"), false).RawData;
            Assert.True(new PKM(encrypted).ContainsValidPokemon);
            // Flipping one bit at 0x20, inside the encrypted blocks, makes the decrypted data fail
            // its checksum and so makes the Pokémon invalid.
            encrypted[0x20] ^= 0x01;
            Assert.False(new PKM(encrypted).ContainsValidPokemon);

            // Species 494 is rejected even though its checksum is correct.
            Assert.False(new PKM(TestData.PlainPokemon(494, 7, 0, "A", "B"), false).ContainsValidPokemon);
        }

        [Fact]
        public void LevelFollowsExperienceByGrowthRate()
        {
            // Pikachu grows Medium Fast, Manaphy Slow (data/species.tsv).
            Assert.Equal(Enums.ExpType.MediumFast, new PKM(TestData.PlainPokemon(25, 0, 0, "A", "B"), false).ExpType);
            Assert.Equal(Enums.ExpType.Slow, new PKM(TestData.PlainPokemon(490, 0, 0, "A", "B"), false).ExpType);
            // Medium Slow needs 9 experience for level 2, so 8 is still level 1.
            Assert.Equal(1, Functions.GetLevelFromExp(Enums.ExpType.MediumSlow, 8));
            Assert.Equal(2, Functions.GetLevelFromExp(Enums.ExpType.MediumSlow, 9));
            // Erratic reaches level 100 at exactly 600000. One less gives 99, and int.MaxValue
            // stays capped at 100.
            Assert.Equal(100, Functions.GetLevelFromExp(Enums.ExpType.Erratic, 600000));
            Assert.Equal(99, Functions.GetLevelFromExp(Enums.ExpType.Erratic, 599999));
            Assert.Equal(100, Functions.GetLevelFromExp(Enums.ExpType.Erratic, int.MaxValue));
            Assert.Equal(1640000, Functions.GetExpFromLevel(Enums.ExpType.Fluctuating, 100));
            Assert.Equal(0, Functions.GetExpFromLevel(Enums.ExpType.Fast, 1));
        }

        [Fact]
        public void GenderFollowsTheSpeciesRatioAndTheStoredBits()
        {
            // Species 1 allows both genders, 29 only female, 32 only male and 81 none.
            Assert.Equal(Enums.Gender.Male | Enums.Gender.Female, Functions.GetPossibleGenderOfPokemon(1));
            Assert.Equal(Enums.Gender.Female, Functions.GetPossibleGenderOfPokemon(29));
            Assert.Equal(Enums.Gender.Male, Functions.GetPossibleGenderOfPokemon(32));
            Assert.Equal(Enums.Gender.Genderless, Functions.GetPossibleGenderOfPokemon(81));

            // Bit 1 at 0x40 is the stored gender bit that reads as Female. The nature comes from
            // the PID, where 24 gives Quirky.
            byte[] plain = TestData.PlainPokemon(29, 24, 0, "A", "B");
            plain[0x40] = 1 << 1;
            PKM pkm = new PKM(plain, false);
            Assert.Equal(Enums.Gender.Female, pkm.Gender);
            Assert.Equal(Enums.PokemonNature.Quirky, pkm.Nature);
        }
    }
}
