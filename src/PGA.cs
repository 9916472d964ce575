using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Class used as handler for Pokémon Mystery Gift Album files
    /// </summary>
    public class PGA
    {
        /// <summary>
        /// Layout of the 2712-byte album: 256 bytes of used-ID bits, then twelve 204-byte cards
        /// from offset 256 (256 + 12 × 204 = 2704). An 8-byte footer follows, with the seed at
        /// 2704–2707 and the checksum at 2710–2711.
        /// </summary>
        public const int _PGA_Length = 2712;
        public const int _PGA_UsedWCIDs = 0;
        public const int _PGA_UsedWCIDs_Length = 256;
        public const int _PGA_PGF1 = 256;
        public const int _PGA_Footer = 2704;
        public const int _PGA_Footer_Length = 8;
        public const int _PGA_Footer_Seed = 2704;
        public const int _PGA_Footer_Seed_Length = 4;
        public const int _PGA_Footer_Checksum = 2710;
        public const int _PGA_Footer_Checksum_Length = 2;
        public PGA()
        {
        }
        /// <summary>
        /// Initializes a new instace of the PGA class with the specified data.
        /// Assumes the raw data is already encrypted.
        /// </summary>
        /// <param name="rawData">The raw data of the file</param>
        public PGA(byte[] rawData)
        {
            this.SetPGA(rawData, true);
        }
        /// <summary>
        /// Initializes a new instace of the PGA class with the specified data.
        /// </summary>
        /// <param name="rawData">The raw data of the file</param>
        /// <param name="isEncrypted">Whether or not the data is encrypted</param>
        public PGA(byte[] rawData, bool isEncrypted)
        {
            this.SetPGA(rawData, isEncrypted);
        }

        /// <summary>
        /// The file name of the PGA if it was loaded from a file.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }
        /// <summary>
        /// rawData holds the file bytes, and rawDataDecrypted is the working copy that every setter
        /// writes. rawDataDecrypted_bak is the snapshot HasChanged compares against.
        /// </summary>
        byte[] rawData = new byte[_PGA_Length];
        byte[] rawDataDecrypted = new byte[_PGA_Length];
        byte[] rawDataDecrypted_bak = new byte[_PGA_Length];
        /// <summary>
        /// Gets whether or not the data in this has been chanced since it was last saved or initialized.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return !Functions.ByteEquals(this.rawDataDecrypted_bak, this.rawDataDecrypted);
            }
        }
        /// <summary>
        /// Gets the seed of the file
        /// </summary>
        public uint Seed
        {
            get
            {
                // Reading the encrypted buffer works here because the footer lies outside the
                // encrypted range.
                return BitConverter.ToUInt32(this.GetRawData(_PGA_Footer_Seed, _PGA_Footer_Seed_Length), 0);
            }
        }
        /// <summary>
        /// Gets the checksum of the file
        /// </summary>
        public ushort Checksum
        {
            get
            {
                return BitConverter.ToUInt16(this.GetRawData(_PGA_Footer_Checksum, _PGA_Footer_Checksum_Length), 0);
            }
        }
        /// <summary>
        /// Gets the raw data in its current state.  Resulting data will contain a valid checksum for the current data.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                // Every read re-encrypts the working copy and restamps the checksum, so edits made
                // through the setters appear in the result.
                this.FixChecksum();
                return this.rawData;
            }
        }
        /// <summary>
        /// Gets the raw decrypted data in its current state.  Resulting data will contain a valid checksum for the current data.
        /// </summary>
        public byte[] RawDataDecrypted
        {
            get
            {
                this.FixChecksum();
                return this.rawDataDecrypted;
            }
        }
        /// <summary>
        /// Gets or sets the list of Wonder Card IDs that have been used according to the game.
        /// </summary>
        public List<ushort> UsedWonderCardIDs
        {
            get
            {
                // Bit b of byte i marks ID 8·i + b, low bit first. For example, ID 19 is byte 2,
                // bit 3. ID 0 is never reported.
                byte[] data = new byte[_PGA_UsedWCIDs_Length];
                Array.Copy(this.RawDataDecrypted, _PGA_UsedWCIDs, data, 0, _PGA_UsedWCIDs_Length);
                List<ushort> foundWCIDs = new List<ushort>();
                for (int i = 0; i < data.Length; i++)
                {
                    if ((data[i] & 0x01) == 0x1 && (8 * i) > 0) { foundWCIDs.Add((ushort)(8 * i)); }
                    if (((data[i] >> 1) & 0x1) == 0x1) { foundWCIDs.Add((ushort)((8 * i) + 1)); }
                    if (((data[i] >> 2) & 0x1) == 0x1) { foundWCIDs.Add((ushort)((8 * i) + 2)); }
                    if (((data[i] >> 3) & 0x1) == 0x1) { foundWCIDs.Add((ushort)((8 * i) + 3)); }
                    if (((data[i] >> 4) & 0x1) == 0x1) { foundWCIDs.Add((ushort)((8 * i) + 4)); }
                    if (((data[i] >> 5) & 0x1) == 0x1) { foundWCIDs.Add((ushort)((8 * i) + 5)); }
                    if (((data[i] >> 6) & 0x1) == 0x1) { foundWCIDs.Add((ushort)((8 * i) + 6)); }
                    if (((data[i] >> 7) & 0x1) == 0x1 && (8 * i) + 7 <= 2047) { foundWCIDs.Add((ushort)((8 * i) + 7)); }
                }
                return foundWCIDs;
            }
            set
            {
                // Rebuilds all 256 bytes, so any ID missing from the list is cleared. Duplicates
                // are harmless, and IDs with no bit in the 256 bytes drop out. A null list throws.
                byte[] newList = new byte[_PGA_UsedWCIDs_Length];
                for (int i = 0; i < newList.Length; i++)
                {
                    if (value.Contains((ushort)(8 * i)) && 8 * i > 0) { newList[i] |= 0x01; }
                    if (value.Contains((ushort)((8 * i) + 1))) { newList[i] |= 0x02; }
                    if (value.Contains((ushort)((8 * i) + 2))) { newList[i] |= 0x04; }
                    if (value.Contains((ushort)((8 * i) + 3))) { newList[i] |= 0x08; }
                    if (value.Contains((ushort)((8 * i) + 4))) { newList[i] |= 0x10; }
                    if (value.Contains((ushort)((8 * i) + 5))) { newList[i] |= 0x20; }
                    if (value.Contains((ushort)((8 * i) + 6))) { newList[i] |= 0x40; }
                    if (value.Contains((ushort)((8 * i) + 7)) && (8 * i) + 7 <= 2047) { newList[i] |= 0x80; }
                }
                this.SetRawData(_PGA_UsedWCIDs, newList);
            }
        }
        /// <summary>
        /// Sets this rom data and initializes the instance. Throws a FileSizeMismatchException if the size does not match the required size.
        /// </summary>
        /// <param name="rawData">The raw data of the file</param>
        /// <param name="isEncrypted">Whether or not the data is encrypted</param>
        public void SetPGA(byte[] rawData, bool isEncrypted)
        {
            // The length is checked before anything is copied, so a wrong-sized input leaves the
            // buffers untouched.
            if (rawData.Length != _PGA_Length)
            {
                throw new FileSizeMismatchException("The Mystery Gift Album file for Black/White doesn't have the correct size.", rawData.LongLength, _PGA_Length);
            }
            if (isEncrypted)
            {
                rawData.CopyTo(this.rawData, 0);
                // Decrypt runs before the snapshot is taken, so HasChanged starts out false.
                this.Decrypt();
                this.rawDataDecrypted.CopyTo(this.rawDataDecrypted_bak, 0);
            }
            else
            {
                rawData.CopyTo(this.rawDataDecrypted, 0);
                // The snapshot comes from the input, so plain data also starts unchanged. Encrypt
                // then builds the file bytes.
                rawData.CopyTo(this.rawDataDecrypted_bak, 0);
                this.Encrypt();
            }
        }
        /// <summary>
        /// Gets the Wonder Card data at the specified index.
        /// </summary>
        /// <param name="index">The index of the data to get from 0 to 11.</param>
        /// <returns>A PGF containing the Wonder Card data</returns>
        public PGF GetPGF(int index)
        {
            byte[] data = new byte[PGF._PGF_Length];
            // There is no range check. Slot 11 starts at 2500 and ends exactly at 2704, while slot
            // 12 would run past 2712 and throw.
            Array.Copy(this.RawDataDecrypted, _PGA_PGF1 + (index * PGF._PGF_Length), data, 0, PGF._PGF_Length);
            return new PGF(data);
        }
        /// <summary>
        /// Gets all of the Wonder Card data in this.
        /// </summary>
        /// <returns>An array of PGFs containing all of the Wonder Card data</returns>
        public PGF[] GetPGFs()
        {
            PGF[] allPGFs = new PGF[12];
            for (int i = 0; i < allPGFs.Length; i++)
            {
                allPGFs[i] = this.GetPGF(i);
            }
            return allPGFs;
        }
        /// <summary>
        /// Gets the raw data at the specified index with the specified length.
        /// </summary>
        /// <param name="startIndex">The index of where to start</param>
        /// <param name="length">The number of bytes to get</param>
        /// <returns>The data at the specified index and length</returns>
        public byte[] GetRawData(int startIndex, int length)
        {
            // This reads rawData, the encrypted buffer, while SetRawData writes rawDataDecrypted.
            // Only footer bytes read the same in both, because encryption stops at 2704.
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = this.rawData[startIndex + i];
            }
            return data;
        }
        /// <summary>
        /// Sets the Wonder Card data at the specified index.
        /// </summary>
        /// <param name="index">The index to set from 0 to 11</param>
        /// <param name="pgf">The data to set to</param>
        public void SetPGF(int index, PGF pgf)
        {
            // Writes the working copy only. The file bytes catch up on the next Encrypt, for
            // example through RawData.
            this.SetRawData(_PGA_PGF1 + (index * PGF._PGF_Length), pgf.RawData);
        }
        /// <summary>
        /// Sets the raw data at the specified index to the specified data.
        /// </summary>
        /// <param name="startIndex">The index to start at</param>
        /// <param name="data">The data to set to</param>
        public void SetRawData(int startIndex, byte[] data)
        {
            Array.Copy(data, 0, this.rawDataDecrypted, startIndex, data.Length);
        }
        /// <summary>
        /// Wipes a PGF to all 0s at the specified index.
        /// </summary>
        /// <param name="index">The index of the PGF to wipe from 0 to 11</param>
        public void ResetPGF(int index)
        {
            byte[] pgf = new byte[PGF._PGF_Length];
            Array.Copy(pgf, 0, this.rawDataDecrypted, _PGA_PGF1 + (index * PGF._PGF_Length), PGF._PGF_Length);
        }
        /// <summary>
        /// Decrypts the object's data and returns it.
        /// </summary>
        /// <returns>The decrypted version of the object's data</returns>
        public byte[] Decrypt()
        {
            byte[] decryptedData = new byte[this.rawData.Length];
            this.rawData.CopyTo(decryptedData, 0);
            PRNG prng = new PRNG(this.Seed);
            // Each little-endian 16-bit word below the footer is XORed with the high half of the
            // next PRNG value. The same seed stream undoes the XOR, so Encrypt runs the identical
            // loop.
            for (int x = 0; x < _PGA_Footer; x += 2)
            {
                ushort val = BitConverter.ToUInt16(decryptedData, x);
                val ^= (ushort)(prng.NextNum() >> 16);
                decryptedData[x] = (byte)val;
                decryptedData[x + 1] = (byte)(val >> 8);
            }
            // Overwrites the working copy, discarding any edits not yet encrypted.
            decryptedData.CopyTo(this.rawDataDecrypted, 0);
            return decryptedData;
        }
        /// <summary>
        /// Encrypts the object's decrypted data and returns it.
        /// </summary>
        /// <returns>The encrypted version of the object's decrypted data</returns>
        public byte[] Encrypt()
        {
            byte[] encryptedData = new byte[this.rawDataDecrypted.Length];
            this.rawDataDecrypted.CopyTo(encryptedData, 0);
            // The seed comes from the working copy, whose footer is the one written below.
            PRNG prng = new PRNG(BitConverter.ToUInt32(this.rawDataDecrypted, _PGA_Footer_Seed));
            for (int x = 0; x < _PGA_Footer; x += 2)
            {
                ushort val = BitConverter.ToUInt16(encryptedData, x);
                val ^= (ushort)(prng.NextNum() >> 16);
                encryptedData[x] = (byte)val;
                encryptedData[x + 1] = (byte)(val >> 8);
            }
            // Copies the whole working buffer into the file bytes, footer included.
            encryptedData.CopyTo(this.rawData, 0);
            return encryptedData;
        }
        /// <summary>
        /// Fixes the checksum for the data.
        /// </summary>
        public void FixChecksum()
        {
            // Encrypt runs first because the checksum covers the encrypted bytes 0–2707, seed
            // included.
            this.Encrypt();
            byte[] currentData = this.GetRawData(0, 2708);
            byte[] newChecksum = BitConverter.GetBytes(Functions.GetChecksumSaveFile(currentData));
            // The checksum also goes into the working copy. The next Encrypt copies that footer
            // over rawData and would otherwise restore the old value. HasChanged can see this
            // write.
            this.SetRawData(_PGA_Footer_Checksum, newChecksum);
            Array.Copy(newChecksum, 0, this.rawData, _PGA_Footer_Checksum, newChecksum.Length);
        }
        /// <summary>
        /// Checks the files for obvious signs of tamper.
        /// </summary>
        /// <param name="contentsChanged">Whether contents that may make the file not work in game were cleaned.</param>
        /// <returns>Whether of not the file passed the tests</returns>
        public bool CheckSave(out bool contentsChanged)
        {
            contentsChanged = false;
            bool passed = true;
            PGF[] pgfs = this.GetPGFs();
            for (int index = 0; index < pgfs.Length; index++)
            {
                PGF checkPgf = this.GetPGF(index);
                bool pgfChanged;
                // Stops at the first slot that fails. Slots cleaned before that point stay written
                // back.
                passed = checkPgf.CheckSave(out pgfChanged);
                if (!passed)
                {
                    return passed;
                }
                if (pgfChanged)
                {
                    contentsChanged = true;
                    this.SetPGF(index, checkPgf);
                }
            }
            return passed;
        }
        /// <summary>
        /// Resets the changed status of the file to unchanged.
        /// </summary>
        public void ResetChanged()
        {
            // Call after saving, so HasChanged compares against what was saved.
            this.rawDataDecrypted.CopyTo(this.rawDataDecrypted_bak, 0);
        }
    }
}
