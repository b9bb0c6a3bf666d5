/*
 * Exposes a string key that identifies an item for profiling.
 */
namespace CR_ContinuousTesting.Core
{
    public interface IHasProfilingKey
    {
        string ProfilingKey { get; }
    }
}
