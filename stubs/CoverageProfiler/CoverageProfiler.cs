// Stand-in for the coverage profiler of continuous testing (002's ProfilingEngine names it by class ID and path in
// the environment of a profiled process). The real one is native code that the runtime loads into that process; it
// asks the communication to rewrite each method body it compiles and sends the points the tests reach. This one
// only plays the profiler's side of the communication: it reads the settings the communication wrote, asks for no
// method body, and when the process ends it reports no coverage: an empty batch, which ends the communication.
// Under Mono the communication's named shared memory and events are seen only inside one process, so the stand-in
// is loaded into the process that runs the tests, as the profiler is.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace CR_ContinuousTestingProfiler
{
    [Guid("6B4A8E1D-3F2C-4C57-9A0E-5D1B7C2F8E34")]
    public class CoverageProfiler
    {
        const string CommunicationIDVariable = "CR_CONTINUOUSTESTING_COMMUNICATION_ID";
        const string SolutionMMFName = "CodeRush_Profiler_SolutionMMFile";
        const int SolutionMMFSize = 1048576;
        // The channels of the communication's handler types (Data = 0, Result = 1): shared memory, its size, and the
        // events that say a batch was written and that it was taken.
        static readonly string[][] Channels =
        {
            new[] { "CodeRush_Profiler_CommunicationMMFile", "8388608", "CodeRush_Profiler_CommunicationEventStarted", "CodeRush_Profiler_CommunicationEventFinished" },
            new[] { "CodeRush_Profiler_ResultMMFile", "1048576", "CodeRush_Profiler_ResultEventStarted", "CodeRush_Profiler_ResultEventFinished" },
        };
        static readonly TimeSpan TakenTimeout = TimeSpan.FromSeconds(30);

        readonly string id;
        readonly int handlerType;

        CoverageProfiler(string id, int handlerType)
        {
            this.id = id;
            this.handlerType = handlerType;
        }

        /// <summary>
        /// As the runtime loads a profiler into a starting process: where the environment enables profiling and names
        /// this class, the profiler reads the settings of the communication it names. Null where the environment
        /// doesn't ask for it or no communication waits.
        /// </summary>
        public static CoverageProfiler Load(IDictionary<string, string> environment)
        {
            string value, id;
            if (!environment.TryGetValue("COR_ENABLE_PROFILING", out value) || value != "1")
                return null;
            Guid classID;
            if (!environment.TryGetValue("COR_PROFILER", out value) || !Guid.TryParse(value, out classID) || classID != typeof(CoverageProfiler).GUID)
                return null;
            if (!environment.TryGetValue(CommunicationIDVariable, out id))
                return null;
            // The settings: 1 once written, the transparency checks, the logs and performance logs, the handler's type,
            // the logs' folder and the solution's assemblies. A stand-in writes no logs and rewrites no assembly.
            using (MemoryMappedFile settings = MemoryMappedFile.CreateOrOpen(SolutionMMFName + id, SolutionMMFSize))
            using (var reader = new BinaryReader(settings.CreateViewStream(0, 20)))
            {
                if (reader.ReadInt32() != 1)
                    return null;
                reader.ReadBytes(12);
                int handlerType = reader.ReadInt32();
                return handlerType >= 0 && handlerType < Channels.Length ? new CoverageProfiler(id, handlerType) : null;
            }
        }

        /// <summary>
        /// When the process ends: an empty batch goes through the handler's channel; true once the communication took
        /// it.
        /// </summary>
        public bool Shutdown()
        {
            string[] channel = Channels[handlerType];
            using (MemoryMappedFile file = MemoryMappedFile.CreateOrOpen(channel[0] + id, long.Parse(channel[1])))
            using (var started = new EventWaitHandle(false, EventResetMode.ManualReset, channel[2] + id))
            using (var finished = new EventWaitHandle(false, EventResetMode.ManualReset, channel[3] + id))
            {
                using (var writer = new BinaryWriter(file.CreateViewStream(0, 4)))
                    writer.Write(0);
                finished.Reset();
                started.Set();
                return finished.WaitOne(TakenTimeout);
            }
        }
    }
}
