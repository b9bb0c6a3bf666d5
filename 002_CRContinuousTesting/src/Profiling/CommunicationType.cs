/*
 * Kinds of profiler communication, and a byte mask of profiling event kinds.
 */
namespace CR_ContinuousTesting.Profiling
{
    public enum CommunicationType
    {
        Data,
        Result
    }

    public enum DataMask : byte
    {
        /// <summary>
        /// Zero carries no flag bits; each other value is a single bit.
        /// </summary>
        VisitedPoint = 0,
        FunctionEnter = 1,
        FunctionLeave = 2,
        ExceptionThrow = 4,
        ExceptionCatch = 8
    }
}
