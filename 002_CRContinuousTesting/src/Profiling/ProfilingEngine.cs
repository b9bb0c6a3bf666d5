using System;
using System.Collections.Generic;
using System.IO;
using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Core;

namespace CR_ContinuousTesting.Profiling
{
    /// <summary>
    /// The managed side of the coverage profiler. A session (started before a run with coverage) reads the
    /// methods and sequence points of each project's built assembly into the service; each profiled process gets
    /// a communication, through which the profiler numbers the methods it compiles and sends what the tests reach.
    /// The profiler itself is native code loaded by the runtime into the test process (registered as a COM class,
    /// named in the process's environment); it is not in this build: stubs/CoverageProfiler stands in for it
    /// (README, "Continuous testing").
    /// </summary>
    public class ProfilingEngine : IProfilingEngine
    {
        const string ProfilerFileName = "CR_ContinuousTestingProfiler.dll";
        const string ProfilerClassID = "{6B4A8E1D-3F2C-4C57-9A0E-5D1B7C2F8E34}";
        const string CommunicationIDVariable = "CR_CONTINUOUSTESTING_COMMUNICATION_ID";

        readonly ICodeCoverageWindowEngine engine;
        readonly IProfilingRegistration registration;
        readonly IProfilingCommunicationProvider provider;
        readonly Dictionary<string, IProfilingCommunication> communications = new Dictionary<string, IProfilingCommunication>();

        /// <summary>The engine hands in the service, the IDE and the options once it is started.</summary>
        public ProfilingEngine(ICodeCoverageWindowEngine engine, IProfilingRegistration registration, IProfilingCommunicationProvider provider)
        {
            this.engine = engine;
            this.registration = registration;
            this.provider = provider;
        }

        public event EventHandler StartSessionBegin;
        public event EventHandler StartSessionEnd;

        public string DllPath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(ProfilingEngine).Assembly.Location), ProfilerFileName); }
        }
        public string DllGUID
        {
            get { return ProfilerClassID; }
        }

        public string CreateCommunicationID(string id)
        {
            return string.Format("{0}_{1}", id, ContinuousTestingService.GetUniqueID());
        }
        /// <summary>The environment that makes the runtime load the profiler into a process, and tells it its communication.</summary>
        public Dictionary<string, string> GetProfilerVariables(string communicationID)
        {
            var variables = new Dictionary<string, string>();
            variables["COR_ENABLE_PROFILING"] = "1";
            variables["COR_PROFILER"] = DllGUID;
            variables["COR_PROFILER_PATH"] = DllPath;
            variables[CommunicationIDVariable] = communicationID;
            return variables;
        }
        /// <summary>
        /// Opens the communication with a profiled process: the profiler is registered for the process's bitness
        /// where it isn't, and is told the solution's assemblies. The communication goes once it has ended.
        /// </summary>
        public IProfilingCommunication AddCommunication(string id, bool x64)
        {
            if (registration.NeedRegisterDll(DllPath, DllGUID, x64))
                registration.RegisterViaRegsvr32(DllPath);
            IProfilingCommunication communication = provider.CreateProfilingCommunication(engine.CTService, engine.Options, id);
            lock (communications)
                communications[id] = communication;
            communication.CommunicationEnded += (sender, e) =>
            {
                lock (communications)
                    communications.Remove(id);
            };
            communication.Initialize(engine.CTService.GetCurrentAssemblies());
            return communication;
        }
        /// <summary>
        /// Before a run with coverage: the methods of each project's assembly are read anew (the coverage window
        /// stays disabled meanwhile), so that the profiler's numbers and the points it reports meet them.
        /// </summary>
        public void StartSession()
        {
            OnSessionEvent(StartSessionBegin);
            try
            {
                foreach (KeyValuePair<string, string> project in engine.Interop.GetProjectPathes())
                    engine.CTService.DiscoverMethods(project.Key, project.Value);
            }
            finally
            {
                OnSessionEvent(StartSessionEnd);
            }
        }
        public void AbortSession()
        {
            List<IProfilingCommunication> open;
            lock (communications)
                open = new List<IProfilingCommunication>(communications.Values);
            foreach (IProfilingCommunication communication in open)
                communication.Abort();
        }

        void OnSessionEvent(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
