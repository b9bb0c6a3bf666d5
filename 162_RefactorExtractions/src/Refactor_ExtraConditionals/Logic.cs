namespace Refactor_Engine {
    /// <summary>
    /// Bits of a long by index (0 is the lowest bit), as the bit groups and the logical functions
    /// of the conditional refactorings keep their truth values.
    /// </summary>
    public static class Logic {
        public static bool TestBit(long bits, byte index) {
            return (bits & (1L << index)) != 0;
        }
        public static long SetBit(long bits, byte index) {
            return bits | (1L << index);
        }
        public static long ClearBit(long bits, byte index) {
            return bits & ~(1L << index);
        }
        /// <summary>The lowest <paramref name="count"/> bits of the value, bit i at index i.</summary>
        public static bool[] ToArray(long value, int count) {
            bool[] result = new bool[count];
            for (int i = 0; i < count; i++)
                result[i] = TestBit(value, (byte)i);
            return result;
        }
    }
}
