/*
 * Consumes batches of masked function IDs, with Start and Stop controls, and raises Processed with
 * a result.
 */
using CR_ContinuousTesting.Core.Events;
using System;

namespace CR_ContinuousTesting.Profiling.Procession
{
    public interface IProcessor
    {
        void Process(MaskedFunctionID[] data);
        void Start();
        void Stop();

        event EventHandler<ResultReceivedEventArgs> Processed;
    }
}
