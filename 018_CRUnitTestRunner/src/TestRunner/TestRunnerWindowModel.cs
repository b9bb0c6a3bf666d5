using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core.Testing;

namespace CR_UnitTestRunner.UI
{
	/// <summary>A group of the test runner window: its name and its tests, by full name.</summary>
	public class TestGroup
	{
		public TestGroup(string name, IEnumerable<TestMethod> tests)
		{
			Name = name;
			Tests = tests.OrderBy(t => t.FullName, StringComparer.Ordinal).ToList();
		}
		public string Name { get; private set; }
		public IList<TestMethod> Tests { get; private set; }
	}

	/// <summary>
	/// What the test runner window shows: the tests the unit-test service knows (those the test-framework plug-ins
	/// found in the source, candidates until a run collects them from the built assembly, and those a run collected), grouped as the window's options say (by project, namespace, category, or in one list) and filtered by
	/// status, with each test's state and the totals of the last run's results. It follows the service: tests added,
	/// removed, reset or cleared, and results as they come in, each raising <see cref="Changed"/>.
	/// </summary>
	public class TestRunnerWindowModel : IDisposable
	{
		public const string NoCategory = "(no category)";
		public const string AllTests = "All tests";
		readonly UnitTestService _Service;
		readonly TestRunnerWindowOptions _Options;

		public TestRunnerWindowModel(UnitTestService service, TestRunnerWindowOptions options)
		{
			_Service = service;
			_Options = options;
			_Service.TestsAdded += OnTestsChanged;
			_Service.TestsRemoved += OnTestsChanged;
			_Service.TestsReset += OnTestsChanged;
			_Service.TestsExecuted += OnTestsChanged;
			_Service.TestsCleared += OnChanged;
			_Service.TestUpdated += OnTestChanged;
			_Service.ExecuteTestsStarted += OnRunStarted;
			_Service.ExecuteTestsFinished += OnRunFinished;
		}
		public event EventHandler Changed;
		public bool IsRunning { get; private set; }
		/// <summary>The statuses shown; null shows every test.</summary>
		public TestStatusFilter StatusFilter { get; set; }
		public TestMethod SelectedTest { get; set; }

		IEnumerable<TestMethod> ShownTests
		{
			get
			{
				// Reading the service's Tests starts its search of the whole solution's tests.
				IEnumerable<TestMethod> tests = _Service.Tests;
				return StatusFilter == null ? tests : tests.Where(StatusFilter.Match);
			}
		}
		static string GetNamespace(TestMethod test)
		{
			string fixture = test.FixtureFullName ?? string.Empty;
			int dot = fixture.LastIndexOf('.');
			return dot < 0 ? string.Empty : fixture.Substring(0, dot);
		}
		public IList<TestGroup> Groups
		{
			get
			{
				List<TestMethod> tests = ShownTests.ToList();
				switch (_Options.GroupType)
				{
					case TreeGroupingType.Flat:
						return tests.Count == 0 ? new List<TestGroup>() : new List<TestGroup> { new TestGroup(AllTests, tests) };
					case TreeGroupingType.Namespace:
						return Group(tests, t => new[] { GetNamespace(t) });
					case TreeGroupingType.Category:
						return Group(tests, t => t.Categories != null && t.Categories.Any() ? t.Categories : new[] { NoCategory });
					default:
						return Group(tests, t => new[] { t.ProjectName ?? string.Empty });
				}
			}
		}
		static IList<TestGroup> Group(IEnumerable<TestMethod> tests, Func<TestMethod, IEnumerable<string>> keys)
		{
			return tests.SelectMany(t => keys(t).Select(k => new { Key = k, Test = t }))
				.GroupBy(p => p.Key)
				.OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
				.Select(g => new TestGroup(g.Key, g.Select(p => p.Test)))
				.ToList();
		}
		public int Count(TestStatus status)
		{
			return _Service.InternalTests.Count(t => (t.Status & status) != 0);
		}
		/// <summary>The totals, as the window's status line shows them.</summary>
		public string Summary
		{
			get
			{
				return string.Format("{0} tests: {1} passed, {2} failed, {3} ignored, {4} not run",
					_Service.InternalTests.Count,
					Count(TestStatus.Passed | TestStatus.PassedWithChanges),
					Count(TestStatus.Failure | TestStatus.FailedWithChanges),
					Count(TestStatus.Ignored),
					Count(TestStatus.Pending));
			}
		}
		/// <summary>The group that shows the test; null when the test isn't shown.</summary>
		public TestGroup FindGroup(TestMethod test)
		{
			return Groups.FirstOrDefault(g => g.Tests.Contains(test));
		}

		void OnRunStarted()
		{
			IsRunning = true;
			OnChanged();
		}
		void OnRunFinished()
		{
			IsRunning = false;
			OnChanged();
		}
		void OnTestsChanged(IEnumerable<TestMethod> tests)
		{
			OnChanged();
		}
		void OnTestChanged(TestMethod test)
		{
			OnChanged();
		}
		void OnChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}
		public void Dispose()
		{
			_Service.TestsAdded -= OnTestsChanged;
			_Service.TestsRemoved -= OnTestsChanged;
			_Service.TestsReset -= OnTestsChanged;
			_Service.TestsExecuted -= OnTestsChanged;
			_Service.TestsCleared -= OnChanged;
			_Service.TestUpdated -= OnTestChanged;
			_Service.ExecuteTestsStarted -= OnRunStarted;
			_Service.ExecuteTestsFinished -= OnRunFinished;
		}
	}
}
