/*
 * Receives batches of masked function IDs from the profiled process through a named shared-memory
 * block and a pair of named events, and hands each batch to an IProcessor. Initialize creates the
 * per-session objects and starts a background loop. Each round of that loop waits for the started
 * event, reads the array, processes it and signals the finished event. An empty batch ends the
 * loop, and the processor's Processed event then raises CommunicationEnded. Abort wakes the loop
 * so it stops the processor without reading.
 */
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.Profiling.Procession;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CR_ContinuousTesting.Profiling {
    public class DataCommunicationHandler : CommunicationHandler {
        const int CommunicationMMFSize = 8388608;
        const string CommunicationMMFName = "CodeRush_Profiler_CommunicationMMFile";
        const string CommunicationEventStartedName = "CodeRush_Profiler_CommunicationEventStarted";
        const string CommunicationEventFinishedName = "CodeRush_Profiler_CommunicationEventFinished";
        CommunicationStream communicationStream;
        EventWaitHandle communicationStartedEvent;
        EventWaitHandle communicationFinishedEvent;
        readonly IProcessor processor;
        public DataCommunicationHandler(IProcessor processor) {
            this.processor = processor;
        }
        public override CommunicationType Type {
            get { return CommunicationType.Data; }
        }
        private string GetObjectName(string initialName, string id) {
            return string.Format("{0}{1}", initialName, id);
        }
        /// <summary>
        /// Detaches itself before raising, so a later Processed raise does not raise
        /// CommunicationEnded a second time.
        /// </summary>
        void ehProcessed(object sender, ResultReceivedEventArgs args) {
            var processor = sender as IProcessor;
            if(processor != null) {
                processor.Processed -= ehProcessed;
            }
            OnCommunicationEnded(args.Result);
        }
        void DataCommunicationAction() {
            do {
                communicationStartedEvent.WaitOne();
                // The events are manual-reset, so the loop clears the signal itself; otherwise the
                // next WaitOne would return at once.
                communicationStartedEvent.Reset();
                // Checked right after waking, because Abort signals the started event just to wake
                // this loop.
                if(AbortRequested) {
                    processor.Stop();
                    return;
                }
                int offset = 0;
                var results = communicationStream.ReadMaskedFunctionIDArray(ref offset);
                processor.Process(results);
                // An empty array is the end-of-data marker: it stops the loop once the finished
                // event has been set for this round.
                ShouldTerminate = results.Length == 0;
                communicationFinishedEvent.Set();
            } while(!ShouldTerminate);
            processor.Stop();
        }
        public override void Initialize(IProfilingCommunication comm) {
            base.Initialize(comm);
            // Each object name gets the session ID appended, so both processes open the same block
            // and events and concurrent sessions stay apart.
            IMemoryMappedFileGateway file = new MemoryMappedFileGateway(GetObjectName(CommunicationMMFName, comm.ID), CommunicationMMFSize);
            communicationStream = new CommunicationStream(file);
            communicationStartedEvent = new EventWaitHandle(false, EventResetMode.ManualReset, GetObjectName(CommunicationEventStartedName, comm.ID));
            communicationFinishedEvent = new EventWaitHandle(false, EventResetMode.ManualReset, GetObjectName(CommunicationEventFinishedName, comm.ID));
            Task.Factory.StartNew(DataCommunicationAction);
            processor.Start();
            processor.Processed += ehProcessed;
        }
        public override void Close() {
            base.Close();
            if(communicationStream != null) {
                communicationStream.Dispose();
                communicationStream = null;
            }
            if(communicationStartedEvent != null) {
                communicationStartedEvent.Close();
                communicationStartedEvent = null;
            }
            if(communicationFinishedEvent != null) {
                communicationFinishedEvent.Close();
                communicationFinishedEvent = null;
            }
        }
        public override void Abort() {
            base.Abort();
            if(communicationStartedEvent != null) {
                communicationStartedEvent.Set();
            }
        }
    }
}
