using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CR_ContinuousTesting.Profiling;
using DevExpress.CodeRush.Core.Testing;
using LogAgent = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace CR_UnitTestRunner
{
	/// <summary>
	/// Runs the tests of a run's filters: for each project it forms the run's <see cref="SolutionData"/> (the project's
	/// filters, the providers of its tests and their framework paths, with the unit-test service as the listener the
	/// runners report to), then, off the IDE's thread, hands each provider its project's <see cref="ExecuteTestData"/>
	/// (the provider's runner reports each test started and finished), and tells the service when the run starts and
	/// ends. The last run is kept, so it can be repeated. The providers' runners run in the IDE's process (no part
	/// holds a process of their own for them), so a debug run is not attached to a
	/// debugger, and a coverage run collects coverage only when a profiling engine is set.
	/// </summary>
	public class TestRunnerHelper
	{
		Thread _RunThread;
		volatile bool _Aborted;

		public bool LastRunIsDebug { get; set; }
		public bool LastRunIsCoverage { get; set; }
		public TestFiltersByProject LastRunnedFilters { get; set; }
		/// <summary>The data of the run in progress (or the last one); null before the first run.</summary>
		public SolutionData SolutionData { get; private set; }
		/// <summary>The coverage profiler a coverage run starts its session on; none is installed by default.</summary>
		public IProfilingEngine ProfilingEngine { get; set; }
		public bool HasTestsForRun
		{
			get { return LastRunnedFilters != null && !LastRunnedFilters.IsEmpty; }
		}
		public bool IsRunning
		{
			get { return _RunThread != null && _RunThread.IsAlive && _RunThread != Thread.CurrentThread; }
		}

		public static bool Is64Windows()
		{
			return Environment.Is64BitOperatingSystem;
		}

		public bool Run(TestFiltersByProject filters)
		{
			return Start(filters);
		}
		public bool Debug(TestFiltersByProject filters)
		{
			return Start(filters);
		}
		public bool Coverage(TestFiltersByProject filters)
		{
			return Start(filters);
		}
		/// <summary>Runs the last run's tests again, as they ran (debug, coverage or plain).</summary>
		public bool Repeat()
		{
			if (!HasTestsForRun)
				return false;
			if (LastRunIsDebug)
				return Debug(LastRunnedFilters);
			if (LastRunIsCoverage)
				return Coverage(LastRunnedFilters);
			return Run(LastRunnedFilters);
		}
		/// <summary>Stops the run after the provider that is running: the providers after it get no tests.</summary>
		public void Abort()
		{
			_Aborted = true;
		}
		/// <summary>After a run that ended normally: its data is let go.</summary>
		public void OnFinished()
		{
			if (SolutionData != null && !IsRunning)
				SolutionData.CleanUp();
		}
		/// <summary>When the service goes: a run in progress is stopped and the run's data let go.</summary>
		public void CleanUp()
		{
			Abort();
			if (SolutionData != null)
				SolutionData.CleanUp();
			SolutionData = null;
			LastRunnedFilters = null;
		}
		public void DebuggerStoped()
		{
			Abort();
		}

		static IEnumerable<UnitTestProvider> GetProviders(UnitTestService service, string project, TestFiltersByProject filters)
		{
			var providers = new List<UnitTestProvider>();
			foreach (TestMethod test in filters.FilterTests(service.InternalTests))
				if (test.ProjectName == project && test.Provider != null && !providers.Contains(test.Provider))
					providers.Add(test.Provider);
			// No test of the project found yet (its files not searched): the providers of its frameworks run it and
			// report the tests they collect.
			if (providers.Count == 0 && DevExpress.CodeRush.Core.CodeRush.Source.ActiveSolution != null)
				providers.AddRange(service.GetProviderForProjects(DevExpress.CodeRush.Core.CodeRush.Source.ActiveSolution.GetProjectByFullName(project)) ?? new UnitTestProvider[0]);
			return providers;
		}
		SolutionData FormSolutionData(UnitTestService service, TestFiltersByProject filters)
		{
			var data = new SolutionData(service);
			foreach (string project in filters.Projects)
			{
				var projectData = new ProjectData(data, project, false);
				foreach (ITestFilter filter in filters[project])
					projectData.AddFilter(filter);
				foreach (UnitTestProvider provider in GetProviders(service, project, filters))
				{
					projectData.AddProvider(provider);
					data.SetFrameworkPath(provider, provider.GetFrameworkPath());
				}
				data.SetProjectData(project, projectData);
			}
			foreach (UnitTestProvider provider in filters.Projects.SelectMany(p => data[p]?.Providers ?? Enumerable.Empty<UnitTestProvider>()).Distinct())
				provider.OnSolutionDataFormed(data);
			return data;
		}
		bool Start(TestFiltersByProject filters)
		{
			UnitTestService service = UnitTestService.Instance;
			if (service == null || filters == null || filters.IsEmpty || IsRunning)
				return false;
			SolutionData data = FormSolutionData(service, filters);
			if (!data.Any(project => project.Providers != null && project.Providers.Any()))
				return false;
			SolutionData = data;
			_Aborted = false;
			_RunThread = new Thread(() => Execute(service, data, filters.Projects)) { IsBackground = true, Name = "Unit test run" };
			_RunThread.Start();
			return true;
		}
		void Execute(UnitTestService service, SolutionData data, string[] projects)
		{
			service.OnExecuteTestsStarted();
			try
			{
				foreach (string project in projects)
				{
					ProjectData projectData = data[project];
					if (projectData?.Providers == null)
						continue;
					foreach (UnitTestProvider provider in projectData.Providers)
					{
						if (_Aborted)
							return;
						ExecuteTestData testData = projectData.GetTestData(data.GetFrameworkPath(provider), project, provider);
						if (testData == null || provider.ExecuteTestsHandler == null)
						{
							service.WriteLineToOutput(string.Format("The tests of '{0}' can't run: its assembly or the {1} framework wasn't found.", project, provider.ProviderName));
							continue;
						}
						provider.ExecuteTestsHandler(testData);
					}
				}
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
				service.LogException(ex);
			}
			finally
			{
				service.OnExecuteTestsFinished(_Aborted);
			}
		}
	}
}
