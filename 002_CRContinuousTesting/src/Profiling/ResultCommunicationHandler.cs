/*
 * Collects result data from the profiled process as 1024-byte blocks through a named shared-memory
 * block and two named events. A background loop started by Initialize waits for each batch,
 * appends its blocks to a list and signals the finished event. A batch with zero blocks, or an
 * abort, ends the loop. The loop then raises CommunicationEnded with every block gathered so far.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.Profiling.Procession;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CR_ContinuousTesting.Profiling {
    public class ResultCommunicationHandler : CommunicationHandler {
        const int ResultMMFSize = 1048576;
        const string ResultMMFName = "CodeRush_Profiler_ResultMMFile";
        const string ResultEventStartedName = "CodeRush_Profiler_ResultEventStarted";
        const string ResultEventFinishedName = "CodeRush_Profiler_ResultEventFinished";
        /// <summary>
        /// Recreated on each Initialize, so one session's blocks do not carry over into the next.
        /// </summary>
        List<byte[]> points;
        CommunicationStream resultStream;
        EventWaitHandle resultStartedEvent;
        EventWaitHandle resultFinishedEvent;
        public override CommunicationType Type {
            get { return CommunicationType.Result; }
        }
        private string GetObjectName(string initialName, string id) {
            return string.Format("{0}{1}", initialName, id);
        }
        bool HandleResult() {
            if(AbortRequested) {
                return true;
            }
            int offset = 0;
            int count = resultStream.ReadInt(ref offset);
            // The count is capped by the space left after it. For example, with the count ending
            // at offset 4, at most (1048576 - 4) / 1024 = 1023 blocks are read. A negative count
            // reads nothing and does not end the loop.
            count = Math.Min(count, (ResultMMFSize - offset) / 1024);
            for(int i = 0; i < count; i++) {
                byte[] buffer = new byte[1024];
                resultStream.Read(buffer, ref offset, 1024);
                points.Add(buffer);
            }
            return count == 0;
        }
        void ResultActionHandler() {
            do {
                resultStartedEvent.WaitOne();
                // Manual-reset events must be cleared here, or the next wait would return at once.
                resultStartedEvent.Reset();
                ShouldTerminate = HandleResult();
                resultFinishedEvent.Set();
            } while(!ShouldTerminate);
            OnCommunicationEnded(new SimpleResult(points));
        }
        public override void Initialize(IProfilingCommunication comm) {
            base.Initialize(comm);
            this.points = new List<byte[]>();
            IMemoryMappedFileGateway file = new MemoryMappedFileGateway(GetObjectName(ResultMMFName, comm.ID), ResultMMFSize);
            resultStream = new CommunicationStream(file);
            resultStartedEvent = new EventWaitHandle(false, EventResetMode.ManualReset, GetObjectName(ResultEventStartedName, comm.ID));
            resultFinishedEvent = new EventWaitHandle(false, EventResetMode.ManualReset, GetObjectName(ResultEventFinishedName, comm.ID));
            Task.Factory.StartNew(ResultActionHandler);
        }
        public override void Close() {
            base.Close();
            if(resultStream != null) {
                resultStream.Dispose();
                resultStream = null;
            }
            if(resultStartedEvent != null) {
                resultStartedEvent.Close();
                resultStartedEvent = null;
            }
            if(resultFinishedEvent != null) {
                resultFinishedEvent.Close();
                resultFinishedEvent = null;
            }
        }
        public override void Abort() {
            base.Abort();
            // Wakes the loop; HandleResult then returns true without reading, so the partial
            // result is still raised.
            if(resultStartedEvent != null) {
                resultStartedEvent.Set();
            }
        }
    }
}
