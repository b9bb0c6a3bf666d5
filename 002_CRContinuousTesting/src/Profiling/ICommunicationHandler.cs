/*
 * Handles one profiler communication: it is initialized with it, reports completion through
 * CommunicationEnded, and can be closed or aborted.
 */
using CR_ContinuousTesting.Core.Events;
using System;

namespace CR_ContinuousTesting.Profiling
{
    public interface ICommunicationHandler
    {
        bool ShouldTerminate { get; }
        bool AbortRequested { get; }
        CommunicationType Type { get; }

        event EventHandler<ResultReceivedEventArgs> CommunicationEnded;
        void Initialize(IProfilingCommunication communication);

        void Close();
        void Abort();
    }
}
