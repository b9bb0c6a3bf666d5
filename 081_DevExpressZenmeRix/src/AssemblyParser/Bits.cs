/*
 * Expands a 64-bit value into 64 booleans; index i holds bit i, so 5 sets indices 0 and 2.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
	static class Bits {
		internal static bool[] ToArray(ulong value) {
			bool[] array = new bool[64];
			for(byte i = 0; i < 64; ++i) {
				ulong m = 1UL << i;
				array[i] = ((value & m) >> i) == 1;
			}
			return array;
		}
	}
}
