/*
 * Accumulates masked function IDs one at a time into an IResult.
 */
using CR_ContinuousTesting.Core;

namespace CR_ContinuousTesting.Profiling.Procession
{
    public interface IResultBuilder
    {
        void Process(MaskedFunctionID maskedID);
        IResult GetResult();
    }
}
