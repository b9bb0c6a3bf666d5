/*
 * Creates a session that always reports results through a ResultCommunicationHandler, passing the
 * service, options and session ID straight through.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Options;
using CR_ContinuousTesting.Profiling.Procession;

namespace CR_ContinuousTesting.Profiling {
    public class ProfilingCommunicationProvider : IProfilingCommunicationProvider {
        public IProfilingCommunication CreateProfilingCommunication(IContinuousTestingService ctService, ContinuousTestingOptions options, string id) {
            return new ProfilingCommunication(ctService, options, new ResultCommunicationHandler(), id);
        }
    }
}
