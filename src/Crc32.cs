namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// The standard CRC-32 of zip and zlib (reflected, polynomial 0xEDB88320).
    /// </summary>
    public class Crc32
    {
        /// <summary>
        /// The CRC of the data last given to ComputeHash.
        /// </summary>
        public uint CrcValue { get; private set; }

        public void ComputeHash(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                    crc = ((crc & 1) != 0) ? ((crc >> 1) ^ 0xEDB88320) : (crc >> 1);
            }
            CrcValue = crc ^ 0xFFFFFFFF;
        }
    }
}
