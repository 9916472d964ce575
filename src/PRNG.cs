namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// The linear congruential generator of Generations 4 and 5. Callers XOR with the upper 16
    /// bits of each value.
    /// </summary>
    public class PRNG
    {
        private uint seed;

        public PRNG(uint seed)
        {
            this.seed = seed;
        }

        /// <summary>
        /// Advances the seed and returns the new seed.
        /// </summary>
        public uint NextNum()
        {
            unchecked
            {
                seed = seed * 0x41C64E6D + 0x6073;
            }
            return seed;
        }
    }
}
