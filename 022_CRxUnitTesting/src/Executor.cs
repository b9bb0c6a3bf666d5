/*
 * Runs an assembly's xUnit tests for a test runner. It loads the assembly both through an xUnit
 * environment and by path for reflection, then reports the collected tests to the runner's
 * listener. It runs the tests the filters admit and finally unloads the environment.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using System.IO;
using System.Reflection;
using Xunit;
using DevExpress.CodeRush.Core;

namespace CR_xUnitTesting
{
	public class Executor : IUnitTestNativeExecutor
	{
		public void Execute(ExecuteTestData data)
		{
			if (data == null || data.Listener == null || String.IsNullOrEmpty(data.AssemblyLocation))
			{
				return;
			}

			try
			{
				// Captured so the finally block can restore the working directory once the run
				// ends.
				string secondDomainPath = Directory.GetCurrentDirectory();

				string assemblyPath = data.AssemblyLocation;

				MultiAssemblyTestEnvironment environment = new MultiAssemblyTestEnvironment();
				ExecutorWrapper wrapper = new ExecutorWrapper(data, false);
				TestAssembly assembly = environment.Load(wrapper);

				Assembly nativeAssembly = UnitTestAssemblyResolver.Load(assemblyPath);

				data.Listener.WriteCollectingTests();

				try
				{
					IEnumerable<TestMethod> methods = assembly.EnumerateTestMethods();

					List<TestMethod> collectedMethods = new List<TestMethod>();
					List<NativeTestMethod> collectedNativeMethods = new List<NativeTestMethod>();

					Filters filters = new Filters(data.Filters);

					// Every enumerated test is described to the listener, but only filter matches
					// are counted and run.
					foreach (TestMethod method in methods)
					{
						if (filters.Filter(method))
						{
							collectedMethods.Add(method);
						}

						NativeTestMethod nativeTestMethod = Helper.GetNativeTestMethod(nativeAssembly, method);
						if (nativeTestMethod != null)
						{
							collectedNativeMethods.Add(nativeTestMethod);
						}
					}

					data.Listener.SetCollectedTests(collectedNativeMethods, collectedMethods.Count, data.ProviderName, data.ProjectName);

					if (collectedMethods.Count == 0)
					{
						// Returning here still runs the finally block, so the environment is still
						// unloaded.
						return;
					}

					Listener listener = new Listener(data, nativeAssembly, collectedMethods);
					environment.Run(collectedMethods, listener);
				}
				finally
				{
					nativeAssembly = null;

					environment.Unload(assembly);
					Directory.SetCurrentDirectory(secondDomainPath);
				}
			}
			catch (Exception exc)
			{
				// Failures anywhere, including while loading, are reported to the listener instead
				// of being thrown.
				if (data.Listener != null)
				{
					data.Listener.LogException(exc);
				}
			}
		}
	}
}
