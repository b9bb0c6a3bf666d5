/*
 * Holds a mask and a function ID laid out in sequence with no padding, so the struct can mirror
 * raw bytes in shared memory.
 */
using System.Runtime.InteropServices;

namespace CR_ContinuousTesting.Profiling {
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MaskedFunctionID {
        public DataMask Mask;
        public int ID;
        public MaskedFunctionID(byte mask, int id) : this((DataMask)mask, id) { }
        public MaskedFunctionID(DataMask mask, int id) {
            Mask = mask;
            ID = id;
        }
    }
}
