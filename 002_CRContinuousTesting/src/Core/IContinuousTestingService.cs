/*
 * Stores discovered methods and coverage results. Methods are discovered or cleared per name and
 * path, and results are accepted one at a time. Methods can be looked up by ID, by document, or by
 * the coverage point their tests reach.
 */
using CR_ContinuousTesting.Core.Events;
using System;
using System.Collections.Generic;

namespace CR_ContinuousTesting.Core
{
    public interface IContinuousTestingService
    {
        IEnumerable<IMethodInfo> Methods { get; }
        void DiscoverMethods(string name, string path);
        void ClearMethods(string name);
        void AcceptResult(IResult result);
        void Clear();
        void ClearCoverage();

        string[] GetCurrentAssemblies();
        AssemblyInfo GetAssembly(string assemblyPath);
        IMethodInfo GetMethodByID(int id);
        IEnumerable<IMethodInfo> GetMethodsInDocument(string filePath);
        IEnumerable<IMethodInfo> GetCoverableTests(int pointID);

        /// <summary>
        /// Raised when method discovery begins, when it ends with the discovered methods, and for
        /// each received result.
        /// </summary>
        event EventHandler MethodsDiscovering;
        event EventHandler<MethodsDiscoveredEventArgs> MethodsDiscovered;
        event EventHandler<ResultReceivedEventArgs> ResultReceived;
    }
}
