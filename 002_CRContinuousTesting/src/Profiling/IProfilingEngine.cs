/*
 * Contract for the profiler host: the profiler DLL's path and GUID, creation of communication IDs
 * and their profiler variables, adding communications with a 64-bit flag, and starting or aborting
 * a session, with events at the start and end of session startup.
 */
using System;
using System.Collections.Generic;
namespace CR_ContinuousTesting.Profiling
{
    public interface IProfilingEngine
    {
        /// <summary>
        /// Path to dll
        /// </summary>
        string DllPath { get; }
        /// <summary>
        /// GUID of dll
        /// </summary>
        string DllGUID { get; }

        string CreateCommunicationID(string id);
        Dictionary<string, string> GetProfilerVariables(string communicationID);
        IProfilingCommunication AddCommunication(string id, bool x64);
        void StartSession();
        void AbortSession();

        event EventHandler StartSessionBegin;
        event EventHandler StartSessionEnd;
    }
}
