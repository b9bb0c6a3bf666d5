/*
 * Builds a profiling communication from the testing service, the options and an ID.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Options;

namespace CR_ContinuousTesting.Profiling
{
    public interface IProfilingCommunicationProvider
    {
        IProfilingCommunication CreateProfilingCommunication(IContinuousTestingService ctService, ContinuousTestingOptions options, string id);
    }
}
