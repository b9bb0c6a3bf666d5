/*
 * Keeps a catalog of discovered methods per assembly name and tracks the coverage results it
 * receives. DiscoverMethods runs a searcher from the provider on an assembly path and swaps that
 * assembly's method list. It raises MethodsDiscovering first and then MethodsDiscovered, which
 * carries the old and new lists. Clearing raises MethodsDiscovered with a null new list before it
 * removes anything. AcceptResult stores results that GetCoverableTests later maps from point IDs
 * back to test methods. The static lockAssemblies guards the dictionary, and all instances share
 * it.
 */
using System;
using System.Collections.Generic;

using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Core.Events;

using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.PlugInCore;

namespace CR_ContinuousTesting.Core
{
    public class ContinuousTestingService : IContinuousTestingService
    {
        /// <summary>
        /// Static, so IDs keep rising across all service instances; the first call returns 1.
        /// </summary>
        private static int uniqueID = 0;
        private static object lockAssemblies = new object();

        internal static int GetUniqueID()
        {
            // The increment is atomic and its result is returned directly.
            return System.Threading.Interlocked.Increment(ref uniqueID);
        }

        private Dictionary<string,AssemblyInfo> assemblies;
        private HashSet<IResult> results;
        private ICodeCoverageWindowEngine engine;
        private IMethodInfoSearcherProvider searcherProvider;

        public IEnumerable<IMethodInfo> Methods
        {
            get
            {
                // The lock stays held while the caller enumerates, because it spans every yield
                // and is released only when enumeration ends or is disposed.
                lock(lockAssemblies)
                {
                    foreach(AssemblyInfo info in assemblies.Values)
                    {
                        foreach(IMethodInfo info1 in info.Methods)
                        {
                            yield return info1;
                        }
                    }
                }
            }
        }

        public IMethodInfoSearcherProvider SearcherProvider
        {
            get { return searcherProvider; }
        }
	

        public event EventHandler MethodsDiscovering;
        public event EventHandler<MethodsDiscoveredEventArgs> MethodsDiscovered;
        public event EventHandler<ResultReceivedEventArgs> ResultReceived;

        public ContinuousTestingService(ICodeCoverageWindowEngine engine, IMethodInfoSearcherProvider searcherProvider)
        {
            this.engine = engine;
            this.searcherProvider = searcherProvider;

            assemblies = new Dictionary<string, AssemblyInfo>();
            results = new HashSet<IResult>();
        }

        
        private void DiscoverMethodsInProject(string name, string path)
        {
            this.OnMethodsDiscovering();

            AssemblyInfo assembly;
            lock (lockAssemblies)
            {
                // A missing assembly is registered before the search runs, so it stays in the
                // catalog even if discovery returns nothing.
                if (!assemblies.TryGetValue(name, out assembly))
                {
                    assembly = new AssemblyInfo();
                    assemblies.Add(name, assembly);
                }
            }

            // The old list is copied before SetMethods replaces it, so the update result can
            // compare old with new.
            var oldMethods = new List<IMethodInfo>(assembly.Methods);
            // The search runs outside the lock, and other callers can read the catalog while it
            // works.
            var res = SearcherProvider.CreateSearcher().DiscoverMethods(path);
            if(res == null)
            {
                // On null the stored methods stay unchanged, and no MethodsDiscovered follows the
                // MethodsDiscovering already raised.
                return;
            }
            assembly.SetMethods(res);

            var newMethods = new List<IMethodInfo>(res);
            OnMethodsDiscovered(MethodInfoUpdateResult.Create(oldMethods, newMethods));
        }

        private void ClearMethods()
        {
            var oldMethods = new List<IMethodInfo>(Methods);
            // Subscribers see the removal while the methods are still stored; the catalog is
            // emptied only after the event returns.
            OnMethodsDiscovered(MethodInfoUpdateResult.Create(oldMethods, null));
            if(assemblies != null)
            {
                lock(lockAssemblies)
                {
                    assemblies.Clear();
                }
            }
        }


        protected virtual void OnMethodsDiscovering()
        {
            var handler = MethodsDiscovering;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnMethodsDiscovered(MethodInfoUpdateResult result)
        {
            var handler = MethodsDiscovered;
            if (handler != null)
            {
                handler(this, new MethodsDiscoveredEventArgs(result));
            }
        }

        protected virtual void OnResultReceived(IResult result)
        {
            var handler = ResultReceived;
            if (handler != null)
            {
                handler(this, new ResultReceivedEventArgs(result));
            }
        }


		public void Clear()
        {
            try
            {
                ClearMethods();
                // ClearMethods has already emptied the catalog, so here ClearCoverage in effect
                // only empties results. If ClearMethods throws, this line is skipped and the
                // exception is logged.
                ClearCoverage();
            }
            catch(Exception e)
            {
                Log.SendException(e);
            }
        }

        public void ClearCoverage()
        {
            results.Clear();
            // Resets the covered flags on every method still in the catalog; results and methods
            // are cleared separately.
            foreach (IMethodInfo info in Methods)
            {
                info.ClearCoverage();
            }
        }

        public void ClearMethods(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            AssemblyInfo assembly;
            lock (lockAssemblies)
            {
                assemblies.TryGetValue(name, out assembly);
            }
            if (assembly != null)
            {
                var oldMethods = new List<IMethodInfo>(assembly.Methods);
                // The update result has the assembly's methods as old and null as new, so
                // subscribers can drop exactly those methods.
                OnMethodsDiscovered(MethodInfoUpdateResult.Create(oldMethods, null));
                lock (lockAssemblies)
                {
                    assemblies.Remove(name);
                }
            }
        }

        public void DiscoverMethods(string name, string path)
        {
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(path))
            {
                return;
            }
            try
            {
                DiscoverMethodsInProject(name, path);
            }
            catch(Exception e)
            {
                Log.SendException(e);
            }
        }


        public void AcceptResult(IResult result)
        {
            if(result == null)
            {
                return;
            }

            // The engine is told before the result is stored and the event raised.
            engine.ShouldNotShowWindowHint();

            // The HashSet ignores a result equal to one already stored, but ResultReceived is
            // still raised for it.
            results.Add(result);
            OnResultReceived(result);
        }



        public string[] GetCurrentAssemblies()
        {
            return engine.Interop.GetProjectNames();
        }

        public AssemblyInfo GetAssembly(string assemblyName)
        {
            AssemblyInfo info;
            lock (lockAssemblies)
            {
                assemblies.TryGetValue(assemblyName, out info);
            }
            return info;
        }

        public IMethodInfo GetMethodByID(int id)
        {
            lock (lockAssemblies)
            {
                // Assemblies are searched in dictionary order, and the first method with a
                // matching ID is returned.
                foreach(AssemblyInfo assembly in assemblies.Values)
                {
                    IMethodInfo method = assembly.GetMethodByID(id);
                    if(method != null)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        public IEnumerable<IMethodInfo> GetMethodsInDocument(string filePath)
        {
            var list = new List<IMethodInfo>();
            if (string.IsNullOrEmpty(filePath))
            {
                return list;
            }

            foreach (IMethodInfo method in Methods)
            {
                // The path match ignores case, so "C:\A.cs" and "c:\a.cs" select the same methods.
                if (string.Compare(filePath, method.FilePath, true) == 0)
                {
                    list.Add(method);
                }
            }

            return list;
        }



        public IEnumerable<IMethodInfo> GetCoverableTests(int pointID)
        {
            var list = new List<IMethodInfo>();
            if (results == null)
            {
                return list;
            }
            
            foreach (IResult result in results)
            {
                // Each stored result is asked for the test IDs that reached this point. A test ID
                // found in two results adds its method twice.
                List<int> tests = result.GetPointTests(pointID);
                if (tests != null && tests.Count != 0)
                {
                    foreach (int testID in tests)
                    {
                        IMethodInfo method = GetMethodByID(testID);
                        // IDs with no method in the catalog, such as tests from a cleared
                        // assembly, are skipped.
                        if (method != null)
                        {
                            list.Add(method);
                        }
                    }
                }
            }
            return list;
        }
    }
}
