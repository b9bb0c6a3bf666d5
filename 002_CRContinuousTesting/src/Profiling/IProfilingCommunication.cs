/*
 * A profiling channel with an ID. It is initialized with assembly names, can be closed or aborted,
 * and raises its result when it ends.
 */
using CR_ContinuousTesting.Core.Events;
using System;

namespace CR_ContinuousTesting.Profiling
{
    public interface IProfilingCommunication
    {
        string ID { get; }
        void Initialize(string[] assemblyNames);
        void Close();
        void Abort();

        event EventHandler<ResultReceivedEventArgs> CommunicationEnded;
    }
}
