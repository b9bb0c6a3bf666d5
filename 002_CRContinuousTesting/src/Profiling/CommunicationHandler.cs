/*
 * Base state for a handler that talks to the profiled process: two flags that a subclass's worker
 * loop polls, plus a CommunicationEnded event that subclasses raise with the collected result.
 * Initialize clears both flags, Close requests a normal stop and Abort requests a cancel;
 * subclasses extend these to manage their own shared objects.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.Profiling.Procession;
using System;

namespace CR_ContinuousTesting.Profiling {
    public abstract class CommunicationHandler : ICommunicationHandler {
        public abstract CommunicationType Type { get; }
        public bool ShouldTerminate { get; protected set; }
        public bool AbortRequested { get; private set; }
        public event EventHandler<ResultReceivedEventArgs> CommunicationEnded;
        protected virtual void OnCommunicationEnded(IResult result) {
            if(CommunicationEnded != null) {
                CommunicationEnded(this, new ResultReceivedEventArgs(result));
            }
        }
        public virtual void Initialize(IProfilingCommunication communication) {
            ShouldTerminate = false;
            AbortRequested = false;
        }
        public virtual void Close() {
            ShouldTerminate = true;
        }
        public virtual void Abort() {
            AbortRequested = true;
        }
    }
}
