/*
 * Runs the MSpec specifications of one assembly and reports to the IUnitTestExecuteListener passed
 * in. Execute stores the listener and the loaded assembly in _Listener and _Assembly, which the
 * collecting code and WriteLine read, so both must be set before collection starts. CollectTests
 * finds every context through an AssemblyExplorer, narrows the contexts with Filters and reports
 * both counts. The filtered list is keyed by type name for SpecificationRunListener07 and handed
 * to DefaultRunner through its non-public StartRun method. A SpecificationUsageException during
 * collection is written to output, and any other failure ends up in the listener's LogException.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Machine.Specifications;
using Machine.Specifications.Runner;
using Machine.Specifications.Model;
using Machine.Specifications.Explorers;
using Machine.Specifications.Factories;
using Machine.Specifications.Runner.Impl;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
    public class Executor : IUnitTestNativeExecutor {
        /// <summary>
        /// Loaded in Execute from the assembly location. The explorer query in
        /// CollectTestsFromAssembly reads it, and it is the key of the contexts map given to
        /// StartRun.
        /// </summary>
        Assembly _Assembly;
		/// <summary>
		/// Set at the start of Execute. WriteLine drops output while this is null, so messages
		/// written before the first Execute are lost.
		/// </summary>
		IUnitTestExecuteListener _Listener;
		/// <summary>
		/// Returns every non-null context the explorer finds in _Assembly. It sets
		/// collectedTestCount to the sum of their specification counts before any filtering, so
		/// contexts with 3 and 2 specifications give 5. A null explorer yields an empty list and a
		/// count of 0.
		/// </summary>
		List<Context> CollectTestsFromAssembly(AssemblyExplorer explorer, out int collectedTestCount) {
            collectedTestCount = 0;
			List<Context> contexts = new List<Context>();
			if(explorer == null)
				return contexts;
			// The enumerator is driven by hand rather than with foreach so that each MoveNext call
			// runs inside its own try block.
			IEnumerator<Context> enumerator = explorer.FindContextsIn(_Assembly).GetEnumerator();
			bool hasNext = true;
			while(hasNext) {
				try {
					hasNext = enumerator.MoveNext();
					if(!hasNext)
						continue;
					Context context = enumerator.Current;
                    if(context == null)
                        continue;
                    contexts.Add(context);
                    List<Specification> collectedSpecifications = new List<Specification>(context.Specifications);
					collectedTestCount += collectedSpecifications.Count;
				}
                catch(Exception ex) {
                    // After a SpecificationUsageException is written out, hasNext is still true,
                    // so the loop asks the enumerator again instead of stopping. Any other
                    // exception leaves the method and reaches the catch in Execute.
                    if(ex is SpecificationUsageException)
                        WriteException(ex);
                    else
                        throw ex;
                }
			}
			return contexts;
		}
		void CollectTestsFromNamespace(AssemblyExplorer explorer, NamespaceTestFilter filter, List<Context> result) {
			if(filter == null || explorer == null || String.IsNullOrEmpty(filter.NamespaceName))
				return;
			string name = filter.NamespaceName;
			IEnumerator<Context> enumerator = explorer.FindContextsIn(_Assembly).GetEnumerator();
			bool hasNext = true;
			while(hasNext) {
				try {
					hasNext = enumerator.MoveNext();
					if(!hasNext)
						continue;
					Context context = enumerator.Current;
					if(context == null || context.Type == null || String.IsNullOrEmpty(context.Type.FullName))
						continue;
					if(context.Type.FullName.StartsWith(name))
						result.Add(context);
				}
                catch(Exception ex) {
                    if(ex is SpecificationUsageException)
                        WriteException(ex);
                    else
                        throw ex;
                }
			}
		}
		void CollectTestsFromType(AssemblyExplorer explorer, TypeTestFilter filter, List<Context> result) {
			if(filter == null || String.IsNullOrEmpty(filter.TypeName))
				return;
			try {
				Type type = _Assembly.GetType(filter.TypeName);
				if(type == null)
					return;
                Context context = explorer.FindContexts(type);
                if(context != null)
				    result.Add(context);
			}
			catch(Exception ex) {
                if(ex is SpecificationUsageException)
                    WriteException(ex);
                else
				    throw ex;
			}
		}
        void CollectSelectedTests(AssemblyExplorer explorer, TestsTestFilter filter, List<Context> result) {
			if(explorer == null || filter == null || result == null)
				return;
			IEnumerable<Context> specContexts = explorer.FindContextsIn(_Assembly);
            Context specificationContainer = null;
            ContextFactory factory = new ContextFactory();
			IEnumerator<Context> enumerator = specContexts.GetEnumerator();
			bool hasNext = true;
			while(hasNext) {
                try {
					hasNext = enumerator.MoveNext();
					if(!hasNext)
						continue;
					Context specContext = enumerator.Current;
                    foreach(Specification specification in specContext.Specifications) {
			            string testName = Helper.GetTestName(specContext, specification);
			            string typeFullName = specContext.Type.FullName;
			            if(!string.IsNullOrEmpty(testName)) {
                            foreach(NativeTestMethod test in filter.Tests) {
                                if(String.Compare(test.TypeFullName, typeFullName) == 0 && String.Compare(test.Name, testName) == 0) {
                                    if(specificationContainer == null) {
                                        specificationContainer = factory.CreateContextFrom(specContext.Instance, specification.FieldInfo);
                                        result.Add(specificationContainer);
                                    }
                                    else specificationContainer.AddSpecification(specification);
                                }
                            }
			            }
                    }
                }
			    catch(Exception ex) {
                    if(ex is SpecificationUsageException)
                        WriteException(ex);
                    else
                        throw ex;
			    }
                finally {
                    specificationContainer = null;
                }
			}
		}
        void CollectSelectedTest(AssemblyExplorer explorer, MethodTestFilter filter, List<Context> result) {
			if(explorer == null || filter == null || result == null)
				return;
			if(string.IsNullOrEmpty(filter.FullName))
				return;
			try {
				string fullName = filter.FullName;
                int dotIndex = fullName.LastIndexOf(".");
                if(dotIndex <= 0 || dotIndex + 1 >= fullName.Length)
                    return;
                string typeName = fullName.Substring(0, dotIndex);
                string fieldName = fullName.Substring(dotIndex + 1);
                if(string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(fieldName))
                    return;
				Type type = _Assembly.GetType(typeName);
				if(type == null)
					return;
                FieldInfo info = type.GetField(fieldName);
                if(info == null)
                    return;
                Context context = explorer.FindContexts(info);
                if(context != null)
				    result.Add(context);
			}
			catch(Exception ex) {
                if(ex is SpecificationUsageException)
                    WriteException(ex);
                else
                    throw ex;
			}
		}
        /// <summary>
        /// Reports the start and end of collection to the listener. The end call gets the
        /// specification total before filtering and the count after it, for example 5 and 1 when a
        /// single method filter keeps one of five specifications.
        /// </summary>
        List<Context> CollectTests(IEnumerable<ITestFilter> filters) {
            _Listener.WriteCollectingTests();
            AssemblyExplorer explorer = new AssemblyExplorer();
            int collectedTestCount;
            List<Context> collectedContexts = CollectTestsFromAssembly(explorer, out collectedTestCount);
            Filters f = new Filters(filters);
            List<Context> filteredContexts = new List<Context>();
            // Filter appends to filteredContexts. The list may hold whole contexts or new contexts
            // built around only the matching specifications.
            int filteredTestsCount = f.Filter(collectedContexts, filteredContexts);
            _Listener.WriteCollectingTestsFinished(collectedTestCount, filteredTestsCount);
            return filteredContexts;
        }
		/// <summary>
		/// Keys contexts by type full name for the run listener built in Execute. When two contexts
		/// share a type name, the first one is kept. A null or empty list gives null rather than an
		/// empty dictionary.
		/// </summary>
		Dictionary<string, Context> FormContextsDictionary(List<Context> contexts) {
			if(contexts == null || contexts.Count == 0)
				return null;
			Dictionary<string, Context> dictionary = new Dictionary<string, Context>();
			foreach(Context context in contexts) {
				string fullName = context.Type.FullName;
				if(!dictionary.ContainsKey(fullName))
					dictionary.Add(context.Type.FullName, context);
			}
			return dictionary;
		}
        /// <summary>
        /// Returns at once when data or its listener is null, leaving both fields untouched.
        /// </summary>
        public void Execute(ExecuteTestData data) {
            if(data == null || data.Listener == null)
                return;
            // Assigned before the try block so the catch can log failures from loading, collecting
            // or running.
            _Listener = data.Listener;
            try {
                _Assembly = UnitTestAssemblyResolver.Load(data.AssemblyLocation);
                List<Context> contexts = CollectTests(data.Filters);
                Dictionary<string, Context> dictionary = FormContextsDictionary(contexts);
                // The using block disposes the run listener once StartRun returns or throws.
                using(SpecificationRunListener07 listener = new SpecificationRunListener07(data.Listener, data.ProjectName, dictionary)) {
                    RunOptions options = RunOptions.Default;
                    DefaultRunner runner = new DefaultRunner(listener, options);
                    // StartRun is non-public, so it is found by reflection and invoked with a map
                    // from _Assembly to the filtered contexts. If the lookup returns null, no
                    // specification runs, although collection has already been reported.
                    MethodInfo info = typeof(DefaultRunner).GetMethod("StartRun", BindingFlags.Instance | BindingFlags.NonPublic);
                    if(info != null) {
                        Dictionary<Assembly, IEnumerable<Context>> assemblyContextsDictionary = new Dictionary<Assembly, IEnumerable<Context>>();
                        assemblyContextsDictionary[_Assembly] = contexts;
                        info.Invoke(runner, new object[] { assemblyContextsDictionary });
                    }
                }
            }
            catch(Exception ex) {
                // Every failure here is logged instead of leaving Execute, including exceptions
                // rethrown from collection or raised inside StartRun.
                if(_Listener != null)
                    _Listener.LogException(ex);
            }
		}
		/// <summary>
		/// Forwards text to the listener's output and skips null or empty messages, which also
		/// drops a null stack trace passed in by WriteException.
		/// </summary>
		public void WriteLine(string message) {
			if(_Listener == null || string.IsNullOrEmpty(message))
				return;
			_Listener.WriteLineToOutput(message);
		}
		/// <summary>
		/// Writes the message, source and stack trace as separate output lines. It then recurses
		/// into the inner exception under an InnerException heading, so a chain of three exceptions
		/// produces three blocks.
		/// </summary>
		public void WriteException(Exception ex) {
			if(ex == null)
				return;
			this.WriteLine("Exception:");
			this.WriteLine(string.Format("Message: {0}", ex.Message));
			this.WriteLine(string.Format("Source: {0}", ex.Source));
			this.WriteLine("StackTrace:");
			this.WriteLine(ex.StackTrace);
			if(ex.InnerException != null) {
				this.WriteLine("InnerException:");
				this.WriteException(ex.InnerException);
			}
		}
	}
}
